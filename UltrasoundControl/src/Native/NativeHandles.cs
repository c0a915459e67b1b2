/*
 * Native types that Module1 and its callers use only through pointers: the 4-byte cells that hold a
 * GCHandle to USImage, USImageGraphics, ImageEnhancement, USBProbeManager and AutoBladderVol, and the
 * Win32, CRT, MFC and ATL objects of the 32-bit program, each sized as there.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


/// <summary>
/// USProbeImage and the other 4-byte types without fields are opaque cells. Managed code never
/// reads a member; it only stores or passes a pointer. The Size alone makes sizeof and pointer
/// steps come out right, so p + 1 moves 4 bytes. A 4-byte cell equals IntPtr.Size only in a 32-bit
/// process.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct USProbeImage
{
}

/// <summary>
/// Same 4-byte shape as USProbeImage, but a distinct type, so a pointer to one cannot be passed
/// where the other is expected without a cast.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ImageHandle
{
}

/// <summary>
/// The types from here down to AutoBladderHandle all share this 4-byte shape, so only their type
/// names keep their pointers apart.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct MeasurementsGraphics
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct GraphicsHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ProbeImageEnhancement
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct EnhancementHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct USBProbeControlManager
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ProbeHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct AutoBladderVolIntf
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct AutoBladderHandle
{
}

/// <summary>
/// The Win32 handle targets HDC__ through HKEY__ are what handle types such as HDC point to. Code
/// holds only those pointers, and the handle value is the pointer itself.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HDC__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HBITMAP__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HBRUSH__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HKEY__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct WindowHandle
{
}

/// <summary>
/// 24 bytes are six 4-byte fields on 32-bit: a debug-info pointer, lock count, recursion count,
/// owner thread, semaphore and spin count. Windows requires an initialized critical section to stay
/// at one address, so an instance must not be copied or moved while in use.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
}

/// <summary>
/// 16 bytes are a 2-byte type tag, three 2-byte reserved words and an 8-byte value: 2 + 6 + 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct tagVARIANT
{
}

/// <summary>
/// 12 bytes are a length DWORD, a descriptor pointer and an inherit BOOL. Windows expects the
/// length field to hold 12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct _SECURITY_ATTRIBUTES
{
}

/// <summary>
/// 20 bytes are five 4-byte fields, ending with the event handle at offset 16.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct _OVERLAPPED
{
}

/// <summary>
/// 64 bytes are two DWORDs plus seven 8-byte counters: 8 + 56. GlobalMemoryStatusEx expects
/// dwLength set to 64 before the call.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct _MEMORYSTATUSEX
{
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct _SYSTEM_INFO
{
}

/// <summary>
/// Eight 2-byte WORDs: year, month, day of week, day, hour, minute, second, milliseconds.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _SYSTEMTIME
{
}

/// <summary>
/// 592 = 44 bytes of attributes, three FILETIMEs, size and reserved words, plus a 260-character and
/// a 14-character UTF-16 name: 44 + 520 + 28.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 592)]
[NativeCppClass]
internal struct _WIN32_FIND_DATAW
{
}

/// <summary>
/// 276 = five DWORDs (20 bytes) plus a 128-character UTF-16 service-pack string (256 bytes). The
/// size field must hold 276 before the version query.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 276)]
[NativeCppClass]
internal struct _OSVERSIONINFOW
{
}

[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct _stat64
{
}

/// <summary>
/// The CRT FILE object, handled only through pointers the CRT returns.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct _iobuf
{
}

/// <summary>
/// Unsigned 64-bit value, the same 8 bytes as _LARGE_INTEGER in NativeStructs.cs.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _ULARGE_INTEGER
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct __std_exception_data
{
}

/// <summary>
/// 28 bytes are hwnd, message, wParam, lParam and time at 4 bytes each, plus an 8-byte POINT.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct tagMSG
{
}

/// <summary>
/// One palette entry: blue, green, red and reserved bytes, in that order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct tagRGBQUAD
{
}

/// <summary>
/// 44 = a 40-byte BITMAPINFOHEADER plus one RGBQUAD. A 256-colour palette needs 40 + 4 × 256 = 1064
/// bytes, so a caller building one must allocate beyond this struct's size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct tagBITMAPINFO
{
}

/// <summary>
/// Four bytes: blend operation, flags, constant source alpha and alpha format.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct _BLENDFUNCTION
{
}

/// <summary>
/// The MFC types from CObject to CFileTimeSpan are opaque. Any instance allocated on the managed
/// side gets exactly its Size in bytes, so these sizes must match the native objects they are
/// passed to.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 84)]
[NativeCppClass]
internal struct CWnd
{
}

[StructLayout(LayoutKind.Sequential, Size = 208)]
[NativeCppClass]
internal struct CFrameWnd
{
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct CWinThread
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CException
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CGdiObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CFile
{
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct CFileFind
{
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct CFtpFileFind
{
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct CInternetSession
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct CFtpConnection
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CGopherLocator
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CDumpContext
{
}

[StructLayout(LayoutKind.Sequential, Size = 256)]
[NativeCppClass]
internal struct AFX_MODULE_STATE
{
}

[StructLayout(LayoutKind.Sequential, Size = 72)]
[NativeCppClass]
internal struct CArchive
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CTime
{
}

[StructLayout(LayoutKind.Sequential, Size = 288)]
[NativeCppClass]
internal struct CFileStatus
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CFileTimeSpan
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CRegKey
{
}

/// <summary>
/// Same 24 bytes as _RTL_CRITICAL_SECTION above, the section it wraps.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct CComCriticalSection
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CWin32Heap
{
}

/// <summary>
/// Same 16 bytes as tagVARIANT above.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CComVariant
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ComBstrString
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct CNilStringData
{
}

[StructLayout(LayoutKind.Sequential, Size = 68)]
[NativeCppClass]
internal struct CAtlBaseModule
{
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct _ATL_WIN_MODULE70
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CAtlStringMgr
{
}

/// <summary>
/// Size 1 is the smallest a C++ object can have, so this and the next type carry no data.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
[NativeCppClass]
internal struct CAtlStringMgrStaticInitializer
{
}

[StructLayout(LayoutKind.Sequential, Size = 1)]
[NativeCppClass]
internal struct CAtlReleaseManagedClassFactories
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct NativeWideString
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct WideStringHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct NarrowStringBuffer
{
}

/// <summary>
/// Unlike its 4-byte neighbours, this type occupies 260 bytes wherever one is placed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 260)]
[NativeCppClass]
internal struct StringBufferHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct WideStringBuffer
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CharBuffer
{
}

/// <summary>
/// No fields are declared, so any access is by byte offset from a pointer, and the 512-byte size
/// bounds those offsets to 0–511; tagPREFERENCES below does the same with 256.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 512)]
[NativeCppClass]
internal struct tagPROBESETTINGS
{
}

[StructLayout(LayoutKind.Sequential, Size = 256)]
[NativeCppClass]
internal struct tagPREFERENCES
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct kv
{
}

/// <summary>
/// CategoryHolder01 to CategoryHolder23 are 23 distinct 4-byte types with the same shape, told
/// apart only by name.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder01
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder02
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder03
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder04
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder05
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder06
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder07
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder08
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder09
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder10
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder11
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder12
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder13
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder14
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder15
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder16
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder17
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder18
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder19
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder20
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder21
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder22
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CategoryHolder23
{
}

/// <summary>
/// 16 bytes: a 4-byte, two 2-byte and eight 1-byte parts (4 + 2 + 2 + 8).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _GUID
{
}

/// <summary>
/// Only the vtable pointer; every COM call goes through it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct IUnknown
{
}

/// <summary>
/// Two pointers: one to the exception record and one to the context record.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CAtlTransactionManager
{
}
