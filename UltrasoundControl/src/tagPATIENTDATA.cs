/*
 * A 44-byte native-layout struct whose Process passes its pointer to Module1.DestroyPatientData.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct tagPATIENTDATA
{
	[SpecialName]
	public static unsafe void Process(tagPATIENTDATA* data)
	{
		Module1.DestroyPatientData(data);
	}
}
