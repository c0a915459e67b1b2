/*
 * Gives Module1 static access to one managed USImage object whose GCHandle sits as an int in a
 * four-byte native cell. InitializeUSProbeImageClass builds that cell and stores it in
 * usbProbeImage. The wrappers pass usbProbeImage, or an explicit cell in the ...Of variants, to
 * GetManagedImage. GetManagedImage rebuilds the GCHandle and forwards the call to its USImage
 * target. Initialization must therefore precede any wrapper, and FreeImageHandle, which clears a
 * cell, must come last. The file also holds a placement new/delete pair, bounded wide-string copy
 * helpers returning zero or a negative status, and a getter for hMutex.
 */
using System;
using System.Runtime.InteropServices; 
using System.Windows.Forms;
using System.Drawing;

unsafe static partial class Module1
{

    /// <summary>
    /// The four ...Of methods resolve the cell passed as B instead of usbProbeImage. They can drive
    /// a USImage held in any cell with the same four-byte layout.
    /// </summary>
    internal static void RefreshDisplayOf(USProbeImage* B) 
    {
        // USProbeImage* is reinterpreted as ImageHandle* with no conversion, because both refer to
        // the same cell whose first int holds the handle value.
        GetManagedImage((ImageHandle*)B).RefreshDisplay();
    }

    internal static void UndoRefreshDisplayOf(USProbeImage* B) 
    {
        GetManagedImage((ImageHandle*)B).UndoRefreshDisplay();
    }

    internal static void PushToStreamingOf(USProbeImage* B) 
    {
        GetManagedImage((ImageHandle*)B).PushToStreaming();
    }

    /// <summary>
    /// The Bitmap object is returned as USImage hands it back; no copy is made in this wrapper.
    /// </summary>
    internal static System.Drawing.Bitmap GetUpdatedBitmapOf(USProbeImage* B) 
    {
        return GetManagedImage((ImageHandle*)B).GetUpdatedImageBitmap();
    }

    /// <summary>
    /// Allocates the cell, creates a new USImage, and keeps the object reachable through a normal
    /// GCHandle (the default type for GCHandle.Alloc). It then publishes the cell in usbProbeImage.
    /// </summary>
    internal static void InitializeUSProbeImageClass()
    {
        // Four bytes is exactly the int slot that GetManagedImage and FreeImageHandle read back.
        USProbeImage* ptr = (USProbeImage*)@new(4);
        // constructed stays false if the USImage constructor or GCHandle.Alloc throws. That lets
        // the finally block tell a failed build from a finished one.
        bool constructed = false;
        USProbeImage* result;
        try 
        {
            // If the allocation yields null, no USImage is created and usbProbeImage is set to
            // null.
            if ((ptr != null))
            {
                // The handle value is stored as a 32-bit int in the cell. GetManagedImage widens
                // it back into an IntPtr to recover the same handle.
                IntPtr val = (IntPtr)GCHandle.Alloc((new USImage()));
                *((int*)ptr) = (int)val;
                result = ptr;
            }
            else
            {
                result = null;
            }
            // This is set only after either branch finishes, so an exception in either branch
            // leaves it false.
            constructed = true;
        }
        finally
        {
            // On failure the cell is released before the exception propagates. usbProbeImage keeps
            // its previous value because the assignment below is never reached.
            if (!constructed)
            {
                delete(ptr, 4);
            }
        }
        usbProbeImage = result;
    }

