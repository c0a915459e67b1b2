/*
 * PresetsLibrary's own module-level globals (the C++/CLI <Module> class of this assembly): the
 * shared preset block pointer and the native allocator that the constructor gets it from.
 */
using System;
using System.Runtime.InteropServices;
using ProbeLibrary;

internal partial class Module1
{
	/// <summary>
	/// The preset block shared by every PresetsManager instance.
	/// </summary>
	internal unsafe static tagPROBEPARAMS* prbParams;

	/// <summary>
	/// The native operator new: a cleared block of p0 bytes from the unmanaged heap.
	/// </summary>
	internal unsafe static void* @new(uint p0)
	{
		byte* block = (byte*)Marshal.AllocHGlobal((IntPtr)p0);
		for (uint i = 0; i < p0; i++)
		{
			block[i] = 0;
		}
		return block;
	}
}
