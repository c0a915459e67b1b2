/*
 * Native structs whose fields the code reads or writes, laid out as the 32-bit program had them, and
 * the program's enums. The enums that the code spells two ways hold both spellings with equal values.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout puts x at offset 0 and y at offset 4, the Win32 POINT layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct tagPOINT
{
	public int x;

	public int y;
}

/// <summary>
/// Width and height as two ints, at offsets 0 and 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct tagDISPLAYSIZE
{
	public int iWidth;

	public int iHeight;
}

/// <summary>
/// Stores edges, not a size: width is right − left, so left 10 and right 110 give 100.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct tagRECT
{
	public int left;

	public int top;

	public int right;

	public int bottom;
}

/// <summary>
/// Same four ints in the same order as tagRECT, so a pointer to either can be read as the other.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CRect
{
	public int left;

	public int top;

	public int right;

	public int bottom;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _LARGE_INTEGER
{
	/// <summary>
	/// The whole 64-bit value; on little-endian x86 its low 32 bits are the first four bytes.
	/// </summary>
	public long QuadPart;
}

/// <summary>
/// Two floats at offsets 0 and 4; ATL.AerialDataList holds an array of these.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct tagAERIALDATA
{
	public float fArea;

	public float fCircumference;
}

/// <summary>
/// Three ints at offsets 0, 4 and 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct tagTGCGAINS
{
	public int iNearGain;

	public int iMidGain;

	public int iFarGain;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct tagAUTOVOLUME
{
	public int autoVolume;

	public int autoVolumeIndex;
}

/// <summary>
/// Three ints, 12 bytes, unlike the doubles of Calibration.RangeEntry.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct tagPERIOD
{
	public int period1;

	public int period2;

	public int period3;
}

/// <summary>
/// No fields are declared, so its 8 bytes are reached only through pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct tagDISPLAYCOMPONENTS
{
}

/* an entity of the measurement list: a CString at +4 */
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct tagENTITYDATA
{
}

/* {int, float, CString, tagPATIENTDATA} */
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct tagDISPLAYDATA
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct tagPARAMSINDICES
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct tagAPPLICATIONUPDATE
{
}

/* the download settings: the first part from tagDOWNLOADSETTINGS1, then the probe parameters, then the
   60-byte tail (tagDOWNLOADSETTINGS2) at +48 */
[StructLayout(LayoutKind.Explicit, Size = 108)]
[NativeCppClass]
internal struct tagDOWNLOADSETTINGS
{
	/// <summary>
	/// Each bool is one byte here, as in C++, so the flags sit at 4, 5 and 6 and byte 7 is padding.
	/// From offset 8 the fields follow tagPROBEPARAMS shifted by 8: fScanLength at 32 there sits at
	/// 40 here. The 60-byte tail starts at 8 + 40 = 48 and ends at 108.
	/// </summary>
	[FieldOffset(0)] public int iDelivery;

	[FieldOffset(4)] public bool bWaveform;

	[FieldOffset(5)] public bool bSaveRaw;

	[FieldOffset(6)] public bool bWriteCINE;

	[FieldOffset(8)] public int iProbeTask;

	[FieldOffset(12)] public int iProbeTXFreqDb;

	[FieldOffset(16)] public float fSampleFreq;

	[FieldOffset(20)] public int iHVDoubler;

	[FieldOffset(24)] public int iPulseWidth;

	[FieldOffset(28)] public int iPulserDelay;

	[FieldOffset(32)] public int iTriggerAdjust;

	[FieldOffset(36)] public int iAnalogBlanking;

	[FieldOffset(40)] public float fScanLength;

	/// <summary>
	/// Bytes 45–47 are padding before the tail at 48.
	/// </summary>
	[FieldOffset(44)] public bool bStopScan;
}

/// <summary>
/// Seven bytes used plus one byte of padding give the 8-byte size, which matches the head of
/// tagDOWNLOADSETTINGS.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
[NativeCppClass]
internal struct tagDOWNLOADSETTINGS1
{
	[FieldOffset(0)] public int iDelivery;

	[FieldOffset(4)] public bool bWaveform;

	[FieldOffset(5)] public bool bSaveRaw;

	[FieldOffset(6)] public bool bWriteCINE;
}

[StructLayout(LayoutKind.Sequential, Size = 60)]
[NativeCppClass]
internal struct tagDOWNLOADSETTINGS2
{
}

