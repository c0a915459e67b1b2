/*
 * Native types that live in C++ namespaces or classes: ATL containers and CImage, GDI+, the std
 * library, the calibration tables, the progress objects and the tag types of placement new.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATL
{
	/* CString: one pointer */
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct AtlObjectHandle
	{
	}

	/* CAtlArray<POINT>: {data, size, capacity} */
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct PointList
	{
	}

	/* CAtlArray<CString> */
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct ElementArray
	{
		/// <summary>
		/// Its full name is ATL.ElementArray.Wrapper, which sets it apart from the top-level
		/// ImageFilterBuffer.Wrapper, so references must use the qualified name.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		[NativeCppClass]
		internal struct Wrapper
		{
		}
	}

	/* CAtlArray<tagAERIALDATA> */
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct AerialDataList
	{
	}

	/// <summary>
	/// Only a vtable pointer; the string manager is reached through its virtual methods.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct IAtlStringMgr
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 32)]
	[NativeCppClass]
	internal struct CAtlComModule
	{
	}

	/// <summary>
	/// The types nested in CImage are separate declarations, not fields, so they add nothing to
	/// CImage's own 52 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 52)]
	[NativeCppClass]
	internal struct CImage
	{
		/* {token, critical section, count, status} */
		[StructLayout(LayoutKind.Sequential, Size = 36)]
		[NativeCppClass]
		internal struct CInitGDIPlus
		{
		}

		/* four cached DCs */
		[StructLayout(LayoutKind.Sequential, Size = 16)]
		[NativeCppClass]
		internal struct CDCCache
		{
		}

		/// <summary>
		/// With no explicit values, the members count up from zero.
		/// </summary>
		internal enum DIBOrientation
		{
			/// <summary>
			/// 0
			/// </summary>
			DIBOR_DEFAULT,
			/// <summary>
			/// 1
			/// </summary>
			DIBOR_TOPDOWN,
			/// <summary>
			/// 2
			/// </summary>
			DIBOR_BOTTOMUP
		}
	}

	namespace ATLImplementationDetails
	{
		[StructLayout(LayoutKind.Sequential, Size = 1)]
		[NativeCppClass]
		internal struct CImageStaticInitializer
		{
		}
	}
}

/* CAtlArray<tagIMAGEFILTERTYPE> */
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct ImageFilterBuffer
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct Wrapper
	{
	}
}

/* CAtlSafeAllocBuffer: a list of heap nodes */
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct SafeAllocaBuffer
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct CAtlSafeAllocBufferNode
	{
	}
}

namespace Gdiplus
{
	/// <summary>
	/// Ok is 0 and each later member is one more, so reordering or inserting a member shifts every
	/// native status code after it.
	/// </summary>
	internal enum Status
	{
		Ok = 0,
		/// <summary>
		/// 1: any non-zero value is a failure.
		/// </summary>
		GenericError,
		InvalidParameter,
		OutOfMemory,
		ObjectBusy,
		InsufficientBuffer,
		NotImplemented,
		/// <summary>
		/// 7: the underlying Win32 call failed.
		/// </summary>
		Win32Error,
		WrongState,
		Aborted,
		FileNotFound,
		ValueOverflow,
		AccessDenied,
		UnknownImageFormat,
		FontFamilyNotFound,
		FontStyleNotFound,
		NotTrueTypeFont,
		UnsupportedGdiplusVersion,
		/// <summary>
		/// 18, returned when GdiplusStartup has not been called.
		/// </summary>
		GdiplusNotInitialized,
		PropertyNotFound,
		/// <summary>
		/// 20, the highest value here.
		/// </summary>
		PropertyNotSupported
	}

	/// <summary>
	/// The Gp* types are flat-API handle targets, used only through pointers, so Size 1 is just the
	/// minimum a type can have.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct GpPath { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct GpStringFormat { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct GpBitmap { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct GpImage { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct GpGraphics { }
	/// <summary>
	/// The C++ wrapper classes from Graphics to GraphicsPath hold a native pointer and a
	/// last-status field, which fit in these 8 or 12 bytes on 32-bit.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct Graphics { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct Image { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct Bitmap { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct StringFormat { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct GraphicsPath { }
	/// <summary>
	/// Size, SizeF, Point and PointF are each two 4-byte values: two ints for the integer forms,
	/// two floats for the F forms.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct Size { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct SizeF { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct Point { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct PointF { }
	/// <summary>
	/// Four ints: X, Y, Width and Height. This differs from tagRECT, which stores the right and
	/// bottom edges.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct Rect { }
	/// <summary>
	/// Six 4-byte fields on 32-bit: width, height, stride, pixel format, Scan0 pointer and
	/// reserved.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)] [NativeCppClass] internal struct BitmapData { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct ColorPalette { }
	/// <summary>
	/// Version, debug callback pointer and two BOOL flags, 4 bytes each.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct GdiplusStartupInput { }
	/// <summary>
	/// Two function pointers, which GdiplusStartup fills in only when the background thread is
	/// suppressed.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GdiplusStartupOutput { }
}

namespace std
{
	/// <summary>
	/// Two pointers on 32-bit.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct exception_ptr { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct _Iterator_base12 { }
}

namespace Calibration
{
	/* one row of a calculation table: the measured value and three periods (4 doubles) */
	[StructLayout(LayoutKind.Sequential, Size = 32)] [NativeCppClass] internal struct RangeEntry { }
	/// <summary>
	/// A fixed 200-byte block; its size is in bytes, whatever character width is written into it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 200)] [NativeCppClass] internal struct ShortTextBuffer { }
	/// <summary>
	/// A fixed 2000-byte block, ten times ShortTextBuffer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 2000)] [NativeCppClass] internal struct LongTextBuffer { }
}

namespace d
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct Progress { }
}

namespace PlacementScopeF { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeG { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeH { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeI { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeJ { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeA { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeB { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeC { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeD { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
namespace PlacementScopeE { [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct __clr_placement_new_t { } }
