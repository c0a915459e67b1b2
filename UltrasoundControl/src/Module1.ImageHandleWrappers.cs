/*
 * Manipulates raw point lists and element arrays, and forwards calls from a USProbeImage struct to
 * a managed USImage. A point list is read as an int data pointer at offset 0, a count at offset 4
 * and a capacity at offset 8, with 8-byte points; element arrays use the same pointer and count
 * with 4-byte slots. RemoveElementAt shifts the tail over a removed slot, and CopyArray
 * reallocates or empties a destination before appending each source point through AddPoint.
 * CreateProbeImage stores a GC handle in a USProbeImage's first four bytes, and every later
 * wrapper resolves it with GetManagedImage and calls the matching method.
 */
using System;
using System.Drawing;
using System.Collections;

unsafe internal partial class Module1
{
    /// <summary>
    /// Deletes the point at nIndex in place and returns 1, or returns 0 when nIndex is outside
    /// 0..count-1. No memory is freed: the buffer keeps its size and only the count at offset 4
    /// shrinks. This is why CopyArray can empty a list by calling it from the last index down.
    /// </summary>
    internal static int RemoveElementAt(ATL.PointList* b, int nIndex)
    {
        // A negative index, an index equal to or above the count, and any index on an empty list
        // all fail this test and leave the list untouched.
        if (nIndex >= 0 && nIndex < *(int*)((IntPtr)b + 4))
        {
            // Removing the last element needs no data move, because nothing sits after it; only
            // the count is lowered.
            if (nIndex != *(int*)((IntPtr)b + 4) - 1)
            {
                // Bytes from the removed slot to the end of the list. Example: count 5, nIndex 1
                // gives (5-1)*8 = 32 bytes, the slot is at data+8 and the source is data+16. Then
                // 32-8 = 24 bytes (points 2, 3 and 4) move down to slots 1, 2 and 3.
                uint num = (uint)((*(int*)((IntPtr)b + 4) - nIndex) * 8);
                // The data pointer is read as a 32-bit int at offset 0, so the slot address is
                // computed in 32-bit integer arithmetic.
                int num2 = nIndex * 8 + *(int*)b;
                void* ptr = (void*)(num2 + 8);
                uint num3 = num - 8;
                uint num4 = num;
                // The destination is the removed slot, with the span from it to the end as its
                // size. The source is the next slot, with one element less as the length, so the
                // copy never reads past the old last element.
                int num5 = SafeMemoryCopy((void*)num2, num4, ptr, num3);
                // Results 0 and 80 go on to the count decrement. A result of 12 raises a memory
                // exception, while 22, 34 or any other value raises an invalid-argument exception.
                switch (num5)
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
            *(int*)((IntPtr)b + 4) = *(int*)((IntPtr)b + 4) - 1;
            // The count is lowered once, after any move, so the shifted data and the count
            // describe the same list.
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Makes b hold the same points as src and returns b. When the counts differ, b's buffer is
    /// freed and replaced by a zeroed one sized for src. When they match, b keeps its buffer and is
    /// emptied element by element. Either way, every point is then appended with AddPoint in src
    /// order.
    /// </summary>
    internal static ATL.PointList* CopyArray(ATL.PointList* b, ATL.PointList* src)
    {
        int num = *(int*)((IntPtr)b + 4);
        // Only the counts are compared, not the capacity at offset 8, so a destination with an
        // equal count keeps its existing buffer.
        if (num != *(int*)((IntPtr)src + 4))
        {
            FreeByteBuffer(b);
            // calloc zeroes count × 8 bytes; a src count of 3 asks for 3 elements of 8 bytes, 24
            // bytes in all.
            void* ptr = calloc((uint)(*(int*)((IntPtr)src + 4)), 8u);
            *(int*)b = (int)ptr;
            // The capacity at offset 8 is set to src's count only when allocation succeeded. On
            // failure the data pointer is stored as null and the capacity is left as it was.
            if (ptr != null)
            {
                *(int*)((IntPtr)b + 8) = *(int*)((IntPtr)src + 4);
            }
        }
        else
        {
            // Walks from the last index down to 0, so each RemoveElementAt takes the no-move
            // branch and just decrements the count. Example: count 3 removes index 2, then 1, then
            // 0, leaving count 0.
            int num2 = num;
            while (num2 > 0)
            {
                int nIndex;
                nIndex = num2 - 1;
                RemoveElementAt(b, nIndex);
                num2 = nIndex;
            }
        }
        // Appends src points one at a time; AddPoint receives the address of point num3, which is
        // src's data pointer plus num3*8.
        int num3 = 0;
        int num4 = *(int*)((IntPtr)src + 4);
        while (num3 < num4)
        {
            if (num3 < 0 || num3 >= num4)
            {
                ThrowIfFailed(-2147483637);
                break;
            }
            AddPoint(b, (tagPOINT*)(num3 * 8 + *(int*)src));
            num3++;
            // src's count is reread after every append, so the loop bound follows src if its count
            // changes while copying.
            num4 = *(int*)((IntPtr)src + 4);
        }
        // Returning b lets the caller use the result directly as the assigned list.
        return b;
    }

    /// <summary>
    /// Returns the address of slot nIndex in an array of 4-byte handles, using the data pointer at
    /// offset 0 and the count at offset 4. Example: nIndex 3 gives data + 12. The result points
    /// into the array's own buffer.
    /// </summary>
    internal static ATL.AtlObjectHandle* GetElementAt(ATL.ElementArray* b, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((IntPtr)b + 4))
        {
            return (ATL.AtlObjectHandle*)(nIndex * 4 + *(int*)b);
        }
        // An out-of-range index, including any index on an empty array, goes to ThrowIfFailed with
        // the error code; if that call returns, the caller gets null.
        ThrowIfFailed(-2147483637);
        return null;
    }

    internal static void FreeHandle(ATL.AerialDataList* b)
    {
        ClearAerialData(b);
    }

    internal static int AppendShortText(Calibration.ShortTextBuffer* _Destination, char* _Source)
    {
        // wcscat_s appends _Source to the destination treated as a 100-character wide buffer,
        // terminator included. It returns 0 on success or a nonzero error code when the result
        // would not fit.
        return wcscat_s((char*)_Destination, 100u, _Source);
    }

    internal static int AppendLongText(Calibration.LongTextBuffer* _Destination, char* _Source)
    {
        // Works like AppendShortText, but the destination is treated as 1000 wide characters. The
        // size must match the real buffer, because wcscat_s bounds its writes by it.
        return wcscat_s((char*)_Destination, 1000u, _Source);
    }

    /// <summary>
    /// Placement allocation: the size is ignored and the given storage p is returned, so
    /// construction happens in memory the caller already owns.
    /// </summary>
    internal static void* AllocatePlacement(uint num, tagAERIALDATA* p)
    {
        return p;
    }

    /// <summary>
    /// Matching release for AllocatePlacement; it does nothing because the storage belongs to the
    /// caller.
    /// </summary>
    internal static void ReleasePlacement(void* A_0, tagAERIALDATA* A_1)
    {
    }

    /// <summary>
    /// Placement delete counterpart for PlacementNew; nothing is freed because PlacementNew never
    /// allocates.
    /// </summary>
    internal static void delete(void* A_0, void* A_1, PlacementScopeI.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Returns the supplied address and ignores the size, so the object is built in place.
    /// </summary>
    internal static void* PlacementNew(uint A_0, void* A_1, PlacementScopeI.__clr_placement_new_t A_2)
    {
        return A_1;
    }

    internal static void RegisterExitHandler()
    {
        // Registers ExitHandlerCallback with _atexit_m, passing its address as an unmanaged
        // function pointer, so it runs when the exit handlers are processed.
        _atexit_m((delegate*<void>)(&ExitHandlerCallback));
    }

    internal static void CleanupRuntime()
    {
        bqd();
    }

    internal static USProbeImage* CreateProbeImage(USProbeImage* b)
    {
        // Allocates a normal GCHandle for a new USImage, which keeps the object alive while the
        // handle exists. The handle is written as a 32-bit int into the first four bytes of b. The
        // wrappers below rely on b holding such a handle when they pass it to GetManagedImage.
        IntPtr value = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(new USImage());
        *(int*)b = (int)((void*)value);
        return b;
    }

    internal static Graphics GetDisplayGraphics2(USProbeImage* b)
    {
        // Each wrapper from here on casts b to ImageHandle* and resolves the image object with
        // GetManagedImage. It forwards its arguments unchanged and returns the object's result
        // where there is one.
        return GetManagedImage((ImageHandle*)b).GetDisplayGraphics();
    }

    internal static void SetControlsGraphics2(USProbeImage* b, Graphics graphics)
    {
        GetManagedImage((ImageHandle*)b).SetControlsGraphics(graphics);
    }

    internal static Graphics GetControlsGraphics2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetControlsGraphics();
    }

    internal static void InitializeImageVariables2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).InitializeImageVariables();
    }

