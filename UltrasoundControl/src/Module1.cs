/*
 * Declares the native entry points that the probe-control program calls, all as static extern
 * members of one class. They cover Win32 kernel, GDI, GDI+, clipboard, MCI, WinINet and COM
 * functions, C runtime memory, string, file and exception routines, and MFC and ATL object methods
 * that take the object pointer as their first argument. They also cover the probe library's prb
 * functions for detection, depth, frequency, gain, voltage, colour-flow and scan control. Every
 * parameter is a raw pointer or integer, so each call sits in unsafe code, and buffer ownership
 * follows each native function's own contract. The class also keeps statics at fixed addresses:
 * four progress objects, the current probe and frame indexes, a scanning flag and an exit-callback
 * table.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ATL;

internal partial class Module1
{
#pragma warning disable CS0626
	/// <summary>
	/// EncodePointer and DecodePointer transform a pointer with a per-process secret value and undo
	/// it, so DecodePointer(EncodePointer(p)) yields p again. A stored encoded pointer must be
	/// decoded before it is dereferenced or called. The reliability contract lets both be called
	/// inside constrained execution regions, and SuppressUnmanagedCodeSecurity skips the per-call
	/// permission stack walk.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	public static extern unsafe void* DecodePointer(void* _Ptr);

	/// <summary>
	/// Inverse of DecodePointer. An encoded value only means something to DecodePointer in the same
	/// process, so encoded pointers are never written to disk or handed to another process.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* EncodePointer(void* _Ptr);

	/// <summary>
	/// Has no DllImport: MethodImplOptions.Unmanaged marks the body as native code in this module,
	/// and PreserveSig returns the native result as-is instead of turning failures into exceptions.
	/// It takes a critical section plus two 32-bit values. A section set up this way is then used
	/// with EnterCriticalSection and LeaveCriticalSection and torn down once with
	/// DeleteCriticalSection.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int InitCriticalSectionEx(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

	/// <summary>
	/// Takes and returns a pointer to an ATL COM module object. RegisterComModule and
	/// UnregisterComModule take the same pointer type, so all three act on one module object passed
	/// by address.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.CAtlComModule* CreateComModule(ATL.CAtlComModule* p0);

	/// <summary>
	/// Returns nothing, so success cannot be checked from the result; the module pointer must stay
	/// valid for as long as it is registered.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void RegisterComModule(ATL.CAtlComModule* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void UnregisterComModule(ATL.CAtlComModule* p0);

	/// <summary>
	/// With ThisCall, p0 is the string object the method acts on, held as an AtlObjectHandle. Here
	/// p1 is a null-terminated UTF-16 source. The return has the target's type, so the result can
	/// feed straight into another string call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* AssignString(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Takes only the object pointer and returns nothing. After it runs, the object is not used
	/// again as a string unless one of the AssignString or CopyString calls sets it up first.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseString(AtlObjectHandle* p0);

	/// <summary>
	/// sbyte* marks a narrow, byte-per-character source and char* a UTF-16 one. The CopyString
	/// overloads differ only in the kind of source they read.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* CopyString(AtlObjectHandle* p0, sbyte* p1);

	/// <summary>
	/// Copies from another string object rather than a raw character pointer, so both arguments are
	/// AtlObjectHandle pointers and both must point at set-up strings.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* CopyString(AtlObjectHandle* p0, AtlObjectHandle* p1);

	/// <summary>
	/// Overload with no source argument; only the target object pointer is passed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* CopyString(AtlObjectHandle* p0);

	/// <summary>
	/// Returns a pointer into the string object's own character storage. Writes through it must
	/// stay inside that storage. The names pair it with ReleaseStringBuffer, which is called after
	/// writing and before the object is used as a string again.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* GetStringBuffer(NativeWideString* p0);

	/// <summary>
	/// Counterpart of GetStringBuffer on the same NativeWideString pointer. Any char* obtained
	/// earlier from GetStringBuffer is not used after this call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseStringBuffer(NativeWideString* p0);

	/// <summary>
	/// Binds a NativeWideString to an ATL string manager (IAtlStringMgr), the interface through
	/// which ATL strings allocate, grow and free their storage; AfxGetStringManager is one source
	/// of such a manager.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeWideString* AttachStringManager(NativeWideString* p0, ATL.IAtlStringMgr* p1);

	/// <summary>
	/// Takes no arguments and returns the MFC-wide string manager, the same IAtlStringMgr type that
	/// AttachStringManager and CopyStringWithManager accept.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.IAtlStringMgr* AfxGetStringManager();

	/// <summary>
	/// Allocates p0 elements of p1 bytes each, zero-filled. It returns null on failure, including
	/// when p0 × p1 does not fit in the size type. The block comes from the C runtime heap and goes
	/// back through free, never HeapFree or LocalFree.
	/// </summary>
	internal unsafe static void* calloc(uint p0, uint p1)
	{
		byte* block = (byte*)Marshal.AllocHGlobal((IntPtr)((long)p0 * p1));
		for (long i = 0; i < (long)p0 * p1; i++)
		{
			block[i] = 0;
		}
		return block;
	}

	/// <summary>
	/// Resizes a calloc block to p1 × p2 bytes and zero-fills any bytes past the old size. On a
	/// null return the old block is still valid and still owned by the caller. Example: growing
	/// from 4 × 8 = 32 bytes to 6 × 8 = 48 bytes zeroes bytes 32 through 47.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _recalloc(void* p0, uint p1, uint p2);

	/// <summary>
	/// Shows an MFC message box and returns the ID of the button pressed. p0 is the UTF-16 text, p1
	/// the MB_ style flags and p2 a help context ID.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int AfxMessageBox(char* p0, uint p1, uint p2);

	/// <summary>
	/// Returns the default heap of the process. The system owns it, so it is used with HeapAlloc,
	/// HeapReAlloc, HeapSize and HeapFree but must never be passed to HeapDestroy.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GetProcessHeap();

	/// <summary>
	/// Fails while any window of that class still exists, so windows of the class are destroyed
	/// before this is called. p1 must be the same instance handle the class was registered with.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int UnregisterClassW(char* p0, HINSTANCE__* p1);

	/// <summary>
	/// Native to this module like InitCriticalSectionEx and with no DLL name. By name it is the
	/// release side of AllocateMemory, taking only the block pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeMemory(void* p0);

	/// <summary>
	/// Takes a 32-bit byte count, so a single request is capped at 4 GiB − 1 bytes. The result is a
	/// raw pointer with no type or length attached.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateMemory(uint p0);

	/// <summary>
	/// Clears the destination p0 first and then deep-copies p1 into it. A BSTR is duplicated and an
	/// interface pointer gets a new reference, so both variants must have been initialised with
	/// VariantInit beforehand.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	/// <summary>
	/// Copies p1 bytes from p0 into a new BSTR and adds a terminator; if p0 is null, the p1 bytes
	/// are left uninitialised. The BSTR records its byte length, which SysStringByteLen reads back.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

	/// <summary>
	/// Returns the byte length without the terminator. Example: a BSTR made from 6 bytes reports 6
	/// here even if one of those bytes is zero, and a null BSTR reports 0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint SysStringByteLen(char* p0);

	/// <summary>
	/// Native to this module; it takes the block pointer together with a 32-bit size.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeMemorySized(void* p0, uint p1);

	/// <summary>
	/// Sized delete. The size passed must equal the size the block was allocated with, because the
	/// allocator may rely on it instead of looking it up.
	/// </summary>
	internal unsafe static void delete(void* p0, uint p1)
	{
		Marshal.FreeHGlobal((IntPtr)p0);
	}

	/// <summary>
	/// Returns the size of a heap block in bytes, or (SIZE_T)-1, which reads here as 0xFFFFFFFF, on
	/// failure. A zero result therefore means a zero-byte block, not an error. The order is heap,
	/// flags, block, unlike HeapAlloc where the third argument is a size.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint HeapSize(void* p0, uint p1, void* p2);

	/// <summary>
	/// Arguments are heap, flags, block and new size. On failure it returns null and leaves the old
	/// block allocated, so writing the result over the only copy of the old pointer would leak that
	/// block.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* HeapReAlloc(void* p0, uint p1, void* p2, uint p3);

	/// <summary>
	/// The heap handle must be the one the block came from. The call returns nonzero on success and
	/// zero on failure, with the reason in the last-error code.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int HeapFree(void* p0, uint p1, void* p2);

	/// <summary>
	/// Arguments are heap, flags and byte count. It returns null on failure unless the flags ask
	/// for an exception instead.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* HeapAlloc(void* p0, uint p1, uint p2);

	/// <summary>
	/// Frees every block of the heap at once, so any pointer that came from that heap becomes
	/// invalid at this call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int HeapDestroy(void* p0);

	/// <summary>
	/// Must be called once per initialised section, and only when no thread owns it or is waiting
	/// on it; otherwise those threads act on freed state.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Reads the calling thread's last-error code. The imports here set SetLastError, so the
	/// runtime has already captured the code after each such call, and runtime work between calls
	/// can overwrite the thread value. Marshal.GetLastWin32Error is therefore the reliable way to
	/// read it.
	/// </summary>
	internal static uint GetLastError()
	{
		return (uint)Marshal.GetLastWin32Error();
	}

	/// <summary>
	/// Throws an MFC exception carrying the HRESULT p0 and never returns normally, so code placed
	/// after the call does not run.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowOleException(int p0);

	/// <summary>
	/// Raises MFC's out-of-memory exception and does not return to the caller.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowMemoryException();

	/// <summary>
	/// A null pointer is allowed and does nothing. Only blocks from malloc, calloc or _recalloc may
	/// be passed here.
	/// </summary>
	internal unsafe static void free(void* p0)
	{
		Marshal.FreeHGlobal((IntPtr)p0);
	}

	/// <summary>
	/// The @ escapes the C# keyword so the native allocator keeps the name new. Its blocks go back
	/// through one of the delete overloads, and the sized one needs the same byte count p0.
	/// </summary>
	internal unsafe static void* @new(uint p0)
	{
		return (void*)Marshal.AllocHGlobal((IntPtr)(long)p0);
	}

	/// <summary>
	/// p0 is the target string and p1 a UTF-16 source; this overload returns an int rather than the
	/// string pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int AppendString(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Same shape as the narrow AppendChars overload further down, but reads a UTF-16 source; it
	/// returns the target string pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* AppendChars(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Narrow-source overload of AssignString; p1 is read as a null-terminated byte string.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* AssignString(AtlObjectHandle* p0, sbyte* p1);

	/// <summary>
	/// UTF-16 source overload; it adds to the CopyString set that takes a narrow string, a string
	/// object, or no source.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* CopyString(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Returns the string's length as a signed 32-bit int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetStringLength(NativeWideString* p0);

	/// <summary>
	/// Parses leading decimal digits of a narrow string after optional whitespace and sign. Text
	/// with no digits gives 0, so the result cannot tell "0" apart from non-numeric input. Example:
	/// "42mm" yields 42.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int atoi(sbyte* p0);

	/// <summary>
	/// p0 is the file object; the call is made through it with ThisCall and returns nothing.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CloseFile(CFile* p0);

	/// <summary>
	/// Returns a CFile pointer of the same type as its argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CFile* DetachFile(CFile* p0);

	/// <summary>
	/// MarshalAs(U1) reads the native result as a one-byte bool. Default marshalling would read a
	/// four-byte Win32 BOOL and could pick up stray bytes, so every prb function returning bool
	/// carries this attribute.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool prbIsProbeImageEnhanced();

	/// <summary>
	/// Each successful call adds a reference to the module, and null is returned on failure with
	/// the reason in the last-error code. The returned handle is the module's base address in this
	/// process.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HINSTANCE__* LoadLibraryW(char* p0);

	/// <summary>
	/// p0 is the buffer length in characters, including the terminator. If the buffer is too small,
	/// the return is the size needed including the terminator; otherwise it is the count copied
	/// without it. Example: for C:\Data, 7 characters, a 4-character buffer gives 8 and a
	/// 260-character buffer gives 7.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint GetCurrentDirectoryW(uint p0, char* p1);

	/// <summary>
	/// For memory DCs made with CreateCompatibleDC. Objects selected into the DC are swapped back
	/// out with SelectObject first, so those objects can be deleted afterwards.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int DeleteDC(HDC__* p0);

	/// <summary>
	/// Takes the token that GdiplusStartup wrote. Every GDI+ object must be disposed before this
	/// call, because no Gdip function may be called after it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void GdiplusShutdown(uint p0);

	/// <summary>
	/// Writes a new, independent path to *p1; the clone and the original are released separately.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipClonePath(Gdiplus.GpPath* p0, Gdiplus.GpPath** p1);

	/// <summary>
	/// Like GdipClonePath: *p1 receives a separate string format object with its own lifetime.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipCloneStringFormat(Gdiplus.GpStringFormat* p0, Gdiplus.GpStringFormat** p1);

	/// <summary>
	/// Must be called by the thread that entered, once for every EnterCriticalSection. Sections are
	/// recursive, so a thread that entered twice must leave twice before another thread can get in.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Blocks until the section is free, then records the calling thread as owner; a thread that
	/// already owns it enters again at once.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Native to this module. Arguments are buffer, count in wide characters, format and a va_list
	/// passed as a byte pointer. If the output would exceed p1 characters, it writes p1 characters,
	/// returns -1 and does not terminate, so the caller reserves a slot and terminates the buffer.
	/// Example: 12 characters into p1 = 10 returns -1 with 10 written.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _vsnwprintf(char* p0, uint p1, char* p2, sbyte* p3);

	/// <summary>
	/// p0 is the source string, p1 is storage for the string the call produces and is what comes
	/// back, and p2 is an int count or position.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* ExtractSubstring(AtlObjectHandle* p0, AtlObjectHandle* p1, int p2);

	/// <summary>
	/// Same shape as ExtractSubstring: p1 receives the produced string and is returned.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* ExtractRange(AtlObjectHandle* p0, AtlObjectHandle* p1, int p2);

	/// <summary>
	/// Trims the start of p0, using p1 as a UTF-16 character set.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* TrimLeft(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Takes only the object pointer; no character set is passed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* TrimRight(AtlObjectHandle* p0);

	/// <summary>
	/// Changes the string in place through its object pointer and returns that pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* MakeUpper(AtlObjectHandle* p0);

	/// <summary>
	/// MarshalAs(U2) passes the char as one two-byte UTF-16 unit, so characters outside the Basic
	/// Multilingual Plane cannot be searched for with a single call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int FindCharIndex(AtlObjectHandle* p0, [MarshalAs(UnmanagedType.U2)] char p1);

	/// <summary>
	/// p1 is a UTF-16 string and p2 an int; this overload and the char overload lower down share
	/// the name and differ only in the type of p1.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int ReplaceText(AtlObjectHandle* p0, char* p1, int p2);

	/// <summary>
	/// p1 and p2 are both null-terminated UTF-16 strings and the result is an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int ReplaceAll(AtlObjectHandle* p0, char* p1, char* p2);

	/// <summary>
	/// p1 and p2 are a pair of signed ints applied to the string p0; the result is an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RemoveRange(AtlObjectHandle* p0, int p1, int p2);

	/// <summary>
	/// Appends the contents of a NativeWideString to an AtlObjectHandle string and returns the
	/// target.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* AppendBuffer(AtlObjectHandle* p0, NativeWideString* p1);

	/// <summary>
	/// Object-to-object overload of AssignString; both pointers must point at strings that are
	/// already set up.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* AssignString(AtlObjectHandle* p0, AtlObjectHandle* p1);

	/// <summary>
	/// Takes only the WideStringHandle pointer; the handle is not used as a string again unless
	/// AssignWide sets it up first.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DisposeWideString(WideStringHandle* p0);

	/// <summary>
	/// Sets a WideStringHandle from a UTF-16 source; a narrow-source overload with the same name
	/// appears further down.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern WideStringHandle* AssignWide(WideStringHandle* p0, char* p1);

	/// <summary>
	/// Returns a narrow byte pointer into the buffer object's own storage, not a copy.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* GetNarrowBuffer(NarrowStringBuffer* p0);

	/// <summary>
	/// Compares a string object with a UTF-16 string and returns an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CompareStrings(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Returns the IAtlStringMgr that the string object p0 allocates through.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.IAtlStringMgr* GetStringManager(AtlObjectHandle* p0);

	/// <summary>
	/// Sets up p0 from the narrow string p1 using the manager p2, so the new string allocates
	/// through that manager instead of a default one.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* CopyStringWithManager(AtlObjectHandle* p0, sbyte* p1, ATL.IAtlStringMgr* p2);

	/// <summary>
	/// Sets up p0 with only a manager, leaving the string's content to later calls.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* CopyStringWithManager(AtlObjectHandle* p0, ATL.IAtlStringMgr* p1);

	/// <summary>
	/// Cdecl, not ThisCall: the NativeWideString is an ordinary argument here. It is followed by
	/// two UTF-16 pointers, each paired with an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FormatBuffer(NativeWideString* p0, char* p1, int p2, char* p3, int p4);

	/// <summary>
	/// Takes a UTF-16 pointer and returns an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int MeasureString(char* p0);

	/// <summary>
	/// Returns 0 when no device is open under the name or alias given.
	/// </summary>
	[DllImport("winmm.dll", EntryPoint = "mciGetDeviceIDW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint mciGetDeviceIDW(char* p0);

	/// <summary>
	/// Arguments are command text, reply buffer, reply buffer length in characters and a
	/// notification window. It returns 0 on success; a nonzero code can be turned into text with
	/// mciGetErrorStringW.
	/// </summary>
	[DllImport("winmm.dll", EntryPoint = "mciSendStringW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint mciSendStringW(char* p0, char* p1, uint p2, WindowHandle* p3);

	/// <summary>
	/// Writes up to p2 characters of text for the MCI error code p0 into p1, and returns zero when
	/// the code is not recognised.
	/// </summary>
	[DllImport("winmm.dll", EntryPoint = "mciGetErrorStringW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int mciGetErrorStringW(uint p0, char* p1, uint p2);

	/// <summary>
	/// Arguments are device ID, message, flags and the address of a parameter block, which travels
	/// here in a 32-bit uint.
	/// </summary>
	[DllImport("winmm.dll", EntryPoint = "mciSendCommandW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint mciSendCommandW(uint p0, uint p1, uint p2, uint p3);

	/// <summary>
	/// Returns a pseudo-handle that means "this process" only inside this process; it does not need
	/// to be closed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GetCurrentProcess();

	/// <summary>
	/// The clipboard must be open, and is normally emptied first. The memory must come from
	/// GlobalAlloc with the moveable flag and be unlocked. After a successful call the system owns
	/// the handle, so the caller must not free it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* SetClipboardData(uint p0, void* p1);

	/// <summary>
	/// Returns 0 both when the lock count reaches zero and on error. The last-error code tells them
	/// apart: NO_ERROR means the block was simply unlocked.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GlobalUnlock(void* p0);

	/// <summary>
	/// Each call raises a lock count that GlobalUnlock lowers, and the returned pointer is valid
	/// only while the block is locked.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GlobalLock(void* p0);

	/// <summary>
	/// Requires an open clipboard; it frees the current contents and makes the window that opened
	/// the clipboard its owner.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int EmptyClipboard();

	/// <summary>
	/// p0 is the FTP finder. p1 is storage for the name string, which is also what comes back.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* GetFileName(CFtpFileFind* p0, AtlObjectHandle* p1);

	/// <summary>
	/// Advances or tests the finder and returns an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int HasNextFile(CFtpFileFind* p0);

	/// <summary>
	/// Writes into a UTF-16 buffer p1 of p2 characters.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetFileField(CFtpFileFind* p0, char* p1, uint p2);

	/// <summary>
	/// Ends the search on p0; the finder can be reused only after it is opened again.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CloseFileFind(CFtpFileFind* p0);

	/// <summary>
	/// Ties the finder p0 to the connection p1 with a 32-bit value p2. The connection must stay
	/// open as long as the finder is used.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CFtpFileFind* OpenFtpFileFind(CFtpFileFind* p0, CFtpConnection* p1, uint p2);

	/// <summary>
	/// p0 is the session. It takes three UTF-16 strings, a 16-bit port (0 to 65535) and an int
	/// flag, and returns a connection pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CFtpConnection* ConnectFtpSession(CInternetSession* p0, char* p1, char* p2, char* p3, ushort p4, int p5);

	/// <summary>
	/// Closes the session p0 through ThisCall; connections made from it do not outlive it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CloseInternetSession(CInternetSession* p0);

	/// <summary>
	/// Sets up the session object p0 from a UTF-16 string, two 32-bit values, two more UTF-16
	/// strings and a final 32-bit value, then returns p0's type.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CInternetSession* OpenInternetSession(CInternetSession* p0, char* p1, uint p2, uint p3, char* p4, char* p5, uint p6);

	/// <summary>
	/// The returned string belongs to the process; it must not be freed or modified.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* GetCommandLineW();

	/// <summary>
	/// Arguments are instance, previous instance, command line and show state. It returns nonzero
	/// on success, and other MFC calls depend on it having succeeded.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int AfxWinInit(HINSTANCE__* p0, HINSTANCE__* p1, char* p2, int p3);

	/// <summary>
	/// Closing a session or connection handle also invalidates the handles opened under it, so file
	/// and find handles are closed first.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int InternetCloseHandle(void* p0);

	/// <summary>
	/// Success with *p3 equal to 0 marks end of file, so a read loop stops on that and not on a
	/// short read. Example: a 10,000-byte file read in 4,096-byte chunks returns 4,096, 4,096,
	/// 1,808 and then 0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int InternetReadFile(void* p0, void* p1, uint p2, uint* p3);

	/// <summary>
	/// Arguments are connection, remote name, access, flags and context. While a handle from this
	/// is open, the same connection cannot start another FTP operation, so it is closed before the
	/// next one.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* FtpOpenFileW(void* p0, char* p1, uint p2, uint p3, uint p4);

	/// <summary>
	/// Only one find can run per connection at a time. A null result with ERROR_NO_MORE_FILES means
	/// the listing is empty, not that the call failed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* FtpFindFirstFileW(void* p0, char* p1, _WIN32_FIND_DATAW* p2, uint p3, uint p4);

	/// <summary>
	/// Arguments are session, server, 16-bit port, user, password, service, flags and context. The
	/// handle it returns is closed with InternetCloseHandle.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* InternetConnectW(void* p0, char* p1, ushort p2, char* p3, char* p4, uint p5, uint p6, uint p7);

	/// <summary>
	/// Opens the root WinINet handle that connection handles hang from. p1 selects the proxy mode,
	/// and p2 and p3 are the proxy and bypass lists.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* InternetOpenW(char* p0, uint p1, char* p2, char* p3, uint p4);

	/// <summary>
	/// Becomes nonzero only after a read has already tried to pass the end, so a loop that tests it
	/// before fread still does one final short read.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int feof(_iobuf* p0);

	/// <summary>
	/// Ends the process with exit code p0 and never returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ExitProcess(uint p0);

	/// <summary>
	/// Counts UTF-16 units without the terminator; a null pointer gives 0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lstrlenW(char* p0);

	/// <summary>
	/// p0 is the local file finder; the name is written into the UTF-16 buffer p1 of p2 characters.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetFileFindName(CFileFind* p0, char* p1, uint p2);

	/// <summary>
	/// Ends the search held by p0 through ThisCall.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CloseFileFinder(CFileFind* p0);

	/// <summary>
	/// Returns a CFileFind pointer of the same type as its argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CFileFind* DetachFileFinder(CFileFind* p0);

	/// <summary>
	/// The structure's size field must be set to the structure's own size before the call;
	/// otherwise the call fails.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetVersionExW(_OSVERSIONINFOW* p0);

	/// <summary>
	/// Fills a SYSTEMTIME with local date and time down to milliseconds and has no failure result.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void GetLocalTime(_SYSTEMTIME* p0);

	/// <summary>
	/// Applies only to later StretchBlt calls on that DC. It returns the previous mode, or 0 on
	/// failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SetStretchBltMode(HDC__* p0, int p1);

	/// <summary>
	/// Colours are COLORREF values laid out as 0x00BBGGRR. The call returns the previous background
	/// colour, or CLR_INVALID on failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint SetBkColor(HDC__* p0, uint p1);

	/// <summary>
	/// Takes an int selecting the probe and returns an int depth limit; prbGetProbeMinDepth has the
	/// same shape for the lower limit.
	/// </summary>
	internal unsafe static int prbGetProbeMaxDepth(int p0)
	{
		return GetProbeLibrary().GetProbeMaxDepth(p0);
	}

	/// <summary>
	/// Reads the current depth setting; prbSetDepth is the matching setter.
	/// </summary>
	internal unsafe static int prbGetDepth()
	{
		return GetProbeLibrary().GetDepth();
	}

	/// <summary>
	/// Returns nonzero when the path exists, whether it is a file or a directory.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int PathFileExistsW(char* p0);

	/// <summary>
	/// Returns 0 and sets *p0 on success. On failure it returns an errno value and sets *p0 to
	/// null. Files opened this way are not shared with other opens, unlike _wfopen.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _wfopen_s(_iobuf** p0, char* p1, char* p2);

	/// <summary>
	/// Takes an int index and returns that frequency as a float.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern float prbGetProbeFrequencyValue(int p0);

	/// <summary>
	/// Returns the number of whole elements written, so fewer than p2 means an error. Example:
	/// writing 100 elements of 4 bytes that stops after 250 bytes returns 62.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint fwrite(void* p0, uint p1, uint p2, _iobuf* p3);

	/// <summary>
	/// The byte parameter limits the value to 0 through 255. prbGetHighVoltage is the matching
	/// getter.
	/// </summary>
	internal unsafe static void prbSetHighVoltage(byte p0)
	{
		GetProbeLibrary().SetHighVoltage(p0);
	}

	/// <summary>
	/// Takes and returns a float. prbGetProbeFrequencyIndex takes a float of the same kind, so a
	/// rounded value can be passed on to it.
	/// </summary>
	internal unsafe static float prbRoundProbeFrequencyValue(float p0)
	{
		return GetProbeLibrary().RoundProbeFrequencyValue(p0);
	}

	/// <summary>
	/// Returns whole elements read. A short count means end of file or an error, and feof and the
	/// stream's error flag tell which.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint fread(void* p0, uint p1, uint p2, _iobuf* p3);

	/// <summary>
	/// Flushes and releases the stream; the pointer is invalid afterwards even if this returns
	/// nonzero.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int fclose(_iobuf* p0);

	/// <summary>
	/// Returns a 32-bit offset, so a position past 2 GiB − 1 gives -1. After fseek(f, 0, SEEK_END),
	/// the value is the file size in bytes.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int ftell(_iobuf* p0);

	/// <summary>
	/// p2 is SEEK_SET (0), SEEK_CUR (1) or SEEK_END (2). A successful seek clears the end-of-file
	/// flag that feof reports.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int fseek(_iobuf* p0, int p1, int p2);

	/// <summary>
	/// Returns null on failure, with errno set. Unlike _wfopen_s, the file stays open to other
	/// readers and writers.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern _iobuf* _wfopen(char* p0, char* p1);

	/// <summary>
	/// Elapsed seconds equal (end − start) divided by QueryPerformanceFrequency. Example: a
	/// difference of 3,000,000 counts at 10,000,000 counts per second is 0.3 s, or 300 ms.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int QueryPerformanceCounter(_LARGE_INTEGER* p0);

	/// <summary>
	/// The frequency is fixed at boot, so it can be read once and reused for every interval.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int QueryPerformanceFrequency(_LARGE_INTEGER* p0);

	/// <summary>
	/// Rows in p9 are padded to 4-byte multiples: stride = ((width × bitsPerPixel + 31) / 32) × 4.
	/// Example: 250 pixels at 8 bits per pixel give 252-byte rows. A positive height in the header
	/// means the rows are stored bottom-up.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SetDIBitsToDevice(HDC__* p0, int p1, int p2, uint p3, uint p4, int p5, int p6, uint p7, uint p8, void* p9, tagBITMAPINFO* p10, uint p11);

	/// <summary>
	/// Returns the attached-probe count as an int; it takes no probe index.
	/// </summary>
	internal unsafe static int prbGetNumberAttachedProbes()
	{
		return GetProbeLibrary().GetNumberAttachedProbes();
	}

	/// <summary>
	/// Returns a one-byte bool, marshalled as described at prbIsProbeImageEnhanced.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbEnableHighVoltage()
	{
		return GetProbeLibrary().EnableHighVoltage();
	}

	/// <summary>
	/// Returns a one-byte bool, like prbEnableHighVoltage.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbDisableHighVoltage()
	{
		return GetProbeLibrary().DisableHighVoltage();
	}

	/// <summary>
	/// p0 selects the sound type; the call returns nonzero on success.
	/// </summary>
	internal unsafe static int MessageBeep(uint p0)
	{
		Console.Beep();
		return 1;
	}

	/// <summary>
	/// p1 receives the bytes free to this user, p2 the total size and p3 all free bytes. p1
	/// respects per-user quotas, so it can be smaller than p3. p0 can be any directory on the
	/// volume.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetDiskFreeSpaceExW(char* p0, _ULARGE_INTEGER* p1, _ULARGE_INTEGER* p2, _ULARGE_INTEGER* p3);

	/// <summary>
	/// Takes a narrow path. It returns 0 on success, or -1 with errno set, for example when the
	/// path does not exist.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _stat64(sbyte* p0, _stat64* p1);

	/// <summary>
	/// Takes a signed int; prbSetOverallGainRange takes two ints of the same kind.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbSetOverallGain(int p0);

	/// <summary>
	/// Gives up the clipboard opened with OpenClipboard so other windows can open it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CloseClipboard();

	/// <summary>
	/// The returned handle belongs to the clipboard. It is locked to read, unlocked afterwards and
	/// never freed, and the data is copied out before CloseClipboard.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GetClipboardData(uint p0);

	/// <summary>
	/// p0 is an SM_ index. The result is in pixels for size metrics and 0 when the index is
	/// unknown.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetSystemMetrics(int p0);

	/// <summary>
	/// Wide-character form of atoi, with the same rule that non-numeric text yields 0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _wtoi(char* p0);

	/// <summary>
	/// The allocation granularity it reports is the unit that MapViewOfFile offsets must be
	/// multiples of.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void GetSystemInfo(_SYSTEM_INFO* p0);

	/// <summary>
	/// Takes the locator object pointer and returns nothing.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyGopherLocator(CGopherLocator* p0);

	/// <summary>
	/// Works only while a DIB section of 8 or fewer bits per pixel is selected into p0, and returns
	/// the number of entries set. Example: an 8-bit section has 256 entries, so start 0 with count
	/// 256 replaces the whole table, for instance with a grey ramp where entry i is (i, i, i).
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint SetDIBColorTable(HDC__* p0, uint p1, uint p2, tagRGBQUAD* p3);

	/// <summary>
	/// Same argument order as SetDIBColorTable. It fills p3 and returns the number of entries read,
	/// or 0 on failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint GetDIBColorTable(HDC__* p0, uint p1, uint p2, tagRGBQUAD* p3);

	/// <summary>
	/// Fails on an object still selected into a DC. Stock objects from GetStockObject do not need
	/// to be deleted.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int DeleteObject(void* p0);

	/// <summary>
	/// Arguments are DC, bitmap info, colour usage, a pointer that receives the bits, a section
	/// handle and an offset. *p3 points at pixel memory owned by the returned bitmap and stays
	/// valid until DeleteObject on it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HBITMAP__* CreateDIBSection(HDC__* p0, tagBITMAPINFO* p1, uint p2, void** p3, void* p4, uint p5);

	/// <summary>
	/// Must return Ok before any other Gdip call. The token written to *p0 is kept for
	/// GdiplusShutdown.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdiplusStartup(uint* p0, Gdiplus.GdiplusStartupInput* p1, Gdiplus.GdiplusStartupOutput* p2);

	/// <summary>
	/// Every successful lock needs exactly one unlock with the same BitmapData before the bitmap is
	/// drawn, cloned or disposed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipBitmapUnlockBits(Gdiplus.GpBitmap* p0, Gdiplus.BitmapData* p1);

	/// <summary>
	/// Arguments are bitmap, rectangle, lock mode, pixel format and output data. Stride can be
	/// negative for bottom-up layouts, so row y starts at Scan0 + y × Stride.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipBitmapLockBits(Gdiplus.GpBitmap* p0, Gdiplus.Rect* p1, uint p2, int p3, Gdiplus.BitmapData* p4);

	/// <summary>
	/// Arguments are width, height, stride, format, pixel memory and output. The stride must be a
	/// multiple of 4. When p4 is non-null, GDI+ uses that memory without copying, so it must
	/// outlive the bitmap. Example: 250 pixels at 3 bytes each need a 752-byte stride, not 750.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipCreateBitmapFromScan0(int p0, int p1, int p2, int p3, byte* p4, Gdiplus.GpBitmap** p5);

	/// <summary>
	/// GDI+ keeps the file locked until the bitmap is disposed, so the same file cannot be
	/// overwritten or deleted while the image lives.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipCreateBitmapFromFile(char* p0, Gdiplus.GpBitmap** p1);

	/// <summary>
	/// Same as GdipCreateBitmapFromFile, but applies colour management using profile data stored in
	/// the file.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipCreateBitmapFromFileICM(char* p0, Gdiplus.GpBitmap** p1);

	/// <summary>
	/// p2 must be the byte count from GdipGetImagePaletteSize. ColorPalette has a variable-length
	/// entry array, so the buffer is allocated at that size, not sizeof(ColorPalette).
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipGetImagePalette(Gdiplus.GpImage* p0, Gdiplus.ColorPalette* p1, int p2);

	/// <summary>
	/// Called first to size the buffer for GdipGetImagePalette.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipGetImagePaletteSize(Gdiplus.GpImage* p0, int* p1);

	/// <summary>
	/// Writes the PixelFormat value to *p1. Indexed formats are among those
	/// GdipGetImageGraphicsContext refuses.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipGetImagePixelFormat(Gdiplus.GpImage* p0, int* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipGetImageHeight(Gdiplus.GpImage* p0, uint* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipGetImageWidth(Gdiplus.GpImage* p0, uint* p1);

	/// <summary>
	/// The clone has its own lifetime, so original and clone are each disposed with
	/// GdipDisposeImage.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipCloneImage(Gdiplus.GpImage* p0, Gdiplus.GpImage** p1);

	/// <summary>
	/// Draws at the image's physical size, which scales by screen DPI divided by image DPI. A
	/// bitmap whose DPI differs from the screen's therefore does not draw pixel for pixel.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipDrawImageI(Gdiplus.GpGraphics* p0, Gdiplus.GpImage* p1, int p2, int p3);

	/// <summary>
	/// Deletes a graphics object before the image it was made from is disposed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipDeleteGraphics(Gdiplus.GpGraphics* p0);

	/// <summary>
	/// Fails for indexed pixel formats, so 8-bit palette bitmaps cannot be drawn into through a
	/// graphics context.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipGetImageGraphicsContext(Gdiplus.GpImage* p0, Gdiplus.GpGraphics** p1);

	/// <summary>
	/// Frees the image; a file-backed bitmap releases its file lock here.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Gdiplus.Status GdipDisposeImage(Gdiplus.GpImage* p0);

	/// <summary>
	/// Memory from GdipAlloc goes back only through GdipFree, not free or delete.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GdipAlloc(uint p0);

	/// <summary>
	/// Releases a block from GdipAlloc.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void GdipFree(void* p0);

	/// <summary>
	/// p10 is a COLORREF colour key: source pixels of exactly that colour are not copied. The
	/// source and destination rectangles may differ in size, in which case the image is stretched.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int TransparentBlt(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, int p8, int p9, uint p10);

	/// <summary>
	/// _BLENDFUNCTION is passed by value. With per-pixel alpha the source must be 32 bits per pixel
	/// with premultiplied colours. Example: SourceConstantAlpha 128 gives about a 50% blend.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int AlphaBlend(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, int p8, int p9, _BLENDFUNCTION p10);

	/// <summary>
	/// Fails while another window has the clipboard open. A null window ties it to the current
	/// task, but EmptyClipboard then leaves it without an owner.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int OpenClipboard(WindowHandle* p0);

	/// <summary>
	/// A null window returns a DC for the whole screen. A DC obtained this way is not passed to
	/// DeleteDC.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HDC__* GetDC(WindowHandle* p0);

	/// <summary>
	/// Scales source p6..p9 to destination p1..p4. The filter is the DC's stretch mode, set with
	/// SetStretchBltMode.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StretchBlt(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, int p8, int p9, uint p10);

	/// <summary>
	/// p8 is the raster operation applied pixel by pixel; the copy is one-to-one with no scaling.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int BitBlt(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, uint p8);

	/// <summary>
	/// Paints the left and top edges but not the right and bottom. Example: the rectangle (0, 0,
	/// 10, 10) fills rows and columns 0 to 9, 100 pixels.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int FillRect(HDC__* p0, tagRECT* p1, HBRUSH__* p2);

	/// <summary>
	/// Returns the object previously selected. It is put back before the DC is deleted, so the
	/// selected object can be released.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* SelectObject(HDC__* p0, void* p1);

	/// <summary>
	/// A new memory DC starts with a 1×1 monochrome bitmap; a real bitmap must be selected into it
	/// before drawing produces colour.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HDC__* CreateCompatibleDC(HDC__* p0);

	/// <summary>
	/// Passing the screen or window DC gives a colour bitmap; passing a fresh memory DC gives
	/// monochrome.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HBITMAP__* CreateCompatibleBitmap(HDC__* p0, int p1, int p2);

	/// <summary>
	/// Takes a COLORREF laid out as 0x00BBGGRR, so pure red is 0x000000FF. The brush is released
	/// with DeleteObject.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HBRUSH__* CreateSolidBrush(uint p0);

	/// <summary>
	/// ThisCall on a GDI wrapper object with a raw GDI handle; returns an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SelectGdiObject(CGdiObject* p0, void* p1);

	/// <summary>
	/// Stock objects belong to the system, and deleting them is neither needed nor effective.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GetStockObject(int p0);

	/// <summary>
	/// Called through the wrapper object p0; returns an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int DeleteGdiObject(CGdiObject* p0);

	/// <summary>
	/// Returns the MFC thread object for the calling thread.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CWinThread* AfxGetThread();

	/// <summary>
	/// Arguments are message, window filter, minimum and maximum message and a remove flag. It
	/// returns at once, nonzero only when a message was waiting, and does not block like
	/// GetMessage.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int PeekMessageW(tagMSG* p0, WindowHandle* p1, uint p2, uint p3, uint p4);

	/// <summary>
	/// Returns MFC's per-module state block for the current module.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AFX_MODULE_STATE* AfxGetModuleState();

	/// <summary>
	/// Unsized delete; it takes only the pointer, unlike the two-argument overload above.
	/// </summary>
	internal unsafe static void delete(void* p0)
	{
		Marshal.FreeHGlobal((IntPtr)p0);
	}

	/// <summary>
	/// MFC exceptions caught by pointer are freed through this, called on the exception object.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteException(CException* p0);

	/// <summary>
	/// These __Cxx routines are C runtime exception-handling helpers. Register and unregister are
	/// called as a pair around the handling of one exception object.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	/// <summary>
	/// Returns the size, as an int, that the runtime uses for one exception record.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxQueryExceptionSize();

	/// <summary>
	/// Returns nonzero when the exception record p0 is being rethrown, not thrown for the first
	/// time.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxDetectRethrow(void* p0);

	/// <summary>
	/// Registers an exception object p0 with storage p1; a nonzero result must be matched by
	/// __CxxUnregisterExceptionObject.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	/// <summary>
	/// Tests a thrown exception against a handler's type and returns an exception-filter
	/// disposition as an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// Returns the size in bytes of a LocalAlloc block, which can be larger than was requested.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint LocalSize(void* p0);

	/// <summary>
	/// Adds no reference, unlike LoadLibraryW. A null name returns the handle of the executable.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HINSTANCE__* GetModuleHandleW(char* p0);

	/// <summary>
	/// p1 is the destination size in characters, not bytes. If the source does not fit, p0[0] is
	/// set to 0, a nonzero error is returned and the invalid-parameter handler runs.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int wcscpy_s(char* p0, uint p1, char* p2);

	/// <summary>
	/// After a stack overflow has been handled the guard page is gone; this puts it back and
	/// returns 0 on failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _resetstkoflw();

	/// <summary>
	/// For clipboard use p0 must include the moveable flag. Memory with that flag is reached only
	/// through GlobalLock.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GlobalAlloc(uint p0, uint p1);

	/// <summary>
	/// Returns null on success and the same handle on failure, the reverse of most free functions.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LocalFree(void* p0);

	/// <summary>
	/// Arguments are flags and byte count; blocks go back through LocalFree.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LocalAlloc(uint p0, uint p1);

	/// <summary>
	/// Returns null on failure. The block is uninitialised, unlike calloc, and goes back through
	/// free.
	/// </summary>
	internal unsafe static void* malloc(uint p0)
	{
		return (void*)Marshal.AllocHGlobal((IntPtr)(long)p0);
	}

	/// <summary>
	/// Raises MFC's invalid-argument exception and does not return.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowInvalidArgException();

	/// <summary>
	/// Arguments are owner window, text, caption and MB_ flags. It returns the ID of the button
	/// pressed, or 0 on failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int MessageBoxW(WindowHandle* p0, char* p1, char* p2, uint p3);

	/// <summary>
	/// Sends synchronously and waits for the window procedure to return. The message parameters
	/// travel as a 32-bit uint and a 32-bit int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SendMessageW(WindowHandle* p0, uint p1, uint p2, int p3);

	/// <summary>
	/// With a null buffer p2 it returns the byte size needed. Otherwise it fills up to p1 bytes
	/// describing the GDI object.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetObjectW(void* p0, int p1, void* p2);

	/// <summary>
	/// p2 nonzero makes the copy fail if the destination already exists; zero overwrites it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CopyFileW(char* p0, char* p1, int p2);

	/// <summary>
	/// The last argument is a va_list given as a pointer. When the allocate-buffer flag is set, p4
	/// receives a LocalAlloc pointer that is released with LocalFree.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint FormatMessageW(uint p0, void* p1, uint p2, uint p3, char* p4, uint p5, sbyte** p6);

	/// <summary>
	/// Unlike memcpy, this copies correctly when the two regions overlap.
	/// </summary>
	internal unsafe static void* memmove(void* p0, void* p1, uint p2)
	{
		Buffer.MemoryCopy(p1, p0, p2, p2);
		return p0;
	}

	/// <summary>
	/// Runs the C runtime invalid-parameter handler, which by default ends the process.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _invalid_parameter_noinfo();

	/// <summary>
	/// Returns the address of the calling thread's errno, so each thread sees its own value.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int* _errno();

	/// <summary>
	/// p1 must hold at least MAX_PATH (260) characters. p3 selects the folder by CSIDL value, and a
	/// nonzero p4 creates it if it does not exist.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SHGetSpecialFolderPathW(WindowHandle* p0, char* p1, int p2, int p3);

	/// <summary>
	/// If the buffer is too small the path is truncated, the return equals p2 and the last error is
	/// ERROR_INSUFFICIENT_BUFFER; a full-length result therefore means the path may be cut off.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);

	/// <summary>
	/// Creates only the last path component, so every parent must already exist. It fails with
	/// ERROR_ALREADY_EXISTS if the directory is already there.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CreateDirectoryW(char* p0, _SECURITY_ATTRIBUTES* p1);

	/// <summary>
	/// Takes two ints and a 32-bit unsigned value and returns nothing.
	/// </summary>
	internal unsafe static void prbUpdateCFMProfile(int p0, int p1, uint p2)
	{
		GetProbeLibrary().UpdateCFMProfile(p0, p1, p2);
	}

	/// <summary>
	/// Returns an int pointer into the probe library's memory; the signature gives no element
	/// count.
	/// </summary>
	internal unsafe static int* prbGetPRF()
	{
		return GetProbeLibrary().GetPRF();
	}

	/// <summary>
	/// Returns a byte, 0 through 255, alongside prbGetHighVoltage, which has the same return type.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern byte prbGetProbeHighVoltage();

	/// <summary>
	/// Takes a narrow string and returns a one-byte bool.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool prbValidateProbeName(sbyte* p0);

	/// <summary>
	/// Arguments are converted count, destination, destination size, source and maximum count. The
	/// converted count includes the terminator. Example: L"ABC" reports 4.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int wcstombs_s(uint* p0, sbyte* p1, uint p2, char* p3, uint p4);

	/// <summary>
	/// The prb getters that take a single sbyte* write a narrow string into a caller-supplied
	/// buffer. No length is passed, so the buffer must be large enough for whatever the library
	/// writes.
	/// </summary>
	internal unsafe static void prbGetProbeVersion(sbyte* p0)
	{
		GetProbeLibrary().GetProbeVersion(p0);
	}

	/// <summary>
	/// Writes into the caller's narrow buffer p0, as prbGetProbeVersion does.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbGet3D_ID(sbyte* p0);

	/// <summary>
	/// Writes into the caller's narrow buffer p0; no size is passed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbGetFilterID(sbyte* p0);

	/// <summary>
	/// Writes into the caller's narrow buffer p0; no size is passed.
	/// </summary>
	internal unsafe static void prbGetProbeSerialNumber(sbyte* p0)
	{
		GetProbeLibrary().GetProbeSerialNumber(p0);
	}

	/// <summary>
	/// Writes into the caller's narrow buffer p0; no size is passed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbGetOEM_ID(sbyte* p0);

	/// <summary>
	/// Takes an int that selects the probe and writes its name into the narrow buffer p1, with no
	/// size passed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbGetProbeNameByID(int p0, sbyte* p1);

	/// <summary>
	/// Returns a float pointer into library memory for the probe selected by p0; the signature
	/// gives no element count.
	/// </summary>
	internal unsafe static float* prbGetProbeFrequencies(int p0)
	{
		return GetProbeLibrary().GetProbeFrequencies(p0);
	}

	/// <summary>
	/// Takes a float frequency and a byte and returns a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbSetProbeFrequency(float p0, byte p1)
	{
		return GetProbeLibrary().SetProbeFrequency(p0, p1);
	}

	/// <summary>
	/// Takes an int depth; prbGetDepth reads back the value in effect.
	/// </summary>
	internal unsafe static void prbSetDepth(int p0)
	{
		GetProbeLibrary().SetDepth(p0);
	}

	/// <summary>
	/// Index form of prbSetProbeFrequency: an int index plus a byte, returning a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbSetProbeFrequencyByIndex(int p0, byte p1)
	{
		return GetProbeLibrary().SetProbeFrequencyByIndex(p0, p1);
	}

	/// <summary>
	/// Returns an int pointer into library memory for the probe selected by p0; the signature gives
	/// no element count.
	/// </summary>
	internal unsafe static int* prbGetProbeFocalPoints(int p0)
	{
		return GetProbeLibrary().GetProbeFocalPoints(p0);
	}

	/// <summary>
	/// Same shape as prbGetProbeNameByID: an int selector and a narrow output buffer with no size.
	/// </summary>
	internal unsafe static void prbGetProbeName(int p0, sbyte* p1)
	{
		GetProbeLibrary().GetProbeName(p0, p1);
	}

	/// <summary>
	/// Writes into the caller's narrow buffer p0; no size is passed.
	/// </summary>
	internal unsafe static void prbGetDLLVersion(sbyte* p0)
	{
		GetProbeLibrary().GetDLLVersion(p0);
	}

	/// <summary>
	/// Takes three ints in one call and returns nothing.
	/// </summary>
	internal unsafe static void prbSetGains(int p0, int p1, int p2)
	{
		GetProbeLibrary().SetGains(p0, p1, p2);
	}

	/// <summary>
	/// Takes an sbyte, so the value is limited to −128 through 127.
	/// </summary>
	internal unsafe static void prbSetDigitalGain(sbyte p0)
	{
		GetProbeLibrary().SetDigitalGain((byte)p0);
	}

	/// <summary>
	/// Returns an int, read alongside prbEnableCompound, which switches the feature on or off.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int prbGetProbeCompoundAngle();

	/// <summary>
	/// Takes one int and returns nothing.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbSetAPRF(int p0);

	/// <summary>
	/// Takes a byte, 0 through 255, and returns nothing.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbSetDynamicFilter(byte p0);

	/// <summary>
	/// Takes an int and returns nothing.
	/// </summary>
	internal unsafe static void prbFindProbe(int p0)
	{
		GetProbeLibrary().FindProbe(p0);
	}

	/// <summary>
	/// Returns an int; prbGetNumberAttachedProbes also returns an int and takes no index.
	/// </summary>
	internal unsafe static int prbCheckProbesConnected()
	{
		return GetProbeLibrary().CheckProbesConnected();
	}

	/// <summary>
	/// Returns a float and takes no index.
	/// </summary>
	internal unsafe static float prbGetArrayProbeRadius()
	{
		return GetProbeLibrary().GetArrayProbeRadius();
	}

	/// <summary>
	/// Returns a 16-bit ID for the probe selected by p0.
	/// </summary>
	internal unsafe static short prbGetProbeID(int p0)
	{
		return GetProbeLibrary().GetProbeID(p0);
	}

	/// <summary>
	/// Takes no arguments and returns a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbFindIntersonDevice()
	{
		return GetProbeLibrary().FindIntersonDevice();
	}

	/// <summary>
	/// Returns a one-byte bool; each call gives the state at that moment.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbProbeButtonPressed()
	{
		return GetProbeLibrary().ProbeButtonPressed();
	}

	/// <summary>
	/// Takes a float frequency and returns an int index of the kind prbSetProbeFrequencyByIndex
	/// accepts.
	/// </summary>
	internal unsafe static int prbGetProbeFrequencyIndex(float p0)
	{
		return GetProbeLibrary().GetProbeFrequencyIndex(p0);
	}

	/// <summary>
	/// Milliseconds since boot in a 32-bit value that wraps after about 49.7 days. Unsigned
	/// subtraction still gives the right interval across one wrap. Example: start 4294967000 and
	/// end 200 give 496.
	/// </summary>
	internal unsafe static uint GetTickCount()
	{
		return (uint)Environment.TickCount;
	}

	/// <summary>
	/// Returns a byte; prbSetCFMVoltage is the matching setter.
	/// </summary>
	internal unsafe static byte prbGetCFMVoltage()
	{
		return GetProbeLibrary().GetCFMVoltage();
	}

	/// <summary>
	/// Returns a byte; prbSetHighVoltage is the matching setter.
	/// </summary>
	internal unsafe static byte prbGetHighVoltage()
	{
		return GetProbeLibrary().GetHighVoltage();
	}

	/// <summary>
	/// Returns a byte, so values range from 0 to 255.
	/// </summary>
	internal unsafe static byte prbGetMaxCFMGain()
	{
		return GetProbeLibrary().GetMaxCFMGain();
	}

	/// <summary>
	/// Takes a byte; prbGetMaxCFMGain and prbGetDefaultCFMGain return bytes of the same kind.
	/// </summary>
	internal unsafe static void prbSetCFMGain(byte p0)
	{
		GetProbeLibrary().SetCFMGain(p0);
	}

	/// <summary>
	/// Writes into the caller's narrow buffer p0; no size is passed.
	/// </summary>
	internal unsafe static void prbGetProbeDLLVersion(sbyte* p0)
	{
		GetProbeLibrary().GetProbeDLLVersion(p0);
	}

	/// <summary>
	/// Same shape as prbGetProbeMaxDepth: an int probe selector and an int result.
	/// </summary>
	internal unsafe static int prbGetProbeMinDepth(int p0)
	{
		return GetProbeLibrary().GetProbeMinDepth(p0);
	}

	/// <summary>
	/// Takes a byte, 0 through 255; prbGetCFMVoltage reads it back.
	/// </summary>
	internal unsafe static void prbSetCFMVoltage(byte p0)
	{
		GetProbeLibrary().SetCFMVoltage(p0);
	}

	/// <summary>
	/// Returns a byte of the same kind that prbSetCFMGain takes.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern byte prbGetDefaultCFMGain();

	/// <summary>
	/// Takes two ints and returns nothing.
	/// </summary>
	internal unsafe static void prbSetGainsRange(int p0, int p1)
	{
		GetProbeLibrary().SetGainsRange(p0, p1);
	}

	/// <summary>
	/// Takes two ints and returns nothing; prbSetOverallGain sets a single value.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void prbSetOverallGainRange(int p0, int p1);

	/// <summary>
	/// ThisCall compare of a string object with a UTF-16 string; it returns an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CompareString(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Returns a float and takes no index.
	/// </summary>
	internal unsafe static float prbGetProbeCurrentFrequency()
	{
		return GetProbeLibrary().GetProbeCurrentFrequency();
	}

	/// <summary>
	/// MarshalAs(U1) sends the bool as one byte to match a native one-byte parameter.
	/// </summary>
	internal unsafe static void prbEnableCompound([MarshalAs(UnmanagedType.U1)] bool p0)
	{
		GetProbeLibrary().EnableCompound(p0);
	}

	/// <summary>
	/// Sends its bool as one byte, like prbEnableCompound; prbGetDoublerEnabled reads the state
	/// back.
	/// </summary>
	internal unsafe static void prbEnableDoubler([MarshalAs(UnmanagedType.U1)] bool p0)
	{
		GetProbeLibrary().EnableDoubler(p0);
	}

	/// <summary>
	/// Returns a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbGetDoublerEnabled()
	{
		return GetProbeLibrary().GetDoublerEnabled();
	}

	/// <summary>
	/// Arguments are access, inherit flag and name. It returns null if no mapping with that name
	/// exists.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* OpenFileMappingW(uint p0, int p1, char* p2);

	/// <summary>
	/// Unmapping comes before CloseHandle on the mapping; any pointer into the view is invalid
	/// afterwards.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int UnmapViewOfFile(void* p0);

	/// <summary>
	/// Only the thread that owns the mutex can release it, once for each time it acquired it.
	/// </summary>
	internal unsafe static int ReleaseMutex(void* p0)
	{
		try
		{
			((Mutex)GCHandle.FromIntPtr((IntPtr)p0).Target).ReleaseMutex();
			return 1;
		}
		catch (ApplicationException)
		{
			return 0;
		}
	}

	/// <summary>
	/// The offset is split into high and low 32-bit halves and must be a multiple of the allocation
	/// granularity from GetSystemInfo; p4 of 0 maps to the end. Example: an offset of 5,368,709,120
	/// bytes is high 1, low 1,073,741,824.
	/// </summary>
	internal unsafe static void* MapViewOfFile(void* p0, uint p1, uint p2, uint p3, uint p4)
	{
		return (byte*)p0 + p3;
	}

	/// <summary>
	/// The maximum size is split into high p3 and low p4. If a mapping with name p5 already exists,
	/// that one is returned and the last error is ERROR_ALREADY_EXISTS.
	/// </summary>
	internal unsafe static void* CreateFileMappingW(void* p0, _SECURITY_ATTRIBUTES* p1, uint p2, uint p3, uint p4, char* p5)
	{
		return calloc(p4, 1u);
	}

	/// <summary>
	/// The structure's length field must be set to its own size before the call; otherwise the call
	/// fails.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GlobalMemoryStatusEx(_MEMORYSTATUSEX* p0);

	/// <summary>
	/// Returns a 16-bit value and takes no index.
	/// </summary>
	internal unsafe static short prbGetProbeFrameRate()
	{
		return GetProbeLibrary().GetProbeFrameRate();
	}

	/// <summary>
	/// Returns a value greater than 32 on success; 32 or less is an error code, not a handle.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HINSTANCE__* ShellExecuteW(WindowHandle* p0, char* p1, char* p2, char* p3, char* p4, int p5);

	/// <summary>
	/// Returns a one-byte bool. prbStopScan is the matching stop call and also returns a one-byte
	/// bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbStartCFMModeScan()
	{
		return GetProbeLibrary().StartCFMModeScan();
	}

	/// <summary>
	/// Returns a one-byte bool, like prbStartCFMModeScan.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbStartBModeScan()
	{
		return GetProbeLibrary().StartBModeScan();
	}

	/// <summary>
	/// Returns a one-byte bool; it takes no mode argument.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool prbStopScan()
	{
		return GetProbeLibrary().StopScan();
	}

	/// <summary>
	/// Returns an int count.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int prbGetMaximumCFMSamples();

	/// <summary>
	/// Returns an int count.
	/// </summary>
	internal unsafe static int prbGetMaximumVectors()
	{
		return GetProbeLibrary().GetMaximumVectors();
	}

	/// <summary>
	/// Arguments are security, manual-reset flag, initial state and name. A manual-reset event
	/// stays signalled until ResetEvent; an auto-reset one releases one waiter and clears itself.
	/// </summary>
	internal unsafe static void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3)
	{
		EventWaitHandle handle = new EventWaitHandle(p2 != 0, (p1 != 0) ? EventResetMode.ManualReset : EventResetMode.AutoReset);
		return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(handle));
	}

	/// <summary>
	/// Needed only for manual-reset events; auto-reset events clear themselves when a wait
	/// succeeds.
	/// </summary>
	internal unsafe static int ResetEvent(void* p0)
	{
		return ((EventWaitHandle)GCHandle.FromIntPtr((IntPtr)p0).Target).Reset() ? 1 : 0;
	}

	/// <summary>
	/// Waits up to p1 milliseconds, with 0xFFFFFFFF waiting forever. It returns 0 when signalled,
	/// 258 on timeout, 0x80 when a mutex was abandoned, and 0xFFFFFFFF on failure.
	/// </summary>
	internal unsafe static uint WaitForSingleObject(void* p0, uint p1)
	{
		WaitHandle handle = (WaitHandle)GCHandle.FromIntPtr((IntPtr)p0).Target;
		return handle.WaitOne((p1 == 0xFFFFFFFFu) ? Timeout.Infinite : (int)p1) ? 0u : 0x102u;
	}

	/// <summary>
	/// Signals the event; for an auto-reset event with no waiter, the signal persists until the
	/// next wait takes it.
	/// </summary>
	internal unsafe static int SetEvent(void* p0)
	{
		return ((EventWaitHandle)GCHandle.FromIntPtr((IntPtr)p0).Target).Set() ? 1 : 0;
	}

	/// <summary>
	/// Each kernel handle is closed exactly once. Closing a mapping handle does not unmap views
	/// already made from it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CloseHandle(void* p0);

	/// <summary>
	/// Copies an exception pointer from p1 into p0, adding a reference.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrCopy(void* p0, void* p1);

	/// <summary>
	/// Releases one exception pointer reference held at p0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrDestroy(void* p0);

	/// <summary>
	/// Frees the message data held by a standard exception.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

	/// <summary>
	/// Copies exception message data from p1 into p0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	/// <summary>
	/// Sets the string p0 from the UTF-16 source p1.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* AssignWideChars(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// Character overload of ReplaceText: p1 is one UTF-16 unit marshalled as two bytes.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int ReplaceText(AtlObjectHandle* p0, [MarshalAs(UnmanagedType.U2)] char p1, int p2);

	/// <summary>
	/// Narrow-source overload of AppendChars.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* AppendChars(AtlObjectHandle* p0, sbyte* p1);

	/// <summary>
	/// Arguments are converted count, wide destination, destination size in characters, narrow
	/// source and maximum count. The converted count includes the terminator.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int mbstowcs_s(uint* p0, char* p1, uint p2, sbyte* p3, uint p4);

	/// <summary>
	/// p1 is the total size of p0 in characters, not the space left. The call fails and sets p0[0]
	/// to 0 if the result would not fit.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int wcscat_s(char* p0, uint p1, char* p2);

	/// <summary>
	/// Does not terminate when the source has p2 or more characters, and pads with zeros when it is
	/// shorter.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* wcsncpy(char* p0, char* p1, uint p2);

	/// <summary>
	/// Reentrant three-argument form. It writes terminators into p0, and later calls pass null for
	/// p0 together with the same context p2.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* wcstok(char* p0, char* p1, char** p2);

	/// <summary>
	/// Narrow-source overload of AssignWide.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern WideStringHandle* AssignWide(WideStringHandle* p0, sbyte* p1);

	/// <summary>
	/// A nonzero p1 makes the caller the first owner. If the name already exists, the existing
	/// mutex is returned and ownership is not granted.
	/// </summary>
	internal unsafe static void* CreateMutexW(_SECURITY_ATTRIBUTES* p0, int p1, char* p2)
	{
		return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(new Mutex(p1 != 0)));
	}

	/// <summary>
	/// Drops any data the client has not read yet, after which the same pipe handle can be
	/// connected again.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int DisconnectNamedPipe(void* p0);

	/// <summary>
	/// Returning 0 with ERROR_PIPE_CONNECTED means a client connected before this call, which
	/// counts as success.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int ConnectNamedPipe(void* p0, _OVERLAPPED* p1);

	/// <summary>
	/// p2 chooses bitmap, icon or cursor, and p3 and p4 of 0 keep the resource's own size. The
	/// result is released with DeleteObject for bitmaps.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LoadImageW(HINSTANCE__* p0, char* p1, uint p2, int p3, int p4, uint p5);

	/// <summary>
	/// Copies p1 bytes of device-dependent bits whose rows are padded to 2-byte boundaries, unlike
	/// the 4-byte rows of DIBs.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetBitmapBits(HBITMAP__* p0, int p1, void* p2);

	/// <summary>
	/// One call for each successful CoInitialize on the same thread, including one that returned
	/// S_FALSE.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CoUninitialize();

	/// <summary>
	/// p0 must be null. S_FALSE (1) means the thread was already initialised, which still needs a
	/// matching CoUninitialize.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CoInitialize(void* p0);

	/// <summary>
	/// Arguments are class ID, outer object, context, interface ID and the out pointer. On failure
	/// *p4 is set to null.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

	/// <summary>
	/// Frees what the variant holds, such as a BSTR or an interface reference, and leaves it empty.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int VariantClear(tagVARIANT* p0);

	/// <summary>
	/// Sets a variant to empty; this comes before VariantCopy or VariantClear on fresh memory.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void VariantInit(tagVARIANT* p0);

	/// <summary>
	/// Native to this module; it returns an untyped pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// Runs registered exit handlers and flushes streams but leaves the process running.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	/// <summary>
	/// p0 is in milliseconds. Sleep(0) only gives up the rest of the time slice.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	/// <summary>
	/// Ends the process abnormally without running exit handlers.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	/// <summary>
	/// Native routine that sets up the buffer-overrun check value; it runs before any function that
	/// depends on that value.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	/// <summary>
	/// Exception filter used during frame unwinding; it takes the exception pointers and returns a
	/// filter disposition.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// The _Init_thread routines coordinate one-time initialisation of local statics between
	/// threads: lock, wait, notify and unlock.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_wait_v2();

	/// <summary>
	/// Wakes threads waiting in _Init_thread_wait_v2 once an initialisation has finished.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_notify();

	/// <summary>
	/// Releases the lock taken by _Init_thread_lock.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_unlock();

	/// <summary>
	/// Taken before the initialisation state is checked and released by _Init_thread_unlock.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_lock();

	/// <summary>
	/// Returns the address of the current exception-context slot for the thread.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception_context();

	/// <summary>
	/// Ends the process without unwinding further.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// Returns the address of the current-exception slot for the thread.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception();

	/// <summary>
	/// FixedAddressValueType keeps this value at one address for the life of the app domain, so
	/// native code can hold a pointer to it across garbage collections.
	/// </summary>
	[FixedAddressValueType]
	internal static d.Progress ScanProgress;

	/// <summary>
	/// Shared int kept at a fixed address like the progress fields.
	/// </summary>
	[FixedAddressValueType]
	internal static int ProbeIndex;

	/// <summary>
	/// Same type as ScanProgress, kept at its own fixed address.
	/// </summary>
	[FixedAddressValueType]
	internal static d.Progress ImageProgress;

	/// <summary>
	/// Shared int kept at a fixed address.
	/// </summary>
	[FixedAddressValueType]
	internal static int FrameIndex;

	/// <summary>
	/// Same type as the other progress fields, at its own fixed address.
	/// </summary>
	[FixedAddressValueType]
	internal static d.Progress ConnectProgress;

	/// <summary>
	/// Shared bool at a fixed address.
	/// </summary>
	[FixedAddressValueType]
	internal static bool IsScanning;

	/// <summary>
	/// Fourth field of the same progress type.
	/// </summary>
	[FixedAddressValueType]
	internal static d.Progress TransferProgress;

	/// <summary>
	/// End pointer of an array of parameterless function pointers. With __onexitbegin_app_domain it
	/// bounds the table, so the entry count is end − begin. Example: three entries put end three
	/// slots after begin.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Untyped pointer kept at a fixed address alongside the exit table.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* ExitListHandle;

	/// <summary>
	/// Int counter kept with the exit-table fields.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitCount;

	/// <summary>
	/// Unsigned 32-bit size kept with the begin and end pointers of the exit table.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the exit-callback table that __onexitend_app_domain closes.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	// the probe library (the prb functions' USBProbe), made on first use
	private static USBProbe usbProbeLibrary;

	internal static USBProbe GetProbeLibrary()
	{
		if (usbProbeLibrary == null)
		{
			usbProbeLibrary = new USBProbe();
		}
		return usbProbeLibrary;
	}

	// Functions of the lost MFC program reached only from InitializeSystem, which nothing calls.
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ManageFiles();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void SetInternetData();

	// Lost native runtime helpers of this module (C runtime, MFC and ATL), reached only by the ATL/MFC code.

	/// <summary>
	/// InitCriticalSectionEx under its own name.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int InitCriticalSectionExCopy(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

	/// <summary>
	/// CString destructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyAtlString(AtlObjectHandle* p0);

	/// <summary>
	/// CString default constructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* ConstructAtlString(AtlObjectHandle* p0);

	/// <summary>
	/// CString copy constructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern AtlObjectHandle* ConstructAtlString(AtlObjectHandle* p0, AtlObjectHandle* p1);

	/// <summary>
	/// tagENTITYDATA copy constructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern tagENTITYDATA* CopyConstructEntityData(tagENTITYDATA* p0, tagENTITYDATA* p1);

	/// <summary>
	/// CAtlArray<POINT>::Add.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int AddPoint(PointList* p0, tagPOINT* p1);

	/// <summary>
	/// memcpy_s.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	/// <summary>
	/// CString compare.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CompareAtlString(AtlObjectHandle* p0, char* p1);

	/// <summary>
	/// tagPROBESETTINGS scalar deleting destructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* DeleteProbeSettings(tagPROBESETTINGS* p0, uint p1);

	/// <summary>
	/// tagPATIENTDATA destructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyPatientData(tagPATIENTDATA* p0);

	/// <summary>
	/// ATL module static initialisation.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void bqd();

	/// <summary>
	/// CImage's GDI+ initialiser object.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.CImage.CInitGDIPlus* GetImageGdiPlusInit();

	/// <summary>
	/// CImage's DC cache object.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.CImage.CDCCache* GetImageDCCache();

	/// <summary>
	/// CImage::CInitGDIPlus::Init.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern bool InitImageGdiPlus(ATL.CImage.CInitGDIPlus* p0);

	/// <summary>
	/// CImage::CDCCache::GetDC.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HDC__* GetCachedDC(ATL.CImage.CDCCache* p0);

	/// <summary>
	/// CImage::CDCCache::ReleaseDC.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseCachedDC(ATL.CImage.CDCCache* p0, HDC__* p1);

	/// <summary>
	/// CImage::CreateEx.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CreateImageEx(ATL.CImage* p0, int p1, int p2, int p3, uint p4, uint* p5, uint p6);

	/// <summary>
	/// CImage::UpdateBitmapInfo.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void UpdateBitmapInfo(ATL.CImage* p0, ATL.CImage.DIBOrientation p1);

	/// <summary>
	/// Registers an exit callback of the app domain.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _atexit_m(delegate*<void> p0);

	/// <summary>
	/// Runs the registered exit callbacks.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void RunTerminators();

	/// <summary>
	/// CString destructor (second copy).
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestroyString(AtlObjectHandle* p0);

	/// <summary>
	/// CString's character pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* GetStringPointer(NativeWideString* p0);

	/// <summary>
	/// MFC main window.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CWnd* AfxGetMainWnd();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback1();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback2();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback3();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback4();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback5();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback6();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback7();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback8();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback9();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback10();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback11();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ShutdownCallback12();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ExitCleanupCallback();

	/// <summary>
	/// Exit callback of the ATL statics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ExitHandlerCallback();
#pragma warning restore CS0626
}
