/*
 * Provides flat static entry points over structs handled through raw pointers, with fields read
 * and written at fixed byte offsets. A growable vector of 4-byte filter-type entries keeps its
 * data pointer at offset 0, its size at 4 and its capacity at 8, and grows by doubling.
 * ImageEnhancement and USImageGraphics objects are held through a 4-byte slot that stores a
 * GCHandle value. A Create method fills that slot once, each later wrapper turns it back into the
 * object through ResolveEnhancement or ResolveGraphics and forwards the call, and
 * FreeEnhancementHandle ends an ImageEnhancement's life. The parameterless enhancement wrappers
 * all go through the module-wide prbImgEnhancement, so CreateSharedEnhancement must run before any
 * of them. Small GDI+ value copies, GDI+ start-up and shutdown guarded by a critical section, and
 * release of a four-slot device-context cache complete the set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

using UltrasoundStreamingInterface;
using System.Drawing;
using System.Windows;

partial class Module1
{
    /// <summary>
    /// Appends one 4-byte entry and returns 1, or returns 0 when growth would overflow or the
    /// reallocation fails. In either failure case the vector is left as it was. The size field is
    /// raised only after the copy has succeeded, so a failed append never counts an unwritten slot.
    /// </summary>
    internal static unsafe int AppendItem(ImageFilterBuffer* @this, tagIMAGEFILTERTYPE* _t)
    {
        int* pSize = (int*)((byte*)@this + 4);
        int* pCapacity = (int*)((byte*)@this + 8);
        int oldSize = *pSize;
        int capacity = *pCapacity;
        // Growth happens only when the vector is full. Below capacity the entry goes straight into
        // the existing block.
        if (oldSize == capacity)
        {
            uint data = (uint)(*(int*)@this);
            // This condition holds when _t points inside the current block, between data and data
            // + capacity * 4. Such an element is rejected through ThrowIfFailed because the
            // _recalloc below may move the block, which would leave _t pointing into freed memory
            // before it is copied.
            if (!((uint)_t < data) && !((uint)_t >= (uint)(capacity * 4 + (int)data)))
            {
                ThrowIfFailed(-2147467259);
            }
            int newCapacity;
            // An empty vector starts with room for one entry. A full one doubles, so capacities
            // run 1, 2, 4, 8, and so on. For example, size 3 with capacity 3 grows to 6.
            if (capacity == 0)
            {
                newCapacity = 1;
            }
            else
            {
                newCapacity = oldSize << 1;
                // A negative result catches a shift that overflowed. The upper bound keeps
                // newCapacity * 4, the byte count handed to _recalloc, within a signed 32-bit
                // range: 536870911 * 4 = 2147483644.
                if (newCapacity < 0 || (uint)newCapacity > 536870911u)
                {
                    return 0;
                }
            }
            // _recalloc keeps the existing entries and zero-fills the added room. The new block
            // pointer and capacity are stored only after it succeeds.
            tagIMAGEFILTERTYPE* p = (tagIMAGEFILTERTYPE*)_recalloc((void*)data, (uint)newCapacity, 4u);
            // On failure the old block, size and capacity are untouched, so the caller can keep
            // using the vector.
            if (p == null)
            {
                return 0;
            }
            *pCapacity = newCapacity;
            *(int*)@this = (int)p;
        }
        // The slot address is computed as index * 4 added to the data pointer, which is held as a
        // 32-bit int. This layout therefore assumes 4-byte pointers.
        int index = *pSize;
        ImageFilterBuffer.Wrapper* item = (ImageFilterBuffer.Wrapper*)(index * 4 + *(int*)@this);
        try
        {
            // The 4-byte value is copied only when the computed slot address is non-null.
            if (item != null)
            {
                *(int*)item = *(int*)_t;
            }
        }
        catch
        {
            // The catch gives DestroyItem the slot address before rethrowing. The exception still
            // reaches the caller, and the size is not raised.
            DestroyItem((void*)item, (tagIMAGEFILTERTYPE*)(*(int*)@this + index * 4));
            throw;
        }
        *pSize = *pSize + 1;
        return 1;
    }
    /// <summary>
    /// Reads the size field at offset 4, which counts the stored entries and not the allocated
    /// capacity.
    /// </summary>
    internal static unsafe int GetItemCount(ImageFilterBuffer* @this)
    {
        return *(int*)((byte*)@this + 4);
    }
    /// <summary>
    /// Zeroes the data pointer, size and capacity, giving an empty vector with no block. The first
    /// AppendItem then allocates room for one entry. The same pointer is returned so the call can
    /// be chained.
    /// </summary>
    internal static unsafe ImageFilterBuffer* InitializeVector(ImageFilterBuffer* @this)
    {
        *(int*)@this = 0;
        *(int*)((byte*)@this + 4) = 0;
        *(int*)((byte*)@this + 8) = 0;
        return @this;
    }
    /// <summary>
    /// Overwrites the entry at nIndex in place without touching size or capacity. nIndex is not
    /// compared with either field, so the caller must keep it below the current size.
    /// </summary>
    internal static unsafe void SetItemAt(ImageFilterBuffer* @this,
        int nIndex,
        tagIMAGEFILTERTYPE* _t)
    {
        // Uses the same address arithmetic as AppendItem: data pointer plus nIndex * 4.
        ImageFilterBuffer.Wrapper* item = (ImageFilterBuffer.Wrapper*)(nIndex * 4 + *(int*)@this);
        try
        {
            if (item != null)
            {
                *(int*)item = *(int*)_t;
            }
        }
        catch
        {
            DestroyItem((void*)item, (tagIMAGEFILTERTYPE*)(*(int*)@this + nIndex * 4));
            throw;
        }
    }
    /// <summary>
    /// Copies the single 4-byte value from _t into the slot and returns the slot for chaining.
    /// </summary>
    internal static unsafe ImageFilterBuffer.Wrapper* AssignItem(ImageFilterBuffer.Wrapper* @this,
        tagIMAGEFILTERTYPE* _t)
    {
        *(int*)@this = *(int*)_t;
        return @this;
    }
    /// <summary>
    /// Hands the whole vector to FreeImageFilterBuffer, which owns the release of the data block.
    /// </summary>
    internal static unsafe void ReleaseVector(ImageFilterBuffer* @this)
    {
        FreeImageFilterBuffer(@this);
    }
    /// <summary>
    /// Returns p unchanged and ignores _Size; no memory is allocated here.
    /// </summary>
    internal static unsafe void* ToVoidPointer(uint _Size, tagIMAGEFILTERTYPE* p)
    {
        return (void*)p;
    }
    /// <summary>
    /// Has an empty body, so the catch blocks that call it leave the slot as it is before
    /// rethrowing.
    /// </summary>
    internal static unsafe void DestroyItem(void* ptr, tagIMAGEFILTERTYPE* prev)
    {
    }
    /// <summary>
    /// Has an empty body: memory placed by PlacementNew at a caller's address is not released here.
    /// </summary>
    internal static unsafe void delete(void* memory, void* prev, PlacementScopeG.__clr_placement_new_t _P2)
    {
    }
    /// <summary>
    /// Returns _Where unchanged and ignores _Size, so the object is built in storage the caller
    /// already owns.
    /// </summary>
    internal static unsafe void* PlacementNew(uint _Size, void* _Where, PlacementScopeG.__clr_placement_new_t _P2)
    {
        return _Where;
    }
    /// <summary>
    /// Allocates a fresh ImageEnhancement and pins its identity in a normal GCHandle, which keeps
    /// it alive until FreeEnhancementHandle frees the handle. The handle value is written into the
    /// first 4 bytes, so it must fit in 32 bits, since IntPtr.ToInt32 throws otherwise.
    /// </summary>
    internal static unsafe ProbeImageEnhancement* CreateImageEnhancementHandle(ProbeImageEnhancement* @this)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(new ImageEnhancement());
        *(int*)@this = handle.ToInt32();
        return @this;
    }
    /// <summary>
    /// The cast to EnhancementHandle* relies on ProbeImageEnhancement starting with the same 4-byte
    /// handle slot. The same holds for every wrapper below that takes a ProbeImageEnhancement*.
    /// </summary>
    internal static unsafe void ResetHandleEnhancement(ProbeImageEnhancement* @this)
    {
        ResolveEnhancement((EnhancementHandle*)@this).ResetImageEnhancement();
    }
    /// <summary>
    /// probesnumber is passed through unchanged; any range check belongs to ImageEnhancement.
    /// </summary>
    internal static unsafe void InitializeHandleProbes(ProbeImageEnhancement* @this, int probesnumber)
    {
        ResolveEnhancement((EnhancementHandle*)@this).InitializeProbeImageEnhancement(probesnumber);
    }
    /// <summary>
    /// Returns the filter type by value from the resolved object. The index is not checked here.
    /// </summary>
    internal static unsafe tagIMAGEFILTERTYPE GetHandleFilterType(ProbeImageEnhancement* @this, int index)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).GetImageFilterType(index);
    }
    internal static unsafe void SetHandleFilterType(ProbeImageEnhancement* @this, int index, tagIMAGEFILTERTYPE filtertype)
    {
        ResolveEnhancement((EnhancementHandle*)@this).SetImageFilterType(index, filtertype);
    }
    internal static unsafe void InitializeHandleAcuFilter(ProbeImageEnhancement* @this)
    {
        ResolveEnhancement((EnhancementHandle*)@this).InitializeAcuImageFilter();
    }
    /// <summary>
    /// The folder name string is forwarded as given; a null string reaches the managed method
    /// unchanged.
    /// </summary>
    internal static unsafe void SetHandleAcuIniFolder(ProbeImageEnhancement* @this, string filename)
    {
        ResolveEnhancement((EnhancementHandle*)@this).SetAccuImageFilterIniFolderName(filename);
    }
    internal static unsafe string GetHandleAcuIniFileName(ProbeImageEnhancement* @this)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).GetAccuImageFilterIniFileName();
    }
    /// <summary>
    /// The bool is marshalled as a single byte (U1), matching native one-byte booleans on this
    /// boundary.
    /// </summary>
    internal static unsafe void SetHandleFilterEnabled(ProbeImageEnhancement* @this, [MarshalAs(UnmanagedType.U1)] bool set)
    {
        ResolveEnhancement((EnhancementHandle*)@this).SetImageFilterEnabled(set);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetHandleFilterEnabled(ProbeImageEnhancement* @this)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).GetImageFilterEnabled();
    }
    /// <summary>
    /// data is a raw byte pointer passed straight through. Its length and lifetime are the caller's
    /// responsibility for the whole call, and the int result comes from AcuImagesImageProcessing.
    /// </summary>
    internal static unsafe int ProcessHandleAcuImages(ProbeImageEnhancement* @this, byte* data)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).AcuImagesImageProcessing(data);
    }
    /// <summary>
    /// Returns the List&lt;float&gt; produced by the managed object itself, so changes the caller
    /// makes to that list reach whatever the object shares it with.
    /// </summary>
    internal static unsafe System.Collections.Generic.List<float> GetHandleAccuFilterParams(ProbeImageEnhancement* @this, string filtername)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).GetAccuFilterParams(filtername);
    }
    /// <summary>
    /// paras is a raw float pointer. The number of floats read depends on ImageEnhancement's
    /// handling of ver, not on anything checked here.
    /// </summary>
    internal static unsafe void SetHandleAcuFilterParams(ProbeImageEnhancement* @this, int ver, float* paras)
    {
        ResolveEnhancement((EnhancementHandle*)@this).SetAcuFilterParameters(ver, paras);
    }
    internal static unsafe void CloseHandleAcuImage(ProbeImageEnhancement* @this)
    {
        ResolveEnhancement((EnhancementHandle*)@this).CloseAcuImage();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetHandleSettingsOnTheFly(ProbeImageEnhancement* @this)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).GetSettingParamsOnTheFly();
    }
    /// <summary>
    /// Same shape as SetHandleAcuFilterParams but forwards to SetAcuParamsOnTheFly, which
    /// GetHandleSettingsOnTheFly reports on.
    /// </summary>
    internal static unsafe void SetHandleAcuParamsOnTheFly(ProbeImageEnhancement* @this, int ver, float* paras)
    {
        ResolveEnhancement((EnhancementHandle*)@this).SetAcuParamsOnTheFly(ver, paras);
    }
    internal static unsafe void ApplyHandleAcuFilterSet(ProbeImageEnhancement* @this, System.Collections.Generic.List<float> @params)
    {
        ResolveEnhancement((EnhancementHandle*)@this).ApplyAcuImageFilterSet(@params);
    }
    internal static unsafe void SelectHandleAcuFilterSet(ProbeImageEnhancement* @this, string filtername)
    {
        ResolveEnhancement((EnhancementHandle*)@this).SelectAcuImageFilterSet(filtername);
    }
    internal static unsafe System.Collections.Generic.List<string> GetHandleFilterDefaultNames(ProbeImageEnhancement* @this)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).GetFilterDefaultNames();
    }
    internal static unsafe string GetHandleAcuFilterSetName(ProbeImageEnhancement* @this)
    {
        return ResolveEnhancement((EnhancementHandle*)@this).GetAcuFilterSetName();
    }
    internal static unsafe void SetHandleSpeckleReduction(ProbeImageEnhancement* @this, [MarshalAs(UnmanagedType.U1)] bool SRfilter)
    {
        ResolveEnhancement((EnhancementHandle*)@this).SetSpeckleReductionFilter(SRfilter);
    }
    internal static unsafe void CreateSharedEnhancement()
    {
        // If @new returns null, created stays null and prbImgEnhancement is set to null, which the
        // later wrappers would then dereference.
        ProbeImageEnhancement* p = (ProbeImageEnhancement*)@new(4u);
        ProbeImageEnhancement* created = null;
        try
        {
            if (p != null)
            {
                // An exception from the ImageEnhancement constructor or from GCHandle.Alloc lands
                // in the catch, where the 4-byte block is deleted and the exception rethrown.
                IntPtr handle = (IntPtr)GCHandle.Alloc(new ImageEnhancement());
                *(int*)p = handle.ToInt32();
                created = p;
            }
        }
        catch
        {
            delete((void*)p, 4u);
            throw;
        }
        // The global is assigned only after the try, so a failed creation leaves any previous
        // value of prbImgEnhancement unchanged.
        prbImgEnhancement = created;
    }
    /// <summary>
    /// This wrapper and those that follow mirror the handle wrappers above but always use
    /// prbImgEnhancement, so all callers share one ImageEnhancement and its state.
    /// </summary>
    internal static unsafe void ResetImageEnhancement()
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).ResetImageEnhancement();
    }
    internal static unsafe void InitializeProbeImageEnhancement(int probesnumber)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).InitializeProbeImageEnhancement(probesnumber);
    }
    internal static unsafe tagIMAGEFILTERTYPE GetImageFilterType(int index)
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).GetImageFilterType(index);
    }
    internal static unsafe void SetImageFilterType(int index, tagIMAGEFILTERTYPE filtertype)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).SetImageFilterType(index, filtertype);
    }
    internal static unsafe void InitializeAcuImageFilter()
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).InitializeAcuImageFilter();
    }
    internal static unsafe void SetAccuImageFilterIniFolderName(string name)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).SetAccuImageFilterIniFolderName(name);
    }
    internal static unsafe string GetAccuImageFilterIniFileName()
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).GetAccuImageFilterIniFileName();
    }
    internal static unsafe void SetImageFilterEnabled([MarshalAs(UnmanagedType.U1)] bool set)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).SetImageFilterEnabled(set);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetImageFilterEnabled()
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).GetImageFilterEnabled();
    }
    /// <summary>
    /// Runs processing on the shared object. As with the handle version, data must stay valid for
    /// the whole call.
    /// </summary>
    internal static unsafe int AcuImagesImageProcessing(byte* data)
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).AcuImagesImageProcessing(data);
    }
    internal static unsafe System.Collections.Generic.List<float> GetAccuFilterParams(string filtername)
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).GetAccuFilterParams(filtername);
    }
    /// <summary>
    /// Forwards ver and the raw float pointer to the shared object. How many floats are read is
    /// decided by SetAcuFilterParameters.
    /// </summary>
    internal static unsafe void SetAcuFilterParameters(int ver, float* paras)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).SetAcuFilterParameters(ver, paras);
    }
    internal static unsafe void CloseAcuImage()
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).CloseAcuImage();
    }
    internal static unsafe void ApplyAcuImageFilterSet(System.Collections.Generic.List<float> @params)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).ApplyAcuImageFilterSet(@params);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetSettingParamsOnTheFly()
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).GetSettingParamsOnTheFly();
    }
    /// <summary>
    /// Forwards to SetAcuParamsOnTheFly on the shared object. Its effect is what
    /// GetSettingParamsOnTheFly reports.
    /// </summary>
    internal static unsafe void SetAcuParamsOnTheFly(int ver, float* paras)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).SetAcuParamsOnTheFly(ver, paras);
    }
    internal static unsafe void SelectAcuImageFilterSet(string filtername)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).SelectAcuImageFilterSet(filtername);
    }
    internal static unsafe System.Collections.Generic.List<string> GetFilterDefaultNames()
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).GetFilterDefaultNames();
    }
    internal static unsafe string GetAcuFilterSetName()
    {
        return ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).GetAcuFilterSetName();
    }
    internal static unsafe void SetSpeckleReductionFilter([MarshalAs(UnmanagedType.U1)] bool SRfilter)
    {
        ResolveEnhancement((EnhancementHandle*)prbImgEnhancement).SetSpeckleReductionFilter(SRfilter);
    }
    /// <summary>
    /// Reads the 32-bit handle value from offset 0, turns it back into a GCHandle and returns its
    /// target cast to ImageEnhancement. A zero slot makes the IntPtr-to-GCHandle conversion throw
    /// InvalidOperationException, and a target of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ImageEnhancement ResolveEnhancement(EnhancementHandle* @this)
    {
        IntPtr ptr = new IntPtr(*(int*)@this);
        GCHandle handle = (GCHandle)ptr;
        return (ImageEnhancement)handle.Target;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeEnhancementHandle(EnhancementHandle* @this)
    {
        IntPtr ptr = new IntPtr(*(int*)@this);
        GCHandle handle = (GCHandle)ptr;
        handle.Free();
        *(int*)@this = 0;
    }
    /// <summary>
    /// Like CreateImageEnhancementHandle but wraps an object the caller supplies. The slot is
    /// overwritten without freeing any handle it held before.
    /// </summary>
    internal static unsafe EnhancementHandle* AllocateEnhancementHandle(EnhancementHandle* @this, ImageEnhancement t)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(t);
        *(int*)@this = handle.ToInt32();
        return @this;
    }
    /// <summary>
    /// Copies two consecutive 4-byte floats at offsets 0 and 4 and returns the destination for
    /// assignment chaining.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe Gdiplus.SizeF* AssignSizeF(Gdiplus.SizeF* @this, Gdiplus.SizeF* size)
    {
        *(float*)@this = *(float*)size;
        *(float*)((byte*)@this + 4) = *(float*)((byte*)size + 4);
        return @this;
    }
    /// <summary>
    /// Same two-field copy as AssignSizeF, using 4-byte ints.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe Gdiplus.Size* AssignSize(Gdiplus.Size* @this, Gdiplus.Size* size)
    {
        *(int*)@this = *(int*)size;
        *(int*)((byte*)@this + 4) = *(int*)((byte*)size + 4);
        return @this;
    }
    /// <summary>
    /// Copies two 4-byte floats, as AssignSizeF does.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe Gdiplus.PointF* AssignPointF(Gdiplus.PointF* @this, Gdiplus.PointF* point)
    {
        *(float*)@this = *(float*)point;
        *(float*)((byte*)@this + 4) = *(float*)((byte*)point + 4);
        return @this;
    }
    /// <summary>
    /// Copies two 4-byte ints, as AssignSize does.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe Gdiplus.Point* AssignPoint(Gdiplus.Point* @this, Gdiplus.Point* point)
    {
        *(int*)@this = *(int*)point;
        *(int*)((byte*)@this + 4) = *(int*)((byte*)point + 4);
        return @this;
    }
    /// <summary>
    /// Zeroes the native pointer slot at offset 0, then lets GdipCloneStringFormat write the
    /// clone's pointer there. The GDI+ status of that call is stored at offset 4. The slot stays
    /// zero unless the call writes a clone into it.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe Gdiplus.StringFormat* CloneStringFormat(Gdiplus.StringFormat* @this, Gdiplus.StringFormat* source)
    {
        *(int*)@this = 0;
        *(int*)((byte*)@this + 4) = (int)GdipCloneStringFormat((Gdiplus.GpStringFormat*)*(int*)source, (Gdiplus.GpStringFormat**)@this);
        return @this;
    }
    /// <summary>
    /// Stores the native path pointer in the first 4 bytes and leaves the stored status at offset 4
    /// untouched.
    /// </summary>
    internal static unsafe void SetNativePath(Gdiplus.GraphicsPath* @this, Gdiplus.GpPath* nativePathArg)
    {
        *(int*)@this = (int)nativePathArg;
    }
    /// <summary>
    /// Records only failures. A non-zero status is saved at offset 4 and returned, while Ok (0) is
    /// returned without clearing an earlier saved failure, so the last error stays visible until
    /// another failure replaces it.
    /// </summary>
    internal static unsafe Gdiplus.Status SetPathStatus(Gdiplus.GraphicsPath* @this, Gdiplus.Status status)
    {
        if ((int)status != 0)
        {
            *(int*)((byte*)@this + 4) = (int)status;
            return status;
        }
        return (Gdiplus.Status)0;
    }
    /// <summary>
    /// Calls the two getters for their side effect of bringing the shared GDI+ start-up object and
    /// the DC cache into existence, in that order.
    /// </summary>
    internal static unsafe ATL.ATLImplementationDetails.CImageStaticInitializer* InitializeImageStatics(ATL.ATLImplementationDetails.CImageStaticInitializer* @this)
    {
        GetImageGdiPlusInit();
        GetImageDCCache();
        return @this;
    }
    /// <summary>
    /// Zeroes the GDI+ token at offset 0 and the fields at 28 and 32, then initializes the critical
    /// section that occupies offset 4.
    /// </summary>
    internal static unsafe ATL.CImage.CInitGDIPlus* InitializeGdiPlus(ATL.CImage.CInitGDIPlus* @this)
    {
        *(int*)@this = 0;
        *(int*)((byte*)@this + 28) = 0;
        *(int*)((byte*)@this + 32) = 0;
        // When InitializeCriticalSectionEx fails, the Win32 error is turned into an HRESULT and
        // stored at offset 32. The object itself is still returned.
        if (InitCriticalSectionExCopy((_RTL_CRITICAL_SECTION*)((byte*)@this + 4), 0u, 0u) == 0)
        {
            uint e = GetLastError();
            int code;
            // Zero or negative values are kept as they are. A positive error keeps its low 16 bits
            // OR'd with 0x80070000, so error 5 becomes 0x80070005.
            if ((int)e <= 0)
            {
                code = (int)e;
            }
            else
            {
                code = (int)e & 65535 | -2147024896;
            }
            *(int*)((byte*)@this + 32) = code;
        }
        return @this;
    }
    /// <summary>
    /// Delegates to ShutdownGdiPlusLocked, which takes the object's critical section itself.
    /// </summary>
    internal static unsafe void ShutdownGdiPlus(ATL.CImage.CInitGDIPlus* @this)
    {
        ShutdownGdiPlusLocked(@this);
    }
    /// <summary>
    /// Shuts GDI+ down under the object's critical section so it cannot overlap other code holding
    /// the same lock.
    /// </summary>
    internal static unsafe void ShutdownGdiPlusLocked(ATL.CImage.CInitGDIPlus* @this)
    {
        _RTL_CRITICAL_SECTION* lpCriticalSection = (_RTL_CRITICAL_SECTION*)((byte*)@this + 4);
        EnterCriticalSection(lpCriticalSection);
        uint token = (uint)(*(int*)@this);
        // A zero token means GDI+ was never started or was already shut down, so GdiplusShutdown
        // is skipped.
        if (token != 0u)
        {
            GdiplusShutdown(token);
        }
        *(int*)@this = 0;
        LeaveCriticalSection(lpCriticalSection);
    }
    /// <summary>
    /// Zeroes four 4-byte slots, giving a cache that holds no device contexts.
    /// </summary>
    internal static unsafe ATL.CImage.CDCCache* InitializeDcCache(ATL.CImage.CDCCache* @this)
    {
        *(int*)@this = 0;
        *(int*)((byte*)@this + 4) = 0;
        *(int*)((byte*)@this + 8) = 0;
        *(int*)((byte*)@this + 12) = 0;
        return @this;
    }
    /// <summary>
    /// Walks all four slots with a do-while that runs exactly four times. Each non-zero slot value
    /// is passed to DeleteDC, while empty slots are skipped.
    /// </summary>
    internal static unsafe void ReleaseDcCache(ATL.CImage.CDCCache* @this)
    {
        int atl = 0;
        do
        {
            uint n = (uint)(*(int*)((byte*)@this + atl * 4));
            if (n != 0u)
            {
                DeleteDC((HDC__*)n);
            }
            atl = atl + 1;
        }
        while (atl < 4);
    }
    /// <summary>
    /// Allocates a new USImageGraphics behind a GCHandle stored in the first 4 bytes, the same way
    /// CreateImageEnhancementHandle does. Every measurement wrapper below resolves that slot
    /// through ResolveGraphics.
    /// </summary>
    internal static unsafe MeasurementsGraphics* CreateMeasurementsGraphics(MeasurementsGraphics* @this)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(new USImageGraphics());
        *(int*)@this = handle.ToInt32();
        return @this;
    }
    /// <summary>
    /// The view size, image size and offsets are passed through unchanged. Any scaling between view
    /// and image is done by InitializeDisplayOverlay.
    /// </summary>
    internal static unsafe void InitMeasurementOverlay(MeasurementsGraphics* @this,
        Graphics gGraphics,
        tagDISPLAYSIZE dsViewSize,
        tagDISPLAYSIZE dsImageSize,
        int iImgXOffset,
        int iImgYOffset)
    {
        // The cast to GraphicsHandle* relies on MeasurementsGraphics starting with the 4-byte
        // handle slot. The same holds for every measurement wrapper below.
        ResolveGraphics((GraphicsHandle*)@this).InitializeDisplayOverlay(gGraphics, dsViewSize, dsImageSize, iImgXOffset, iImgYOffset);
    }
    internal static unsafe Graphics GetMeasurementOverlayGraphics(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).GetOverlayGraphics();
    }
    /// <summary>
    /// The HDC is passed as a raw pointer; its lifetime is the caller's concern.
    /// </summary>
    internal static unsafe void SetMeasurementHdc(MeasurementsGraphics* @this, HDC__* hDC)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetHDC(hDC);
    }
    internal static unsafe void InitMeasurements(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).InitializeMeasurements();
    }
    /// <summary>
    /// coeff is forwarded unchanged to SetMetricToPixel, which owns any metric-to-pixel conversion.
    /// </summary>
    internal static unsafe void SetMeasurementMetricToPixel(MeasurementsGraphics* @this, float coeff)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetMetricToPixel(coeff);
    }
    internal static unsafe void SetMeasurementImageZero(MeasurementsGraphics* @this, int imgzero)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetImageZero(imgzero);
    }
    internal static unsafe void ShowMeasurementProbeDepth(MeasurementsGraphics* @this, int depth)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayProbeDepth(depth);
    }
    internal static unsafe void ShowMeasurementProbeFrequency(MeasurementsGraphics* @this, float freq)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayProbeFrequency(freq);
    }
    internal static unsafe void ShowMeasurementProbeParams(MeasurementsGraphics* @this,
        Graphics graphics,
        int xOff,
        int yOff)
    {
        ResolveGraphics((GraphicsHandle*)@this).ProbeParamsInfo(graphics, xOff, yOff);
    }
    /// <summary>
    /// This overload and the next differ only in that the second takes an explicit Graphics target.
    /// The same pattern recurs for the test info, calipers, vectors, distance description and
    /// distance entities below.
    /// </summary>
    internal static unsafe void ShowMeasurementMmodeInfo(MeasurementsGraphics* @this,
        int xOff,
        int yOff,
        int vectnum,
        float deltadist,
        float deltatime)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayMmodeInfo(xOff, yOff, vectnum, deltadist, deltatime);
    }
    internal static unsafe void ShowMeasurementMmodeInfo(MeasurementsGraphics* @this,
        Graphics graphics,
        int xOff,
        int yOff,
        int vectnum,
        float deltadist,
        float deltatime)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayMmodeInfo(graphics, xOff, yOff, vectnum, deltadist, deltatime);
    }
    internal static unsafe void ShowMeasurementMmodeTestInfo(MeasurementsGraphics* @this,
        int framenum1,
        int frametime1,
        int framenum2,
        int frametime2)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayMmodeTestInfo(framenum1, frametime1, framenum2, frametime2);
    }
    internal static unsafe void ShowMeasurementMmodeTestInfo(MeasurementsGraphics* @this,
        Graphics graphics,
        int framenum1,
        int frametime1,
        int framenum2,
        int frametime2)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayMmodeTestInfo(graphics, framenum1, frametime1, framenum2, frametime2);
    }
    internal static unsafe void SetMeasurementVerticalUp(MeasurementsGraphics* @this, [MarshalAs(UnmanagedType.U1)] bool orientation)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetVerticalUpOrientation(orientation);
    }
    internal static unsafe void SetMeasurementHorizontalLeft(MeasurementsGraphics* @this, [MarshalAs(UnmanagedType.U1)] bool orientation)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetHorizontalLeftOrientation(orientation);
    }
    /// <summary>
    /// Forwards the scale and a System.Drawing.Point and returns the int index chosen by
    /// GetVectorIndex.
    /// </summary>
    internal static unsafe int GetMeasurementVectorIndex(MeasurementsGraphics* @this,
        float scale,
        System.Drawing.Point pt)
    {
        return ResolveGraphics((GraphicsHandle*)@this).GetVectorIndex(scale, pt);
    }
    internal static unsafe void DrawMeasurementTimeScale(MeasurementsGraphics* @this, System.Drawing.Rectangle rect, float time)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawMmodeTimeScale(rect, time);
    }
    internal static unsafe void DrawMeasurementTimeCaliper(MeasurementsGraphics* @this, System.Drawing.Rectangle rect, int location)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawMmodeTimeCaliper(rect, location);
    }
    internal static unsafe void DrawMeasurementTimeCaliper(MeasurementsGraphics* @this,
        Graphics graphics,
        System.Drawing.Rectangle rect,
        int location)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawMmodeTimeCaliper(graphics, rect, location);
    }
    internal static unsafe void DrawMeasurementDistanceCaliper(MeasurementsGraphics* @this, System.Drawing.Rectangle rect, int location)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawMmodeDistanceCaliper(rect, location);
    }
    internal static unsafe void DrawMeasurementDistanceCaliper(MeasurementsGraphics* @this,
        Graphics graphics,
        System.Drawing.Rectangle rect,
        int location)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawMmodeDistanceCaliper(graphics, rect, location);
    }
    /// <summary>
    /// Returns the Point computed by DrawMmodeVector, letting the caller track where the vector was
    /// drawn.
    /// </summary>
    internal static unsafe System.Drawing.Point DrawMeasurementVector(MeasurementsGraphics* @this,
        float scale,
        int index)
    {
        return ResolveGraphics((GraphicsHandle*)@this).DrawMmodeVector(scale, index);
    }
    internal static unsafe System.Drawing.Point DrawMeasurementVector(MeasurementsGraphics* @this,
        Graphics graphics,
        float scale,
        int index)
    {
        return ResolveGraphics((GraphicsHandle*)@this).DrawMmodeVector(graphics, scale, index);
    }
    internal static unsafe void ShowMeasurementAnnotation(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayAnnotation();
    }
    internal static unsafe void DrawMeasurementCenterline(MeasurementsGraphics* @this, [MarshalAs(UnmanagedType.U1)] bool set)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawCenterline(set);
    }
    internal static unsafe void DrawMeasurementBiopsyGuide(MeasurementsGraphics* @this, [MarshalAs(UnmanagedType.U1)] bool set)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawBiopsyGuide(set);
    }
    internal static unsafe void DrawMeasurementHorizontalLine(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).HorizontalLine();
    }
    internal static unsafe void ShowMeasurementReferenceImage(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayReferenceImage();
    }
    internal static unsafe void DeleteMeasurementReferenceImage(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).DeleteReferenceImage();
    }
    /// <summary>
    /// The two bools are marshalled as single bytes and forwarded as the left and up pushbutton
    /// states.
    /// </summary>
    internal static unsafe void SetMeasurementPushbutton(MeasurementsGraphics* @this, [MarshalAs(UnmanagedType.U1)] bool left, [MarshalAs(UnmanagedType.U1)] bool up)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetPushbutton(left, up);
    }
    internal static unsafe System.Drawing.Rectangle GetMeasurementPushbuttonArea(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).GetPushbuttonArea();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetMeasurementPushbutton(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).GetPushbutton();
    }
    internal static unsafe void StreamMeasurementCursor(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).StreamCursor();
    }
    internal static unsafe int GetMeasurementHorizontalOffset(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).GetHorizontalOffset();
    }
    internal static unsafe void ClearMeasurementOverlay(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).ClearOverlayGraphics();
    }
    internal static unsafe void ShowMeasurementZoomScale(MeasurementsGraphics* @this, float zoomScale)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayZoomScale(zoomScale);
    }
    internal static unsafe void SetMeasurementZoomScale(MeasurementsGraphics* @this, float scale)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetZoomScale(scale);
    }
    internal static unsafe void ShowMeasurementVolume(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).DisplayVolume();
    }
    /// <summary>
    /// Takes a native tagPOINT by value, not a System.Drawing.Point. ConvertToDrawPoint and
    /// ConvertDrawPointToPoint convert between the two.
    /// </summary>
    internal static unsafe void UpdateMeasurementDistanceLocation(MeasurementsGraphics* @this, tagPOINT pt)
    {
        ResolveGraphics((GraphicsHandle*)@this).UpdateDistanceDescriptionLocation(pt);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CheckMeasurementDistanceField(MeasurementsGraphics* @this, tagPOINT pt)
    {
        return ResolveGraphics((GraphicsHandle*)@this).CheckDistanceDescriptionField(pt);
    }
    internal static unsafe void DrawMeasurementDistanceDescription(MeasurementsGraphics* @this, tagPOINT pt)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawDistanceDescription(pt);
    }
    internal static unsafe void DrawMeasurementDistanceDescription(MeasurementsGraphics* @this, Graphics graphics, tagPOINT pt)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawDistanceDescription(graphics, pt);
    }
    internal static unsafe void SetMeasurementDrawDistanceDescription(MeasurementsGraphics* @this, [MarshalAs(UnmanagedType.U1)] bool display)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetDrawDistanceDescription(display);
    }
    /// <summary>
    /// pt1 and pt2 are output pointers filled by GetDistanceLastPoints, so both must point at
    /// writable tagPOINT storage.
    /// </summary>
    internal static unsafe void GetMeasurementDistanceLastPoints(MeasurementsGraphics* @this,
        tagPOINT* pt1,
        tagPOINT* pt2)
    {
        ResolveGraphics((GraphicsHandle*)@this).GetDistanceLastPoints(pt1, pt2);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DrawMeasurementDistanceEntity(MeasurementsGraphics* @this, tagPOINT pt1, tagPOINT pt2)
    {
        return ResolveGraphics((GraphicsHandle*)@this).DrawDistanceEntity(pt1, pt2);
    }
    /// <summary>
    /// The display flag, marshalled as one byte, is forwarded with the Graphics target. The bool
    /// result is whatever DrawDistanceEntity reports.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DrawMeasurementDistanceEntity(MeasurementsGraphics* @this,
        Graphics graphics,
        tagPOINT pt1,
        tagPOINT pt2,
        [MarshalAs(UnmanagedType.U1)] bool display)
    {
        return ResolveGraphics((GraphicsHandle*)@this).DrawDistanceEntity(graphics, pt1, pt2, display);
    }
    /// <summary>
    /// Returns the float from CalculateDistance unchanged; any unit conversion depends on the
    /// metric-to-pixel coefficient set earlier.
    /// </summary>
    internal static unsafe float CalculateMeasurementDistance(MeasurementsGraphics* @this, tagPOINT pt1, tagPOINT pt2)
    {
        return ResolveGraphics((GraphicsHandle*)@this).CalculateDistance(pt1, pt2);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DisplayMeasurementDistanceEntity(MeasurementsGraphics* @this,
        Graphics graphics,
        tagPOINT pt1,
        tagPOINT pt2)
    {
        return ResolveGraphics((GraphicsHandle*)@this).DisplayDistanceEntity(graphics, pt1, pt2);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetMeasurementDrawLineAndArea(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).GetDrawLineAndArea();
    }
    internal static unsafe void AnnotateMeasurementAerialArea(MeasurementsGraphics* @this, tagPOINT pt, float area)
    {
        ResolveGraphics((GraphicsHandle*)@this).AnnotateAerialArea(pt, area);
    }
    /// <summary>
    /// Uses an out-parameter pattern: DrawCircle fills the tagAERIALDATA at c, and the same pointer
    /// is returned so the call can be used as an expression. c must point at writable storage.
    /// </summary>
    internal static unsafe tagAERIALDATA* DrawMeasurementCircle(MeasurementsGraphics* @this,
        tagAERIALDATA* c,
        Graphics graphics,
        tagPOINT pt1,
        tagPOINT pt2)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawCircle(c, graphics, pt1, pt2);
        return c;
    }
    internal static unsafe void DrawMeasurementFreehandLine(MeasurementsGraphics* @this, tagPOINT pt1, tagPOINT pt2, [MarshalAs(UnmanagedType.U1)] bool draw)
    {
        ResolveGraphics((GraphicsHandle*)@this).DrawFreehandAreaLine(pt1, pt2, draw);
    }
    /// <summary>
    /// Converts a native tagPOINT to a System.Drawing.Point through POINTToPoint and returns it by
    /// value.
    /// </summary>
    internal static unsafe System.Drawing.Point ConvertToDrawPoint(MeasurementsGraphics* @this, tagPOINT pt)
    {
        return ResolveGraphics((GraphicsHandle*)@this).POINTToPoint(pt);
    }
    /// <summary>
    /// Uses the reverse direction with the same out-parameter pattern as DrawMeasurementCircle:
    /// PointToPOINT writes into c, and c is returned.
    /// </summary>
    internal static unsafe tagPOINT* ConvertDrawPointToPoint(MeasurementsGraphics* @this,
        tagPOINT* c,
        System.Drawing.Point pt)
    {
        ResolveGraphics((GraphicsHandle*)@this).PointToPOINT(c, pt);
        return c;
    }
    /// <summary>
    /// The color is a raw uint passed through unchanged to CrossPoint.
    /// </summary>
    internal static unsafe void DrawMeasurementCrossPoint(MeasurementsGraphics* @this, tagPOINT pt, uint color)
    {
        ResolveGraphics((GraphicsHandle*)@this).CrossPoint(pt, color);
    }
    internal static unsafe void SetMeasurementCursor(MeasurementsGraphics* @this, tagPOINT pt, [MarshalAs(UnmanagedType.U1)] bool on)
    {
        ResolveGraphics((GraphicsHandle*)@this).Cursor(pt, on);
    }
    internal static unsafe void UpdateMeasurementPointerEnd(MeasurementsGraphics* @this, tagPOINT pt)
    {
        ResolveGraphics((GraphicsHandle*)@this).UpdatePointerEndLocation(pt);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CheckMeasurementPointerEnd(MeasurementsGraphics* @this, tagPOINT pt)
    {
        return ResolveGraphics((GraphicsHandle*)@this).CheckPointerEndLocation(pt);
    }
    /// <summary>
    /// TestPointer writes its result point into c, which is then returned. The caller supplies both
    /// the storage and the Graphics target.
    /// </summary>
    internal static unsafe tagPOINT* TestMeasurementPointer(MeasurementsGraphics* @this,
        tagPOINT* c,
        Graphics graphics,
        tagPOINT pt1,
        tagPOINT pt2)
    {
        ResolveGraphics((GraphicsHandle*)@this).TestPointer(c, graphics, pt1, pt2);
        return c;
    }
    /// <summary>
    /// Same out-parameter pattern: RotatingPointer fills c, and the rotating flag is forwarded as a
    /// one-byte bool.
    /// </summary>
    internal static unsafe tagPOINT* RotateMeasurementPointer(MeasurementsGraphics* @this,
        tagPOINT* c,
        tagPOINT pt1,
        tagPOINT pt2,
        [MarshalAs(UnmanagedType.U1)] bool rotating)
    {
        ResolveGraphics((GraphicsHandle*)@this).RotatingPointer(c, pt1, pt2, rotating);
        return c;
    }
    internal static unsafe tagPOINT* RotateMeasurementPointer(MeasurementsGraphics* @this,
        tagPOINT* c,
        Graphics graphics,
        tagPOINT pt1,
        tagPOINT pt2,
        [MarshalAs(UnmanagedType.U1)] bool rotating)
    {
        ResolveGraphics((GraphicsHandle*)@this).RotatingPointer(c, graphics, pt1, pt2, rotating);
        return c;
    }
    internal static unsafe void DrawMeasurementPointer(MeasurementsGraphics* @this, tagPOINT pt)
    {
        ResolveGraphics((GraphicsHandle*)@this).Pointer(pt);
    }
    internal static unsafe void RemoveAllMeasurements2(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).RemoveAllMeasurements();
    }
    /// <summary>
    /// Returns the int result of RemoveAllEntities unchanged. RemoveMeasurementEntities,
    /// RedrawMeasurementEntities and RemoveUnfinishedMeasurementEntity also pass their int results
    /// through.
    /// </summary>
    internal static unsafe int RemoveAllMeasurementEntities(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).RemoveAllEntities();
    }
    internal static unsafe int RemoveMeasurementEntities(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).RemoveEntities();
    }
    internal static unsafe void SetMeasurementEntityRemoved(MeasurementsGraphics* @this, [MarshalAs(UnmanagedType.U1)] bool removed)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetEntityRemoved(removed);
    }
    internal static unsafe int RedrawMeasurementEntities(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).RedrawEntities();
    }
    internal static unsafe int RemoveUnfinishedMeasurementEntity(MeasurementsGraphics* @this)
    {
        return ResolveGraphics((GraphicsHandle*)@this).RemoveUnfinishedEntity();
    }
    /// <summary>
    /// Unlike RedrawMeasurementEntities, this forwards to RedrawAllEntities and returns nothing.
    /// </summary>
    internal static unsafe void RedrawAllMeasurementEntities(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).RedrawAllEntities();
    }
    internal static unsafe void CloseMeasurementCalculations(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).CloseCalculations();
    }
    internal static unsafe void SaveMeasurementCalculationsImage(MeasurementsGraphics* @this)
    {
        ResolveGraphics((GraphicsHandle*)@this).SaveCalculationsImage();
    }
    /// <summary>
    /// The folder path string is forwarded as given; any path checking is left to
    /// SetCalculationsFolderPath.
    /// </summary>
    internal static unsafe void SetMeasurementCalculationsFolder(MeasurementsGraphics* @this, string path)
    {
        ResolveGraphics((GraphicsHandle*)@this).SetCalculationsFolderPath(path);
    }
}