/// <summary>
/// 40 bytes: nine 4-byte values, then bStopScan at 36 followed by 3 bytes of padding.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 40)]
[NativeCppClass]
internal struct tagPROBEPARAMS
{
	[FieldOffset(0)] public int iProbeTask;

	[FieldOffset(4)] public int iProbeTXFreqDb;

	[FieldOffset(8)] public float fSampleFreq;

	[FieldOffset(12)] public int iHVDoubler;

	[FieldOffset(16)] public int iPulseWidth;

	[FieldOffset(20)] public int iPulserDelay;

	[FieldOffset(24)] public int iTriggerAdjust;

	[FieldOffset(28)] public int iAnalogBlanking;

	[FieldOffset(32)] public float fScanLength;

	[FieldOffset(36)] public bool bStopScan;
}

/// <summary>
/// Paired names share a value, so kDistance == MEASUREMENT_DISTANCE is true. Enum.ToString on a
/// shared value may return either name, so code should compare values, not names.
/// </summary>
internal enum tagMEASUREMENT
{
	kNoMeasurement = 0,
	MEASUREMENT_NONE = 0,
	kPointer = 1,
	MEASUREMENT_POINTER = 1,
	kDistance = 2,
	MEASUREMENT_DISTANCE = 2,
	kCircle = 3,
	MEASUREMENT_CIRCLE = 3,
	kFreeHand = 4,
	MEASUREMENT_FREEHAND = 4,
	k5Point = 5,
	MEASUREMENT_SPLINE = 5,
	kAnnotation = 6,
	MEASUREMENT_ANNOTATE = 6,
	kAngle = 7,
	MEASUREMENT_ANGLE = 7,
	/// <summary>
	/// kAngle360 is the only member with no second spelling.
	/// </summary>
	kAngle360 = 8
}

internal enum tagCALCULATIONTYPE
{
	kCalcTypeNoCalculation = 0,
	IMAGING = 0,
	/// <summary>
	/// Three names share the value 1. From 2 upward only the k-prefixed names exist.
	/// </summary>
	kCalcTypeBladderVolume = 1,
	CALCULATION_TYPE_BLADDER = 1,
	AUTO_BLADDER_VOLUME = 1,
	kCalcTypeBladderVolume2D = 2,
	kCalcTypeBladderVolume3D = 3,
	kCalcTypeProstateVolume3D = 4,
	kCalcTypeAmnioticFluidIndex = 5,
	kCalcTypeAbdominalCircumference = 6,
	kCalcTypeBiParietalDiameter = 7,
	kCalcTypeCrownRumpLength = 8,
	kCalcTypeFemurLength = 9,
	kCalcTypeGestationalSac = 10,
	kCalcTypeGestationalSac3 = 11,
	kCalcTypeHeadCircumference = 12
}

/* SetCustomerType: 0 default, 1 lorritix (whose cine is saved for MIDEREN), 2 recursion */
internal enum tagCUSTOMERTYPE
{
	blank = 0,
	CUSTOMER_DEFAULT = 0,
	/// <summary>
	/// Three names share the value 1.
	/// </summary>
	kMIDEREN = 1,
	MIDEREN = 1,
	CUSTOMER_LORRITIX = 1,
	pnt = 2,
	CUSTOMER_RECURSION = 2,
	/// <summary>
	/// MEB is the only name for 3.
	/// </summary>
	MEB = 3
}

/* kSports and the research package keep the automatic bladder volume ready */
internal enum tagPACKAGETYPE
{
	X25 = 0,
	/// <summary>
	/// kSports and PACKAGE_TYPE_RESEARCH_4DLIVE are equal, so a test against either name matches
	/// both.
	/// </summary>
	kSports = 1,
	PACKAGE_TYPE_RESEARCH_4DLIVE = 1,
	MID = 2,
	EXE = 3
}

internal enum tagFREEZETYPE
{
	FREEZE_NORMAL = 0
}

internal enum tagIMAGEFILTERTYPE
{
	FILTER_NONE = 0,
	FILTER_ENH_IMAG = 1
}

/// <summary>
/// No members are declared, so default(tagPROBESFOUNDSTATUS) is 0 and any int cast to it keeps its
/// raw value.
/// </summary>
internal enum tagPROBESFOUNDSTATUS
{
}

internal enum tagAUDIODEVICEMODE
{
	/// <summary>
	/// 0 to 3 in declaration order.
	/// </summary>
	AUDIO_STOP = 0,
	AUDIO_RECORD,
	AUDIO_PLAY,
	AUDIO_PAUSE
}
