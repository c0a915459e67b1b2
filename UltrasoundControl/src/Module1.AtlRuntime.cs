/*
 * Helpers that work on ATL and MFC structures in raw memory: building HRESULT-style codes,
 * overflow-checked 32-bit arithmetic, BSTR and VARIANT assignment, moving handles and registry
 * keys, and growable arrays. Each array keeps a data pointer at offset 0, a count at offset 4 and
 * a capacity at offset 8, with 2-byte slots in CharBuffer and 4-byte slots in ElementArray and
 * ImageFilterBuffer. Fields are read and written by byte offset, and pointers are held as 32-bit
 * ints. The second half bridges to the managed AutoBladderVol. A GCHandle to it sits in the first
 * 4 bytes of a handle struct, GetAutoBladderVolumeObject turns those bytes back into the object,
 * and each bladder wrapper forwards one call through it. The static wrappers use the single
 * instance that CreateAutoBladderVolumeInstance stores in autoBladderVolume, so that call must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using ATL.ATLImplementationDetails;

internal partial class Module1 
{
	/// <summary>
	/// A value that is zero or negative when read as int passes through unchanged; any other value
	/// keeps its low 16 bits, OR-ed with 0x80070000. Example: 5 gives 0x80070005, which is negative
	/// as an int, and 0 stays 0.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x)
	{
		return ((int)x <= 0) ? (int)x : (int)(x & 0xFFFF | 0x80070000);
	}

	internal static int abs(int _X)
	{
		return Math.Abs(_X);
	}

	/// <summary>
	/// Multiplies in 64 bits so the product cannot wrap, and writes *piResult only when the product
	/// fits in 32 bits. Otherwise it returns the negative failure code and leaves *piResult as it
	/// was. Example: 65535 * 65537 = 4294967295 fits and returns 0, while 65536 * 65536 =
	/// 4294967296 fails.
	/// </summary>
	internal static unsafe int MultiplyUInt32(uint* piResult, uint iLeft, uint iRight)
	{
		ulong num = (ulong)((ulong)iLeft * (ulong)iRight);
		int result;
		if (num > 4294967295UL)
		{
			result = -2147024362;
		}
		else
		{
			*piResult = (uint)num;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same body and results as MultiplyUInt32.
	/// </summary>
	internal static unsafe int MultiplyUInt32Secondary(uint* piResult, uint iLeft, uint iRight)
	{
		ulong num = (ulong)((ulong)iLeft * (ulong)iRight);
		int result;
		if (num > 4294967295UL)
		{
			result = -2147024362;
		}
		else
		{
			*piResult = (uint)num;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// The code -2147024882 goes to AfxThrowMemoryException and any other code to
	/// AfxThrowOleException. It checks for no success value itself, so it is called only once a
	/// failure is known, as every caller in this file does.
	/// </summary>
	internal static void ThrowIfFailed(int hr)
	{
		if (hr == -2147024882)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	internal static unsafe void ResetCriticalSection(CComCriticalSection* b)
	{
	}

	/// <summary>
	/// Returns 0 on success. When the init call reports failure, GetLastError is turned into a code
	/// by the same formula as HRESULT_FROM_WIN32, so callers such as InitWinModuleState can return
	/// it directly.
	/// </summary>
	internal static unsafe int InitializeCriticalSectionEx(CComCriticalSection* b)
	{
		int result = 0;
		if (InitCriticalSectionExCopy((_RTL_CRITICAL_SECTION*)b, 0U, 0U) == 0)
		{
			uint lastError = GetLastError();
			result = (((int)lastError <= 0) ? ((int)lastError) : ((int)(lastError & 65535U | 2147942400U)));
		}
		return result;
	}

	/// <summary>
	/// Always returns 0, since DeleteCriticalSection reports no result.
	/// </summary>
	internal static unsafe int DisposeCriticalSection(CComCriticalSection* b)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)b);
		return 0;
	}

	/// <summary>
	/// The module instance handle is the 32-bit value at byte offset 4 of the CAtlBaseModule.
	/// </summary>
	internal static unsafe HINSTANCE__* GetModuleHandle(CAtlBaseModule* b)
	{
		return (HINSTANCE__*)(*(int*)((byte*)b + 4));
	}

	/// <summary>
	/// The heap handle is read from byte offset 4 of the CWin32Heap and used with flags 0, as in
	/// FreeHeapBlock and GetHeapBlockSize.
	/// </summary>
	internal static unsafe void* AllocateHeapBlock(CWin32Heap* b, uint nBytes)
	{
		return HeapAlloc((void*)(*(int*)((byte*)b + 4)), 0U, nBytes);
	}

	/// <summary>
	/// A null pointer is skipped, so HeapFree is never called with one.
	/// </summary>
	internal static unsafe void FreeHeapBlock(CWin32Heap* b, void* p)
	{
		if (p != null)
		{
			HeapFree((void*)(*(int*)((byte*)b + 4)), 0U, p);
		}
	}

	internal static unsafe uint GetHeapBlockSize(CWin32Heap* b, void* p)
	{
		return HeapSize((void*)(*(int*)((byte*)b + 4)), 0U, p);
	}

	/// <summary>
	/// Copies the source before freeing the old string, so assigning a BSTR to itself still leaves
	/// a valid copy. The old string is freed and replaced even when the copy fails; with a non-null
	/// source, the memory-failure code is then raised after b already holds null.
	/// </summary>
	[SpecialName]
	internal static unsafe ComBstrString* AssignBstrFrom(ComBstrString* b, ComBstrString* src)
	{
		char* ptr = CopyBstr(src);
		Marshal.FreeBSTR((IntPtr)(*(int*)b));
		*(int*)b = (int)ptr;
		if (*(int*)src != 0 && ptr == null)
		{
			ThrowIfFailed(-2147024882);
		}
		return b;
	}

	/// <summary>
	/// A null BSTR gives null. Otherwise SysAllocStringByteLen copies exactly SysStringByteLen
	/// bytes, so a string with an odd byte count or embedded nulls is copied whole.
	/// </summary>
	internal static unsafe char* CopyBstr(ComBstrString* b)
	{
		uint num = (uint)(*(int*)b);
		char* result;
		if (num == 0U)
		{
			result = null;
		}
		else
		{
			result = SysAllocStringByteLen((sbyte*)(*(int*)b), SysStringByteLen((char*)num));
		}
		return result;
	}

	/// <summary>
	/// Only a null pointer counts as empty; an allocated zero-length BSTR does not.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsBstrEmpty(ComBstrString* b)
	{
		return *(int*)b == 0;
	}

	/// <summary>
	/// The type field (the first short) is zeroed first so that VariantCopy finds an empty
	/// destination. On failure the type field is set to 10 and the failing code is stored at byte
	/// offset 8 before ThrowIfFailed raises it, so the variant is left holding that code.
	/// </summary>
	[SpecialName]
	internal static unsafe CComVariant* AssignVariant(CComVariant* b, CComVariant* varSrc)
	{
		*(short*)b = 0;
		int num = VariantCopy((tagVARIANT*)b, (tagVARIANT*)varSrc);
		if (num < 0)
		{
			*(short*)b = 10;
			*(int*)((byte*)b + 8) = num;
			ThrowIfFailed(num);
		}
		return b;
	}

	/// <summary>
	/// Returns VariantCopy's result without raising anything; unlike AssignVariant, it does not
	/// zero the destination's type field first.
	/// </summary>
	internal static unsafe int CopyVariantFrom(CComVariant* b, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)b, pSrc);
	}

	/// <summary>
	/// Same copy as CopyVariantFrom, but a failure is written into the variant (type 10, code at
	/// offset 8) and then raised.
	/// </summary>
	internal static unsafe void CopyVariantChecked(CComVariant* b, tagVARIANT* pSrc)
	{
		int num = VariantCopy((tagVARIANT*)b, pSrc);
		if (num < 0)
		{
			*(short*)b = 10;
			*(int*)((byte*)b + 8) = num;
			ThrowIfFailed(num);
		}
	}

	/// <summary>
	/// Sets the header fields from offset 0 to offset 18: offset 12 gets 2 and the rest get zero.
	/// The manager pointer at offset 0 stays null until SetNilStringManager stores one.
	/// </summary>
	internal static unsafe CNilStringData* InitNilStringData(CNilStringData* b)
	{
		*(int*)b = 0;
		*(int*)((byte*)b + 12) = 2;
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
		*(short*)((byte*)b + 16) = 0;
		*(short*)((byte*)b + 18) = 0;
		return b;
	}

	internal static unsafe void SetNilStringManager(CNilStringData* b, IAtlStringMgr* pMgr)
	{
		*(int*)b = (int)pMgr;
	}

	/// <summary>
	/// Copies the 64-bit span value and returns b so that assignments can be chained.
	/// </summary>
	[SpecialName]
	internal static unsafe CFileTimeSpan* AssignFileTimeSpan(CFileTimeSpan* b, CFileTimeSpan* span)
	{
		*(long*)b = *(long*)span;
		return b;
	}

	internal static int _AfxInitManaged()
	{
		return 0;
	}

	[SpecialName]
	internal unsafe static CArchive* AssignArchive(CArchive* b, CArchive* arSrc)
	{
		ConstructAtlString((AtlObjectHandle*)((byte*)b + 20));
		return b;
	}

	[SpecialName]
	internal unsafe static CDumpContext* AssignDumpContext(CDumpContext* b, CDumpContext* dcSrc)
	{
		return b;
	}

	/// <summary>
	/// Takes ownership from h. The old handle in b is closed unless b and h are the same or b holds
	/// 0; then h is zeroed before b is written. Because of that order, a self-move (b == h) still
	/// ends with the handle in b: the value is read first, the zero is written, and b gets the
	/// value back.
	/// </summary>
	[SpecialName]
	internal static unsafe CHandle* MoveHandleFrom(CHandle* b, CHandle* h)
	{
		if (b != h && *(int*)b != 0)
		{
			CloseHandle((void*)(*(int*)b));
		}
		void* ptr = (void*)(*(int*)h);
		*(int*)h = 0;
		*(int*)b = (int)ptr;
		return b;
	}

	internal unsafe static void SetHandleValue(CHandle* b, void* h)
	{
		*(int*)b = (int)h;
	}

	/// <summary>
	/// Hands the handle to the caller and zeroes b, so b no longer holds it.
	/// </summary>
	internal unsafe static void* DetachHandle(CHandle* b)
	{
		int result = *(int*)b;
		*(int*)b = 0;
		return (void*)result;
	}

	internal unsafe static CAtlReleaseManagedClassFactories* GetReleaseFactories(CAtlReleaseManagedClassFactories* b)
	{
		return b;
	}

	internal unsafe static void RegisterReleaseAtExit()
	{
		_atexit_m(ReleaseFactoriesExitCallback);
	}

	/// <summary>
	/// Moves the key handle, the value at offset 4 and the transaction-manager pointer at offset 8
	/// into b, and zeroes all three in key, so afterwards only b holds the key.
	/// </summary>
	[SpecialName]
	internal static unsafe CRegKey* MoveRegistryKeyFrom(CRegKey* b, CRegKey* key)
	{
		uint num = (uint)(*(int*)((byte*)key + 4));
		CAtlTransactionManager* ptr2 = (CAtlTransactionManager*)(*(int*)((byte*)key + 8));
		HKEY__* result = (HKEY__*)(*(int*)key);
		*(int*)key = 0;
		*(int*)((byte*)key + 4) = 0;
		*(int*)((byte*)key + 8) = 0;
		*(int*)b = (int)result;
		*(int*)((byte*)b + 4) = (int)num;
		*(int*)((byte*)b + 8) = (int)ptr2;
		return b;
	}

	/// <summary>
	/// Returns the key handle and zeroes all three fields, leaving the caller as its only holder.
	/// </summary>
	internal static unsafe HKEY__* DetachRegistryKey(CRegKey* b)
	{
		int result = *(int*)b;
		*(int*)b = 0;
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
		return (HKEY__*)result;
	}

	/// <summary>
	/// Stores hKey and clears both the value at offset 4 and the transaction-manager pointer.
	/// </summary>
	internal static unsafe void SetRegistryKeyHandle(CRegKey* b, HKEY__* hKey)
	{
		*(int*)b = (int)hKey;
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
	}

	/// <summary>
	/// Returns the same negative code for a null module or for one whose first int is not 44.
	/// Otherwise it clears offset 28 and initialises the critical section at offset 4, returning
	/// that result.
	/// </summary>
	internal static unsafe int InitWinModuleState(_ATL_WIN_MODULE70* pWinModule)
	{
		if (pWinModule == null)
		{
			return -2147024809;
		}
		if (*(int*)pWinModule != 44)
		{
			return -2147024809;
		}
		*(int*)((byte*)pWinModule + 28) = 0;
		return InitializeCriticalSectionEx((CComCriticalSection*)((byte*)pWinModule + 4));
	}

	internal static unsafe IAtlStringMgr* AsStringManagerInterface(CAtlStringMgr* b)
	{
		return (IAtlStringMgr*)b;
	}

	internal unsafe static CAtlStringMgrStaticInitializer* InitializeStringManagerStatics(CAtlStringMgrStaticInitializer* b)
	{
		bqd();
		return b;
	}

	internal static unsafe void* GetStringManagerInitializerPointer(CAtlStringMgrStaticInitializer* b)
	{
		return (void*)b;
	}

	internal unsafe static void InitializeStringManagerOnce()
	{
		bqd();
	}

	/// <summary>
	/// Zeroes the pointer, count and capacity without freeing anything; FreeByteBuffer is the call
	/// that releases a held buffer.
	/// </summary>
	internal unsafe static PointList* ClearByteBuffer(PointList* b)
	{
		*(int*)b = 0;
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
		return b;
	}

	/// <summary>
	/// When count equals capacity, the array grows. In that case t must not point into the current
	/// buffer, since _recalloc may move it, so such a t raises a failure. The capacity doubles from
	/// the count and starts at 1 when empty, so 4 full slots become 8. The method returns 0 and
	/// changes nothing when the doubled size is negative or above 536870911 slots, whose byte size
	/// would not fit in an int, or when _recalloc fails.
	/// </summary>
	internal static unsafe int AppendObjectArrayElement(ElementArray* b, AtlObjectHandle* t)
	{
		int* ptr = (int*)((byte*)b + 8);
		int* ptr2 = (int*)((byte*)b + 4);
		int num = *ptr2;
		int num2 = *ptr;
		if (num == num2)
		{
			uint num3 = (uint)(*(int*)b);
			if ((uint)t >= num3 && (uint)t < (uint)(num2 * 4 + (int)num3))
			{
				ThrowIfFailed(-2147467259);
			}
			int num4;
			if (num2 != 0)
			{
				num4 = num << 1;
				if (num4 < 0 || (uint)num4 > 536870911U)
				{
					return 0;
				}
			}
			else
			{
				num4 = 1;
			}
			AtlObjectHandle* ptr3 = (AtlObjectHandle*)_recalloc((void*)num3, (uint)num4, 4U);
			if (ptr3 == null)
			{
				return 0;
			}
			*ptr = num4;
			*(int*)b = (int)ptr3;
		}
		// The new element is built in slot count, and the count rises only after construction
		// succeeds. A throwing constructor therefore leaves the count unchanged, and its exception
		// is passed on.
		int num5 = *ptr2;
		AtlObjectHandle* ptr4 = (AtlObjectHandle*)(num5 * 4 + *(int*)b);
		try
		{
			if (ptr4 != null)
			{
				ConstructAtlString(ptr4, t);
			}
		}
		catch
		{
			DestroyPlacement((void*)ptr4, (AtlObjectHandle*)(*(int*)b + num5 * 4));
			throw;
		}
		*ptr2 = *ptr2 + 1;
		return 1;
	}

	/// <summary>
	/// Starts b empty. If src has elements, it allocates exactly that many slots and sets the
	/// capacity to match before appending each source element, so no growth is needed. When calloc
	/// fails, b stays empty with a null buffer.
	/// </summary>
	[SpecialName]
	internal static unsafe ElementArray* CopyObjectArray(ElementArray* b, ElementArray* src)
	{
		*(int*)b = 0;
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
		int num = *(int*)((byte*)src + 4);
		if (num != 0)
		{
			void* ptr = calloc((uint)num, 4U);
			*(int*)b = (int)ptr;
			if (ptr != null)
			{
				*(int*)((byte*)b + 8) = *(int*)((byte*)src + 4);
				int i = 0;
				num = *(int*)((byte*)src + 4);
				while (i < num)
				{
					AppendObjectArrayElement(b, (AtlObjectHandle*)(i * 4 + *(int*)src));
					i++;
					num = *(int*)((byte*)src + 4);
				}
			}
		}
		return b;
	}

	/// <summary>
	/// Zeroes the three fields without destroying elements or freeing the buffer; FreeObjectArray
	/// does both.
	/// </summary>
	internal static unsafe ElementArray* ResetObjectArray(ElementArray* b)
	{
		*(int*)b = 0;
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
		return b;
	}

	/// <summary>
	/// Returns the address of 2-byte element nIndex. An index below 0, or not below the count at
	/// offset 4, raises a failure, and the null result is reached only if ThrowIfFailed returns.
	/// </summary>
	internal static unsafe ushort* GetCharBufferElement(CharBuffer* b, int nIndex)
	{
		ushort* result;
		if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 4))
		{
			result = (ushort*)(nIndex * 2 + *(int*)b);
		}
		else
		{
			ThrowIfFailed(-2147483637);
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Frees the buffer if there is one, then zeroes the pointer, count and capacity. A second call
	/// finds the pointer null and only zeroes the counts again.
	/// </summary>
	internal unsafe static void FreeCharBuffer(CharBuffer* b)
	{
		uint num = (uint)(*(int*)b);
		if (num != 0U)
		{
			free((void*)num);
			*(int*)b = 0;
		}
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
	}

	internal unsafe static int GetCharBufferLength(CharBuffer* b)
	{
		return *(int*)((byte*)b + 4);
	}

	internal static unsafe CharBuffer* ResetCharBuffer(CharBuffer* b)
	{
		*(int*)b = 0;
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
		return b;
	}

	/// <summary>
	/// Builds a copy of t in slot nIndex. nIndex is checked against neither the count nor the
	/// capacity, so the caller must keep it inside the allocated slots.
	/// </summary>
	internal static unsafe void SetObjectArrayElement(ElementArray* b, int nIndex, AtlObjectHandle* t)
	{
		AtlObjectHandle* ptr = (AtlObjectHandle*)(nIndex * 4 + *(int*)b);
		try
		{
			if (ptr != null)
			{
				ConstructAtlString(ptr, t);
			}
		}
		catch
		{
			DestroyPlacement((void*)ptr, (AtlObjectHandle*)(*(int*)b + nIndex * 4));
			throw;
		}
	}

	/// <summary>
	/// Same bounds rule as GetCharBufferElement, with 4-byte slots.
	/// </summary>
	internal static unsafe AtlObjectHandle* GetObjectArrayElement(ElementArray* b, int nIndex)
	{
		AtlObjectHandle* result;
		if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 4))
		{
			result = (AtlObjectHandle*)(nIndex * 4 + *(int*)b);
		}
		else
		{
			ThrowIfFailed(-2147483637);
			result = null;
		}
		return result;
	}

	internal static unsafe int GetObjectArrayCount(ElementArray* b)
	{
		return *(int*)((byte*)b + 4);
	}

	internal unsafe static IAtlStringMgr* GetDefaultStringManager()
	{
		return AfxGetStringManager();
	}

	internal static unsafe ElementArray.Wrapper* InitElementWrapper(ElementArray.Wrapper* b, AtlObjectHandle* _t)
	{
		ConstructAtlString((AtlObjectHandle*)b, _t);
		return b;
	}

	/// <summary>
	/// Tests for overflow by subtraction so that nothing wraps: 4294967295 - tLeft &lt; tRight.
	/// Example: tLeft 4294967290 with tRight 6 gives 5 &lt; 6, a failure that leaves *ptResult
	/// untouched. tRight 5 gives exactly 4294967295 and returns 0.
	/// </summary>
	internal static unsafe int AddUInt32Checked(uint* ptResult, uint tLeft, uint tRight)
	{
		int result;
		if (4294967295U - tLeft < tRight)
		{
			result = -2147024362;
		}
		else
		{
			*(int*)ptResult = (int)(tLeft + tRight);
			result = 0;
		}
		return result;
	}

	internal static unsafe CategoryHolder01* ResolveCategoryName01(CategoryHolder01* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder02* ResolveCategoryName02(CategoryHolder02* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder03* ResolveCategoryName03(CategoryHolder03* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder04* ResolveCategoryName04(CategoryHolder04* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder05* ResolveCategoryName05(CategoryHolder05* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder06* ResolveCategoryName06(CategoryHolder06* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder07* ResolveCategoryName07(CategoryHolder07* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder08* ResolveCategoryName08(CategoryHolder08* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder09* ResolveCategoryName09(CategoryHolder09* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder10* ResolveCategoryName10(CategoryHolder10* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder11* ResolveCategoryName11(CategoryHolder11* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder12* ResolveCategoryName12(CategoryHolder12* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder13* ResolveCategoryName13(CategoryHolder13* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder14* ResolveCategoryName14(CategoryHolder14* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder15* ResolveCategoryName15(CategoryHolder15* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder16* ResolveCategoryName16(CategoryHolder16* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder17* ResolveCategoryName17(CategoryHolder17* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder18* ResolveCategoryName18(CategoryHolder18* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder19* ResolveCategoryName19(CategoryHolder19* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder20* ResolveCategoryName20(CategoryHolder20* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder21* ResolveCategoryName21(CategoryHolder21* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder22* ResolveCategoryName22(CategoryHolder22* b, char* pszCategoryName)
	{
		return b;
	}

	internal static unsafe CategoryHolder23* ResolveCategoryName23(CategoryHolder23* b, char* pszCategoryName)
	{
		return b;
	}

	/// <summary>
	/// Same body and results as AddUInt32Checked.
	/// </summary>
	internal static unsafe int AddUInt32CheckedCopy(uint* ptResult, uint tLeft, uint tRight)
	{
		int result;
		if (4294967295U - tLeft < tRight)
		{
			result = -2147024362;
		}
		else
		{
			*(int*)ptResult = (int)(tLeft + tRight);
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same test against int.MaxValue. Example: tLeft 2147483600 with tRight 48 gives 47 &lt; 48
	/// and fails; tRight 47 fits and gives int.MaxValue.
	/// </summary>
	internal static unsafe int AddInt32Checked(int* ptResult, int tLeft, int tRight)
	{
		int result;
		if (int.MaxValue - tLeft < tRight)
		{
			result = -2147024362;
		}
		else
		{
			*ptResult = tLeft + tRight;
			result = 0;
		}
		return result;
	}

	internal unsafe static void DisposeCharBuffer(CharBuffer* b)
	{
		FreeCharBuffer(b);
	}

	/// <summary>
	/// Rounds n up to a multiple of nAlign, which must be a power of two for the mask to work.
	/// Example: n 13 with nAlign 8 gives (8 + 13 - 1) &amp; ~7 = 20 &amp; ~7 = 16, and n 16 stays
	/// 16.
	/// </summary>
	internal static int AlignUp(int n, uint nAlign)
	{
		return (int)nAlign + n - 1 & ~((int)nAlign - 1);
	}

	internal unsafe static void DisposeObjectArray(ElementArray* b)
	{
		FreeObjectArray(b);
	}

	internal unsafe static void DisposeByteBuffer(PointList* b)
	{
		FreeByteBuffer(b);
	}

	internal static unsafe void* ReturnPlacementPointer(uint __unnamed000, AtlObjectHandle* p)
	{
		return (void*)p;
	}

	internal static unsafe void DestroyPlacement(void* unmgd, AtlObjectHandle* mgd)
	{
	}

	/// <summary>
	/// Same release and zeroing as FreeCharBuffer.
	/// </summary>
	internal static unsafe void FreeByteBuffer(PointList* b)
	{
		uint num = (uint)(*(int*)b);
		if (num != 0U)
		{
			free((void*)num);
			*(int*)b = 0;
		}
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
	}

	/// <summary>
	/// Destroys each element from slot 0 up to the count, rereading the count on every pass, and
	/// only then frees the buffer. An array with a null buffer just has its count and capacity
	/// zeroed.
	/// </summary>
	internal static unsafe void FreeObjectArray(ElementArray* b)
	{
		if (*(int*)b != 0)
		{
			int num = 0;
			if (0 < *(int*)((byte*)b + 4))
			{
				do
				{
					DestroyAtlString((AtlObjectHandle*)(num * 4 + *(int*)b));
					num++;
				}
				while (num < *(int*)((byte*)b + 4));
			}
			free((void*)(*(int*)b));
			*(int*)b = 0;
		}
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
	}

	/// <summary>
	/// Always destroys the element; when the lowest flag bit is set, it also frees the element's
	/// 4-byte storage. The pointer is returned either way.
	/// </summary>
	internal unsafe static void* DeleteElementSlot(AtlObjectHandle* b, uint __unnamed001)
	{
		DestroyAtlString(b);
		if ((__unnamed001 & 1U) != 0U)
		{
			delete((void*)b, 4U);
		}
		return (void*)b;
	}

	internal static unsafe void delete(void* A_0, void* A_1, PlacementScopeF.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Returns _Where unchanged, so construction happens in memory the caller already owns.
	/// </summary>
	internal static unsafe void* PlacementNew(uint __unnamed000, void* _Where, PlacementScopeF.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// _atexit_m registers AutoBladderExitCallback to run when the process exits.
	/// </summary>
	internal unsafe static void RegisterAutoBladderExit()
	{
		_atexit_m(AutoBladderExitCallback);
	}

	internal unsafe static void ReleaseStringManagerOnce()
	{
		bqd();
	}

	/// <summary>
	/// Creates a new AutoBladderVol and keeps it reachable through a normal GCHandle whose value
	/// goes into the first 4 bytes of b. That handle keeps the object alive for the Raw wrappers
	/// until FreeAutoBladderHandle frees it.
	/// </summary>
	internal static unsafe AutoBladderVolIntf* CreateAutoBladderVolumeHandle(AutoBladderVolIntf* b)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(new AutoBladderVol());
		*(int*)b = (int)value.ToPointer();
		return b;
	}

	/// <summary>
	/// Each Raw wrapper from here on resolves b through GetAutoBladderVolumeObject and forwards one
	/// call to that object. b must therefore hold a live handle from CreateAutoBladderVolumeHandle
	/// or SetAutoBladderHandle.
	/// </summary>
	internal static unsafe void InitAutoBladderVolumeGraphics(AutoBladderVolIntf* b, Graphics graphics)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).InitializeAutoBladderVolume(graphics);
	}

	internal static unsafe void ResetAutoBladderVolumeVarsRaw(AutoBladderVolIntf* b)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).ResetAutoBladderVolumeVars();
	}

	internal static unsafe void InitAutoBladderBitmapRaw(AutoBladderVolIntf* b, Bitmap bmp, int iXOffset, int iYOffset)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).InitializeAutoBladderBitmap(bmp, iXOffset, iYOffset);
	}

	internal static unsafe void ClearAutoVolumesRaw(AutoBladderVolIntf* b)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).ClearAutoVolumes();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool BlinkingDisplayRaw(AutoBladderVolIntf* b, int cycle)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).BlinkingDisplay(cycle);
	}

	internal static unsafe List<int> GetAutoVolumesRaw(AutoBladderVolIntf* b)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetAutoVolumes();
	}

	/// <summary>
	/// The peak is written into c, which is returned so the caller can use it at once.
	/// </summary>
	internal static unsafe tagAUTOVOLUME* GetPeakVolumeRaw(AutoBladderVolIntf* b, tagAUTOVOLUME* c, List<int> volumes)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetPeakVolume(c, volumes);
		return c;
	}

	internal static unsafe tagAUTOVOLUME* GetMeanVolumeRaw(AutoBladderVolIntf* b, tagAUTOVOLUME* c, List<int> volumes)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetMeanVolume(c, volumes);
		return c;
	}

	internal static unsafe void SetSaveCalculationsRaw(AutoBladderVolIntf* b, [MarshalAs(UnmanagedType.U1)] bool set)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).SetSaveBladderAutoCalculations(set);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetSaveCalculationsRaw(AutoBladderVolIntf* b)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetSaveBladderAutoCalculations();
	}

	internal static unsafe void SaveCalculationsRaw(AutoBladderVolIntf* b)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).SaveBladderAutoCalculations();
	}

	internal static unsafe void ShowAutoBladderVolumeRaw(AutoBladderVolIntf* b, [MarshalAs(UnmanagedType.U1)] bool enable)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).ShowAutoBladderVolume(enable);
	}

	internal static unsafe void ClearAutoBladderVolumeRaw(AutoBladderVolIntf* b)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).ClearAutoBladderVolume();
	}

	/// <summary>
	/// Draws the volume text and, for a quality above 0, the two diameters whose ptCorr points
	/// AnalyzeBladderData set on its last successful run.
	/// </summary>
	internal static unsafe void DisplayAutoBladderVolumeRaw(AutoBladderVolIntf* b, int quality, [MarshalAs(UnmanagedType.U1)] bool display)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).DisplayAutoBladderVolume(quality, display);
	}

	internal static unsafe int GetAutomaticBladderVolumeRaw(AutoBladderVolIntf* b)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetAutomaticBladderVolume();
	}

	internal static unsafe int AutomaticBladderVolumeCalcRaw(AutoBladderVolIntf* b, Bitmap bmp, int framecounter, float zeroOffset, float bmpscale, [MarshalAs(UnmanagedType.U1)] bool volumedisplayed, int* quality)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).AutomaticBladderVolumeCalculation(bmp, framecounter, zeroOffset, bmpscale, volumedisplayed, quality);
	}

	internal static unsafe void WriteMiderenRaw(AutoBladderVolIntf* b)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).WriteAutoBladderVolumeMIDEREN();
	}

	internal static unsafe void SetCorrectedPointRaw(AutoBladderVolIntf* b, tagPOINT pt)
	{
		tagPOINT pt2 = pt;
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).SetCorrectedVBPoint(pt2);
	}

	/// <summary>
	/// The copies are passed on in their original order, Pt1 and then Pt2.
	/// </summary>
	internal static unsafe void DrawStraightLineRaw(AutoBladderVolIntf* b, tagPOINT Pt1, tagPOINT Pt2)
	{
		tagPOINT Pt3 = Pt2;
		tagPOINT Pt4 = Pt1;
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).DrawVBStraightLine(Pt4, Pt3);
	}

	internal static unsafe void SetMissingPointRaw(AutoBladderVolIntf* b, int x, int y)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)b).SetVBMissingPoint(x, y);
	}

	internal static unsafe Point GetMissingPointRaw(AutoBladderVolIntf* b)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetVBMissingPoint();
	}

	internal static unsafe int GetDistance1Raw(AutoBladderVolIntf* b)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetDistance1();
	}

	internal static unsafe int GetDistance2Raw(AutoBladderVolIntf* b)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)b).GetDistance2();
	}

	/// <summary>
	/// Allocates the 4-byte handle struct, stores a GCHandle to a new AutoBladderVol in it, and
	/// publishes it as autoBladderVolume, which every static wrapper below reads. If building the
	/// object throws, the 4 bytes are freed, the exception is passed on and autoBladderVolume keeps
	/// its old value. A null allocation sets autoBladderVolume to null.
	/// </summary>
	internal static unsafe void CreateAutoBladderVolumeInstance()
	{
		AutoBladderVolIntf* ptr = (AutoBladderVolIntf*)@new(4U);
		AutoBladderVolIntf* value;
		try
		{
			if (ptr != null)
			{
				IntPtr value2 = (IntPtr)GCHandle.Alloc(new AutoBladderVol());
				*(int*)ptr = (int)value2.ToPointer();
				value = ptr;
			}
			else
			{
				value = null;
			}
		}
		catch
		{
			delete((void*)ptr, 4U);
			throw;
		}
		autoBladderVolume = value;
	}

	/// <summary>
	/// The static wrappers match the Raw ones but always go through autoBladderVolume, so
	/// CreateAutoBladderVolumeInstance must have run first.
	/// </summary>
	internal static unsafe void InitializeAutoBladderVolume(Graphics graphics)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).InitializeAutoBladderVolume(graphics);
	}

	internal static unsafe void ResetAutoBladderVolumeVars()
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).ResetAutoBladderVolumeVars();
	}

	internal static unsafe void InitializeAutoBladderBitmap(Bitmap bmp, int iXOffset, int iYOffset)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).InitializeAutoBladderBitmap(bmp, iXOffset, iYOffset);
	}

	internal static unsafe void ClearAutoVolumes()
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).ClearAutoVolumes();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool BlinkingDisplay(int cycle)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).BlinkingDisplay(cycle);
	}

	internal static unsafe List<int> GetAutoVolumes()
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).GetAutoVolumes();
	}

	internal static unsafe void SetSaveBladderAutoCalculations([MarshalAs(UnmanagedType.U1)] bool set)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).SetSaveBladderAutoCalculations(set);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetSaveBladderAutoCalculations()
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).GetSaveBladderAutoCalculations();
	}

	internal static unsafe void SaveBladderAutoCalculations()
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).SaveBladderAutoCalculations();
	}

	internal static unsafe void ShowAutoBladderVolume([MarshalAs(UnmanagedType.U1)] bool enable)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).ShowAutoBladderVolume(enable);
	}

	internal static unsafe void ClearAutoBladderVolume()
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).ClearAutoBladderVolume();
	}

	internal static unsafe void DisplayAutoBladderVolume(int quality, [MarshalAs(UnmanagedType.U1)] bool display)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).DisplayAutoBladderVolume(quality, display);
	}

	internal static unsafe int GetAutomaticBladderVolume()
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).GetAutomaticBladderVolume();
	}

	internal static unsafe int AutomaticBladderVolumeCalculation(Bitmap bmp, int framecounter, float zeroOffset, float bmpscale, [MarshalAs(UnmanagedType.U1)] bool volumedisplayed, int* quality)
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).AutomaticBladderVolumeCalculation(bmp, framecounter, zeroOffset, bmpscale, volumedisplayed, quality);
	}

	internal static unsafe void WriteAutoBladderVolumeMIDEREN()
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).WriteAutoBladderVolumeMIDEREN();
	}

	internal static unsafe void SetCorrectedVBPoint(tagPOINT pt)
	{
		tagPOINT pt2 = pt;
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).SetCorrectedVBPoint(pt2);
	}

	internal unsafe static void DrawVBStraightLine(tagPOINT Pt1, tagPOINT Pt2)
	{
		tagPOINT Pt3 = Pt2;
		tagPOINT Pt4 = Pt1;
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).DrawVBStraightLine(Pt4, Pt3);
	}

	internal unsafe static void SetVBMissingPoint(int x, int y)
	{
		GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).SetVBMissingPoint(x, y);
	}

	internal unsafe static Point GetVBMissingPoint()
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).GetVBMissingPoint();
	}

	internal unsafe static int GetDistance1()
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).GetDistance1();
	}

	internal unsafe static int GetDistance2()
	{
		return GetAutoBladderVolumeObject((AutoBladderHandle*)autoBladderVolume).GetDistance2();
	}

	/// <summary>
	/// Rebuilds the GCHandle from the int in the first 4 bytes and returns its target. The handle
	/// must still be allocated: converting the zero left by FreeAutoBladderHandle throws instead of
	/// returning an object.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static AutoBladderVol GetAutoBladderVolumeObject(AutoBladderHandle* b)
	{
		IntPtr target = new IntPtr(*(int*)b);
		GCHandle gchandle = (GCHandle)target;
		return (AutoBladderVol)gchandle.Target;
	}

	/// <summary>
	/// Frees the handle so the object can be collected, and zeroes the stored value, so a later
	/// lookup through b fails instead of reaching a freed handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeAutoBladderHandle(AutoBladderHandle* b)
	{
		IntPtr target = new IntPtr(*(int*)b);
		GCHandle gchandle = (GCHandle)target;
		gchandle.Free();
		*(int*)b = 0;
	}

	/// <summary>
	/// Each call allocates a fresh handle over whatever b held, so each call needs its own matching
	/// FreeAutoBladderHandle.
	/// </summary>
	internal static unsafe AutoBladderHandle* SetAutoBladderHandle(AutoBladderHandle* b, AutoBladderVol t)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(t);
		*(int*)b = (int)value.ToPointer();
		return b;
	}

	/// <summary>
	/// Passes both arguments straight to GetCurrentDirectoryW and returns its result.
	/// </summary>
	internal static unsafe uint GetCurrentDirectory(uint nBufferLength, char* lpBuffer)
	{
		return GetCurrentDirectoryW(nBufferLength, lpBuffer);
	}

	/// <summary>
	/// Zeroes the 64-bit time value and returns b for chaining.
	/// </summary>
	internal static unsafe CTime* ClearTimeValue(CTime* b)
	{
		*(long*)b = 0L;
		return b;
	}

	internal unsafe static void RegisterTimeExit()
	{
		_atexit_m(TimeExitCallback);
	}

	internal unsafe static void ReleaseStringManagerStatics()
	{
		bqd();
	}

	internal unsafe static void RegisterFileStatusExit()
	{
		_atexit_m(FileStatusExitCallback);
	}

	/// <summary>
	/// Zeroes the first 24 bytes of the status with three 64-bit writes.
	/// </summary>
	internal static unsafe CFileStatus* ClearFileStatus(CFileStatus* b)
	{
		*(long*)b = 0L;
		*(long*)((byte*)b + 8) = 0L;
		*(long*)((byte*)b + 16) = 0L;
		return b;
	}

	/// <summary>
	/// Same layout and bounds rule as GetObjectArrayElement, with one 4-byte tagIMAGEFILTERTYPE per
	/// slot.
	/// </summary>
	internal static unsafe tagIMAGEFILTERTYPE* GetImageFilterElement(ImageFilterBuffer* b, int nIndex)
	{
		tagIMAGEFILTERTYPE* result;
		if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 4))
		{
			result = (tagIMAGEFILTERTYPE*)(nIndex * 4 + *(int*)b);
		}
		else
		{
			ThrowIfFailed(-2147483637);
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Same release and zeroing as FreeCharBuffer.
	/// </summary>
	internal static unsafe void FreeImageFilterBuffer(ImageFilterBuffer* b)
	{
		uint num = (uint)(*(int*)b);
		if (num != 0U)
		{
			free((void*)num);
			*(int*)b = 0;
		}
		*(int*)((byte*)b + 4) = 0;
		*(int*)((byte*)b + 8) = 0;
	}
}
