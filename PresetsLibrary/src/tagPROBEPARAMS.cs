/*
 * The native 40-byte block of one probe's imaging preset that PresetsManager keeps behind
 * Module1.prbParams: gains, contrast (Dynamic), intensity (Brightness), depth, frequency index,
 * pulse voltage and CFM gain.
 */
using System.Runtime.InteropServices;

namespace ProbeLibrary
{
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	public struct tagPROBEPARAMS
	{
		public int Freq;
		public int Depth0;
		public int Near;
		public int Middle;
		public int Far;
		public int Dynamic;
		public int Brightness;
		public float Voltage;
		public sbyte CFM;
	}
}