    /// <summary>
    /// GetDisplayGraphics, SetControlsGraphics and GetControlsGraphics pass Graphics objects
    /// straight through. Which surface each one refers to is decided inside USImage.
    /// </summary>
    internal static System.Drawing.Graphics GetDisplayGraphics()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetDisplayGraphics();
    }

    internal static void SetControlsGraphics(System.Drawing.Graphics graphics) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetControlsGraphics(graphics);
    }

    internal static System.Drawing.Graphics GetControlsGraphics() 
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetControlsGraphics();
    }

    /// <summary>
    /// From here on, each wrapper resolves the handle again on every call instead of caching the
    /// USImage. It always acts on whatever cell usbProbeImage points to at that moment.
    /// </summary>
    internal static void InitializeImageVariables()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).InitializeImageVariables();
    }

    internal static void ResetImageVariables()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ResetImageVariables();
    }

    internal static void InitializeMmodeImageVariables()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).InitializeMmodeImageVariables();
    }

    internal static void InitializeMmodeVariables()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).InitializeMmodeVariables();
    }

    internal static void ResetMmodeParams()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ResetMmodeParams();
    }

    /// <summary>
    /// The int result comes back exactly as USImage returns it; this wrapper gives it no meaning of
    /// its own.
    /// </summary>
    internal static int SetMmodeImageBuffers()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).SetMmodeImageBuffers();
    }

    /// <summary>
    /// MarshalAs(UnmanagedType.I1) makes the bool a single byte when the method crosses a native
    /// boundary, instead of the default four-byte Win32 BOOL. The same attribute recurs on the bool
    /// parameters and results throughout this file.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetMmodeQuality()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMmodeQuality();
    }

    internal static void SetMmodeQualityMsg([MarshalAs(UnmanagedType.I1)] bool setqualitymsg)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetMmodeQualityMsg(setqualitymsg);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetMmodeQualityMsg()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMmodeQualityMsg();
    }

    internal static void SetMmodeAvailability([MarshalAs(UnmanagedType.I1)] bool availability)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetMmodeAvailability(availability);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetMmodeAvailability()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMmodeAvailability();
    }

    internal static int GetMmodeVector()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMmodeVector();
    }

    internal static int GetProbeVectorsNumber()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetProbeVectorsNumber();
    }

    internal static int GetMmodeDistance()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMmodeDistance();
    }

    internal static float GetMmodeTime()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMmodeTime();
    }

    /// <summary>
    /// StartAudioMode and KillAudioMode only forward the call. The bAudioMode and bAudioOpened
    /// globals are not changed here.
    /// </summary>
    internal static void StartAudioMode()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).StartAudioMode();
    }

    internal static void KillAudioMode()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).KillAudioMode();
    }

    internal static void SetAudioRecorded([MarshalAs(UnmanagedType.I1)] bool playing)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetAudioRecorded(playing);
    }

    internal static void InitializeDisplay()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).InitializeDisplay();
    }

    internal static void SetViewMaximized([MarshalAs(UnmanagedType.I1)] bool midthmaximized) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetViewMaximized(midthmaximized);
    }

    /// <summary>
    /// width and height are forwarded without any range check in this wrapper.
    /// </summary>
    internal static void LayoutImageView(int width, int height)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).LayoutImageView(width, height);
    }

    internal static int GetImageBufferSize()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetImageBufferSize();
    }

    internal static int GetSamplesPerVector()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetSamplesPerVector();
    }

    internal static void SetVectorsPerImage(int vectors)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetVectorsPerImage(vectors);
    }

    internal static int GetVectorsPerImage()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetVectorsPerImage();
    }

    internal static void SetCFMImageBufferSize(int bufersize)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCFMImageBufferSize(bufersize);
    }

    internal static int GetCFMImageBufferSize()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCFMImageBufferSize();
    }

    internal static void SetCFMVectorsPerImage(int vectors)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCFMVectorsPerImage(vectors);
    }

    internal static int GetCFMVectorsPerImage()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCFMVectorsPerImage();
    }

    internal static void SetCFMSamplesPerVector(int samples)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCFMSamplesPerVector(samples);
    }

    internal static int GetCFMSamplesPerVector()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCFMSamplesPerVector();
    }

    /// <summary>
    /// There are two InitializeScan2D overloads. This one passes no size, and the next one supplies
    /// width and height.
    /// </summary>
    internal static void InitializeScan2D()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).InitializeScan2D();
    }

    internal static void InitializeScan2D(int width, int height)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).InitializeScan2D(width, height);
    }

    internal static void SetImage360([MarshalAs(UnmanagedType.I1)] bool set)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetImage360(set);
    }

    internal static void SetImageAScan([MarshalAs(UnmanagedType.I1)] bool set)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetImageAScan(set);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetImageAScan()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetImageAScan();
    }

    internal static void InitializeImageEnvironment()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).InitializeImageEnvironment();
    }

    internal static void ResetLoopCycle()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ResetLoopCycle();
    }

    /// <summary>
    /// probeID is a short, so values at this boundary are limited to -32768..32767.
    /// </summary>
    internal static void SetImageProbeID(short probeID)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetImageProbeID(probeID);
    }

    internal static void SetImgHorizontalLeftOrientation([MarshalAs(UnmanagedType.I1)] bool set)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetImgHorizontalLeftOrientation(set);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetImgHorizontalLeftOrientation()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetImgHorizontalLeftOrientation();
    }

    internal static void SetImgVerticalUpOrientation([MarshalAs(UnmanagedType.I1)] bool set) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetImgVerticalUpOrientation(set);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetImgVerticalUpOrientation()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetImgVerticalUpOrientation();
    }

    /// <summary>
    /// deg is forwarded as given; no normalisation of the angle is done in this wrapper.
    /// </summary>
    internal static void RotateImage(int deg)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).RotateImage(deg);
    }

    internal static void EnableSCCompound([MarshalAs(UnmanagedType.I1)] bool enable)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).EnableSCCompound(enable);
    }

    internal static void SetDoubler([MarshalAs(UnmanagedType.I1)] bool enable)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetDoubler(enable);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetDoubler()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetDoubler();
    }

    internal static void SetQuad([MarshalAs(UnmanagedType.I1)] bool enable)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetQuad(enable);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetQuad()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetQuad();
    }

    internal static void SetCompound([MarshalAs(UnmanagedType.I1)] bool enable)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCompound(enable);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetCompound()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCompound();
    }

    internal static void SetCFM([MarshalAs(UnmanagedType.I1)] bool set) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCFM(set);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetCFM()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCFM();
    }

    /// <summary>
    /// gain is a Byte, so callers can only pass 0 to 255.
    /// </summary>
    internal static void ApplyCFMGain(Byte gain) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ApplyCFMGain(gain);
    }

    internal static void SetTrapezoidalAngle([MarshalAs(UnmanagedType.I1)] bool trapezoidal)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetTrapezoidalAngle(trapezoidal);
    }

    internal static void SetFileAcquisitionLines(uint lines)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetFileAcquisitionLines(lines);
    }

    internal static uint GetFileAcquisitionLines()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetFileAcquisitionLines();
    }

    internal static uint GetAcquisitionLines()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetAcquisitionLines();
    }

    internal static void RebuildScanConverter()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).RebuildScanConverter();
    }

    internal static void UpdateScanConverterParams(int width, int height)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).UpdateScanConverterParams(width, height);
    }

    internal static void UseOverlay([MarshalAs(UnmanagedType.I1)] bool use) {
        GetManagedImage((ImageHandle*)usbProbeImage).UseOverlay(use);
    }
    /// <summary>
    /// The HBITMAP pointer is forwarded as is; this wrapper neither copies the bitmap nor releases
    /// it.
    /// </summary>
    internal static void SetOverlayBitmap(HBITMAP__* bitmap) {
        GetManagedImage((ImageHandle*)usbProbeImage).SetOverlayBitmap(bitmap);
    }
    internal static void DrawBackground(WindowHandle* hwnd) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).DrawBackground(hwnd);
    }

    /// <summary>
    /// frame is forwarded without a length, so no bounds check happens in this wrapper; the same
    /// holds for the CFM variant below.
    /// </summary>
    internal static void CopyBufferToImageFrame(Byte* frame) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).CopyBufferToImageFrame(frame);
    }

    internal static void CopyCFMBufferToImageFrame(Byte* frame) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).CopyCFMBufferToImageFrame(frame);
    }

    internal static System.Drawing.Graphics DrawUSCustomImage()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).DrawUSCustomImage();
    }

    internal static void EnableOEMImaging([MarshalAs(UnmanagedType.I1)] bool enable)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).EnableOEMImaging(enable);
    }

    internal static System.Drawing.Graphics PreDrawImageGraphics()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).PreDrawImageGraphics();
    }

    internal static void DrawNewImageGraphics()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).DrawNewImageGraphics();
    }

    /// <summary>
    /// Both DrawImage overloads map onto USImage.DrawUSImage. The second also passes buffer and
    /// CFMbuffer along.
    /// </summary>
    internal static void DrawImage()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).DrawUSImage();
    }

    internal static void DrawImage(Byte* buffer, Byte* CFMbuffer)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).DrawUSImage(buffer, CFMbuffer);
    }

    internal static void GetImageForMeasurements()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).GetImageForMeasurements();
    }

    internal static int GetTotalScans()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetTotalScans();
    }

    internal static void TickStreamingCursor([MarshalAs(UnmanagedType.I1)] bool tick)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).TickStreamingCursor(tick);
    }

    internal static void BufferImageForPreview()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).BufferImageForPreview();
    }

    internal static void SetZoomingEnabled([MarshalAs(UnmanagedType.I1)] bool zoom)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetZoomingEnabled(zoom);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetZoomingEnabled()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetZoomingEnabled();
    }

    /// <summary>
    /// Point is a struct, so USImage receives copies of pt1 and pt2 and can't change the caller's
    /// points.
    /// </summary>
    internal static void ZoomImage(System.Drawing.Point pt1, System.Drawing.Point pt2) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ZoomImage(pt1, pt2);
    }

    internal static void ZoomImageIncrement(float scale) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ZoomImageIncrement(scale);
    }

    internal static void ResetZoomImage()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ResetZoomImage();
    }

    /// <summary>
    /// GetZoomScale and GetMaxZoomScale return USImage's float values unchanged.
    /// </summary>
    internal static float GetZoomScale()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetZoomScale();
    }

    internal static float GetMaxZoomScale()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMaxZoomScale();
    }

    internal static void DrawCurrentFrame()
    { 
        GetManagedImage((ImageHandle*)usbProbeImage).DrawCurrentFrame();
    }

    internal static void DrawCineFrame(int framenumber)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).DrawCineFrame(framenumber);
    }

    internal static float GetScanTime()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetScanTime();
    }

    /// <summary>
    /// StartImageScan and StopImageScan forward directly; they leave the Module1 flags such as
    /// bCineRunning untouched.
    /// </summary>
    internal static void StartImageScan()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).StartImageScan();
    }

    internal static void StopImageScan()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).StopImageScan();
    }

    internal static void SetScanRunning([MarshalAs(UnmanagedType.I1)] bool scanning)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetScanRunning(scanning);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetScanRunning()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetScanRunning();
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetDisplayAutoVolumeInfo()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetDisplayAutoVolumeInfo();
    }

    internal static void SetDisplayAutoVolumeInfo([MarshalAs(UnmanagedType.I1)] bool set)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetDisplayAutoVolumeInfo(set);
    }

    internal static int SetCineBuffer(int frames)
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).SetCineBuffer(frames);
    }

    internal static void ClearCineBuffer()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ClearCineBuffer();
    }

    internal static void ClearCFMCineBuffer()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ClearCFMCineBuffer();
    }

    internal static void ClearCFMImageBuffer()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ClearCFMImageBuffer();
    }

    /// <summary>
    /// The Byte* getters in this group return raw pointers obtained from USImage. Nothing here
    /// pins, copies or frees the memory they address.
    /// </summary>
    internal static Byte* GetCineBufferPtr()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCineBufferPtr();
    }

    internal static Byte* GetCFMCineBufferPtr()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCFMCineBufferPtr();
    }

    internal static Byte* GetCurrentCineFramePtr()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCurrentCineFramePtr();
    }

    internal static Byte* GetCurrentCineCFMFramePtr()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCurrentCineCFMFramePtr();
    }

    /// <summary>
    /// frame goes through unchecked, so valid indices are whatever USImage accepts.
    /// </summary>
    internal static Byte* GetCineFramePtr(int frame)
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCineFramePtr(frame);
    }

    internal static Byte* GetCineCFMFramePtr(int frame)
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCineCFMFramePtr(frame);
    }

    internal static void SetCineFrameNumber(int framenumber)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCineFrameNumber(framenumber);
    }

    internal static int GetCineFrameNumber()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCineFrameNumber();
    }

    internal static int GetCineFrames()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCineFrames();
    }

    internal static void StartCFMIdler()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).StartCFMIdler();
    }

    internal static void StopCFMIdler()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).StopCFMIdler();
    }

    internal static void PlayCine([MarshalAs(UnmanagedType.I1)] bool play)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).PlayCine(play);
    }

    internal static void StepCineBuffer(int step)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).StepCineBuffer(step);
    }

    internal static void ResetCineCounters()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ResetCineCounters();
    }

    /// <summary>
    /// SetCineCycleTimes and GetCineCycleTimes forward a short* with no count. The array length is
    /// agreed between the caller and USImage.
    /// </summary>
    internal static void SetCineCycleTimes(short* cycletimes)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCineCycleTimes(cycletimes);
    }

    internal static void GetCineCycleTimes(short* scancycletimes)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).GetCineCycleTimes(scancycletimes);
    }

    /// <summary>
    /// filename is forwarded as given, and the bool result comes back as one byte under the I1
    /// marshalling.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool SaveAudioWithMPEG(string filename) 
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).SaveAudioWithMPEG(filename);
    }

    internal static int GetCineToMPEGConversionTime()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCineToMPEGConversionTime();
    }

    internal static int GetCurrentMPEGConversionTime()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCurrentMPEGConversionTime();
    }

    internal static void SaveCineLoopToMPEG(string filename)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SaveCineLoopToMPEG(filename);
    }

    internal static Byte* Get3DBitmapArray()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).Get3DBitmapArray();
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetNewImageUpdated()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetNewImageUpdated();
    }

    internal static void SetNewImageUpdated([MarshalAs(UnmanagedType.I1)] bool updated)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetNewImageUpdated(updated);
    }

    /// <summary>
    /// The mouse wrappers forward System.Drawing.Point values, which are structs, so USImage works
    /// on copies. CheckBoundaries below differs: it hands over tagPOINT by pointer.
    /// </summary>
    internal static void ButtonMouseDown(System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ButtonMouseDown(pt);
    }

    internal static void ButtonMouseMove(System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ButtonMouseMove(pt);
    }

    internal static void ButtonMouseUp(System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ButtonMouseUp(pt);
    }

    internal static void AnnotationCharInput(string nChar)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).AnnotationCharInput(nChar);
    }

    internal static void SetStartingMouseLocation(System.Drawing.Point pt) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetStartingMouseLocation(pt);
    }

    internal static void SetCurrentMouseLocation(System.Drawing.Point pt)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCurrentMouseLocation(pt);
    }

    internal static float GetMMPerPixelScale()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetMMPerPixelScale();
    }

    internal static float GetAdjustedMMPerPixelScale()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetAdjustedMMPerPixelScale();
    }

    internal static int GetZeroOfYScale()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetZeroOfYScale();
    }

    /// <summary>
    /// size is copied into a local before the call; the value forwarded is the same as the
    /// argument.
    /// </summary>
    internal static void SetViewSize(tagDISPLAYSIZE size)
    {
        tagDISPLAYSIZE displaySize = size;
        GetManagedImage((ImageHandle*)usbProbeImage).SetViewSize(displaySize);
    }

    internal static void TurnOffTGC()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).TurnOffTGC();
    }

    internal static void TurnOnTGC() 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).TurnOnTGC();
    }

    /// <summary>
    /// userTGC is forwarded as a raw int pointer without a count. How many ints are read through it
    /// is up to USImage.
    /// </summary>
    internal static void SetTGC(int* userTGC) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetTGC(userTGC);
    }

    /// <summary>
    /// The precomp and comp LUT setters forward Byte pointers without a length. The table size is
    /// set by what USImage reads.
    /// </summary>
    internal static void CreateImagePrecompLUT(Byte* Lut) 
    {
        GetManagedImage((ImageHandle*)usbProbeImage).CreateImagePrecompLUT(Lut);
    }

    internal static void CreateImageCompLUT(Byte* Lut)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).CreateImageCompLUT(Lut);
    }

    internal static void SetFrameAveraging([MarshalAs(UnmanagedType.I1)] bool avg)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetFrameAveraging(avg);
    }
    
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetFrameAveraging()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetFrameAveraging();
    }

    internal static void SetProcessCompoundAvg([MarshalAs(UnmanagedType.I1)] bool avg)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetProcessCompoundAvg(avg);
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool GetProcessCompoundAvg()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetProcessCompoundAvg();
    }

    internal static void SetCompoundingWeight(float weight)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetCompoundingWeight(weight);
    }

    internal static float GetCompoundingWeight() 
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetCompoundingWeight();
    }

    internal static void SetFrameAveragingWeight(float weight)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetFrameAveragingWeight(weight);
    }

    internal static void SetImageScanRadius(float radius)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).SetImageScanRadius(radius);
    }

    internal static void CFMScaleBitmap(System.Drawing.Bitmap bmp)
    {
        GetManagedImage((ImageHandle*)usbProbeImage).CFMScaleBitmap(bmp);
    }

    /// <summary>
    /// The four ints go through in the order xOff, yOff, width, height, with no validation here.
    /// </summary>
    internal static void SetImgBitmapSize(int xOff, int yOff, int width, int height) {
        GetManagedImage((ImageHandle*)usbProbeImage).SetImgBitmapSize(xOff, yOff, width, height);
    }

    internal static System.Drawing.Image ScreenshotImage() 
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).ScreenshotImage();
    }

    internal static int GetFPSRate() 
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetFPSRate();
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool PerformProbeTesting()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).PerformProbeTesting();
    }

    /// <summary>
    /// ArrayList is untyped, so callers cast each element to whatever type USImage put in the list.
    /// </summary>
    internal static System.Collections.ArrayList GetBadTransducersList() 
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetBadTransducersList();
    }

    /// <summary>
    /// RefreshDisplay, UndoRefreshDisplay and PushToStreaming repeat the ...Of wrappers fixed to
    /// usbProbeImage. For example, RefreshDisplay() equals RefreshDisplayOf(usbProbeImage).
    /// </summary>
    internal static void RefreshDisplay()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).RefreshDisplay();
    }

    internal static void UndoRefreshDisplay()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).UndoRefreshDisplay();
    }

    internal static void PushToStreaming()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).PushToStreaming();
    }

    internal static void ClearImage()
    {
        GetManagedImage((ImageHandle*)usbProbeImage).ClearImage();
    }

    /// <summary>
    /// pt is passed by pointer, which lets the callee read and write the caller's tagPOINT
    /// directly.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool CheckBoundaries(tagPOINT* pt)
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).CheckBoundaries(pt);
    }

    /// <summary>
    /// All four corners go by pointer, so the callee sees the caller's tagPOINT values themselves,
    /// not copies.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool CheckZoomBondaries(tagPOINT* pt1, tagPOINT* pt2, tagPOINT* pt3, tagPOINT* pt4)
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).CheckZoomBondaries(pt1, pt2, pt3, pt4);
    }

    internal static int GetPeakVolumeIndex()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetPeakVolumeIndex();
    }

    /// <summary>
    /// Same result as GetUpdatedBitmapOf(usbProbeImage).
    /// </summary>
    internal static System.Drawing.Bitmap GetUpdatedImageBitmap()
    {
        return GetManagedImage((ImageHandle*)usbProbeImage).GetUpdatedImageBitmap();
    }

    /// <summary>
    /// Reads the int in the first four bytes of B and widens it to an IntPtr. It converts that back
    /// into the GCHandle made by InitializeUSProbeImageClass or AllocImageHandle, then casts the
    /// handle's Target to USImage. A cell cleared by FreeImageHandle holds zero, and converting a
    /// zero IntPtr to a GCHandle throws InvalidOperationException. Use after freeing therefore
    /// fails at once.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static USImage GetManagedImage(ImageHandle* B) 
    {
        IntPtr val = new IntPtr(*((int*)B));
        GCHandle handle = (GCHandle)val;
        // The cast throws InvalidCastException if the handle's target is not a USImage.
        USImage result = ((USImage)handle.Target);
        return result;
    }

    /// <summary>
    /// Frees the GCHandle stored in B, so the handle no longer keeps the USImage alive. It then
    /// zeroes the cell, so a later GetManagedImage or a second FreeImageHandle on it throws instead
    /// of resolving a freed handle.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void FreeImageHandle(ImageHandle* B) 
    {
        IntPtr val = new IntPtr(*((int*)B));
        GCHandle handle = (GCHandle)val;
        handle.Free();
        *((int*)B) = 0;
    }

    /// <summary>
    /// Stores a new normal GCHandle for t in B's int slot, in the layout GetManagedImage expects.
    /// It returns B unchanged so the call can be used as an expression.
    /// </summary>
    internal static ImageHandle* AllocImageHandle(ImageHandle* B, USImage t) 
    {
        IntPtr val = (IntPtr)GCHandle.Alloc(t);
        *((int*)B) = (int)val;
        return B;
    }

    /// <summary>
    /// This is the placement form of delete that pairs with PlacementNew, which only hands back
    /// caller-supplied storage. There is nothing for this form to release.
    /// </summary>
    internal static void delete(void* pointer, void* where, PlacementScopeJ.__clr_placement_new_t tag)
    {
        
    }

    /// <summary>
    /// Ignores size and tag and returns _Where, so the object is built in storage the caller
    /// already has.
    /// </summary>
    internal static void* PlacementNew(uint size, void* _Where, PlacementScopeJ.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Copies the null-terminated string at pszSrc into pszDest, which holds cchDest chars. It
    /// returns zero on success. It returns a negative code when cchDest is zero or above
    /// int.MaxValue, or when the source had to be truncated to fit.
    /// </summary>
    internal static int StringCchCopyW(char* pszDest, uint cchDest, char* pszSrc)
    {
        int result = 0;
        // cchDest must lie in 1..2147483647; zero leaves no room even for the terminator.
        if (((cchDest == 0U) || (cchDest > 2147483647U)))
        {
            result = -2147024809;
        }
        int status = result;
        // Only a valid size reaches the copy. The limit 2147483646 passed as cchToCopy is never
        // the binding one in practice, so the source terminator or cchDest decides where copying
        // stops.
        if ((result >= 0))
        {
            status = CopyStringBounded(pszDest, cchDest, null, pszSrc, 2147483646U);
        }
        else if ((cchDest > 0U))
        {
            *(((short*)pszDest)) = 0;
        }
        // status is the copy result for a valid size, and the argument error otherwise. When the
        // error came from a size above int.MaxValue, the first char has already been set to an
        // empty string.
        return status;
    }

    /// <summary>
    /// Returns zero when cchDest is within 1..cchMax, and the same negative code as StringCchCopyW
    /// otherwise. For example, cchDest 10 with cchMax 8 fails, while 8 with 8 passes.
    /// </summary>
    internal static int ValidateBufferSize(char* pszDest, uint cchDest, uint cchMax)
    {
        int result = 0;
        if (((cchDest == 0U) || (cchDest > cchMax)))
        {
            result = -2147024809;
        }
        return result;
    }

    /// <summary>
    /// Copies chars until the destination has no room, cchToCopy runs out or the source terminator
    /// is met, then writes a terminator. With cchDest 4 and source "abc", it copies 3 chars, writes
    /// '\0' at index 3 and returns 0. With "abcdef", it fills all 4, steps back one and overwrites
    /// 'd' to give "abc", then returns a negative code. copied, written through pcchNewDestLength
    /// when that is non-null, excludes the terminator.
    /// </summary>
    internal static int CopyStringBounded(char* pszDest, uint cchDest, uint* pcchNewDestLength, char* pszSrc, uint cchToCopy)
    {
        int result = 0;
        uint copied = 0;
        char* source = pszSrc;
        // The loop never copies the source terminator itself; one terminator is written after the
        // loop instead.
        while ((cchDest != 0U) && (cchToCopy != 0U) && (*source != '\0'))
        {
            *pszDest = *source;
            pszDest++;
            source++;
            cchDest--;
            cchToCopy--;
            copied++;
        }
        // Running out of destination room means the last copied char sits where the terminator
        // must go. The pointer and the count step back one, and the string ends truncated.
        if ((cchDest == 0U))
        {
            pszDest--;
            copied--;
            result = -2147024774;
        }
        *pszDest = '\0';
        // The count is written through an int* view of the uint pointer. Both types are 32 bits,
        // so the stored bits are the same.
        if ((pcchNewDestLength != null))
        {
            *(((int*)pcchNewDestLength)) = (int)copied;
        }
        return result;
    }

    /// <summary>
    /// Returns the hMutex global as stored, with no check or wait; callers get null until it is
    /// assigned.
    /// </summary>
    internal static void* GetMutexHandle()
    {
        return hMutex;
    }
}
