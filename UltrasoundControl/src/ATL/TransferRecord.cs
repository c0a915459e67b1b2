/*
 * Declares a 12-byte native-layout struct whose Apply passes a record pointer to
 * Module1.ReleaseEntityArray, plus an empty 32-byte nested Wrapper.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct TransferRecord
	{
		[SpecialName]
		public static unsafe void Apply(TransferRecord* record)
		{
			Module1.ReleaseEntityArray(record);
		}

		[StructLayout(LayoutKind.Sequential, Size = 32)]
		[NativeCppClass]
		internal struct Wrapper
		{
		}
	}
}
