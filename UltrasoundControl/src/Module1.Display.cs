/*
 * Provides Module1's display-side helpers, most of which read or write static fields of the class,
 * so every caller shares one copy of each flag, handle and position. Grey-level lookup tables of
 * 256 entries are built or reshaped in place for brightness and contrast, 2048-entry sample
 * vectors are realigned, smoothed and summed, and byte vectors get minimum, median, mean and
 * standard deviation. Overlay drawing depends on SetUpOverlayDisplay having created the memory
 * device context that the delete helpers later release. The last helpers manage string buffers,
 * object arrays and chained allocation nodes by reading and writing fixed byte offsets inside the
 * structures passed in.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using CustomizationLibrary;
using LanvoVex;
using UltrasoundStreamingInterface;

using System.Xml.Serialization;

using UtilsLibrary;
using ATL;

internal partial class Module1
{
    /// <summary>
    /// Reshapes an existing 256-entry table in place: each entry v becomes (v - (1 - brightness) *
    /// 127.5) * slope + (1 + brightness) * 127.5, clamped to 0..255, with slope = tan((contrast *
    /// 44 + 45) degrees). With brightness 0 and contrast 0 every entry stays the same. Because the
    /// input is the table's current content, repeated calls compound.
    /// </summary>
    internal unsafe static void BrightnessContrastFunction(byte* lut, float brightness, float contrast)
    {
        int num;
        int num2;
        double num3;
        double num4;
        int num5;
        double num6;
        double num7;
        double num8;
        int* ptr2 = (int*)Module1.NewBuffer(1024u);
        // Contrast -1, 0 and 1 give angles of 1, 45 and 89 degrees, which are slopes of about
        // 0.0175, 1 and 57.3.
        num8 = Math.Tan(((double)contrast * 44.0 + 45.0) / 180.0 * 3.1415926535897931);
        num = 0;
        // The two offsets differ by brightness * 255, which at slope 1 is a plain shift:
        // brightness 0.5 gives 63.75 and 191.25, so entry 100 becomes 227.5 and is stored as 227.
        num7 = (1.0 - (double)brightness) * 127.5;
        num6 = ((double)brightness + 1.0) * 127.5;
        do
        {
            num4 = (double)lut[num] - num7;
            num4 *= num8;
            num4 += num6;
            // The upper bound is clamped as a double before the cast. The lower bound is applied
            // after the int cast, which truncates toward zero, so -0.7 becomes 0 and -3.2 becomes
            // -3 and then 0.
            if ((double)255 < num4)
            {
                num3 = 255.0;
            }
            else
            {
                num3 = num4;
            }
            num2 = (int)num3;
            ptr2[num] = num2;
            if (0 <= num2)
            {
                num5 = num2;
            }
            else
            {
                num5 = 0;
            }
            lut[num] = (byte)num5;
            num++;
        }
        while (num < 256);
        Module1.DeleteBuffer((void*)ptr2);
    }

    /// <summary>
    /// Uses the same mapping as BrightnessContrastFunction, but each entry's input is its index, so
    /// the table is rebuilt from the identity ramp and its earlier content has no effect.
    /// </summary>
    internal unsafe static void BrightnessContrastControl(byte* lut, float brightness, float contrast)
    {
        int num;
        int num2;
        double num3;
        double num4;
        int num5;
        double num6;
        double num7;
        double num8;
        int* ptr2 = (int*)Module1.NewBuffer(1024u);
        num8 = Math.Tan(((double)contrast * 44.0 + 45.0) / 180.0 * 3.1415926535897931);
        num = 0;
        num7 = (1.0 - (double)brightness) * 127.5;
        num6 = ((double)brightness + 1.0) * 127.5;
        do
        {
            num4 = ((double)num) - num7;
            num4 *= num8;
            num4 += num6;
            if ((double)255 < num4)
            {
                num3 = 255.0;
            }
            else
            {
                num3 = num4;
            }
            num2 = (int)num3;
            ptr2[num] = num2;
            if (0 <= num2)
            {
                num5 = num2;
            }
            else
            {
                num5 = 0;
            }
            lut[num] = (byte)num5;
            num++;
        }
        while (num < 256);
        Module1.DeleteBuffer((void*)ptr2);
    }

    /// <summary>
    /// Builds a contrast-only table that pivots at 127.5, taking an integer contrast. For contrast
    /// 1 the slope is about 57.29: index 128 maps to 0.5 * 57.29 + 127.5 = 156.1 and is stored as
    /// 156, while index 130 gives 270.7 and is clamped to 255.
    /// </summary>
    internal unsafe static void CreateContrastLUT(byte* lut, int contrast)
    {
        int num;
        double num2 = Math.Tan((double)(contrast * 44 + 45) / 180.0 * 3.1415926535897931);
        num = 0;
        do
        {
            lut[num] = (byte)Math.Max(0.0, Math.Min(255.0, ((double)num - 127.5) * num2 + 127.5));
            num++;
        }
        while (num < 256);
    }

    /// <summary>
    /// Adds brightness / 10 of full scale to each index and clamps to 0..255. Brightness 2 adds 51,
    /// so index 100 becomes 151 and every index from 204 up saturates at 255. Brightness -10
    /// subtracts 255 and makes every entry 0.
    /// </summary>
    internal unsafe static void CreateBrightnessLUT(byte* lut, int brightness)
    {
        int num;
        float num2 = (float)((double)brightness / 10.0);
        num = 0;
        double num3 = (double)num2 * 255.0;
        do
        {
            lut[num] = (byte)Math.Max(0.0, Math.Min(255.0, (double)num + num3));
            num++;
        }
        while (num < 256);
    }

    /// <summary>
    /// The U1 attribute on this and the other bool members marshals the value as a single byte
    /// across interop.
    /// </summary>
    internal static void SetImageCompensation([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bImageCompensation = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetImageCompensation()
    {
        return Module1.bImageCompensation;
    }

    internal static void SetInImageEnhancementSettingDlg([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bInImageEnhancementSettingDlg = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInImageEnhancementSettingDlg()
    {
        return Module1.bInImageEnhancementSettingDlg;
    }

    internal static void SetImageTGCGains(tagTGCGAINS gains)
    {
        Module1.TGCGains = gains;
    }

    internal static tagTGCGAINS GetImageTGCGains()
    {
        return Module1.TGCGains;
    }

    internal static void SetAveraging([MarshalAs(UnmanagedType.U1)] bool avg)
    {
        Module1.SetFrameAveraging(avg);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetAveraging()
    {
        return Module1.GetFrameAveraging();
    }

    /// <summary>
    /// Makes a memory device context compatible with the image window's DC and selects
    /// overlayBitmap and a stock GDI object into it. It then passes the bitmap to SetOverlayBitmap
    /// and turns overlay drawing on. The memory DC stays in overlayDCDisplay until DeleteOverlayDC
    /// or DeleteOverlayDisplay frees it.
    /// </summary>
    internal unsafe static void SetUpOverlayDisplay()
    {
        HDC__* dc = Module1.GetDC(Module1.hImageWindow);
        // Deleting the previous memory DC first means a repeated setup replaces the device context
        // instead of adding another.
        if (Module1.overlayDCDisplay != null)
        {
            Module1.DeleteDC(Module1.overlayDCDisplay);
        }
        Module1.overlayDCDisplay = Module1.CreateCompatibleDC(dc);
        Module1.SelectObject(Module1.overlayDCDisplay, Module1.overlayBitmap);
        Module1.SetOverlayBitmap(Module1.overlayBitmap);
        Module1.SetBkColor(Module1.overlayDCDisplay, 1u);
        Module1.SelectObject(Module1.overlayDCDisplay, Module1.GetStockObject(6));
        Module1.UseOverlay(true);
        // The window DC only served as the template for CreateCompatibleDC, so it is given back
        // here while the compatible DC stays in use.
        Module1.ReleaseWindowDC((IntPtr)Module1.hImageWindow, (IntPtr)dc);
    }

    /// <summary>
    /// Binds user32's ReleaseDC under another name; it returns nonzero when the DC was released.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
    private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

    internal unsafe static void DeleteOverlayDisplay()
    {
        if (Module1.overlayBitmap != null)
        {
            Module1.DeleteObject(Module1.overlayBitmap);
        }
        if (Module1.overlayDCDisplay != null)
        {
            Module1.DeleteDC(Module1.overlayDCDisplay);
        }
    }

    internal unsafe static void DeleteOverlayDC(int idx)
    {
        if (Module1.overlayDCDisplay != null)
        {
            Module1.DeleteDC(Module1.overlayDCDisplay);
        }
    }

    internal unsafe static void DeleteOverlayBitmap()
    {
        if (Module1.overlayBitmap != null)
        {
            Module1.DeleteObject(Module1.overlayBitmap);
        }
    }

    internal static void SetCenterline([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bCenterline = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetCenterline()
    {
        return Module1.bCenterline;
    }

    internal static void SetBiopsyGuide([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bBiopsyGuide = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetBiopsyGuide()
    {
        return Module1.bBiopsyGuide;
    }

    internal static int GetImageOffset()
    {
        return 10;
    }

    /// <summary>
    /// Empties both cine buffers and the current image, then draws the still image so the window
    /// shows the cleared frame.
    /// </summary>
    internal static void BlankDisplay()
    {
        Module1.ClearCineBuffer();
        Module1.ClearCFMCineBuffer();
        Module1.ClearImage();
        Module1.DisplayStillImage();
    }

    internal static void RedrawDisplay()
    {
        Module1.DisplayStillImage();
        Module1.RefreshDisplay();
    }

    internal unsafe static int GetEncoderClsid(char* format, _GUID* pClsid)
    {
        return -1;
    }

    internal static void SetDisplayJPG([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bDisplayJPG = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetDisplayJPG()
    {
        return Module1.bDisplayJPG;
    }

    internal static void SetImageStreaming([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bSetImageStreaming = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetImageStreaming()
    {
        return Module1.bSetImageStreaming;
    }

    internal static void SetPresetChanged([MarshalAs(UnmanagedType.U1)] bool changed)
    {
        Module1.bPresetChanged = changed;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetPresetChanged()
    {
        return Module1.bPresetChanged;
    }

    /// <summary>
    /// Shutdown runs in a fixed order. The probe is stopped if a scan is running, then the
    /// configuration file is written for one customer type only, and the probe settings are deleted
    /// last, only when they exist.
    /// </summary>
    internal unsafe static void CloseProgram()
    {
        if (Module1.GetScanRunning())
        {
            Module1.StopRunningProbe();
        }

        if (Module1.GetCustomer() == tagCUSTOMERTYPE.MIDEREN)
        {
            using (CustomerMIDEREN customerMIDEREN = new CustomerMIDEREN())
            {
                customerMIDEREN.WriteMIDERENConfigFile();
            }
        }
        if (Module1.ProbeSettings != null)
        {
            Module1.DeleteProbeSettings(Module1.ProbeSettings, 3u);
        }
    }

    internal static void SaveCineSettings(tagPROBEPARAMS settings)
    {
        Module1.CineSettings = settings;
    }

    internal static void SetApplicationUpdate(tagAPPLICATIONUPDATE update)
    {
        Module1.ApplicationUpdate = update;
    }

    internal static tagAPPLICATIONUPDATE GetApplicationUpdate()
    {
        return Module1.ApplicationUpdate;
    }

    internal static void SetRect(CRect rec)
    {
        Module1.WindowRectangle = rec;
    }

    internal static void SetSkipCreate([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bSkipCreate = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetSkipCreate()
    {
        return Module1.bSkipCreate;
    }

    internal static void SetCurrentPosition(tagPOINT pos)
    {
        Module1.ptCurrPos = pos;
    }

    internal static tagPOINT GetCurrentPosition()
    {
        return Module1.ptCurrPos;
    }

    internal static void SetAbsoluteFramePosition(tagPOINT pos)
    {
        Module1.ptAbsoluteFramePosition = pos;
    }

    internal static tagPOINT GetAbsoluteFramePosition()
    {
        return Module1.ptAbsoluteFramePosition;
    }

    internal static void CloseTheClipboard()
    {
        Module1.CloseClipboard();
    }

    internal static void SetResizingView([MarshalAs(UnmanagedType.U1)] bool resizing)
    {
        Module1.bResizingView = resizing;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetResizingView()
    {
        return Module1.bResizingView;
    }

    /// <summary>
    /// Clears the running and from-file flags and buffers the current frame for preview before
    /// playback is stopped. StartPlayingCine does the reverse and sets the running flag before it
    /// starts playback.
    /// </summary>
    internal static void StopPlayingCine()
    {
        Module1.SetCineRunning(false);
        Module1.SetImageFromFile(false);
        Module1.BufferImageForPreview();
        Module1.PlayCine(false);
    }

    internal static void StartPlayingCine()
    {
        Module1.SetCineRunning(true);
        Module1.PlayCine(true);
    }

    internal static void SetTabIndex(int index)
    {
        Module1.iTabIndex = index;
    }

    internal static int GetTabIndex()
    {
        return Module1.iTabIndex;
    }

    internal static void SetReferenceJPGImageOpened([MarshalAs(UnmanagedType.U1)] bool opened)
    {
        Module1.bReferenceJPGImageOpened = opened;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetReferenceJPGImageOpened()
    {
        return Module1.bReferenceJPGImageOpened;
    }

    internal static void SetImageOnHold([MarshalAs(UnmanagedType.U1)] bool hold)
    {
        Module1.bImageOnHold = hold;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetImageOnHold()
    {
        return Module1.bImageOnHold;
    }

    internal static void CalibrateProbe()
    {
    }

    internal unsafe static void SetViewHandle(WindowHandle* handle)
    {
        Module1.hViewHandle = handle;
    }

    internal unsafe static WindowHandle* GetViewHandle()
    {
        return Module1.hViewHandle;
    }

    internal static void SetRemovedMeasurement1()
    {
        Module1.bRemovedMeasurement = true;
    }

    /// <summary>
    /// Reads and clears the flag. After SetRemovedMeasurement1 the first call returns true and
    /// resets it, so the next call returns false until the flag is set again. GetRemovedMeasurement
    /// reads the flag without clearing it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetRemovedMeasurement1()
    {
        bool result = Module1.bRemovedMeasurement;
        if (Module1.bRemovedMeasurement)
        {
            Module1.bRemovedMeasurement = false;
        }
        return result;
    }

    internal static void SetRemovedMeasurement([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bRemovedMeasurement = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetRemovedMeasurement()
    {
        return Module1.bRemovedMeasurement;
    }

    internal static void SetSavingImageFile([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bSavingImageFile = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetSavingImageFile()
    {
        return Module1.bSavingImageFile;
    }

    internal static void InMeasurementsMode([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bInMeasurementsMode = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInMeasurementsMode()
    {
        return Module1.bInMeasurementsMode;
    }

    /// <summary>
    /// When no calculation is being performed, the result is bInMeasurementsMode. While a
    /// calculation is performed, the result is true only if bInMeasurementsMode is set and the
    /// calculation type is not IMAGING. Customer, package and calculation type only choose which
    /// branch gives that same result when nothing is being calculated.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnableMeasurements()
    {
        if (!Module1.GetPerformingCalculations())
        {
            // Only these two customer and package pairs count as a measurement package.
            bool measurementPackage = (Module1.GetCustomer() == tagCUSTOMERTYPE.MEB && Module1.GetPackageType() == tagPACKAGETYPE.MID)
                || (Module1.GetCustomer() == tagCUSTOMERTYPE.MIDEREN && Module1.GetPackageType() == tagPACKAGETYPE.EXE);
            if (!measurementPackage || Module1.GetCalculationType() != tagCALCULATIONTYPE.IMAGING)
            {
                return Module1.bInMeasurementsMode;
            }
        }
        if (Module1.bInMeasurementsMode)
        {
            if (!Module1.GetPerformingCalculations())
            {
                return true;
            }
            if (Module1.bInMeasurementsMode && Module1.GetPerformingCalculations() && Module1.GetCalculationType() != tagCALCULATIONTYPE.IMAGING)
            {
                return true;
            }
        }
        return false;
    }

    internal static void SetIndependantFreqIndex(int index)
    {
        Module1.iIndependantIndex = index;
    }

    internal static int GetIndependantFreqIndex()
    {
        return Module1.iIndependantIndex;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetCFM_mode()
    {
        return Module1.GetCFM();
    }

    /// <summary>
    /// Enabling clears the displayed image and both CFM buffers first, and disabling skips that
    /// step. In both cases the mode is set, then the 2D scan is reinitialised, the scan converter
    /// is rebuilt and the probe's current frequency index is applied again, in that order.
    /// </summary>
    internal static void EnableCFMmode([MarshalAs(UnmanagedType.U1)] bool enable)
    {
        Module1.bCurrentCFMmode = enable;
        if (enable)
        {
            Module1.ClearImage();
            Module1.ClearCFMImageBuffer();
            Module1.ClearCFMCineBuffer();
        }
        Module1.SetCFM(enable);
        Module1.InitializeScan2D();
        Module1.RebuildScanConverter();
        Module1.SetProbeFrequencyByIndex(Module1.GetProbeFrequencyIndex());
    }

    internal static void SetCurrentDoublerMode([MarshalAs(UnmanagedType.U1)] bool doubler)
    {
        Module1.bCurrentDoubler = doubler;
    }

    /// <summary>
    /// Reads the window handle stored at byte offset 32 of the object AfxGetMainWnd returns and
    /// sends message 16 to it with zero parameters.
    /// </summary>
    internal unsafe static void ExitMFCApp()
    {
        Module1.SendMessageW(*(WindowHandle**)((byte*)Module1.AfxGetMainWnd() + 32), 16u, 0u, 0);
    }

    /// <summary>
    /// Rotates each of the 2048 values by 128 within 0..255. Values below 128 gain 256, then 128 is
    /// subtracted from every value, so 130 becomes 2 and 5 becomes 261 - 128 = 133.
    /// </summary>
    internal unsafe static void RealignSamples(int* myDataSamples)
    {
        int num = 0;
        do
        {
            int num2 = myDataSamples[num];
            if (num2 < 128)
            {
                num2 += 256;
                myDataSamples[num] = num2;
            }
            myDataSamples[num] = num2 - 128;
            num++;
        }
        while (num < 2048);
    }

    /// <summary>
    /// Returns a new buffer of 2048 ints (8192 bytes from NewBuffer) and leaves the input
    /// untouched. The caller keeps the buffer; this file releases NewBuffer allocations with
    /// DeleteBuffer.
    /// </summary>
    internal unsafe static int* SmoothingFilter(int* myDataSamples)
    {
        int* ptr2 = (int*)Module1.NewBuffer(8192u);
        // The two entries at each end lack two neighbours on one side for the five-point window,
        // so they are copied unchanged.
        ptr2[0] = myDataSamples[0];
        ptr2[1] = myDataSamples[1];
        ptr2[2046] = myDataSamples[2046];
        ptr2[2047] = myDataSamples[2047];
        int num = 2;
        do
        {
            int num4 = myDataSamples[num - 2] + myDataSamples[num - 1] + myDataSamples[num + 1] + myDataSamples[num + 2] + myDataSamples[num];
            // Takes the rounded mean of the entry and two neighbours on each side. For example 10,
            // 20, 30, 40, 50 give 30, and 1, 1, 1, 1, 2 give 1.2 + 0.5 = 1.7, stored as 1. The
            // cast truncates toward zero, so a sum of -7 gives -0.9 and stores 0.
            ptr2[num] = (int)((double)num4 / 5.0 + 0.5);
            num++;
        }
        while (num < 2046);
        return ptr2;
    }

    /// <summary>
    /// Sums the half-open range startx to endx - 1: startx 3 and endx 6 add indices 3, 4 and 5, and
    /// startx &gt;= endx returns 0.
    /// </summary>
    internal unsafe static int GetArea(int* myDataSamples, int startx, int endx)
    {
        int num2 = 0;
        for (int num8 = startx; num8 < endx; num8++)
        {
            num2 += myDataSamples[num8];
        }
        return num2;
    }

    internal static void InitializeStrings()
    {
    }

    internal unsafe static void SetPaintHandle(HDC__* handle)
    {
        Module1.hdcHandle = handle;
    }

    internal unsafe static HDC__* GetPaintHandle()
    {
        return Module1.hdcHandle;
    }

    internal static void SetRunningStreaming([MarshalAs(UnmanagedType.U1)] bool streaming)
    {
        Module1.bRunningStreaming = streaming;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetRunningStreaming()
    {
        return Module1.bRunningStreaming;
    }

    internal static tagPOINT GetCursorLocation()
    {
        return Module1.ptCursorPoint;
    }

    internal static void SetInDrawingProcess([MarshalAs(UnmanagedType.U1)] bool drawing)
    {
        Module1.bInDrawingProcess = drawing;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInDrawingProcess()
    {
        return Module1.bInDrawingProcess;
    }

    internal static void SetCineSliderUsed([MarshalAs(UnmanagedType.U1)] bool used)
    {
        Module1.bCineSliderUsed = used;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetCineSliderUsed()
    {
        return Module1.bCineSliderUsed;
    }

    internal static void SetCineAdjustEnabled([MarshalAs(UnmanagedType.U1)] bool enable)
    {
        Module1.bCineAdjustEnabled = enable;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetCineAdjustEnabled()
    {
        return Module1.bCineAdjustEnabled;
    }

    internal static void SetSmoothiongWindowSize(int size)
    {
        Module1.iSmoothingWindowSize = size;
    }

    internal static void SetSmoothingEnabled([MarshalAs(UnmanagedType.U1)] bool enable)
    {
        Module1.bSmoothingEnabled = enable;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetSmoothingEnabled()
    {
        return Module1.bSmoothingEnabled;
    }

    /// <summary>
    /// Scans for the smallest byte, keeping the earliest index on ties, then overwrites it with 255
    /// so the next call finds the next smallest. Element 0 is always read, so at least one element
    /// must exist. For example {7, 3, 3, 9} returns 3 and leaves {7, 255, 3, 9}.
    /// </summary>
    internal unsafe static byte FindMin(byte* vect, int size)
    {
        int num2 = 0;
        byte b = *vect;
        for (int num = 1; num < size; num++)
        {
            byte b2 = vect[num];
            if (b2 < b)
            {
                b = b2;
                num2 = num;
            }
        }
        vect[num2] = 255;
        return b;
    }

    /// <summary>
    /// Calls FindMin halfsize times and returns the last minimum, which is the halfsize-th smallest
    /// value. With size 5 and halfsize 3, {9, 2, 7, 4, 5} yields 2, then 4, then 5, which is the
    /// median. The vector is changed, and halfsize 0 returns 0.
    /// </summary>
    internal unsafe static byte GetMedianValue(byte* vector, int size, int halfsize)
    {
        byte result = 0;
        for (int num = halfsize; num > 0; num--)
        {
            result = Module1.FindMin(vector, size);
        }
        return result;
    }

    /// <summary>
    /// Returns the rounded mean, masked to the low byte: {1, 2, 2} gives 5 / 3 + 0.5 = 2.17, which
    /// returns 2.
    /// </summary>
    internal unsafe static byte GetAverageValue(byte* vector, int size)
    {
        int num2 = 0;
        for (int num = 0; num < size; num++)
        {
            num2 += vector[num];
        }
        return (byte)((uint)((double)num2 / (double)size + 0.5) & 255u);
    }

    internal unsafe static void CopyVector(int size, byte* input, byte* output)
    {
        for (int num = 0; num < size; num++)
        {
            output[num] = input[num];
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetProbeDoubler()
    {
        return Module1.GetDoubler();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetAudioMode()
    {
        return Module1.bAudioMode;
    }

    internal static void SetAudioDeviceMode(tagAUDIODEVICEMODE audiodevmode)
    {
        Module1.AudioDevMode = audiodevmode;
    }

    internal static tagAUDIODEVICEMODE GetAudioDeviceMode()
    {
        return Module1.AudioDevMode;
    }

    /// <summary>
    /// Acts only when audio mode is on and the device is open. On a nonzero MCI result it reports
    /// the error, sends the same command again with zero flags and returns the first error code,
    /// and bAudioOpened stays true. On success it clears the flag, and every other path returns 0.
    /// </summary>
    internal static uint CloseAudioRecording()
    {
        if (Module1.bAudioMode && Module1.bAudioOpened)
        {
            Module1.dwReturn = Module1.mciSendCommandW(Module1.wDeviceID, 2052u, 2u, 0u);
            if (Module1.dwReturn != 0u)
            {
                Module1.MCIError(Module1.dwReturn);
                Module1.mciSendCommandW(Module1.wDeviceID, 2052u, 0u, 0u);
                return Module1.dwReturn;
            }
            Module1.bAudioOpened = false;
        }
        return 0u;
    }

    internal static void SetPausePlayingCine([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bPausePlayingCine = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetPausePlayingCine()
    {
        return Module1.bPausePlayingCine;
    }

    internal static void SetM_Mode([MarshalAs(UnmanagedType.U1)] bool m_mode)
    {
        Module1.bM_Mode = m_mode;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetM_Mode()
    {
        return Module1.bM_Mode;
    }

    internal static float GetScanningTime()
    {
        return Module1.GetScanTime();
    }

    /// <summary>
    /// Divides the constant 56.025 by GetMMPerPixelScale and rounds half up; a scale of 0.2 gives
    /// 280.125 + 0.5, which returns 280.
    /// </summary>
    internal static int GetAngularProbeRadiusOffset()
    {
        return (int)(56.025 / Module1.GetMMPerPixelScale() + 0.5);
    }

    internal static int GetProbeCurrentVectorsNumber()
    {
        return Module1.GetProbeVectorsNumber();
    }

    internal static void SetPushbuttonImageEnabled([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bPushbuttonImageEnabled = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetPushbuttonImageEnabled()
    {
        return Module1.bPushbuttonImageEnabled;
    }

    internal static void SetVBCorrected([MarshalAs(UnmanagedType.U1)] bool set)
    {
        Module1.bVBCorrected = set;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetVBCorrected()
    {
        return Module1.bVBCorrected;
    }

    /// <summary>
    /// Computes the mean and the population standard deviation, dividing by the count rather than
    /// count - 1, over first..last inclusive in two passes. For 2, 4, 4, 4, 5, 5, 7, 9 the mean is
    /// 5, the squared deviations sum to 32, and the square root of 32 / 8 gives 2.
    /// </summary>
    internal unsafe static void StandardDeviation(byte* data, int first, int last, double* mean, double* stddev)
    {
        *mean = 0.0;
        for (int num2 = first; num2 <= last; num2++)
        {
            *mean += (double)data[num2];
        }
        double num3 = (double)(last - first + 1);
        *mean /= num3;
        *stddev = 0.0;
        for (int num = first; num <= last; num++)
        {
            *stddev += Math.Pow((double)data[num] - *mean, 2.0);
        }
        *stddev = Math.Sqrt(*stddev / num3);
    }

    internal unsafe static void SetCurentPointer(byte* pointer)
    {
        Module1.ptCurrentPointer = pointer;
    }

    internal unsafe static byte* GetCurentPointer()
    {
        return Module1.ptCurrentPointer;
    }

    /// <summary>
    /// Zeroes the 32-bit words at byte offsets 0, 4 and 8 and returns the same pointer so the call
    /// can be chained.
    /// </summary>
    internal unsafe static WideStringBuffer* InitStringBuffer(WideStringBuffer* b)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
        return b;
    }

    internal unsafe static char* GetStringBuffer(StringBufferHandle* b)
    {
        return *(char**)b;
    }

    /// <summary>
    /// The first word points at the characters. When it points at the inline storage starting at
    /// offset 4 nothing is freed; otherwise the block is released with free.
    /// </summary>
    internal unsafe static void FreeStringBuffer(StringBufferHandle* b)
    {
        char* buffer = *(char**)b;
        if (buffer != (char*)((byte*)b + 4))
        {
            Module1.free(buffer);
        }
    }

    /// <summary>
    /// Points the data word at the inline storage before copying, so FreeStringBuffer can later
    /// tell inline storage from a separate block. SetStringValue passes the same inline address to
    /// ResizeBuffer.
    /// </summary>
    internal unsafe static StringBufferHandle* AssignStringBuffer(StringBufferHandle* b, char* psz)
    {
        *(char**)b = (char*)((byte*)b + 4);
        Module1.SetStringValue(b, psz);
        return b;
    }

    /// <summary>
    /// Treats each array as a data pointer at offset 0, an element count at offset 4 and another
    /// word at offset 8. When the counts differ, b's storage is freed and replaced with zeroed room
    /// for src's count of 4-byte slots, and the offset-8 word is set only if calloc succeeded. When
    /// the counts match, b is emptied instead.
    /// </summary>
    internal unsafe static ElementArray* CopyElementArray(ElementArray* b, ElementArray* src)
    {
        int num = *(int*)((byte*)b + 4);
        if (num != *(int*)((byte*)src + 4))
        {
            Module1.FreeObjectArray(b);
            void* ptr = Module1.calloc((uint)(*(int*)((byte*)src + 4)), 4u);
            *(void**)b = ptr;
            if (ptr != null)
            {
                *(int*)((byte*)b + 8) = *(int*)((byte*)src + 4);
            }
        }
        else
        {
            // Removing from the last index down keeps every index still to be removed valid.
            for (int num2 = num - 1; num2 >= 0; num2--)
            {
                Module1.RemoveItemAt(b, num2);
            }
        }
        // Appends src's elements 4 bytes apart, reading src's count again on each pass. Because b
        // was emptied or replaced first, copying a 2-element src ends with 2 elements, not 4.
        int num4 = 0;
        int num5 = *(int*)((byte*)src + 4);
        while (num4 < num5)
        {
            Module1.AppendObjectArrayElement(b, (AtlObjectHandle*)(*(byte**)src + num4 * 4));
            num4++;
            num5 = *(int*)((byte*)src + 4);
        }
        return b;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsStringEqual(AtlObjectHandle* str1, char* psz2)
    {
        return Module1.CompareAtlString(str1, psz2) == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsStringEqualFast(AtlObjectHandle* str1, char* psz2)
    {
        return Module1.CompareAtlString(str1, psz2) == 0;
    }

    /// <summary>
    /// Allocates the requested size plus an 8-byte header, with the sum formed by CheckedAdd. The
    /// new node is pushed onto the front of the list whose head b holds, and the returned address
    /// lies just past the header. When malloc returns null, the list stays unchanged and null is
    /// returned.
    /// </summary>
    internal unsafe static void* AllocSafeBuffer(SafeAllocaBuffer* b, uint nRequestedSize)
    {
        SafeAllocaBuffer.CAtlSafeAllocBufferNode* pMem = (SafeAllocaBuffer.CAtlSafeAllocBufferNode*)Module1.malloc(Module1.CheckedAdd(nRequestedSize, 8u));
        if (pMem == null)
        {
            return null;
        }
        *(void**)pMem = *(void**)b;
        *(void**)b = pMem;
        return (byte*)pMem + 8;
    }

    /// <summary>
    /// Sets the list head to null, so the first node AllocSafeBuffer pushes links to null.
    /// </summary>
    internal unsafe static SafeAllocaBuffer* InitSafeAllocator(SafeAllocaBuffer* b)
    {
        *(void**)b = null;
        return b;
    }

    /// <summary>
    /// Gives the same data address AllocSafeBuffer returned, 8 bytes past the node's start.
    /// </summary>
    internal unsafe static void* GetSafeAllocData(SafeAllocaBuffer.CAtlSafeAllocBufferNode* b)
    {
        return (byte*)b + 8;
    }

    /// <summary>
    /// A null string sets the data pointer to null and returns. Otherwise the length is counted up
    /// to and including the terminator, ResizeBuffer gets the inline address and 128, and length *
    /// 2 bytes of UTF-16 are copied; "abc" gives length 4 and copies 8 bytes.
    /// </summary>
    internal unsafe static void SetStringValue(StringBufferHandle* b, char* psz)
    {
        if (psz == null)
        {
            *(void**)b = null;
            return;
        }
        char* end = psz;
        while (*end != '\0')
        {
            end++;
        }
        int length = (int)(end - psz) + 1;
        Module1.ResizeBuffer((char**)b, length, (char*)((byte*)b + 4), 128);
        int handle = *(int*)b;
        uint byteCount = (uint)(length * 2);
        int error = Module1.memcpy_s((void*)handle, byteCount, psz, byteCount);
        // memcpy_s results 0 and 80 return normally. Result 12 raises an MFC memory exception, and
        // any other result raises an invalid-argument exception.
        if (error == 0 || error == 80)
        {
            return;
        }
        if (error == 12)
        {
            Module1.AfxThrowMemoryException();
        }
        Module1.AfxThrowInvalidArgException();
    }
}