    internal static void ResetImageVariables2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ResetImageVariables();
    }

    internal static void InitializeMmodeImageVariables2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).InitializeMmodeImageVariables();
    }

    internal static void InitializeMmodeVariables2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).InitializeMmodeVariables();
    }

    internal static void ResetMmodeParams2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ResetMmodeParams();
    }

    internal static int SetMmodeImageBuffers2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).SetMmodeImageBuffers();
    }

    internal static bool GetMmodeQuality2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMmodeQuality();
    }

    internal static void SetMmodeQualityMsg2(USProbeImage* b, bool setqualitymsg)
    {
        GetManagedImage((ImageHandle*)b).SetMmodeQualityMsg(setqualitymsg);
    }

    internal static bool GetMmodeQualityMsg2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMmodeQualityMsg();
    }

    internal static void SetMmodeAvailability2(USProbeImage* b, bool availability)
    {
        GetManagedImage((ImageHandle*)b).SetMmodeAvailability(availability);
    }

    internal static bool GetMmodeAvailability2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMmodeAvailability();
    }

    internal static int GetMmodeVector2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMmodeVector();
    }

    internal static int GetProbeVectorsNumber2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetProbeVectorsNumber();
    }

    internal static int GetMmodeDistance2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMmodeDistance();
    }

    internal static float GetMmodeTime2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMmodeTime();
    }

    internal static void StartAudioMode2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).StartAudioMode();
    }

    internal static void KillAudioMode2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).KillAudioMode();
    }

    internal static void SetAudioRecorded2(USProbeImage* b, bool playing)
    {
        GetManagedImage((ImageHandle*)b).SetAudioRecorded(playing);
    }

    internal static void SetViewMaximized2(USProbeImage* b, bool midthmaximized)
    {
        GetManagedImage((ImageHandle*)b).SetViewMaximized(midthmaximized);
    }

    internal static void InitializeScan2D3(USProbeImage* b)
    {
        // Calls the parameterless InitializeScan2D overload; InitializeScan2D2 below passes an
        // explicit width and height instead.
        GetManagedImage((ImageHandle*)b).InitializeScan2D();
    }

    internal static void InitializeScan2D2(USProbeImage* b, int width, int height)
    {
        // width and height reach the image object without any validation in this wrapper.
        GetManagedImage((ImageHandle*)b).InitializeScan2D(width, height);
    }

    internal static void SetImage3602(USProbeImage* b, bool set)
    {
        GetManagedImage((ImageHandle*)b).SetImage360(set);
    }

    internal static void SetImageAScan2(USProbeImage* b, bool set)
    {
        GetManagedImage((ImageHandle*)b).SetImageAScan(set);
    }

    internal static bool GetImageAScan2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetImageAScan();
    }

    internal static tagDISPLAYSIZE* GetImageSize2(USProbeImage* b, tagDISPLAYSIZE* c)
    {
        // The image object writes the size into c, and c is returned so the call can be used
        // directly as a value.
        GetManagedImage((ImageHandle*)b).GetImageSize(c);
        return c;
    }

    internal static void LayoutImageView2(USProbeImage* b, int width, int height)
    {
        GetManagedImage((ImageHandle*)b).LayoutImageView(width, height);
    }

    internal static void InitializeImageEnvironment2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).InitializeImageEnvironment();
    }

    internal static void ResetLoopCycle2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ResetLoopCycle();
    }

    internal static void InitializeDisplay2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).InitializeDisplay();
    }

    internal static void SetImageProbeID2(USProbeImage* b, short probeID)
    {
        GetManagedImage((ImageHandle*)b).SetImageProbeID(probeID);
    }

    internal static void SetImgHorizontalLeftOrientation2(USProbeImage* b, bool set)
    {
        GetManagedImage((ImageHandle*)b).SetImgHorizontalLeftOrientation(set);
    }

    internal static bool GetImgHorizontalLeftOrientation2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetImgHorizontalLeftOrientation();
    }

    internal static void SetImgVerticalUpOrientation2(USProbeImage* b, bool set)
    {
        GetManagedImage((ImageHandle*)b).SetImgVerticalUpOrientation(set);
    }

    internal static bool GetImgVerticalUpOrientation2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetImgVerticalUpOrientation();
    }

    internal static void RotateImage2(USProbeImage* b, int deg)
    {
        GetManagedImage((ImageHandle*)b).RotateImage(deg);
    }

    internal static void EnableSCCompound2(USProbeImage* b, bool enable)
    {
        GetManagedImage((ImageHandle*)b).EnableSCCompound(enable);
    }

    internal static void SetDoubler2(USProbeImage* b, bool enable)
    {
        GetManagedImage((ImageHandle*)b).SetDoubler(enable);
    }

    internal static bool GetDoubler2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetDoubler();
    }

    internal static void SetQuad2(USProbeImage* b, bool enable)
    {
        GetManagedImage((ImageHandle*)b).SetQuad(enable);
    }

    internal static bool GetCompound2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCompound();
    }

    internal static void SetCompound2(USProbeImage* b, bool enable)
    {
        GetManagedImage((ImageHandle*)b).SetCompound(enable);
    }

    internal static bool GetCompoundFlag(USProbeImage* b)
    {
        // Same call as GetCompound2; both names read the compound setting through GetCompound.
        return GetManagedImage((ImageHandle*)b).GetCompound();
    }

    internal static void SetCFM2(USProbeImage* b, bool set)
    {
        GetManagedImage((ImageHandle*)b).SetCFM(set);
    }

    internal static bool GetCFM2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCFM();
    }

    internal static void ApplyCFMGain2(USProbeImage* b, byte gain)
    {
        GetManagedImage((ImageHandle*)b).ApplyCFMGain(gain);
    }

    internal static void SetTrapezoidalAngle2(USProbeImage* b, bool trapezoidal)
    {
        GetManagedImage((ImageHandle*)b).SetTrapezoidalAngle(trapezoidal);
    }

    internal static void SetFileAcquisitionLines2(USProbeImage* b, uint lines)
    {
        GetManagedImage((ImageHandle*)b).SetFileAcquisitionLines(lines);
    }

    internal static int GetFileAcquisitionLines2(USProbeImage* b)
    {
        // SetFileAcquisitionLines2 takes the line count as uint, while this getter casts the
        // result to int. In an unchecked context, a uint of 3000000000 would come back as
        // -1294967296.
        return (int)GetManagedImage((ImageHandle*)b).GetFileAcquisitionLines();
    }

    internal static int GetAcquisitionLines2(USProbeImage* b)
    {
        // The same int cast as in GetFileAcquisitionLines2 applies to this line count.
        return (int)GetManagedImage((ImageHandle*)b).GetAcquisitionLines();
    }

    internal static void RebuildScanConverter2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).RebuildScanConverter();
    }

    internal static void UpdateScanConverterParams2(USProbeImage* b, int width, int height)
    {
        GetManagedImage((ImageHandle*)b).UpdateScanConverterParams(width, height);
    }

    internal static void ClearImage2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ClearImage();
    }

    internal static void UseOverlay2(USProbeImage* b, bool use)
    {
        GetManagedImage((ImageHandle*)b).UseOverlay(use);
    }

    internal static void SetOverlayBitmap2(USProbeImage* b, HBITMAP__* bitmap)
    {
        GetManagedImage((ImageHandle*)b).SetOverlayBitmap(bitmap);
    }

    internal static void DrawBackground2(USProbeImage* b, WindowHandle* hwnd)
    {
        GetManagedImage((ImageHandle*)b).DrawBackground(hwnd);
    }

    internal static void CopyBufferToImageFrame2(USProbeImage* b, byte* frame)
    {
        GetManagedImage((ImageHandle*)b).CopyBufferToImageFrame(frame);
    }

    internal static void CopyCFMBufferToImageFrame2(USProbeImage* b, byte* frame)
    {
        GetManagedImage((ImageHandle*)b).CopyCFMBufferToImageFrame(frame);
    }

    internal static void EnableOEMImaging2(USProbeImage* b, bool enable)
    {
        GetManagedImage((ImageHandle*)b).EnableOEMImaging(enable);
    }

    internal static Graphics PreDrawImageGraphics2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).PreDrawImageGraphics();
    }

    internal static void DrawNewImageGraphics2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).DrawNewImageGraphics();
    }

    internal static void GetImageForMeasurements2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).GetImageForMeasurements();
    }

    internal static void DrawUSImage2(USProbeImage* b, byte* data, byte* CFMimagebuffer)
    {
        // Overload that passes the image data and the CFM buffer; DrawUSImage3 below calls the
        // overload that takes no arguments.
        GetManagedImage((ImageHandle*)b).DrawUSImage(data, CFMimagebuffer);
    }

    internal static void DrawUSImage3(USProbeImage* b)
    {
        // Counterpart of DrawUSImage2 that lets the image object draw from its own buffers.
        GetManagedImage((ImageHandle*)b).DrawUSImage();
    }

    internal static Graphics DrawUSCustomImage2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).DrawUSCustomImage();
    }

    internal static int GetTotalScans2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetTotalScans();
    }

    internal static void TickStreamingCursor2(USProbeImage* b, bool tick)
    {
        GetManagedImage((ImageHandle*)b).TickStreamingCursor(tick);
    }

    internal static void BufferImageForPreview2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).BufferImageForPreview();
    }

    internal static void SetZoomingEnabled2(USProbeImage* b, bool zoom)
    {
        GetManagedImage((ImageHandle*)b).SetZoomingEnabled(zoom);
    }

    internal static bool GetZoomingEnabled2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetZoomingEnabled();
    }

    internal static void ZoomImage2(USProbeImage* b, System.Drawing.Point pt1, System.Drawing.Point pt2)
    {
        // System.Drawing.Point is a struct, so the two zoom corners arrive at the image object as
        // copies.
        GetManagedImage((ImageHandle*)b).ZoomImage(pt1, pt2);
    }

    internal static void ZoomImageIncrement2(USProbeImage* b, float scale)
    {
        GetManagedImage((ImageHandle*)b).ZoomImageIncrement(scale);
    }

    internal static void ResetZoomImage2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ResetZoomImage();
    }

    internal static float GetZoomScale2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetZoomScale();
    }

    internal static float GetMaxZoomScale2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMaxZoomScale();
    }

    internal static void DrawCurrentFrame2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).DrawCurrentFrame();
    }

    internal static void DrawCineFrame2(USProbeImage* b, int framenumber)
    {
        GetManagedImage((ImageHandle*)b).DrawCineFrame(framenumber);
    }

    internal static float GetScanTime2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetScanTime();
    }

    internal static void StartImageScan2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).StartImageScan();
    }

    internal static void StopImageScan2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).StopImageScan();
    }

    internal static void SetScanRunning2(USProbeImage* b, bool scanning)
    {
        GetManagedImage((ImageHandle*)b).SetScanRunning(scanning);
    }

    internal static bool GetScanRunning2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetScanRunning();
    }

    internal static bool GetDisplayAutoVolumeInfo2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetDisplayAutoVolumeInfo();
    }

    internal static void SetDisplayAutoVolumeInfo2(USProbeImage* b, bool set)
    {
        GetManagedImage((ImageHandle*)b).SetDisplayAutoVolumeInfo(set);
    }

    internal static int SetCineBuffer2(USProbeImage* b, int frames)
    {
        return GetManagedImage((ImageHandle*)b).SetCineBuffer(frames);
    }

    internal static void ClearCineBuffer2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ClearCineBuffer();
    }

    internal static void ClearCFMCineBuffer2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ClearCFMCineBuffer();
    }

    internal static void ClearCFMImageBuffer2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ClearCFMImageBuffer();
    }

    internal static byte* GetCineBufferPtr2(USProbeImage* b)
    {
        // The returned raw pointer comes straight from the image object; this wrapper adds no
        // checks on it.
        return GetManagedImage((ImageHandle*)b).GetCineBufferPtr();
    }

    internal static byte* GetCFMCineBufferPtr2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCFMCineBufferPtr();
    }

    internal static byte* GetCurrentCineFramePtr2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCurrentCineFramePtr();
    }

    internal static byte* GetCineFramePtr2(USProbeImage* b, int frame)
    {
        // frame is passed through with no range check here; any limit on it is whatever the image
        // object enforces.
        return GetManagedImage((ImageHandle*)b).GetCineFramePtr(frame);
    }

    internal static byte* GetCineCFMFramePtr2(USProbeImage* b, int frame)
    {
        return GetManagedImage((ImageHandle*)b).GetCineCFMFramePtr(frame);
    }

    internal static byte* GetCurrentCineCFMFramePtr2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCurrentCineCFMFramePtr();
    }

    internal static void SetCineFrameNumber2(USProbeImage* b, int framenumber)
    {
        GetManagedImage((ImageHandle*)b).SetCineFrameNumber(framenumber);
    }

    internal static int GetCineFrameNumber2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCineFrameNumber();
    }

    internal static int GetCineFrames2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCineFrames();
    }

    internal static void StartCFMIdler2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).StartCFMIdler();
    }

    internal static void StopCFMIdler2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).StopCFMIdler();
    }

    internal static void PlayCine2(USProbeImage* b, bool play)
    {
        GetManagedImage((ImageHandle*)b).PlayCine(play);
    }

    internal static void StepCineBuffer2(USProbeImage* b, int step)
    {
        GetManagedImage((ImageHandle*)b).StepCineBuffer(step);
    }

    internal static void ResetCineCounters2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).ResetCineCounters();
    }

    internal static void SetCineCycleTimes2(USProbeImage* b, short* cycletimes)
    {
        // cycletimes is a raw short pointer passed through unchanged; how many values are read
        // from it is decided by the image object, not by this wrapper.
        GetManagedImage((ImageHandle*)b).SetCineCycleTimes(cycletimes);
    }

    internal static void GetCineCycleTimes2(USProbeImage* b, short* scancycletimes)
    {
        // The image object writes into scancycletimes, so the caller supplies a buffer large
        // enough for what it writes.
        GetManagedImage((ImageHandle*)b).GetCineCycleTimes(scancycletimes);
    }

    internal static int SaveAudioWithMPEG2(USProbeImage* b, string filename)
    {
        // Converts the image object's bool result to 1 for true and 0 for false, giving an integer
        // status to native-style callers.
        return GetManagedImage((ImageHandle*)b).SaveAudioWithMPEG(filename) ? 1 : 0;
    }

    internal static int GetCineToMPEGConversionTime2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCineToMPEGConversionTime();
    }

    internal static int GetCurrentMPEGConversionTime2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCurrentMPEGConversionTime();
    }

    internal static void SaveCineLoopToMPEG2(USProbeImage* b, string filename)
    {
        GetManagedImage((ImageHandle*)b).SaveCineLoopToMPEG(filename);
    }

    internal static byte* Get3DBitmapArray2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).Get3DBitmapArray();
    }

    internal static void SetNewImageUpdated2(USProbeImage* b, bool updated)
    {
        GetManagedImage((ImageHandle*)b).SetNewImageUpdated(updated);
    }

    internal static bool GetNewImageUpdated2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetNewImageUpdated();
    }

    internal static void ButtonMouseDown2(USProbeImage* b, System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)b).ButtonMouseDown(pt);
    }

    internal static void ButtonMouseMove2(USProbeImage* b, System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)b).ButtonMouseMove(pt);
    }

    internal static void ButtonMouseUp2(USProbeImage* b, System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)b).ButtonMouseUp(pt);
    }

    internal static void AnnotationCharInput2(USProbeImage* b, string nChar)
    {
        GetManagedImage((ImageHandle*)b).AnnotationCharInput(nChar);
    }

    internal static void SetStartingMouseLocation2(USProbeImage* b, System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)b).SetStartingMouseLocation(pt);
    }

    internal static void SetCurrentMouseLocation2(USProbeImage* b, System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)b).SetCurrentMouseLocation(pt);
    }

    internal static float GetMMPerPixelScale2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetMMPerPixelScale();
    }

    internal static float GetAdjustedMMPerPixelScale2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetAdjustedMMPerPixelScale();
    }

    internal static int GetZeroOfYScale2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetZeroOfYScale();
    }

    internal static void TurnOffTGC2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).TurnOffTGC();
    }

    internal static void TurnOnTGC2(USProbeImage* b)
    {
        GetManagedImage((ImageHandle*)b).TurnOnTGC();
    }

    internal static void SetTGC2(USProbeImage* b, int* userTGC)
    {
        GetManagedImage((ImageHandle*)b).SetTGC(userTGC);
    }

    internal static void CreateImagePrecompLUT2(USProbeImage* b, byte* Lut)
    {
        GetManagedImage((ImageHandle*)b).CreateImagePrecompLUT(Lut);
    }

    internal static void CreateImageCompLUT2(USProbeImage* b, byte* Lut)
    {
        GetManagedImage((ImageHandle*)b).CreateImageCompLUT(Lut);
    }

    internal static void SetViewSize2(USProbeImage* b, tagDISPLAYSIZE size)
    {
        // tagDISPLAYSIZE is passed by value, so the image object receives a copy of the caller's
        // size.
        GetManagedImage((ImageHandle*)b).SetViewSize(size);
    }

    internal static tagDISPLAYSIZE* GetViewSize2(USProbeImage* b, tagDISPLAYSIZE* c)
    {
        GetManagedImage((ImageHandle*)b).GetViewSize(c);
        // Fills c through the image object and returns it, the same pattern as GetImageSize2.
        return c;
    }

    internal static int GetImageBufferSize2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetImageBufferSize();
    }

    internal static int GetSamplesPerVector2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetSamplesPerVector();
    }

    internal static void SetVectorsPerImage2(USProbeImage* b, int vectors)
    {
        GetManagedImage((ImageHandle*)b).SetVectorsPerImage(vectors);
    }

    internal static int GetVectorsPerImage2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetVectorsPerImage();
    }

    internal static void SetCFMImageBufferSize2(USProbeImage* b, int bufersize)
    {
        GetManagedImage((ImageHandle*)b).SetCFMImageBufferSize(bufersize);
    }

    internal static int GetCFMImageBufferSize2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCFMImageBufferSize();
    }

    internal static void SetCFMVectorsPerImage2(USProbeImage* b, int vectors)
    {
        GetManagedImage((ImageHandle*)b).SetCFMVectorsPerImage(vectors);
    }

    internal static int GetCFMVectorsPerImage2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCFMVectorsPerImage();
    }

    internal static void SetCFMSamplesPerVector2(USProbeImage* b, int samples)
    {
        GetManagedImage((ImageHandle*)b).SetCFMSamplesPerVector(samples);
    }

    internal static int GetCFMSamplesPerVector2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCFMSamplesPerVector();
    }

    internal static void SetFrameAveraging2(USProbeImage* b, bool avg)
    {
        GetManagedImage((ImageHandle*)b).SetFrameAveraging(avg);
    }

    internal static bool GetFrameAveraging2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetFrameAveraging();
    }

    internal static void SetProcessCompoundAvg2(USProbeImage* b, bool avg)
    {
        GetManagedImage((ImageHandle*)b).SetProcessCompoundAvg(avg);
    }

    internal static bool GetProcessCompoundAvg2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetProcessCompoundAvg();
    }

    internal static void SetCompoundingWeight2(USProbeImage* b, float weight)
    {
        GetManagedImage((ImageHandle*)b).SetCompoundingWeight(weight);
    }

    internal static float GetCompoundingWeight2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetCompoundingWeight();
    }

    internal static void SetFrameAveragingWeight2(USProbeImage* b, float weight)
    {
        GetManagedImage((ImageHandle*)b).SetFrameAveragingWeight(weight);
    }

    internal static void SetImageScanRadius2(USProbeImage* b, float radius)
    {
        GetManagedImage((ImageHandle*)b).SetImageScanRadius(radius);
    }

    internal static void CFMScaleBitmap2(USProbeImage* b, Bitmap bmp)
    {
        GetManagedImage((ImageHandle*)b).CFMScaleBitmap(bmp);
    }

    internal static void SetImgBitmapSize2(USProbeImage* b, int xOff, int yOff, int width, int height)
    {
        GetManagedImage((ImageHandle*)b).SetImgBitmapSize(xOff, yOff, width, height);
    }

    internal static Image ScreenshotImage2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).ScreenshotImage();
    }

    internal static int GetFPSRate2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetFPSRate();
    }

    internal static bool PerformProbeTesting2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).PerformProbeTesting();
    }

    internal static ArrayList GetBadTransducersList2(USProbeImage* b)
    {
        return GetManagedImage((ImageHandle*)b).GetBadTransducersList();
    }

    internal static tagRECT* GetImageRectangle2(USProbeImage* b, tagRECT* c)
    {
        GetManagedImage((ImageHandle*)b).GetImageRectangle(c);
        // Fills c with the image rectangle and returns it for use as a value, as GetImageSize2
        // does.
        return c;
    }

    internal static bool CheckBoundaries2(USProbeImage* b, tagPOINT* pt)
    {
        // pt is passed as a pointer, so the image object reads the caller's point in place.
        return GetManagedImage((ImageHandle*)b).CheckBoundaries(pt);
    }

    internal static bool CheckZoomBoundaries(USProbeImage* b, tagPOINT* pt1, tagPOINT* pt2, tagPOINT* pt3, tagPOINT* pt4)
    {
        // Forwards the four corner points to the image object's CheckZoomBondaries method, named
        // as it is there, and returns its answer unchanged.
        return GetManagedImage((ImageHandle*)b).CheckZoomBondaries(pt1, pt2, pt3, pt4);
    }

    internal static int GetPeakVolumeIndex2(USProbeImage* b)
    {
        // Returns the index from the image object with no range check added here.
        return GetManagedImage((ImageHandle*)b).GetPeakVolumeIndex();
    }
}
