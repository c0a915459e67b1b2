/*
 * Links the measurement overlay to the native-style memory used by the ultrasound image code. The
 * first group of methods resolves one USImageGraphics instance from the shared measGraphics handle
 * and forwards each call to it. StoreGraphicsHandle must therefore fill that handle before any of
 * them run, and FreeGraphicsHandle ends their use. The middle group manages two growable arrays,
 * each laid out as a buffer pointer, a count and a capacity at byte offsets 0, 4 and 8: one holds
 * 32-byte entity records and the other 8-byte points. The rest are thin helpers over the C
 * runtime, Win32, GDI+ and ATL CImage structures that read and write fields at fixed offsets and
 * turn error codes into exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using ATL;

#pragma warning disable CS0169
#pragma warning disable CS0649
#pragma warning disable CS0282
#pragma warning disable CS0626
#pragma warning disable CS0414
internal partial class Module1
{	
	/// <summary>
	/// Each measurement wrapper looks the graphics object up again from measGraphics on every call
	/// instead of caching it, so all of them act on whatever instance the handle names at that
	/// moment.
	/// </summary>
	internal static unsafe int DecreaseDistanceMeasurement()
	{
		USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
		return instance.DecreaseDistanceMeasurement();
	}

	internal static unsafe void SetMeasurementType(tagMEASUREMENT meas)
	{
		USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
		instance.SetMeasurementType(meas);
	}

	internal static unsafe tagMEASUREMENT GetMeasurementType()
	{
		USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
		return instance.GetMeasurementType();
	}

	internal static unsafe void SetMeasurements(bool set)
	{
		USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
		instance.SetMeasurements(set);
	}

	internal static unsafe bool GetMeasurements()
	{
		USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
		return instance.GetMeasurements();
	}

    internal static unsafe void SetMeasurementsFontSize(int size)
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        instance.SetMeasurementsFontSize(size);
    }

    internal static unsafe void SetFonts() {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        instance.SetFonts();
    }
    
    internal static unsafe void PushImageBitmap(Bitmap map)
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        instance.PushImageBitmap(map);
    }
    
    internal static unsafe void IncrementAngleMeasurementPoint()
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        instance.IncrementAngleMeasurementPoint();
    }
    
    internal static unsafe void SetAngleMeasurementPoints(int point)
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        instance.SetAngleMeasurementPoints(point);
    }
    
    internal static unsafe int GetAngleMeasurementPoints()
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        return instance.GetAngleMeasurementPoints();
    }
    
    internal static unsafe bool DrawAngleFromCenterEntity(tagPOINT pt1, tagPOINT pt2)
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        return instance.DrawAngleFromCenterEntity(pt1, pt2);
    }

    internal static unsafe bool DrawAngleEntity(tagPOINT pt1, tagPOINT pt2, tagPOINT pt3)
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        return instance.DrawAngleEntity(pt1, pt2, pt3);
    }
    
    /// <summary>
    /// Same forwarding as the overload above, except that the caller supplies the Graphics to draw
    /// on.
    /// </summary>
    internal static unsafe bool DrawAngleEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2, tagPOINT pt3)
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        return instance.DrawAngleEntity(graphics, pt1, pt2, pt3);
    }
    
    internal static unsafe void DrawCrossHairs()
    {
        USImageGraphics instance = ResolveGraphics((GraphicsHandle*)measGraphics);
        instance.DrawCrossHairs();
    }
    
	/// <summary>
	/// Builds self as a copy of src. The three fields of self are zeroed first, so anything self
	/// held before is overwritten without being released. The buffer is allocated at exactly src's
	/// count and the capacity is set to match, so the AppendEntity calls never have to grow it; for
	/// 3 entities that is one zeroed 96-byte block. If calloc fails, self stays an empty list with
	/// a null buffer.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe TransferRecord* CloneEntityList(TransferRecord* self, TransferRecord* src)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0; 
		*(int*)((byte*)self + 8) = 0; 
		int count = *(int*)((byte*)src + 4);
		if (count != 0) {
			void* buffer = calloc((uint)count, 32u);
			*(int*)self = (int)buffer;
			if (buffer != null){
				*(int*)((byte*)self + 8) = *(int*)((byte*)src + 4);
				int index = 0;
				int offset = 0;
				count = *(int*)((byte*)src + 4);
				while (index < count) {
					if (offset < 0 || index >= count){
						ThrowIfFailed(-2147483637);
						break;
					}
					// Each source entity goes through AppendEntity, which copy-constructs it,
					// string member included, into the next free slot. The offset then advances by
					// the 32-byte record size.
					AppendEntity(self, (tagENTITYDATA*)(offset + *(int*)src));
					index = index + 1;
					offset = offset + 32;
					count = *(int*)((byte*)src + 4);
				}
			}
		}
		return self;
	}
	
	/// <summary>
	/// Uses the same copy scheme as CloneEntityList, but for 8-byte points. It allocates src's
	/// count, sets the capacity to that count, then adds each point in order through AddPoint,
	/// reading source point i at i * 8 from src's buffer.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe PointList* ClonePointList(PointList* self, PointList* src)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0; 
		*(int*)((byte*)self + 8) = 0; 
		int count = *(int*)((byte*)src + 4);
		if (count != 0) {
			void* buffer = calloc((uint)count, 8u);
			*(int*)self = (int)buffer;
			if (buffer != null){
				*(int*)((byte*)self + 8) = *(int*)((byte*)src + 4);
				int index = 0;
				count = *(int*)((byte*)src + 4);
				while (index < count) {
					if (index < 0 || index >= count){
						ThrowIfFailed(-2147483637);
						break;
					}
					AddPoint(self, (tagPOINT*)(index * 8 + *(int*)src));
					index = index + 1;
					count = *(int*)((byte*)src + 4);
				}
			}
		}
		return self;
	}
	
    /// <summary>
    /// Reads the 32-bit value stored at the start of the holder and turns it back into the GCHandle
    /// it came from. The cast to USImageGraphics throws if the handle targets any other type, so
    /// only StoreGraphicsHandle should write that slot.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe USImageGraphics ResolveGraphics(GraphicsHandle* self)
    {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)pointer;
        return (USImageGraphics)handle.Target;
    }

    /// <summary>
    /// Frees the GCHandle named by the holder, which lets the USImageGraphics object be collected,
    /// then zeroes the slot so it no longer names the freed handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeGraphicsHandle(GraphicsHandle* self)
    {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)pointer;
        handle.Free();
        *(int*)self = 0;
    }
    
    /// <summary>
    /// Allocates a normal GCHandle, which keeps t reachable while only its 32-bit value sits in
    /// unmanaged memory. Each call needs a matching FreeGraphicsHandle, or the object is never
    /// collected.
    /// </summary>
    internal unsafe static GraphicsHandle* StoreGraphicsHandle(GraphicsHandle* self, USImageGraphics t)
    {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(t);
        *(int*)self = pointer.ToInt32();
        return self;
    }

	/// <summary>
	/// The index is checked against the count at offset 4, not the capacity, so slots that are
	/// allocated but not yet filled are rejected. An out-of-range index is reported through
	/// ThrowIfFailed, and null is returned if that call returns.
	/// </summary>
	internal static unsafe tagENTITYDATA* GetEntityAt(TransferRecord* self, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 4)){
			return (tagENTITYDATA*)(nIndex * 32 + *(int*)self);
		}
		ThrowIfFailed(-2147483637);
		return null;
	}

	/// <summary>
	/// Appends a copy of t and grows the buffer only when the count equals the capacity. An empty
	/// array gets 1 slot, after which the capacity doubles from the current count: 1, 2, 4, 8.
	/// Returns 1 on success. Returns 0, leaving the array unchanged, when the doubled size would
	/// pass 0x03ffffff entries or reallocation fails.
	/// </summary>
	internal static unsafe int AppendEntity(TransferRecord* self, tagENTITYDATA* t)
	{
		int* capacityField = (int*)((byte*)self + 8);
		int* sizeField = (int*)((byte*)self + 4);
		int size = *sizeField;
		int capacity = *capacityField;
		if(size == capacity){
			uint start = (uint)*(int*)self;
			// If t points inside the current buffer, _recalloc could move it before it is copied,
			// so that case is reported through ThrowIfFailed before growing.
			if((uint)t >= start && (uint)t < (uint)(capacity * 32 + (int)start)){
				ThrowIfFailed(-2147467259);
			}
			int newCapacity;
			if(capacity == 0){
				newCapacity = 1;
			} else {
				newCapacity = size << 1;
				// The limit keeps newCapacity * 32 within a positive 32-bit size (0x03ffffff * 32
				// is 0x7FFFFFE0). A negative value means the shift itself overflowed.
				if(newCapacity < 0 || (uint)newCapacity > 0x03ffffff){
					return 0;
				}
			}
			// _recalloc zeroes the added slots. On failure the old block and all three fields keep
			// their previous values.
			tagENTITYDATA* grown = (tagENTITYDATA*)_recalloc((void*)start, (uint)newCapacity, 32u);
			if (grown == null){
				return 0;
			}
			*capacityField = newCapacity;
			*(int*)self = (int)grown;
		}
		int index = *sizeField;
		TransferRecord.Wrapper* slot = (TransferRecord.Wrapper*)(index * 32 + *(int*)self);
		bool constructed = false;
		// If the copy throws, the finally block passes the slot to ReleaseEntitySlot and the count
		// is never advanced, so a half-built entity is not counted.
		try {
			if (slot != null) {
				CopyConstructEntityData((tagENTITYDATA*)slot, t);
			}
			constructed = true;
		} finally {
			if (!constructed){
				ReleaseEntitySlot(slot, (tagENTITYDATA*)(*(int*)self + index * 32));
			}
		}
		*sizeField = *sizeField + 1;
		return 1;
	}

	internal static unsafe int GetEntityCount(TransferRecord* self)
	{
		return *(int*)((byte*)self + 4);
	}

	/// <summary>
	/// Same bounds rule as GetEntityAt, applied to 8-byte points.
	/// </summary>
	internal static unsafe tagPOINT* GetPointAt(PointList* self, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 4)) {
			return (tagPOINT*)(nIndex * 8 + *(int*)self);
		}
		ThrowIfFailed(-2147483637);
		return null;
	}

	internal static unsafe int GetPointCount(PointList* self)
	{
		return *(int*)((byte*)self + 4);
	}

	/// <summary>
	/// Copy-constructs t into slot nIndex and leaves the count unchanged. Unlike GetEntityAt, the
	/// index is not checked here, so callers must keep it within the allocated slots.
	/// </summary>
	internal static unsafe void SetEntityAt(TransferRecord* self, int nIndex, tagENTITYDATA* t)
	{
		TransferRecord.Wrapper* slot = (TransferRecord.Wrapper*)(nIndex * 32 + *(int*)self);
		bool constructed = false;
		try {
			if (slot != null) {
				CopyConstructEntityData((tagENTITYDATA*)slot, t);
			}
			constructed = true;
		} finally {
			if (!constructed){
				ReleaseEntitySlot(slot, (tagENTITYDATA*)(*(int*)self + nIndex * 32));
			}
		}
	}

	/// <summary>
	/// Copy-constructs in place at self and returns self, so it can serve as a placement
	/// constructor for a slot.
	/// </summary>
	internal static unsafe TransferRecord.Wrapper* InitEntityWrapper(TransferRecord.Wrapper* self, tagENTITYDATA* _t)
	{
		CopyConstructEntityData((tagENTITYDATA*)self, _t);
		return self;
	}
	
	internal static unsafe void ClearEntities(TransferRecord* self)
	{
		ReleaseEntityArray(self);
	}

	/// <summary>
	/// Placement allocation: returns p itself and ignores size. The matching ReleaseEntitySlot does
	/// nothing because no memory was taken; the point versions below behave the same way.
	/// </summary>
	internal static unsafe void* AllocateEntitySlot(uint size, tagENTITYDATA* p)
	{
		return p;
	}

	internal static unsafe void ReleaseEntitySlot(void* memory, tagENTITYDATA* entity)
	{
	}

	internal static unsafe void* AllocatePointSlot(uint size, tagPOINT* p)
	{
		return p;
	}

	internal static unsafe void ReleasePointSlot(void* memory, tagPOINT* point)
	{
	}
	
	/// <summary>
	/// Tears down the string member at offset 4 of each counted entity, then frees the block. Count
	/// and capacity are zeroed even when the buffer was already null, so calling this twice, or on
	/// an empty array, still leaves a valid empty array.
	/// </summary>
	internal static unsafe void ReleaseEntityArray(TransferRecord* self)
	{
		if (*(int*)self != 0) {
			int index = 0;
			if (0 < *(int*)((byte*)self + 4)) {
				int offset = 0;
				do {
					tagENTITYDATA* entity = (tagENTITYDATA*)(offset + *(int*)self);
					DestroyAtlString((AtlObjectHandle*)((byte*)entity + 4));
					index = index + 1;
					offset = offset + 32;
				} while (index < *(int*)((byte*)self + 4));
			}
			free((void*)*(int*)self);
			*(int*)self = 0;
		}
		*(int*)((byte*)self + 4) = 0; 
		*(int*)((byte*)self + 8) = 0; 
	}

	/// <summary>
	/// Tears down the entity's string member. Bit 1 of flags also frees the 32-byte record itself;
	/// flags of 0 only tears down in place, as suits an entity inside an array buffer. Returns self
	/// in both cases.
	/// </summary>
	internal static unsafe void* DeleteEntity(tagENTITYDATA* self, uint flags)
	{
		DestroyAtlString((AtlObjectHandle*)((byte*)self + 4));
		if ((flags & 1) != 0){
			delete(self, 32u);
		}
		return self;
	}
	
	internal static unsafe void delete(void* memory, void* place, PlacementScopeH.__clr_placement_new_t tag)
	{
	}
	
	/// <summary>
	/// Placement form that returns _Where unchanged and ignores size; the matching delete overload
	/// above does nothing.
	/// </summary>
	internal static unsafe void* PlacementNew(uint size, void* _Where, PlacementScopeH.__clr_placement_new_t tag)
	{
        return _Where;
    }

	/// <summary>
	/// Checks run in a fixed order. A zero _SourceSize returns 0 before any pointer is checked, so
	/// null pointers pass when there is nothing to copy. Next, a null destination or source returns
	/// 22, and a destination smaller than the source returns 34; each of these sets errno and calls
	/// the invalid-parameter handler first. memmove allows the two ranges to overlap.
	/// </summary>
	internal static unsafe int CopyMemorySafe(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
	{
		if (_SourceSize == 0){
			return 0;
		}
		if (_Destination == null) {
			*_errno() = 22;
			_invalid_parameter_noinfo();
			return 22;
		}
		if (_Source == null) {
			*_errno() = 22;
			_invalid_parameter_noinfo();
			return 22;
		}
		if (_DestinationSize < _SourceSize) {
			*_errno() = 34;
			_invalid_parameter_noinfo();
			return 34;
		}
		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	/// <summary>
	/// This wrapper and the four after it forward their arguments unchanged to the wide-character
	/// Win32 functions.
	/// </summary>
	internal unsafe static uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, char* lpBuffer, uint nSize, sbyte** Arguments)
	{ 
		return FormatMessageW(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
	}
	
	internal unsafe static int CopyFile(char* lpExistingFileName, char* lpNewFileName, int bFailIfExists)
	{ 
		return CopyFileW(lpExistingFileName, lpNewFileName, bFailIfExists);
	}

	internal unsafe static int GetObject(void* h, int c, void* pv)
	{ 
		return GetObjectW(h, c, pv);
	}
	
	internal unsafe static int SendMessage(WindowHandle* hWnd, uint Msg, uint wParam, int lParam)
	{ 
		return SendMessageW(hWnd, Msg, wParam, lParam);
	}
	
	internal unsafe static int MessageBox(WindowHandle* hWnd, char* lpText, char* lpCaption, uint uType)
	{ 
		return MessageBoxW(hWnd, lpText, lpCaption, uType);
	}

	/// <summary>
	/// Codes 0 and 80 are passed back as non-errors. Code 12 raises a memory exception, and 22, 34
	/// or any other code raises an invalid-argument exception. The return statements after the
	/// throw calls are reached only if those calls return, and on that path the default case gives
	/// 0 rather than the code.
	/// </summary>
	internal static int AfxCrtErrorCheck(int error)
	{
		switch (error){
			case 0:
			case 80:
				return error;
			case 12:
				AfxThrowMemoryException();
				AfxThrowInvalidArgException();
				return error;
			case 22:
			case 34:
				AfxThrowInvalidArgException();
				return error;
			default:
				AfxThrowInvalidArgException();
				return 0;
		}
	}

	internal static unsafe void* AllocateBytes(uint nBytes)
	{
		return malloc(nBytes);
	}

	internal static unsafe void FreeBytes(void* p)
	{
		free(p);
	}
	
	/// <summary>
	/// Maps the memcpy_s result the same way AfxCrtErrorCheck does but returns nothing. The throw
	/// calls after the first in each case run only if the first returns.
	/// </summary>
	internal static unsafe void CopyBytesOrThrow(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		switch (memcpy_s(_S1, _S1max, _S2, _N))
		{
			case 0:
			case 80:
				break;
			case 12:
				AfxThrowMemoryException();
				AfxThrowInvalidArgException();
				AfxThrowInvalidArgException();
				break;
			case 22:
			case 34:
				AfxThrowInvalidArgException();
				AfxThrowInvalidArgException();
				break;
			default:
				AfxThrowInvalidArgException();
				break;
		}
	}

	/// <summary>
	/// Applies the same mapping to CopyMemorySafe. A zero-length copy therefore always succeeds,
	/// while a too-small destination ends in the invalid-argument exception.
	/// </summary>
	internal static unsafe void CopyBytesWithCheck(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		switch (CopyMemorySafe(_S1, _S1max, _S2, _N))
		{
			case 0:
			case 80:
				break;
			case 12:
				AfxThrowMemoryException();
				AfxThrowInvalidArgException();
				AfxThrowInvalidArgException();
				break;
			case 22:
			case 34:
				AfxThrowInvalidArgException();
				AfxThrowInvalidArgException();
				break;
			default:
				AfxThrowInvalidArgException();
				break;
		}
	}
    
	/// <summary>
	/// Writes left, top, right and bottom at offsets 0 to 12. AsRectStruct depends on this same
	/// order to view the CRect as a tagRECT without copying.
	/// </summary>
	internal static unsafe CRect* InitRect(CRect* rect, int left, int top, int right, int bottom)
	{
		*(int*)rect = left;
		*(int*)((byte*)rect + 4) = top;
		*(int*)((byte*)rect + 8) = right;
		*(int*)((byte*)rect + 12) = bottom;
		return rect;
	}

	internal static unsafe tagRECT* AsRectStruct(CRect* self)
	{
		return (tagRECT*)self;
	}

	internal static unsafe CObject* CObjectSelf(CObject* self)
	{
		return self;
	}

	internal static unsafe void DestroyObject(CObject* self)
	{
	}

	internal static unsafe void SerializeObject(CObject* self, CArchive* ar)
	{
	}
	
	internal static unsafe void FreeObjectMemory(void* p)
	{
		delete(p);
	}

	internal static unsafe void AssertObjectValid(CObject* self)
	{
	}

	internal static unsafe void DumpObject(CObject* self, CDumpContext* dc)
	{
	}

	/// <summary>
	/// Registers ExitCleanupCallback through _atexit_m so that it runs when the module exits.
	/// </summary>
	internal static unsafe void RegisterExitCleanup()
	{
		_atexit_m((delegate*<void>)&ExitCleanupCallback);
	}
	
	internal static unsafe void RunExitCleanup()
	{
		bqd();
	}

	/// <summary>
	/// Reads the application name pointer stored at offset 16 of the structure returned by
	/// AfxGetModuleState.
	/// </summary>
	internal static unsafe char* AfxGetAppName()
	{
		return (char*)*(int*)((byte*)AfxGetModuleState() + 16);
	}

	/// <summary>
	/// Both GDI variants pass the handle stored at offset 4 of the object to GetObjectW and return
	/// its result unchanged.
	/// </summary>
	internal static unsafe int GetGdiObjectData(CGdiObject* self, int nCount, void* lpObject)
	{
		return GetObjectW((void*)*(int*)((byte*)self + 4), nCount, lpObject);
	}

	internal static unsafe int GetGdiObjectDataAlt(CGdiObject* self, int nCount, void* lpObject)
	{
		return GetObjectW((void*)*(int*)((byte*)self + 4), nCount, lpObject);
	}

	/// <summary>
	/// Both variants send the message to the window handle stored at offset 32 of the CWnd.
	/// </summary>
	internal static unsafe int SendWindowMessage(CWnd* self, uint message, uint wParam, int lParam)
	{
		return SendMessageW((WindowHandle*)*(int*)((byte*)self + 32), message, wParam, lParam);
	}
	
	internal static unsafe int SendWindowMessageAlt(CWnd* self, uint message, uint wParam, int lParam)
	{
		return SendMessageW((WindowHandle*)*(int*)((byte*)self + 32), message, wParam, lParam);
	}
	
	/// <summary>
	/// Memory from AllocGdipMemory can go back through either FreeGdipMemory or ReleaseGdipMemory,
	/// since both call GdipFree.
	/// </summary>
	internal static unsafe void FreeGdipMemory(void* in_pVoid)
	{
		GdipFree(in_pVoid);
	}

	internal static unsafe void* AllocGdipMemory(uint in_size)
	{
		return GdipAlloc(in_size);
	}

	internal static unsafe void ReleaseGdipMemory(void* in_pVoid)
	{
		GdipFree(in_pVoid);
	}
	
	/// <summary>
	/// Stores x, y, width and height. Unlike InitRect, the last two are sizes rather than edges, so
	/// a 10 by 20 box at (5, 5) is stored as 5, 5, 10, 20.
	/// </summary>
	internal static unsafe Gdiplus.Rect* SetRectBounds(Gdiplus.Rect* self, int x, int y, int width, int height)
	{
		*(int*)self = x;
		*(int*)((byte*)self + 4) = y;
		*(int*)((byte*)self + 8) = width;
		*(int*)((byte*)self + 12) = height;
		return self;
	}

	/// <summary>
	/// Bits 8 to 15 of the format value hold the bit count. For 0x00021808, (0x21808 &gt;&gt; 8)
	/// &amp; 0xff is 0x18, which is 24.
	/// </summary>
	internal static uint GetPixelFormatBitsPerPixel(int pixfmt)
	{
		return (uint)(pixfmt >> 8) & 0xff;
	}

	/// <summary>
	/// This checks bit 16, and IsPixelFormatAlpha checks bit 18; each returns only 0 or 1, whatever
	/// the sign of pixfmt.
	/// </summary>
	internal static int IsPixelFormatIndexed(int pixfmt)
	{
		return pixfmt >>> 16 & 1;
	}

	internal static int IsPixelFormatAlpha(int pixfmt)
	{
		return pixfmt >>> 18 & 1;
	}
	
	/// <summary>
	/// Stores a failing status at offset 8 of the image and leaves the stored value alone on Ok.
	/// The last failure therefore survives later successful calls until TakeImageStatus reads and
	/// clears it.
	/// </summary>
	internal static unsafe Gdiplus.Status SetImageStatus(Gdiplus.Image* self, Gdiplus.Status status)
	{
		if (status != Gdiplus.Status.Ok) {
			*(int*)((byte*)self + 8) = (int)status;
			return status;
		}
		return Gdiplus.Status.Ok;
	}

	internal static unsafe void DeleteGraphicsHandle(Gdiplus.Graphics* self)
	{
		GdipDeleteGraphics((Gdiplus.GpGraphics*)*(int*)self);
	}
	
	/// <summary>
	/// A null image is passed to GdipDrawImageI as a null native pointer. A failing status is
	/// stored at offset 4 of the graphics object and returned.
	/// </summary>
	internal static unsafe Gdiplus.Status DrawImageAt(Gdiplus.Graphics* self, Gdiplus.Image* image,	int x, int y)
	{
		Gdiplus.Status status;
		Gdiplus.GpImage* nativeImage;
		
		if (image != null){
			nativeImage = (Gdiplus.GpImage*)*(int*)((byte*)image + 4);
		}else{
			nativeImage = null;
		}
		status = GdipDrawImageI((Gdiplus.GpGraphics*)*(int*)self, nativeImage, x, y);
		if (status != Gdiplus.Status.Ok) {
			*(int*)((byte*)self + 4) = (int)status;
			return status;
		}
		return Gdiplus.Status.Ok;
	}

	/// <summary>
	/// The Graphics layout used here puts the native pointer at offset 0 and the last failing
	/// status at offset 4. Image keeps its native pointer at offset 4 and its status at offset 8.
	/// </summary>
	internal static unsafe void SetNativeGraphics(Gdiplus.Graphics* self, Gdiplus.GpGraphics* graphics)
	{
		*(int*)(self) = (int)graphics;
	}

	internal static unsafe Gdiplus.Status SetGraphicsStatus(Gdiplus.Graphics* self, Gdiplus.Status status)
	{
		if (status != Gdiplus.Status.Ok) {
			*(int*)((byte*)self + 4) = (int)status;
			return status;
		}
		return Gdiplus.Status.Ok;
	}	

	internal static unsafe Gdiplus.Status GetImagePalette(Gdiplus.Image* self, Gdiplus.ColorPalette* palette, int size){
		Gdiplus.Status status;
		
		status = GdipGetImagePalette((Gdiplus.GpImage*)*(int*)((byte*)self + 4), palette, size);
		if (status != Gdiplus.Status.Ok)  {
			*(int*)((byte*)self + 8) = (int)status;
			return status;
		}
		return Gdiplus.Status.Ok;
	}
	
	/// <summary>
	/// Returns the last stored status and resets the field to 0, so an immediate second call
	/// returns Ok.
	/// </summary>
	internal static unsafe Gdiplus.Status TakeImageStatus(Gdiplus.Image* self)
	{
		int lastStatus;
		lastStatus = *(int*)((byte*)self + 8);
		*(int*)((byte*)self + 8) = 0;
		return (Gdiplus.Status)lastStatus;
	}

	internal static unsafe void SetNativeImage(Gdiplus.Image* self, Gdiplus.GpImage* nativeImage)
	{
		*(int*)((byte*)self + 4) = (int)nativeImage;
	}
	
	/// <summary>
	/// Lock and unlock both go through the native bitmap pointer at offset 4. Each successful lock
	/// needs a matching UnlockBitmapBits call with the same BitmapData.
	/// </summary>
	internal static unsafe Gdiplus.Status LockBitmapBits(Gdiplus.Bitmap* self, Gdiplus.Rect* rect, uint flags, int format, Gdiplus.BitmapData* lockedBitmapData)
	{
		Gdiplus.Status status;
		status = GdipBitmapLockBits((Gdiplus.GpBitmap*)*(int*)((byte*)self + 4), rect, flags, format, lockedBitmapData);
		if (status != Gdiplus.Status.Ok) {
			*(int*)((byte*)self + 8) = (int)status;
			return status;
		}
		return Gdiplus.Status.Ok;
	}

	internal static unsafe Gdiplus.Status UnlockBitmapBits(Gdiplus.Bitmap* self, Gdiplus.BitmapData* lockedBitmapData)
	{
		Gdiplus.Status status;
		status = GdipBitmapUnlockBits((Gdiplus.GpBitmap*)*(int*)((byte*)self + 4), lockedBitmapData);
		if (status != Gdiplus.Status.Ok) {
			*(int*)((byte*)self + 8) = (int)status;
			return status;
		}
		return Gdiplus.Status.Ok;
	}
	
	/// <summary>
	/// Rounds the row size up to a multiple of 4 bytes. For width 10 at 24 bits: 240 bits, (240 +
	/// 31) / 32 is 8 words, and &lt;&lt; 2 gives 32 bytes.
	/// </summary>
	internal static int ComputeStride(int nWidth, int nBPP)
	{
		return (nWidth * nBPP + 31) / 32 << 2;
	}
	
	/// <summary>
	/// Increments the reference count at offset 28 while holding the critical section at offset 4.
	/// </summary>
	internal static unsafe void LockGdiPlusInit(ATL.CImage.CInitGDIPlus* self)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)self + 4));
		*(int*)((byte*)self + 28) = *(int*)((byte*)self + 28) + 1;
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)self + 4));
	}

	/// <summary>
	/// Decrements the count under the same lock. The call that brings it to zero runs
	/// ShutdownGdiPlusLocked while still holding the lock, so a concurrent LockGdiPlusInit waits
	/// until shutdown finishes. Lock and release calls must be paired.
	/// </summary>
	internal static unsafe void ReleaseGdiPlusInit(ATL.CImage.CInitGDIPlus* self)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)self + 4));
		*(int*)((byte*)self + 28) = *(int*)((byte*)self + 28) - 1;
		if (*(int*)((byte*)self + 28) == 0) {
			ShutdownGdiPlusLocked(self);
		}
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)self + 4));
	}

	internal static unsafe HBITMAP__* GetBitmapHandle(ATL.CImage* self)
	{
		return (HBITMAP__*)*(int*)((byte*)self + 4);
	}
	
	/// <summary>
	/// Stores the handle at offset 4, then lets UpdateBitmapInfo fill the other fields for
	/// eOrientation. Any handle stored there before is overwritten, not deleted.
	/// </summary>
	internal static unsafe void AttachBitmap(ATL.CImage* self, HBITMAP__* hBitmap, ATL.CImage.DIBOrientation eOrientation)
	{
		*(int*)((byte*)self + 4) = (int)hBitmap;
		UpdateBitmapInfo(self, eOrientation);
	}
	
	internal static unsafe int CreateImage(ATL.CImage* self, int nWidth, int nHeight, int nBPP, uint dwFlags)
	{
		return CreateImageEx(self, nWidth, nHeight, nBPP, 0u, null, dwFlags);
	}
	
	/// <summary>
	/// Deletes the bitmap only when a handle is attached. DetachBitmap clears the fields before the
	/// delete, so the image is empty afterwards.
	/// </summary>
	internal static unsafe void DestroyImageBitmap(ATL.CImage* self)
	{
		if (*(int*)((byte*)self + 4) != 0) {
			DeleteObject(DetachBitmap(self));
		}
	}

	/// <summary>
	/// Hands the handle to the caller, who then owns it. Bits, width, height, pitch and the flag
	/// bytes are reset, and the fields at offsets 32 and 36 are set to -1.
	/// </summary>
	internal static unsafe HBITMAP__* DetachBitmap(ATL.CImage* self)
	{
		HBITMAP__* bitmap;
		bitmap = (HBITMAP__*)*(int*)((byte*)self + 4);
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		*(int*)((byte*)self + 12) = 0;
		*(int*)((byte*)self + 16) = 0;
		*(int*)((byte*)self + 24) = 0;
		*(int*)((byte*)self + 20) = 0;
		*(int*)((byte*)self + 32) = -1;
		*(int*)((byte*)self + 36) = -1;
		*(sbyte*)((byte*)self + 29) = 0;
		*(sbyte*)((byte*)self + 28) = 0;
		return bitmap;
	}

	internal static unsafe void* GetImageBits(ATL.CImage* self)
	{
		return (void*)*(int*)((byte*)self + 8);
	}

	/// <summary>
	/// Counts nested acquires at offset 44. Only the first acquire takes a DC from the shared
	/// cache, selects the bitmap into it and saves the previously selected object at offset 48.
	/// Every call needs a matching ReleaseImageDC.
	/// </summary>
	internal static unsafe HDC__* AcquireImageDC(ATL.CImage* self)
	{
		*(int*)((byte*)self + 44) = *(int*)((byte*)self + 44) + 1;
		if (*(int*)((byte*)self + 40) == 0) {
			HDC__* dc;
			dc = GetCachedDC(GetImageDCCache());
			*(int*)((byte*)self + 40) = (int)dc;
			*(int*)((byte*)self + 48) = (int)SelectObject(dc, (void*)*(int*)((byte*)self + 4));
		}
		return (HDC__*)*(int*)((byte*)self + 40);
	}

	internal static unsafe int GetHeight(ATL.CImage* self)
	{
		return *(int*)((byte*)self + 16);
	}

	internal static unsafe int GetPitch(ATL.CImage* self)
	{
		return *(int*)((byte*)self + 20);
	}

	internal static unsafe int GetWidth(ATL.CImage* self)
	{
		return *(int*)((byte*)self + 12);
	}
	
	/// <summary>
	/// The last release restores the saved object, returns the DC to the cache and clears offset
	/// 40, so the next AcquireImageDC fetches a fresh DC.
	/// </summary>
	internal static unsafe void ReleaseImageDC(ATL.CImage* self)
	{
		*(int*)((byte*)self + 44) = *(int*)((byte*)self + 44) - 1;
		if (*(int*)((byte*)self + 44) == 0) {
			SelectObject((HDC__*)*(int*)((byte*)self + 40), (void*)*(int*)((byte*)self + 48));
			ReleaseCachedDC(GetImageDCCache(), (HDC__*)*(int*)((byte*)self + 40));
			*(int*)((byte*)self + 40) = 0;
		}
	}

	/// <summary>
	/// Wraps SetDIBColorTable in an acquire and release so the bitmap is selected into a DC while
	/// its color table is written.
	/// </summary>
	internal static unsafe void SetImagePalette(ATL.CImage* self, uint iFirstColor, uint nColors, tagRGBQUAD* prgbColors)
	{
		AcquireImageDC(self);
		SetDIBColorTable((HDC__*)*(int*)((byte*)self + 40), iFirstColor, nColors, prgbColors);
		ReleaseImageDC(self);
	}
	
	/// <summary>
	/// A null destination returns 0 before any DC is taken. Otherwise the image DC is released and
	/// then the StretchBlt result is returned.
	/// </summary>
	internal static unsafe int DrawImageStretch(ATL.CImage* self, HDC__* hDestDC, int xDest, int yDest, int nDestWidth, int nDestHeight, int xSrc, int ySrc, int nSrcWidth, int nSrcHeight, uint dwROP)
	{
		int result;
		if (hDestDC == null) {
			return 0;
		}
		AcquireImageDC(self);
		result = StretchBlt(hDestDC, xDest, yDest, nDestWidth, nDestHeight, (HDC__*)*(int*)((byte*)self + 40), xSrc, ySrc, nSrcWidth, nSrcHeight, dwROP);
		ReleaseImageDC(self);
		return result;
	}

	internal static int GetFormatVersion()
	{
		return 1;
	}
	
	/// <summary>
	/// Reports whether InitImageGdiPlus succeeds on the shared init object.
	/// </summary>
	internal static unsafe bool IsRequiredDcAvailable()
	{
		return InitImageGdiPlus(GetImageGdiPlusInit());
	}

	/// <summary>
	/// Returns 0 when cchDest is between 1 and cchMax inclusive, and a fixed negative code
	/// otherwise. With cchMax of 100, values 0 and 101 fail and 100 passes. pszDest is never read.
	/// </summary>
	internal static unsafe int ValidateStringBuffer(char* pszDest, uint cchDest, uint cchMax)
	{
		int result = 0;
		if (cchDest == 0 || cchDest > cchMax) {
			result = -2147024809;
		}
		return result;
	}
}
