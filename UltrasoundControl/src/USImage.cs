using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using LanvoVex.Imaging;
using LanvoVex.Utilities;
using UltrasoundStreamingInterface;
using UtilsLibrary;

internal unsafe partial class USImage : IDisposable
{
    /// 
    ///  Local instance variables go here
    /// 
    /// 
    ///  Parent window
    /// 
    public WindowHandle* m_hWnd;

    /// 
    ///  Image data size
    ///  The dimensions can vary depending on the orientation
    /// 
    public int MAX_VECTORS;
    /// <summary>
    /// MAX_SAMPLES is the inner dimension of every [vector, sample] frame. IMAGE_BUFFER_SIZE is the
    /// byte length of one flat frame: it sizes the native frame buffers and is the distance between
    /// frames in the cine buffer. The flat copy loops write up to MAX_VECTORS * MAX_SAMPLES bytes,
    /// so IMAGE_BUFFER_SIZE has to be at least that product.
    /// </summary>
    public int MAX_SAMPLES;
    public int IMAGE_BUFFER_SIZE;

    /// <summary>
    /// Full size of the scan-converted image. ResetZoomImage and ZoomImageIncrement rebuild
    /// ZoomRect from these two values.
    /// </summary>
    public int SC_IMAGE_WIDTH;
    public int SC_IMAGE_HEIGHT;

    /// <summary>
    /// Size reported by GetImageSize. It is also the reference for GetAdjustedMMPerPixelScale and
    /// GetBitmapScale, and the row and column counts that Set3DBitmapArray copies into
    /// bmp3DByteArray.
    /// </summary>
    public int BMP_IMAGE_WIDTH;
    public int BMP_IMAGE_HEIGHT;

    /// <summary>
    /// ucDisplayCFMImage holds MAX_CFM_SAMPLES * MAX_CFM_VECTORS bytes, while the native CFM
    /// buffers and the CFM cine stride use CFM_IMAGE_BUFFER_SIZE. PutCFMImageToBuffer reads
    /// CFM_IMAGE_BUFFER_SIZE bytes from the managed array, so that product must be at least the
    /// buffer size.
    /// </summary>
    public int MAX_CFM_VECTORS;
    public int MAX_CFM_SAMPLES;
    public int CFM_IMAGE_BUFFER_SIZE;

    public int MAX_RFSAMPLES;

    private UltrasoundStreaming usStreaming;
    /// <summary>
    /// Supplies the acquisition line count, the Compound flag, ZeroOfYScale and MmPerPixel.
    /// GetAcquisitionLines returns 127 when this is null, but the other members dereference it
    /// directly, so it must be assigned before doubler, M-mode or scale drawing is used.
    /// </summary>
    private ScanConverter scanConverter;
    /// <summary>
    /// SetScanRunning(false) calls StopReadScan on this, ApplyCFMGain restarts its CFM read, and
    /// SetCFM forwards its flag here only when the object exists.
    /// </summary>
    private Capture scan2D;
    private ImageBuilding imageBuilding;
    private BufferedGraphicsContext bgcDisplayContext;
    /// <summary>
    /// Back buffer holding the composed view. RefreshDisplay, UndoRefreshDisplay and
    /// DrawAScanImageGraphics render it onto gImageGraphics, and the screenshot methods render it
    /// over a copy of bmpUSImage.
    /// </summary>
    private BufferedGraphics bgDisplayBuffer;
    /// <summary>
    /// Control surface supplied through SetControlsGraphics. CleanUSImage disposes it, so the
    /// caller must not use that Graphics after cleanup.
    /// </summary>
    private Graphics gImageGraphics;
    /// <summary>
    /// Besides being drawn on, this object is the lock RebuildScanConverter takes while it swaps
    /// the converter during a running scan.
    /// </summary>
    private Graphics gDisplayGraphics;
    private Graphics gStreamingGraphics;
    private Bitmap bmpImageOut;
    private PixelFormat pxlFormat;
    /// <summary>
    /// Set only by RotateImage. RotateNoneFlipNone stands for no rotation.
    /// </summary>
    private RotateFlipType rotateFlipImage;
    private Size ImageBoxMaxSize;
    private Bitmap bmpMmodeImageOut;
    private Thread trdCineShow;
    private Thread trdTickStreamingCursor;
    /// <summary>
    /// Event created with the manual-reset argument set, so ImageForThread resets it itself after
    /// every wake-up. ImageRefresh sets it for each new frame, and RebuildScanConverter resets it
    /// to hold the imaging thread while it rebuilds.
    /// </summary>
    private void* imageEvent;
    /// <summary>
    /// Set by ImageForThread after each pass. RebuildScanConverter waits on it so that a rebuild
    /// starts only between two draws.
    /// </summary>
    private void* cycleEvent;
    private void* CFMGainEvent;
    private Action imgAction;
    private Task imgTask;
    private Thread trdAudioPlayer;
    private AutoResetEvent evnAudioEvent;
    private Thread trdCFMIdler;
    private Process procMPEG;
    private Stopwatch stopWatch;
    private Stopwatch streamingCursorWatch;
    private Stopwatch stopAudioWatch;
    private void* hMutex;
    private Graphics gOverlayGraphics;
    private Pen WhitePen;
    private Pen BlackPen;
    private Pen YellowPen;
    private Pen RedPen;
    private Pen GreenPen;
    private Pen BluePen;
    private Font scaleFont;
    private Brush fontYellowBrush;
    private Brush fontWhiteBrush;
    private Brush fontBlackBrush;
    /// <summary>
    /// Millimetres per screen pixel used by LinearScale and GetAdjustedMMPerPixelScale. LinearScale
    /// draws no ruler while this is zero or negative.
    /// </summary>
    private float fCorrecetedmmPerPixel;
    /// <summary>
    /// ResetZoomImage sets this to 1.0 (no zoom). TestZoomImage multiplies it and caps it at 10,
    /// the same value GetMaxZoomScale reports. ZoomImageIncrement sets it to 1 - scale.
    /// </summary>
    private float fZoomScale;
    private float fImageScanRadius;
    private float m_fImageRatio;
    private float fCompoundingWeight;
    private float fFrameAveragingWeight;
    private float fMmodeTimeBase;
    private float fMmodeScaling;
    private float fMmodeQuality;
    private float fMmodeTime;
    private Rectangle ImageRect;
    private Rectangle ZoomRect;
    private Rectangle MmodeRect;
    private Rectangle MmodeImgRect;
    /// <summary>
    /// Source image that both CopyScreenToImage overloads draw into their temporary bitmap before
    /// the display buffer is rendered on top.
    /// </summary>
    private Bitmap bmpUSImage;
    private Point[] ptRFImage;
    private Bitmap screenBmp;
    private Graphics gScreenGraphics;
    private HDC__* hdcOverlay;
    private HBITMAP__* hOverlayBitmap;
    private Bitmap bmpCFMScaleBitmap;
    /// <summary>
    /// Static, so every USImage shares these pointers. Each constructor call allocates a new 8-byte
    /// block for each one and overwrites the previous pointer. dsViewSize-&gt;iHeight bounds the
    /// M-mode distance calipers.
    /// </summary>
    private static tagDISPLAYSIZE* dsViewSize;
    private static tagDISPLAYSIZE* dsRawImageSize;

    /// 
    ///  Raw scan data buffers
    /// 
    byte[,] ucRawImage;
    /// <summary>
    /// ucRawImage above is the newest frame, indexed [vector, sample], that the pack, draw and cine
    /// methods work on. usRawRFData holds 16-bit RF samples of the same shape, which CompressData
    /// can map to bytes.
    /// </summary>
    ushort[,] usRawRFData;
    /// <summary>
    /// Flat CFM frame. GetCFMImageFromBuffer replaces the whole array rather than filling it, so
    /// any reference taken earlier keeps the old frame.
    /// </summary>
    byte[] ucDisplayCFMImage;

    /// 
    ///  Display data buffers
    ///  ucDisplayImage = image
    ///  ucDisplayPreviousImage = prev image 
    /// 
    byte[,] ucDisplayImage;
    /// <summary>
    /// Cleared together with ucRawImage and ucDisplayImage by ClearImage and by both initializers.
    /// None of the averaging code here reads it.
    /// </summary>
    byte[,] ucDisplayPreviousImage;
    /// <summary>
    /// Allocated by both initializers with the same [MAX_VECTORS, MAX_SAMPLES] shape as the other
    /// frame arrays.
    /// </summary>
    byte[,] ucTmpDisplayImage;

    /// 
    ///  M-Mode variables
    /// 
    byte[,] ucMmodeImage;

    /// 
    ///  Bad transducer variables
    /// 
    ArrayList alBadVectors;

    /// 
    ///  In-Memory Cine reel variables
    ///  
    List<byte[,]> ImageList;
    /// <summary>
    /// SaveCineFrame and SaveCineCFMFrame drop element 0 once Count equals Capacity, so the
    /// capacity given when a list is created is the length of the in-memory reel.
    /// </summary>
    List<byte[]> CFMImageList;

    /// 
    ///  Frame Averaging / Image Compound Averaging matrices
    /// 
    byte[] rgbTmpValues;

    /// 
    ///  Shoot annotations;
    /// 
    string m_sAnnotation;
    /// <summary>
    /// Together with uiOldAcquisitionLines, this lets SetDoubler reselect the filter set only when
    /// the filter name or the line count actually changed.
    /// </summary>
    string m_sOldFilterName;
    Point m_AnnotationPoint = new Point();
    tagMEASUREMENT prevMeasurementType;
    Point ptDistanceDescriptionLocation;

    /// <summary>
    /// Static flag shared by all instances. While it is true, ImageRefresh drops incoming frames
    /// without packing them, signalling the imaging thread or counting them.
    /// </summary>
    static bool bIsBusy = false;

    /// 
    ///  General variables
    /// 
    private bool m_bUseOverlay;
    private bool m_bUseTGC;
    private bool m_bImgVerticalUpReference;
    private bool m_bImgHorizontalLeftReference;
    private bool m_bFileImgVerticalUpReference;
    private bool m_bFileImgHorizontalLeftReference;
    private bool m_bCineOn;
    private bool m_bImageScanOn;
    private bool m_bProbeConnected;
    private bool m_bFirstFrame;
    private bool m_bMovingCursor;
    private bool m_bVolumeDisplayed;
    private bool m_bDisplayAutoVolume;
    private bool m_bCineBufferRollover;
    private bool m_bScanFinished;
    private bool m_bGetDisplayAutoVolumeInfo;
    /// <summary>
    /// Shared priming flag for CompoundAveraging and FrameAveraging. While it is false, either
    /// method stores the current frame as the reference and sets it to true. After that, both blend
    /// against their stored frames.
    /// </summary>
    private bool m_bProcessCompoundAvg;
    /// <summary>
    /// Enables CompoundAveraging. The method also needs a scan or cine to be running before it
    /// changes anything.
    /// </summary>
    private bool m_bEnableProcessCompoundAvg;
    /// <summary>
    /// Enables FrameAveraging, with the same running-scan or running-cine requirement as compound
    /// averaging.
    /// </summary>
    private bool m_bEnableFrameAvg;
    private bool m_bOurScanConverter;
    private bool m_bCFM_Mode;
    private bool m_bSoftCFMData;
    private bool m_bFrameSkip;
    private bool m_bImageUpdated;
    private bool m_bZoomingStarted;
    private bool m_bZoomingReset;
    private bool m_bEnableOEMImaging;
    private bool m_bWidthmaximized;
    private bool m_bTmpWidthmaximized;
    private bool bImagingTaskStarted;
    private bool bOptimumSizing;
    private bool bMouseDown;
    private bool bMouseUp;
    private bool bMouseMoving;
    private bool bMeasurementsLimitFlag;
    private bool m_bFreehandAreaFlag;
    private bool m_bAnnotating;
    private bool bPlayingAudio;
    private bool bIdlerOn;
    private bool bTouchedTimeCaliper1;
    private bool bTouchedTimeCaliper2;
    private bool bMovingTimeCaliper1;
    private bool bMovingTimeCaliper2;
    private bool bTouchedDistCaliper1;
    private bool bTouchedDistCaliper2;
    private bool bMovingDistCaliper1;
    private bool bMovingDistCaliper2;
    private bool bTouchedVectorTip;
    private bool bMmodeQuality;
    private bool bMmodeQualityMsg;
    private bool bMmodeAvailability;
    private bool bSavingMPEG;
    private bool bCineSlider;
    private bool bProbeTesting;
    private bool bProbeTestResult;
    private bool bMovingDistanceDescription;
    private bool bRedrawDistanceEntity;
    private bool bRotatingPointer;
    private bool bRedrawPointerEntity;
    private bool bZoomingEnabled;
    private bool bFirstRun;
    private bool bAudioRecorded;

    /// 
    ///  2-D buffer
    /// 
    byte* byImageBuffer;
    /// <summary>
    /// byImageBuffer above is the flat frame that the parameterless DrawUSImage and ImageForThread
    /// render. byTmpImageBuffer is the running compound average; the initializers fill it with 255
    /// rather than 0.
    /// </summary>
    byte* byTmpImageBuffer;
    /// <summary>
    /// GetLatestDataFrame unpacks this buffer into a frame array, and GetCurrentCineFramePtr hands
    /// it out, after first loading the current cine frame into it when the cine comes from a file.
    /// </summary>
    byte* byTmpLastImageBuffer;
    byte* byImageBufferOut;
    byte* byCFMImageBuffer;
    /// <summary>
    /// 256-entry byte tables. Both initializers fill them with the identity mapping (entry n holds
    /// n), so applying them changes nothing until CreateImagePrecompLUT or CreateImageCompLUT loads
    /// a curve.
    /// </summary>
    byte* PrecompLUT;
    byte* CompLUT;

    /// 
    ///  In-Memory Cine reel buffer
    /// 
    byte* ulCineBuffer;
    /// <summary>
    /// ulCineBuffer above holds iTotalCineFrames frames back to back, IMAGE_BUFFER_SIZE bytes
    /// apart; ulCFMCineBuffer holds the matching CFM frames CFM_IMAGE_BUFFER_SIZE bytes apart. For
    /// a cine read from a file, frames are fetched at the counter divided by the compression ratio.
    /// </summary>
    byte* ulCFMCineBuffer;

    /// 
    ///  3D BitmapArray
    /// 
    byte* bmp3DByteArray;

    byte byImageProbeID;
    private ushort* usRFDataVector;
    private short shImageProbeID;
    private int m_iBmpHSize;
    private int m_iBmpWSize;
    private int iXOffset;
    /// <summary>
    /// One int gain per sample depth, MAX_SAMPLES entries. ApplyTGC adds entry [sample] to every
    /// vector at that depth.
    /// </summary>
    private int* userTGC;
    /// <summary>
    /// Cine position shared by saving, playback, stepping and M-mode quality checks.
    /// ResetCineCounters sets it to -1 so that the next SaveCineFrame increments it to slot 0, and
    /// the readers reset it to 0 when it is out of range.
    /// </summary>
    private int m_iFrameCounter;
    private int m_iOldFrameCounter;
    /// <summary>
    /// Frame picked by DrawCineFrame. DrawCurrentFrame swaps it into m_iFrameCounter for one read,
    /// and GetCurrentCineCFMFramePtr uses it to address the CFM cine buffer.
    /// </summary>
    private int m_iCurrentFrameIdx;
    private int m_iLastFrameIdx;
    private int m_iTotalScanCounter;
    /// <summary>
    /// Length of the cine reel in frames. It bounds the frame counter, the reorder in
    /// OrganizeCineBuffer and the caliper-to-frame mapping in GetFrameNumber.
    /// </summary>
    private int iTotalCineFrames;
    /// <summary>
    /// Remembered by LinearScale and LinearStreamScale so that a later call with scale 0 redraws
    /// the previous ruler in black over itself.
    /// </summary>
    private int iLastGrid;
    private int iLastDepth;
    private int m_iXL;
    private int m_iYL;
    private int iZoomBoxWidth;
    private int iZoomBoxHeight;
    private int m_iYImageOffset;
    private int iQualityPackets;
    private int iAscanXOffset;
    private int iPeakVolumeIndex;
    private int m_iFPS;
    private int m_iFileDepth;
    private int iDepthCFMBox;
    private int m_iDataPtsIdx;
    private int m_iStartIdx;
    private int iImgXOff;
    private int iImgYOff;
    private int iImgWidth;
    private int iImgHeight;
    private int iMmodeVctrIndex;
    private int iMmodeVctrNum;
    private int iOldMmodeVctrNum;
    /// <summary>
    /// Time calipers are x positions inside MmodeRect. Mouse moves accept only 0 &lt; x &lt;
    /// MmodeRect.Width and otherwise fall back to the iOld value.
    /// </summary>
    private int iTimeCaliper1;
    private int iTimeCaliper2;
    /// <summary>
    /// Distance calipers are y positions. Mouse moves accept only MmodeImgRect.Y &lt; y &lt; 2 *
    /// dsViewSize-&gt;iHeight and otherwise fall back to the iOld value.
    /// </summary>
    private int iDistCaliper1;
    private int iDistCaliper2;
    private int iOldTimeCaliper1;
    private int iOldTimeCaliper2;
    private int iOldDistCaliper1;
    private int iOldDistCaliper2;
    private int iFrameNum1;
    private int iFrameNum2;
    private int iFrameTime1;
    private int iFrameTime2;
    private int iMmodeDistance;
    /// <summary>
    /// CheckMmodeQuality compares the time accumulated over one pass through the reel
    /// (iCurrentBufferTime) with this reference.
    /// </summary>
    private int iTotalBufferTime;
    private int iCurrentBufferTime;
    private int iCurrentMPEGConversionTime;
    private uint uiFileAcquisitionLines;
    private uint uiOldAcquisitionLines;
    private int iCycleCntr;
    private List<int> ScanCycles;
    /// <summary>
    /// Per-frame cycle times in milliseconds; GetMmodeRealTimeDelta sums a range of them and
    /// divides by 1000. SetCineCycleTimes and GetCineCycleTimes always copy exactly 1024 entries,
    /// so the buffer must hold at least that many.
    /// </summary>
    private short* ScanCycleTimes;
    private Point ptMouseStart;
    private Point ptMouseCurr;
    private Point ptAnchor;
    private Point ptZoomBoxUpperLeft;
    private Point ptZoomBoxLowerRigth;
    private Point ptZoomBoxStartPt;
    private Point ptAngleStart;
    private Point ptAngleMid;
    private Point ptAngleEnd;
    private Point ptPointerTip;
    private Point ptVectorTip;
    private Point ptPointerEndPoint;
    private int lFrameIdx;
    private int lFilterAvgTime;
    private _LARGE_INTEGER* ulLastTime;
    private _LARGE_INTEGER* ulTimeMainLoopStart;
    private _LARGE_INTEGER* ulTimeFilter;
    private _LARGE_INTEGER* ulTimeTotalMainLoop;
    private _LARGE_INTEGER* ulTimeScanConverter;
    private _LARGE_INTEGER* ulTotalScanTime;
    private _LARGE_INTEGER* ulPrecompTime;
    private _LARGE_INTEGER* ulCompoundingTime;
    private _LARGE_INTEGER* ulBufferSavingTime;
    private _LARGE_INTEGER* ulTGCTime;
    private _LARGE_INTEGER* ulLUTCompTime;
    private _LARGE_INTEGER* ulImageFromBuffer;
    private _LARGE_INTEGER* ulTimeClone;
    private _LARGE_INTEGER* ulImageClearTime;
    private _LARGE_INTEGER* ulDrawImageTime;
    private _LARGE_INTEGER* ulOverlayTime;
    private _LARGE_INTEGER* ulRenderingTime;
    private int MMODE_Y_SCALE = 90;
    private readonly ImageProcessing imgProcessing = new ImageProcessing();

    /// <summary>
    /// Allocates only the two shared 8-byte display-size blocks. Frame buffers, lookup tables,
    /// events and threads are created later by InitializeImageVariables. GC.KeepAlive(this) keeps
    /// the instance reachable up to that call.
    /// </summary>
    public USImage()
    {
        dsViewSize = (tagDISPLAYSIZE*)Module1.@new(8);
        dsRawImageSize = (tagDISPLAYSIZE*)Module1.@new(8);

        GC.KeepAlive(this);
    }

    /// 
    /// Class destructor
    /// 
    /// 
    private void DestroyImage()
    {
        CleanUSImage();
    }

    public Graphics GetDisplayGraphics()
    {
        return this.gDisplayGraphics;
    }

    public void SetControlsGraphics(Graphics graphics)
    {
        gImageGraphics = graphics;
    }

    public Graphics GetControlsGraphics()
    {
        return gImageGraphics;
    }

    ///
    /// View Maximized
    ///
    public void SetViewMaximized(bool midthmaximized)
    {
        m_bWidthmaximized = midthmaximized;
    }

    public int GetImageBufferSize()
    {
        return IMAGE_BUFFER_SIZE;
    }

    public int GetSamplesPerVector()
    {
        return MAX_SAMPLES;
    }

    /// <summary>
    /// Changes only the field. The existing frame arrays and buffers keep their old sizes until
    /// InitializeImageVariables or InitializeMmodeImageVariables reallocates them.
    /// </summary>
    public void SetVectorsPerImage(int vectors)
    {
        MAX_VECTORS = vectors;
    }

    public int GetVectorsPerImage()
    {
        return MAX_VECTORS;
    }

    public void SetCFMImageBufferSize(int bufersize)
    {
        CFM_IMAGE_BUFFER_SIZE = bufersize;
    }

    public int GetCFMImageBufferSize()
    {
        return CFM_IMAGE_BUFFER_SIZE;
    }

    public void SetCFMVectorsPerImage(int vectors)
    {
        MAX_CFM_VECTORS = vectors;
    }

    public int GetCFMVectorsPerImage()
    {
        return MAX_CFM_VECTORS;
    }

    public void SetCFMSamplesPerVector(int samples)
    {
        MAX_CFM_SAMPLES = samples;
    }

    public int GetCFMSamplesPerVector()
    {
        return MAX_CFM_SAMPLES;
    }

    /// <summary>
    /// With use set, overlay drawing such as the ruler goes straight onto gDisplayGraphics. The
    /// identity check keeps the shared display Graphics from being disposed through the overlay
    /// field when the two refer to the same object.
    /// </summary>
    public void UseOverlay(bool use)
    {
        m_bUseOverlay = use;
        if (gOverlayGraphics != gDisplayGraphics)
            gOverlayGraphics?.Dispose();

        if (use)
            gOverlayGraphics = gDisplayGraphics;
    }

    public unsafe void SetOverlayBitmap(HBITMAP__* bitmap)
    {
        hOverlayBitmap = bitmap;
    }

    /// <summary>
    /// GetHbitmap creates a new GDI bitmap on every call. The caller owns the returned handle and
    /// has to release it with DeleteObject.
    /// </summary>
    public unsafe HBITMAP__* GetScreenBitmap()
    {
        void* screenHandle = (void*)screenBmp.GetHbitmap();
        GC.KeepAlive(this);
        return (HBITMAP__*)screenHandle;
    }

    /// <summary>
    /// Creates a Graphics for the window handle and clears the surface to Color.Transparent.
    /// </summary>
    public unsafe void DrawBackground(WindowHandle* hwnd)
    {
        SolidBrush brush = new SolidBrush(Color.Aqua);
        Graphics gfx = Graphics.FromHwnd((IntPtr)(void*)hwnd);
        Color x = Color.Transparent;
        gfx.Clear(x);
        GC.KeepAlive(this);
    }

    public void SetImage360(bool set)
    {
    }

    public void SetImageAScan(bool set)
    {

    }

    public bool GetImageAScan()
    {
        return false;
    }

    /// <summary>
    /// Writes the bitmap dimensions into the caller's struct and returns the same pointer, so the
    /// call can be used inline.
    /// </summary>
    public unsafe tagDISPLAYSIZE* GetImageSize(tagDISPLAYSIZE* b)
    {
        b[0].iWidth = this.BMP_IMAGE_WIDTH;
        b[0].iHeight = this.BMP_IMAGE_HEIGHT;
        return b;
    }

    /// <summary>
    /// Reel duration in seconds is frames divided by frames per second. A cine loaded from a file
    /// uses the file's rate instead of the probe's. Example: 60 frames at 30 fps gives 2.0 s. A
    /// rate of zero or below returns 0 instead of dividing.
    /// </summary>
    public float GetScanTime()
    {
        short frameRate;
        float totalTime = 0;

        frameRate = Module1.prbGetProbeFrameRate();
        if (Module1.GetCineFromFile())
            frameRate = (short)Module1.GetCineFrameRate();

        if (frameRate > 0)
            totalTime = (float)((double)GetCineFrames() / (double)frameRate);

        return totalTime;
    }

    /// <summary>
    /// Stopping sets m_bScanFinished, which makes DrawCurrentFrame later draw the last acquired
    /// frame instead of a cine frame, and stops the capture read. Starting only sets the flag.
    /// </summary>
    public void SetScanRunning(bool scanning)
    {
        m_bImageScanOn = scanning;

        if (scanning == false)
        {
            m_bScanFinished = true;
            scan2D.StopReadScan();
        }

        GC.KeepAlive(this);
    }

    public bool GetScanRunning()
    {
        return m_bImageScanOn;
    }

    public bool GetDisplayAutoVolumeInfo()
    {
        return m_bGetDisplayAutoVolumeInfo;
    }

    public void SetDisplayAutoVolumeInfo(bool set)
    {
        m_bGetDisplayAutoVolumeInfo = set;
    }

    /// <summary>
    /// Only unpacks the flat buffer into ucRawImage; nothing is drawn until one of the DrawUSImage
    /// paths runs.
    /// </summary>
    public unsafe void CopyBufferToImageFrame(byte* frame)
    {
        GetImageFromBuffer(frame, this.ucRawImage);
    }

    public unsafe void CopyCFMBufferToImageFrame(byte* frame)
    {
        this.ucDisplayCFMImage = this.GetCFMImageFromBuffer(frame);
    }

    public unsafe void DrawImageFromBuffer(byte* buffer)
    {
        GetImageFromBuffer(buffer, ucRawImage);
        DrawUSImage();
    }

    /// <summary>
    /// In OEM mode the frame is only flagged as updated for the external consumer. Otherwise the
    /// full pack, render and overlay sequence runs. The scan counter advances either way.
    /// </summary>
    public unsafe void StartImage(object FrameRateMilliSeconds)
    {
        if (m_bEnableOEMImaging)
        {
            m_bImageUpdated = true;
        }
        else
        {
            PutImageToBuffer(ucRawImage, byImageBuffer);
            this.PutCFMImageToBuffer(ucDisplayCFMImage, this.byCFMImageBuffer);
            DrawUSImage(this.byImageBuffer, this.byCFMImageBuffer);
            PreDrawImageGraphics();
            DrawNewImageGraphics();
        }

        m_iTotalScanCounter++;
    }

    public Bitmap GetUpdatedImageBitmap()
    {
        return bmpImageOut;
    }

    public int GetTotalScans()
    {
        return m_iTotalScanCounter; 
    }

    public void EnableOEMImaging(bool enable)
    {
        m_bEnableOEMImaging = enable;
    }

    /// <summary>
    /// Draws only while a probe is connected, and forces overlay use on. The first and last curve
    /// points are overwritten with their neighbours before DrawCurve, so ptRFImage needs at least
    /// MAX_SAMPLES points and MAX_SAMPLES must be 2 or more.
    /// </summary>
    public void DrawAScanImageGraphics()
    {
        if (this.m_bProbeConnected)
        {
            this.m_bUseOverlay = true;
            this.gDisplayGraphics.Clear(Color.Transparent);
            if (this.m_bImageScanOn)
            {
                this.ptRFImage[0] = this.ptRFImage[1];
                this.ptRFImage[MAX_SAMPLES - 1] = this.ptRFImage[MAX_SAMPLES - 2];
                this.gDisplayGraphics.DrawCurve(this.GreenPen, this.ptRFImage);
            }
            this.DisplayAscanOverlay();

            this.bgDisplayBuffer.Render(this.gImageGraphics);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The order matters: DrawUSImage(buffer, cfmBuffer) reads the flat buffers, so both pack steps
    /// run first, and the two overlay calls run after the image is in place.
    /// </summary>
    public unsafe void DrawUSImage()
    {
        PutImageToBuffer(ucRawImage, byImageBuffer);
        PutCFMImageToBuffer(this.ucDisplayCFMImage, this.byCFMImageBuffer);
        DrawUSImage(this.byImageBuffer, this.byCFMImageBuffer);
        PreDrawImageGraphics();
        DrawNewImageGraphics();
    }

    public unsafe void BuildAScanRFData(ushort* imagebuffer, Point[] buffer)
    {
    }

    /// <summary>
    /// Runs the same steps as DrawUSImage but stops after PreDrawImageGraphics and returns its
    /// Graphics, so the caller can add drawing before anything else is composed.
    /// </summary>
    public unsafe Graphics DrawUSCustomImage()
    {
        PutImageToBuffer(ucRawImage, byImageBuffer);
        PutCFMImageToBuffer(this.ucDisplayCFMImage, this.byCFMImageBuffer);
        DrawUSImage(this.byImageBuffer, this.byCFMImageBuffer);
        return PreDrawImageGraphics();
    }

    public void TickStreamingCursor(bool tick)
    {
    }

    /// <summary>
    /// The argument must be a boxed short, since unboxing through the (short) cast throws
    /// InvalidCastException for any other boxed type. Each pass busy-waits until more than ms
    /// milliseconds have elapsed, then pushes bmpImageOut to streaming. The loop ends only when
    /// another thread clears m_bMovingCursor.
    /// </summary>
    public void ShowStreamingCursor(object MilliSeconds)
    {
        long ms = (short)MilliSeconds;
        if (m_bMovingCursor)
        {
            do
            {
                streamingCursorWatch.Reset();
                streamingCursorWatch.Start();
                while (streamingCursorWatch.ElapsedMilliseconds <= ms) ;
                RenderUltrasoundStreaming(bmpImageOut);
                streamingCursorWatch.Stop();
            } while (m_bMovingCursor);
        }
        GC.KeepAlive(this);
    }

    /// 
    ///  Zoom image member functions
    /// 
    public void SetZoomingEnabled(bool zoom)
    {
        bZoomingEnabled = zoom;
    }

    /// <summary>
    /// Zooming counts as available only when it is enabled and none of CFM, measurements,
    /// calculations or the bladder view is active.
    /// </summary>
    public bool GetZoomingEnabled()
    {
        if (bZoomingEnabled)
        {
            if (!GetCFM())
            {
                if (!Module1.GetMeasurements())
                {
                    if (!Module1.GetPerformingCalculations())
                    {
                        if (!GetPerformingViewBladder())
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shrinks ZoomRect symmetrically by half of scale on each side. Example: a 640x480 image with
    /// scale 0.2 gives X = (int)(64 + 0.5) = 64, Y = (int)(48 + 0.5) = 48, and a 512x384 rectangle;
    /// fZoomScale becomes 0.8. Values outside [0, 1) change nothing. Any accepted value makes 1 -
    /// scale positive, so measurements are always removed.
    /// </summary>
    public void ZoomImageIncrement(float scale)
    {
        float tmpScale;

        if (scale >= 0.0f && scale < 1.0f)
        {
            ZoomRect.X = 0;
            ZoomRect.Y = 0;
            ZoomRect.Width = SC_IMAGE_WIDTH;
            ZoomRect.Height = SC_IMAGE_HEIGHT;
            ZoomRect.X = (int)(((float)ZoomRect.Width * scale * 0.5f) + 0.5);

            ZoomRect.Y = (int)(((float)ZoomRect.Height * scale * 0.5f) + 0.5);
            ZoomRect.Width -= ZoomRect.X * 2;
           
            ZoomRect.Height -= ZoomRect.Y * 2;

            tmpScale = (float)Math.Abs(1 - scale);
            fZoomScale = tmpScale;
            if (tmpScale > 0.0f)
            {
                Module1.RemoveAllMeasurements();
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Restores the full image rectangle and unit scale, both here and in the shared module state.
    /// It flags the reset for the drawing code and clears measurements, because their positions
    /// refer to the old scale.
    /// </summary>
    public void ResetZoomImage()
    {
        ZoomRect.X = 0;
        ZoomRect.Y = 0;
        ZoomRect.Width = SC_IMAGE_WIDTH;
        ZoomRect.Height = SC_IMAGE_HEIGHT;
        fZoomScale = 1.0f;
        
        
        Module1.SetZoomScale(1.0f);
        
        
        m_bZoomingStarted = false;
        m_bZoomingReset = true;

        Module1.RemoveAllMeasurements();

        GC.KeepAlive(this);
    }

    public float GetZoomScale()
    {
        return fZoomScale;
    }

    public float GetMaxZoomScale()
    {
        return 10.0f;
    }

    /// <summary>
    /// Uses a fixed 196x196 box whose screen corner at (392,147) is converted to image coordinates
    /// by subtracting ImageRect's origin. The scale grows by ImageRect.Height / 196; for example, a
    /// height of 490 multiplies it by 2.5. The result is capped at 10.
    /// </summary>
    public void TestZoomImage()
    {
        double tmp;

        ZoomRect.X = 392 - ImageRect.X;
        ZoomRect.Y = 147 - ImageRect.Y;
        ZoomRect.Width = 196;
        ZoomRect.Height = 196;

        tmp = (double)ImageRect.Height / ZoomRect.Height;
        fZoomScale = (float)(fZoomScale * tmp);

        if (fZoomScale > 10.0f)
            fZoomScale = 10.0f;
    }

    /// <summary>
    /// After a scan, when the slider is unused, this redraws the last acquired frame from
    /// byTmpLastImageBuffer. Otherwise it reads the selected cine frame into temporary buffers.
    /// m_iFrameCounter is swapped to m_iCurrentFrameIdx for the read and restored afterwards, so
    /// playback position is not disturbed.
    /// </summary>
    public unsafe void DrawCurrentFrame()
    {
        if (m_bScanFinished && !Module1.GetCineSliderUsed())
        {
            GetLatestDataFrame(ucRawImage);
            PutImageToBuffer(ucRawImage, byImageBuffer);
            this.PutCFMImageToBuffer(this.ucDisplayCFMImage, this.byCFMImageBuffer);
            DrawUSImage(this.byImageBuffer, this.byCFMImageBuffer);
            PreDrawImageGraphics();
            DrawNewImageGraphics();
        }
        else
        {
            // Temporary frame buffers, freed at the end of this branch. GetCineFrame overwrites
            // all IMAGE_BUFFER_SIZE bytes of the frame buffer, so the zero fill that follows is
            // only a starting state.
            byte* frame = (byte*)Module1.NewBuffer((uint)this.IMAGE_BUFFER_SIZE);
            byte* cfmFrame = (byte*)Module1.NewBuffer((uint)this.CFM_IMAGE_BUFFER_SIZE);

            int i = 0;
            if (0 < this.IMAGE_BUFFER_SIZE)
            {
                do
                {
                    *(sbyte*)(i + frame) = (sbyte)0;
                    i++;
                }
                while (i < this.IMAGE_BUFFER_SIZE);
            }
            int num = this.m_iFrameCounter;
            this.m_iFrameCounter = this.m_iCurrentFrameIdx;
            GetCineFrame(frame);
            GetCineCFMFrame(cfmFrame);
            DrawUSImage(frame, cfmFrame);
            PreDrawImageGraphics();
            DrawNewImageGraphics();

            this.m_iFrameCounter = num;
            Module1.DeleteBuffer((void*)frame);
            Module1.DeleteBuffer((void*)(cfmFrame));

        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Moves both the playback counter and the selected-frame index to framenumber before reading.
    /// GetCineFrame also unpacks the frame into ucRawImage, so in OEM mode the consumer finds it
    /// there even though nothing is drawn here.
    /// </summary>
    public unsafe void DrawCineFrame(int framenumber)
    {
        this.m_iFrameCounter = framenumber;
        this.m_iCurrentFrameIdx = framenumber;

        byte* frame = (byte*)Module1.NewBuffer((uint)this.IMAGE_BUFFER_SIZE);
        byte* cfmFrame = (byte*)Module1.NewBuffer((uint)this.CFM_IMAGE_BUFFER_SIZE);

        GetCineFrame(frame);
        GetCineCFMFrame(cfmFrame);

        if (m_bEnableOEMImaging)
        {
            m_bImageUpdated = true;
        }
        else
        {
            DrawUSImage(frame, cfmFrame);
                PreDrawImageGraphics();
                DrawNewImageGraphics();
        }

        Module1.DeleteBuffer((void*)frame);
        Module1.DeleteBuffer((void*)(cfmFrame));

        GC.KeepAlive(this);
    }

    /// 
    ///  Horizontal-left and Vertical-up orientation member functions
    /// 
    public void SetImgHorizontalLeftOrientation(bool set)
    {
        Module1.SetHorizontalLeftOrientation(set);

        if (!(Module1.GetImageFromFile() || Module1.GetCineFromFile()))
        {
            m_bImgHorizontalLeftReference = set;
        }
        else
        {
            m_bFileImgHorizontalLeftReference = set;
        }
    }

    public bool GetImgHorizontalLeftOrientation()
    {
        if (!(Module1.GetImageFromFile() || Module1.GetCineFromFile()))
        {
            return m_bImgHorizontalLeftReference;
        }
        else
        {
            GC.KeepAlive(this);
            return m_bFileImgHorizontalLeftReference;
        }
    }

    public void SetImgVerticalUpOrientation(bool set)
    {
        Module1.SetVerticalUpOrientation(set);

        if (!(Module1.GetImageFromFile() || Module1.GetCineFromFile()))
        {
            m_bImgVerticalUpReference = set;
        }
        else
        {
            m_bFileImgVerticalUpReference = set;
        }
    }

    public bool GetImgVerticalUpOrientation()
    {
        if (!(Module1.GetImageFromFile() || Module1.GetCineFromFile()))
        {
            return m_bImgVerticalUpReference;
        }
        else
        {
            GC.KeepAlive(this);
            return m_bFileImgVerticalUpReference;
        }
    }

    /// <summary>
    /// deg is taken counter-clockwise: RotateFlipType names clockwise turns, so 90 maps to
    /// Rotate270 and 270 maps to Rotate90. Any value other than 90, 180 or 270 clears the rotation.
    /// </summary>
    public void RotateImage(int deg)
    {
        switch (deg)
        {
            case 90:
                rotateFlipImage = RotateFlipType.Rotate270FlipNone;
                break;
            case 180:
                rotateFlipImage = RotateFlipType.Rotate180FlipNone;
                break;
            case 270:
                rotateFlipImage = RotateFlipType.Rotate90FlipNone;
                break;
            case 0:
            default:
                rotateFlipImage = RotateFlipType.RotateNoneFlipNone;
                break;
        }
    }

    /// 
    ///  Acquisition Line member functions
    /// 
    public void SetFileAcquisitionLines(uint lines)
    {
        uiFileAcquisitionLines = lines;
    }

    public uint GetFileAcquisitionLines()
    {
        return uiFileAcquisitionLines;
    }

    /// <summary>
    /// Returns 127 when no scan converter exists yet, so callers always get a line count.
    /// </summary>
    public uint GetAcquisitionLines()
    {
        ScanConverter o = scanConverter;

        if (o != null)
        {
            uint lines = o.GetAcquisitionLines();
            GC.KeepAlive(this);

            return lines;
        }
        else
        {
            GC.KeepAlive(this);
            return 127;
        }
    }

    /// <summary>
    /// When nothing is running, the converter is rebuilt at once. Otherwise this blocks without a
    /// timeout until the imaging thread sets cycleEvent after a draw. It then resets imageEvent so
    /// that ImageForThread's next wait blocks, rebuilds, and sets the event again. The lock on
    /// gDisplayGraphics serializes the swap with other code locking that object.
    /// </summary>
    public unsafe void RebuildScanConverter()
    {
        if (!GetScanRunning() && !Module1.GetCineRunning())
        {
            RebuildScanConverterCore();
        }

        else
        {
            uint waitStatus = Module1.WaitForSingleObject(cycleEvent, 0xffffffff);

            switch(waitStatus)
            {
                case 0: // WAIT_OBJECT_0
                    lock (gDisplayGraphics)
                    {
                        Module1.ResetEvent(imageEvent);
                        RebuildScanConverterCore();
                        Module1.SetEvent(imageEvent);
                    }
                    break;
                case 128: // WAIT_ABANDONED
                    Module1.GetLastError();
                    break;
                case 0xffffffff:    // WAIT_FAILED
                    Module1.GetLastError();
                    break;
                case 258:   // WAIT_TIMEOUT
                    break;
            }
        }
    }
   
    /// <summary>
    /// Zeroes only the managed frame arrays. The native buffers and the cine reel keep their
    /// contents.
    /// </summary>
    public void ClearImage()
    {
        for (int i = 0; i < this.MAX_VECTORS; i++)
        {
            for (int j = 0; j < this.MAX_SAMPLES; j++)
            {
                ucRawImage[i, j] = 0;
                ucDisplayImage[i, j] = 0;
                ucDisplayPreviousImage[i, j] = 0;
            }
        }
    }

    public unsafe tagRECT* GetImageRectangle(tagRECT* b)
    {
        b[0].top = ImageRect.Top;
        b[0].bottom = ImageRect.Bottom;
        b[0].left = ImageRect.Left;
        b[0].right = ImageRect.Right;

        GC.KeepAlive(this);
        return b;
    }

    /// <summary>
    /// The zoom box is accepted only if all four corners pass CheckBoundaries; the &amp;&amp; chain
    /// stops at the first failing corner.
    /// </summary>
    public unsafe bool CheckZoomBondaries(tagPOINT* pt1, tagPOINT* pt2, tagPOINT* pt3, tagPOINT* pt4)
    {
        if (CheckBoundaries(pt1) && CheckBoundaries(pt2) && CheckBoundaries(pt3) && CheckBoundaries(pt4))
            return true;

        return false;
    }

    public unsafe byte* Get3DBitmapArray()
    {
        return this.bmp3DByteArray;
    }

    public void SetNewImageUpdated(bool updated)
    {
        m_bImageUpdated = updated;
    }

    public bool GetNewImageUpdated()
    {
        return m_bImageUpdated;
    }
   
    /// 
    ///  Maximized Image Screen member functions
    /// 
    public unsafe void ButtonMouseMove(Point pt)
    {
        if (bMouseDown)
        {
            bMouseMoving = true;
            
            SetCurrentMouseLocation(pt);
            
            if (Module1.GetM_Mode())
            {
                // A still image is shown as soon as any caliper or the vector tip is being
                // dragged, so the handles are drawn over a frozen frame.
                if (bTouchedTimeCaliper1 || bTouchedTimeCaliper2 || bTouchedDistCaliper1 || bTouchedDistCaliper2 || bTouchedVectorTip) 
					
                    Module1.DisplayStillImage();

                if (bTouchedTimeCaliper1)
                {
                    if ((pt.X) < MmodeRect.Width && pt.X > 0)
					
                        iTimeCaliper1 = pt.X;
					
                    else
						
                        iTimeCaliper1 = iOldTimeCaliper1;

                    RefreshDisplay();
					
                    Module1.DrawMmodeTimeCaliper(this.gImageGraphics, MmodeImgRect, iTimeCaliper1);
					
                    iOldTimeCaliper1 = iTimeCaliper1;
					
                    bMovingTimeCaliper1 = true;
                }
				
                if (bTouchedTimeCaliper2)
                {
                    if (pt.X < MmodeRect.Width && pt.X > 0)
					
                        iTimeCaliper2 = pt.X;
					
                    else
						
                        iTimeCaliper2 = iOldTimeCaliper2;

                    RefreshDisplay();
					
                    Module1.DrawMmodeTimeCaliper(this.gImageGraphics, MmodeImgRect, iTimeCaliper2);
					
                    iOldTimeCaliper2 = iTimeCaliper2;
					
                    bMovingTimeCaliper2 = true;
                }
				
                if (bTouchedDistCaliper1)
                {
                    if (pt.Y < dsViewSize->iHeight * 2 && pt.Y > MmodeImgRect.Y)
					
                        iDistCaliper1 = pt.Y;
					
                    else
						
                        iDistCaliper1 = iOldDistCaliper1;

                    RefreshDisplay();
					
                    Module1.DrawMmodeDistanceCaliper(this.gImageGraphics, MmodeImgRect, iDistCaliper1);
					
                    iOldDistCaliper1 = iDistCaliper1;
					
                    bMovingDistCaliper1 = true;
                }
				
                if (bTouchedDistCaliper2)
                {
                    if (pt.Y < dsViewSize->iHeight * 2 && pt.Y > MmodeImgRect.Y)
					
                        iDistCaliper2 = pt.Y;
					
                    else
						
                        iDistCaliper2 = iOldDistCaliper2;

                    RefreshDisplay();
					
                    Module1.DrawMmodeDistanceCaliper(this.gImageGraphics, MmodeImgRect, iDistCaliper2);
					
                    iOldDistCaliper2 = iDistCaliper2;
					
                    bMovingDistCaliper2 = true;
                }

                if (bTouchedVectorTip)
                {
                    // The mouse point is shifted by MmodeVectorShift before being turned into a
                    // vector index. An index below 0 or above the acquisition line count restores
                    // the previous vector.
                    int index = Module1.GetVectorIndex(this.fMmodeScaling, pt - MmodeVectorShift());

                    iMmodeVctrNum = index;
					
                    if (index < 0 || iMmodeVctrNum > this.scanConverter.GetAcquisitionLines())
                        iMmodeVctrNum = iOldMmodeVctrNum;

                    RefreshDisplay();
                    DrawMmodeVector(this.gImageGraphics);
                    iOldMmodeVctrNum = iMmodeVctrNum;
                }

                // Both readouts are recomputed on every move while the button is down, even when
                // no caliper was touched.
                iMmodeDistance = GetMmodeDistanceDelta(this.iDistCaliper1, this.iDistCaliper2);
                fMmodeTime = GetMmodeRealTimeDelta(this.iTimeCaliper1, this.iTimeCaliper2);
            }
            else
            {
                RefreshDisplay();
            }
        }
    }

    /// <summary>
    /// Ignored while a scan or cine is running. The order is: the invert pushbutton hit test, then
    /// either the bladder or measurement completion (2-D) or the caliper and vector finalization
    /// (M-mode), and last the zoom box if zooming was started.
    /// </summary>
    public unsafe void ButtonMouseUp(Point pt)
    {
        if (!GetScanRunning() && !Module1.GetCineRunning())
        {
            /// Bladder Calculations
            bMouseDown = false;
            bMouseUp = true;
            bMouseMoving = false;
            
            if (PushbuttonInvertImage(pt))
            {
                if (!GetScanRunning() && !Module1.GetCineRunning())
                    Module1.DisplayStillImage();
            }

            // Save last known screen position
            SetCurrentMouseLocation(pt);

            if (!Module1.GetM_Mode())
            {
                // When measurements cannot be enabled and the calculation is the automatic bladder
                // volume, the release shows the still image and saves the results. It saves only
                // for a live cine buffer, not for an image or cine read from a file. Any other
                // case completes the measurement at the release point.
                if (!Module1.EnableMeasurements() && Module1.GetCalculationType() == tagCALCULATIONTYPE.AUTO_BLADDER_VOLUME)
                {
                    Module1.DisplayStillImage();
                    Module1.GetPerformingCalculations();
                    if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile() && Module1.GetCineBufferLoaded() && Module1.GetPerformingCalculations() == true)
                    {
                        Module1.SaveBladderAutoCalculations();
                    }
                    Module1.SetVBCorrected(false);
                }
                else
                {
                    tagPOINT tmppt = Module1.PointToPOINT(pt);
                    FinishMeasurement(tmppt);
                }
            }
            else if (Module1.GetM_Mode())
            {
                if (!GetScanRunning() && !Module1.GetCineRunning())
                {
                    // Each caliper dragged during the move gets the same bounds check as in
                    // ButtonMouseMove. Its moving and touched flags are then cleared, so the next
                    // drag has to start with a new touch.
                    if (bMovingTimeCaliper1)
                    {
                        if (pt.X < MmodeRect.Width && pt.X > 0)
                            iTimeCaliper1 = pt.X;
                        else
                            iTimeCaliper1 = iOldTimeCaliper1;
                        bMovingTimeCaliper1 = false;
                        bTouchedTimeCaliper1 = false;
                        Module1.DisplayStillImage();
                        Module1.DrawMmodeTimeCaliper(MmodeImgRect, iTimeCaliper1);
                    }
                    if (bMovingTimeCaliper2)
                    {
                        if (pt.X < MmodeRect.Width && pt.X > 0)
                            iTimeCaliper2 = pt.X;
                        else
                            iTimeCaliper2 = iOldTimeCaliper2;
                        bMovingTimeCaliper2 = false;
                        bTouchedTimeCaliper2 = false;
                        Module1.DisplayStillImage();
                        Module1.DrawMmodeTimeCaliper(MmodeImgRect, iTimeCaliper2);
                    }
                    if (bMovingDistCaliper1)
                    {
                        if (pt.Y < dsViewSize->iHeight * 2 && pt.Y > MmodeImgRect.Y)
                            iDistCaliper1 = pt.Y;
                        else
                            iDistCaliper1 = iOldDistCaliper1;
                        bMovingDistCaliper1 = false;
                        bTouchedDistCaliper1 = false;
                        Module1.DisplayStillImage();
                        Module1.DrawMmodeDistanceCaliper(gImageGraphics, MmodeImgRect, iDistCaliper1);
                    }
                    if (bMovingDistCaliper2)
                    {
                        if (pt.Y < dsViewSize->iHeight * 2 && pt.Y > MmodeImgRect.Y)
                            iDistCaliper2 = pt.Y;
                        else
                            iDistCaliper2 = iOldDistCaliper2;
                        bMovingDistCaliper2 = false;
                        bTouchedDistCaliper2 = false;
                        Module1.DisplayStillImage();
                        Module1.DrawMmodeDistanceCaliper(gImageGraphics, MmodeImgRect, iDistCaliper2);
                    }
                    if (bTouchedVectorTip)
                    {
                        if (iMmodeVctrNum < 0 || (iMmodeVctrNum > this.scanConverter.GetAcquisitionLines()))
                            iMmodeVctrNum = iOldMmodeVctrNum;
                        bTouchedVectorTip = false;
                        DrawMmodeVector(gImageGraphics);
                    }
                }
            }

            /// End of Bladder Calculations
            if (GetZoomingEnabled() && m_bZoomingStarted)
            {
                ZoomImage(ptZoomBoxUpperLeft, ptZoomBoxLowerRigth);
            }
        }
    }

    public void SetCurrentMouseLocation(Point pt)
    {
        ptMouseCurr = pt;
    }

    /// <summary>
    /// The pushbutton rectangle's X and Y are treated as its centre. Example: X=100, Y=50, 40x20
    /// accepts x from 80 to 120 and y from 40 to 60. A hit flips the horizontal orientation and
    /// beeps.
    /// </summary>
    public bool PushbuttonInvertImage(Point pt)
    {
        Rectangle pb;
        pb = Module1.GetPushbuttonArea();

        if (pt.X >= (pb.X - pb.Width / 2) && pt.X <= (pb.X + pb.Width / 2))
        {
            if (pt.Y >= (pb.Y - pb.Height / 2) && pt.Y <= (pb.Y + pb.Height / 2))
            {
                byte invert = (byte)(GetImgHorizontalLeftOrientation() ? 0 : 1);
                SetImgHorizontalLeftOrientation(invert != 0);
                Module1.MessageBeep(0);

                GC.KeepAlive(this);
                return true;
            }
        }
        return false;
    }

    public void MeasurementsSliderOverlay()
    {
        Module1.PointToPOINT(ptMouseCurr);
        Module1.RedrawAllEntities();

        GC.KeepAlive(this);
    }

    public void TurnOffTGC()
    {
        this.m_bUseTGC = false;
    }

    public void TurnOnTGC()
    {
        this.m_bUseTGC = true;
    }

    /// <summary>
    /// Copies MAX_SAMPLES ints from the caller's array into the owned userTGC buffer, so the source
    /// must hold at least that many entries.
    /// </summary>
    public unsafe void SetTGC(int* userTGC)
    {
        int num = 0;
        if (0 < this.MAX_SAMPLES)
        {
            for (; ; )
            {
                this.userTGC[num] = userTGC[num];
                num++;
                if (num >= this.MAX_SAMPLES)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Copies all 256 entries, so Lut must hold 256 bytes. A 1024-byte scratch array of 256 ints
    /// receives the same values and is freed before returning.
    /// </summary>
    public unsafe void CreateImagePrecompLUT(byte* Lut)
    {
        int num = 0;
        int* array = (int*)Module1.NewBuffer(1024u);
        do
        {
            this.PrecompLUT[num] = Lut[num];
            array[num] = this.PrecompLUT[num];
            num++;
        }
        while (num < 256);
        Module1.DeleteBuffer((void*)array);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Same copy as CreateImagePrecompLUT, but into CompLUT, which ApplyCompLUTToBuffer uses.
    /// </summary>
    public unsafe void CreateImageCompLUT(byte* Lut)
    {
        int num = 0;
        int* array = (int*)Module1.NewBuffer(1024u);
        do
        {
            this.CompLUT[num] = Lut[num];
            array[num] = this.CompLUT[num];
            num++;
        }
        while (num < 256);
        Module1.DeleteBuffer((void*)array);
        GC.KeepAlive(this);
    }

    public void SetFrameAveraging(bool avg)
    {
        m_bEnableFrameAvg = avg;
    }

    public bool GetFrameAveraging()
    {
        return m_bEnableFrameAvg;
    }

    public void SetProcessCompoundAvg(bool avg)
    {
        m_bEnableProcessCompoundAvg = avg;
    }

    public bool GetProcessCompoundAvg()
    {
        return m_bEnableProcessCompoundAvg;
    }

    public void SetCompoundingWeight(float weight)
    {
        fCompoundingWeight = weight;
    }

    public float GetCompoundingWeight()
    {
        return fCompoundingWeight;
    }

    public void SetFrameAveragingWeight(float weight)
    {
        fFrameAveragingWeight = weight;
    }

    public void SetImageScanRadius(float radius)
    {
        fImageScanRadius = radius;
    }

    /// <summary>
    /// Changes only the converter. SetCompound also informs the probe.
    /// </summary>
    public void EnableSCCompound(bool enable)
    {
        scanConverter.Compound = enable;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Doubler and quad are exclusive here: quad is turned off before the probe is told about the
    /// doubler. The probe frequency is reapplied and the converter rebuilt with the new line count.
    /// The filter set is reselected only if its name or the line count differs from the values
    /// stored last time.
    /// </summary>
    public void SetDoubler(bool enable)
    {
        Module1.prbGetDoublerEnabled();
        LanvoVex.Imaging.ScanConverter.Doubler = enable;
        this.SetQuad(false);
        Module1.prbEnableDoubler(enable);
        Module1.SetProbeFrequencyByIndex(Module1.GetProbeFrequencyIndex());
        this.RebuildScanConverter();
        if (this.m_sOldFilterName != Module1.GetAcuFilterSetName() || this.uiOldAcquisitionLines != this.scanConverter.GetAcquisitionLines())
        {
            this.m_sOldFilterName = Module1.GetAcuFilterSetName();
            this.uiOldAcquisitionLines = this.scanConverter.GetAcquisitionLines();
            Module1.SelectAcuImageFilterSet(this.m_sOldFilterName);
        }
        GC.KeepAlive(this);
    }

    public bool GetDoubler()
    {
        bool doubler = LanvoVex.Imaging.ScanConverter.Doubler;
        GC.KeepAlive(this);
        return doubler;
    }

    public void SetQuad(bool enable)
    {
        LanvoVex.Imaging.ScanConverter.Quad = enable;
        GC.KeepAlive(this);
    }

    public bool GetQuad()
    {
        bool quad = LanvoVex.Imaging.ScanConverter.Quad;
        GC.KeepAlive(this);
        return quad;
    }

    public void SetCompound(bool enable)
    {
        this.scanConverter.Compound = enable;
        Module1.prbEnableCompound(enable);
        GC.KeepAlive(this);
    }

    public bool GetCompound()
    {
        bool compound = scanConverter.Compound;
        GC.KeepAlive(this);
        return compound;
    }

    /// <summary>
    /// Switching CFM on or off also resets the CFM box depth to 0. The capture object gets the flag
    /// only when it exists.
    /// </summary>
    public void SetCFM(bool set)
    {
        m_bSoftCFMData = set;
        iDepthCFMBox = 0;
        if (scan2D != null)
            scan2D.CFMData = set;
        GC.KeepAlive(this);
    }

    public bool GetCFM()
    {
        return m_bSoftCFMData;
    }

    /// <summary>
    /// Does nothing unless CFM is on. During a scan the probe scan and the capture read stop before
    /// the gain is sent. The capture CFM read restarts first, and after 100 ms the probe CFM scan
    /// restarts.
    /// </summary>
    public void ApplyCFMGain( byte gain )
    {
        if ( GetCFM() == true )
        {
            bool bIsScanning = false;
            
            // stop the current scan if any is running, update the CFM gain value and restart the scan
            if ( GetScanRunning() == true )
            {
                Module1.prbStopScan();

                scan2D.StopReadScan();
                bIsScanning = true;
            }

            Module1.prbSetCFMGain( gain );

            if ( bIsScanning == true )
            {
                scan2D.StartCFMReadScan( ref ucRawImage, ref ucDisplayCFMImage );
                Thread.Sleep( 100 );
                Module1.prbStartCFMModeScan();
            }
        }

        GC.KeepAlive( this );
    }

    ///
    /// Rendering Trapezoid vs Circle, imaging Percentage 
    /// 
    public void SetTrapezoidalAngle(bool trapezoidal)
    {
        LanvoVex.Imaging.ScanConverter.Trapezoid = trapezoidal;
        GC.KeepAlive(this);
    }

    public float GetMMPerPixelScale()
    {
        return fCorrecetedmmPerPixel;
    }

    /// <summary>
    /// Scales millimetres per pixel by the ratio of the nominal bitmap height to the displayed
    /// bitmap height. Example: 480 / 240 = 2, so 0.2 mm/px becomes 0.4.
    /// </summary>
    public float GetAdjustedMMPerPixelScale()
    {
        float scale;
        double multiplier;

        multiplier = (double)BMP_IMAGE_HEIGHT / bmpImageOut.Height;
        scale = (float)(fCorrecetedmmPerPixel * multiplier);
        GC.KeepAlive(this);
        return scale;
    }

    /// <summary>
    /// Returns the converter's y-offset of the depth origin, which the ruler methods use as their
    /// starting position.
    /// </summary>
    public int GetZeroOfYScale()
    {
        int zeroYScale;
        zeroYScale = 0;
        zeroYScale = scanConverter.ZeroOfYScale;

        GC.KeepAlive(this);
        return zeroYScale;
    }

    public void CFMScaleBitmap(Bitmap bmp)
    {
        bmpCFMScaleBitmap = bmp;

    }

    public Image ScreenshotImage()
    {
        Image imgToReturn = CopyScreenToImage();

        

        return imgToReturn;


    }

    public int GetFPSRate()
    {
        return m_iFPS;
    }

    /// <summary>
    /// Saves depth, doubler and compound, then runs a 500 ms scan at depth 20 with both features
    /// off and high voltage on. The result is whatever bProbeTestResult holds when the scan stops;
    /// it starts as false here. The settings are restored and the layout is redone for the restored
    /// depth.
    /// </summary>
    public bool PerformProbeTesting()
    {
        // saving probe settings
        int oldDepth = Module1.prbGetDepth();
        bool oldDoubler = GetDoubler();
        bool oldCompound = GetCompound();

        bProbeTestResult = false;
        bProbeTesting = true;
        m_iFrameCounter = 0;
        Module1.prbSetDepth(20);
        SetDoubler(false);
        SetCompound(false);
        Module1.prbEnableHighVoltage();
        this.StartImageScan();
        Module1.DelayMilliseconds(500);
        this.StopImageScan();

        bProbeTesting = false;

        // recovering probe settings
        this.SetDoubler(oldDoubler);
        this.SetCompound(oldCompound);
        Module1.prbSetDepth(oldDepth);
        LayoutForShownDepth();

        GC.KeepAlive(this);
        return bProbeTestResult;
    }

    public ArrayList GetBadTransducersList()
    {
        return alBadVectors;
    }

    /// <summary>
    /// Allocates and fills, in turn: the four flat frame buffers, TGC, the two LUTs, the CFM array
    /// and buffer, the four frame arrays and the M-mode image. It then creates the events, the
    /// imaging delegate and the audio thread once; later calls reuse them. The bad-vector list is
    /// replaced on every call. All sizes must be set before calling.
    /// </summary>
    public unsafe void InitializeImageVariables()
    {
        /// 
        ///  Initialize image variables
        /// 
        byTmpLastImageBuffer = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);

        int k = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                *(sbyte*)(k + byTmpLastImageBuffer) = (sbyte)0;
                k++;
            }
            while (k < this.IMAGE_BUFFER_SIZE);
        }

        this.byTmpImageBuffer = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);

        int num2 = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                // The compound reference starts at 255, unlike the other buffers, which start at
                // 0.
                this.byTmpImageBuffer[num2] = byte.MaxValue;
                num2++;
            }
            while (num2 < this.IMAGE_BUFFER_SIZE);
        }
        this.byImageBuffer = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);
        int num3 = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                *(sbyte*)(num3 + byImageBuffer) = (sbyte)0;
                num3++;
            }
            while (num3 < this.IMAGE_BUFFER_SIZE);
        }

        byImageBufferOut = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);

        int num4 = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                *(sbyte*)(num4 + this.byImageBufferOut) = 0;
                num4++;
            }
            while (num4 < this.IMAGE_BUFFER_SIZE);
        }         

        // Byte count is MAX_SAMPLES * 4 (one int each). Example: 512 samples gives 2048 bytes. A
        // count above 0x3FFFFFFF would overflow the shift, so it is replaced by uint.MaxValue.
        this.userTGC = (int*)Module1.NewBuffer(((uint)this.MAX_SAMPLES > 1073741823u) ? uint.MaxValue : ((uint)this.MAX_SAMPLES << 2));

        int num5 = 0;
        if (0 < this.MAX_SAMPLES)
        {
            do
            {
                this.userTGC[num5] = 0;
                num5++;
            }
            while (num5 < this.MAX_SAMPLES);
        }

        this.PrecompLUT = (byte*)Module1.NewBuffer(256);
        int num6 = 0;
        do
        {
            this.PrecompLUT[num6] = (byte)num6;
            num6++;
        }
        while (num6 < 256);

        this.CompLUT = (byte*)Module1.NewBuffer(256);
        int num7 = 0;
        do
        {
            this.CompLUT[num7] = (byte)num7;
            num7++;
        }
        while (num7 < 256);

        // The managed CFM frame is sized from the CFM sample and vector counts, not from
        // CFM_IMAGE_BUFFER_SIZE, which sizes the native buffer below.
        int CFMBuffer = this.MAX_CFM_SAMPLES * this.MAX_CFM_VECTORS;

        this.ucDisplayCFMImage = new byte[CFMBuffer];
        int num8 = 0;
        if (0 < CFMBuffer)
        {
            do
            {
                this.ucDisplayCFMImage[num8] = 0;
                num8++;
            }
            while (num8 < this.MAX_CFM_SAMPLES * this.MAX_CFM_VECTORS);
        }
        this.byCFMImageBuffer = (byte*)Module1.NewBuffer((uint)this.CFM_IMAGE_BUFFER_SIZE);
        int num9 = 0;
        if (0 < this.CFM_IMAGE_BUFFER_SIZE)
        {
            do
            {
                this.byCFMImageBuffer[num9] = 0;
                num9++;
            }
            while (num9 < this.CFM_IMAGE_BUFFER_SIZE);
        }

        this.ucTmpDisplayImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        this.ucRawImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        this.ucDisplayImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        this.ucDisplayPreviousImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        for (int v = 0; v < this.MAX_VECTORS; v++)
        {
            for (int l = 0; l < this.MAX_SAMPLES; l++)
            {
                this.ucRawImage[v, l] = 0;
                this.ucDisplayImage[v, l] = 0;
                this.ucDisplayPreviousImage[v, l] = 0;
            }
        }

        /// 
        ///  Initialize M-Mode variables
        /// 
        this.ucMmodeImage = new byte[this.MmodeRect.Width, this.MmodeRect.Height];
        int num10 = 0;
        if (0 < this.MmodeRect.Width)
        {
            do
            {
                int num11 = 0;
                if (0 < this.MmodeRect.Height)
                {
                    do
                    {
                        this.ucMmodeImage[num10, num11] = 0;
                        num11++;
                    }
                    while (num11 < this.MmodeRect.Height);
                }
                num10++;
            }
            while (num10 < this.MmodeRect.Width);
        }

        /// 
        ///  Initialize threading data
        /// 
        if (this.imgAction == null)
        {
            // Combining with a null delegate yields just the new delegate, so imgAction ends up
            // wrapping ImageForThread alone.
            this.imgAction = (Action)Delegate.Combine(this.imgAction, new Action(this.ImageForThread));
            if (this.imageEvent == null)
            {
                this.imageEvent = Module1.CreateEventW(null, 1, 0, null);
            }
            if (this.cycleEvent == null)
            {

                this.cycleEvent = Module1.CreateEventW(null, 1, 0, null);
            }
            // imageEvent starts signalled, so the imaging thread's first wait returns at once.
            Module1.SetEvent(this.imageEvent);
        }
        if (this.CFMGainEvent == null)
        {
            this.CFMGainEvent = Module1.CreateEventW(null, 1, 0, null);
        }

        /// 
        ///  Initialize Audio variables
        /// 
        if (this.evnAudioEvent == null)
        {
            this.evnAudioEvent = new AutoResetEvent(false);
        }
        if (this.trdAudioPlayer == null)
        {
            Thread tmpthread;
            // The audio loop thread is started once per instance and marked as background so that
            // it does not keep the process alive. The spin that follows returns only after the
            // thread reports alive.
            tmpthread = new Thread(new ThreadStart(PlayingAudioLoop));
            this.trdAudioPlayer = tmpthread;
            tmpthread.Start();
            trdAudioPlayer.IsBackground = true;

            while (!this.trdAudioPlayer.IsAlive) ;
        }

        /// 
        ///  Initialize Bad Vector variables
        /// 
        
        alBadVectors = new ArrayList();
    }

    public void ResetImageVariables()
    {
        Module1.bDoublerSettingInitialized = false;
    }

    /// <summary>
    /// Frees the native buffers and the cine reels, drops the managed frames and clears the
    /// in-memory reel. It then disposes the output bitmap, the pens, the overlay, display and
    /// control Graphics, and the capture object.
    /// </summary>
    public unsafe void CleanUSImage()
    {
        Module1.delete((void*)dsViewSize, 8);
        if (this.usRFDataVector != null)
        {
            Module1.DeleteBuffer((void*)usRFDataVector);
        }
        this.rgbTmpValues = null;

        Module1.DeleteBuffer((void*)this.byTmpImageBuffer);
        Module1.DeleteBuffer((void*)this.byImageBuffer);
        Module1.DeleteBuffer((void*)this.userTGC);
        Module1.DeleteBuffer((void*)this.PrecompLUT);
        Module1.DeleteBuffer((void*)this.CompLUT);
        Module1.DeleteBuffer((void*)this.byCFMImageBuffer);
        Module1.free((void*)(ulCFMCineBuffer));
        this.ucDisplayCFMImage = (byte[])null;
        this.ucRawImage = (byte[,])null;
        this.ucDisplayImage = (byte[,])null;
        this.ucDisplayPreviousImage = (byte[,])null;
        if (this.bmpImageOut != null)
        {
            this.bmpImageOut.Dispose();
        }
        if (this.ulCineBuffer != null)
        {
            Module1.free((void*)(ulCineBuffer));
        }
        this.ImageList.Clear();
        IDisposable idisposable = this.stopWatch as IDisposable;
        if (idisposable != null)
        {
            idisposable.Dispose();
        }
        if (this.WhitePen != null)
        {
            this.WhitePen.Dispose();
        }
        if (this.BlackPen != null)
        {
            this.BlackPen.Dispose();
        }
        if (this.YellowPen != null)
        {
            this.YellowPen.Dispose();
        }
        if (this.RedPen != null)
        {
            this.RedPen.Dispose();
        }
        if (this.GreenPen != null)
        {
            this.GreenPen.Dispose();
        }
        if (this.BluePen != null)
        {
            this.BluePen.Dispose();
        }
        if (this.gOverlayGraphics != null)
        {
            this.gOverlayGraphics.Dispose();
        }
        this.gDisplayGraphics.Dispose();
        this.gImageGraphics.Dispose();
        idisposable = (this.scan2D as IDisposable);
        if (idisposable != null)
        {
            idisposable.Dispose();
        }
        GC.KeepAlive(this);
    }

    /// 
    ///  Cine Mode member functions
    /// 
    public unsafe void InitializeMmodeImageVariables()
    {
        /// 
        ///  Initialize image variables for M-Mode
        /// 
        byTmpLastImageBuffer = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);

        int k = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                *(sbyte*)(k + byTmpLastImageBuffer) = (sbyte)(0);
                k++;
            }
            while (k < this.IMAGE_BUFFER_SIZE);
        }


        this.byTmpImageBuffer = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);

        int num2 = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                this.byTmpImageBuffer[num2] = byte.MaxValue;
                num2++;
            }
            while (num2 < this.IMAGE_BUFFER_SIZE);
        }
        this.byImageBuffer = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);

        int num3 = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                *(sbyte*)(num3 + byImageBuffer) = (sbyte)(0);
                num3++;
            }
            while (num3 < this.IMAGE_BUFFER_SIZE);
        }

        byImageBufferOut = (byte*)Module1.NewBuffer((uint)IMAGE_BUFFER_SIZE);

        int num4 = 0;
        if (0 < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                *(sbyte*)(num4 + this.byImageBufferOut) = 0;
                num4++;
            }
            while (num4 < this.IMAGE_BUFFER_SIZE);
        }

        int CFMBuffer = this.MAX_CFM_SAMPLES * this.MAX_CFM_VECTORS;

        this.ucDisplayCFMImage = new byte[CFMBuffer];
        int num5 = 0;
        if (0 < CFMBuffer)
        {
            do
            {
                this.ucDisplayCFMImage[num5] = 0;
                num5++;
            }
            while (num5 < this.MAX_CFM_SAMPLES * this.MAX_CFM_VECTORS);
        }
        this.byCFMImageBuffer = (byte*)Module1.NewBuffer((uint)this.CFM_IMAGE_BUFFER_SIZE);
        int num6 = 0;
        if (0 < this.CFM_IMAGE_BUFFER_SIZE)
        {
            do
            {
                this.byCFMImageBuffer[num6] = 0;
                num6++;
            }
            while (num6 < this.CFM_IMAGE_BUFFER_SIZE);
        }

        this.ucTmpDisplayImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        this.ucRawImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        this.ucDisplayImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        this.ucDisplayPreviousImage = new byte[this.MAX_VECTORS, this.MAX_SAMPLES];
        for (int l = 0; l < this.MAX_VECTORS; l++)
        {
            for (int m = 0; m < this.MAX_SAMPLES; m++)
            {
                this.ucRawImage[l, m] = 0;
                this.ucDisplayImage[l, m] = 0;
                this.ucDisplayPreviousImage[l, m] = 0;
            }
        }

        /// 
        ///  Initialize M-Mode variables
        /// 
        this.ucMmodeImage = new byte[this.MmodeRect.Width, this.MmodeRect.Height];
        int num7 = 0;
        if (0 < this.MmodeRect.Width)
        {
            do
            {
                int num8 = 0;
                if (0 < this.MmodeRect.Height)
                {
                    do
                    {
                        this.ucMmodeImage[num7, num8] = 0;
                        num8++;
                    }
                    while (num8 < this.MmodeRect.Height);
                }
                num7++;
            }
            while (num7 < this.MmodeRect.Width);
        }
    }

    /// 
    ///  M-Mode member functions
    /// 
    public unsafe void InitializeMmodeVariables()
    {
        int i;
        int j;

        i = (int)(this.MmodeRect.Width * 0.3);
        this.iTimeCaliper1 = i;
        this.iTimeCaliper2 = (int)((i * 1.3) + 0.5);
        j = (int)((this.MmodeRect.Height * 0.45) + 0.5) + dsViewSize->iHeight;
        this.iDistCaliper1 = j;
        this.iDistCaliper2 = (int)((j * 1.1) + 0.5);
        this.iOldTimeCaliper1 = this.iTimeCaliper1;
        this.iOldTimeCaliper2 = this.iTimeCaliper2;
        this.iOldDistCaliper1 = this.iDistCaliper1;
        this.iOldDistCaliper2 = this.iDistCaliper2;
        this.iOldMmodeVctrNum = this.iMmodeVctrNum;

        /// 
        ///  Initialize 2D and M-Mode arrays
        ///
        if (ScanCycleTimes != null)
        {
            int k;

            k = 0;
            while (k < this.iTotalCineFrames)
            {
                this.ScanCycleTimes[k] = 0;
                k++;
            }
        }

        this.iMmodeDistance = this.GetMmodeDistanceDelta(this.iDistCaliper1, this.iDistCaliper2);
        this.fMmodeTime = this.GetMmodeRealTimeDelta(this.iTimeCaliper1, this.iTimeCaliper2);

        this.GetProbeVectorsNumber();
        this.iMmodeVctrNum = this.GetProbeVectorsNumber() / 2;
    }

    /// <summary>
    /// Restarts M-mode drawing at column 0 over a blank image. MmodeRect must still match the array
    /// size given at allocation.
    /// </summary>
    public void ResetMmodeParams()
    {

        this.iMmodeVctrIndex = 0;
        int num = 0;
        if (0 < this.MmodeRect.Width)
        {
            do
            {
                int num2 = 0;
                if (0 < this.MmodeRect.Height)
                {
                    do
                    {
                        this.ucMmodeImage[num, num2] = 0;
                        num2++;
                    }
                    while (num2 < this.MmodeRect.Height);
                }
                num++;
            }
            while (num < this.MmodeRect.Width);
        }
    }

    /// <summary>
    /// Called once per cycle. When the counter is back at frame 0, the time accumulated over the
    /// last pass is compared with iTotalBufferTime. Being 10 % or more longer fails: 2250 against
    /// 2000 is 12.5 % and returns false, while 2150 passes. A zero reference with any positive time
    /// also fails, because the ratio becomes infinite.
    /// </summary>
    public unsafe bool CheckMmodeQuality(int cycletime)
    {
        int frameCount = 0;
        int maxDiff = 0, maxLine = 0;
        bool quality = true;
        
        frameCount = m_iFrameCounter;
        if (frameCount == 0)
        {
            maxDiff = iCurrentBufferTime;
            maxLine = iTotalBufferTime;
            if (maxDiff > maxLine)
            if ((float)(((maxDiff - maxLine) * 100.0) / maxLine) >= 10.0f)
                quality = false;

            // The accumulator restarts only when cycle-time storage exists. The addition below
            // then runs, so a new pass starts with this cycle's time.
            if (ScanCycleTimes != null)
                iCurrentBufferTime = 0;
        }

        if (frameCount >= 0)
            iCurrentBufferTime += cycletime;

        return quality;
    }

    public bool GetMmodeQuality()
    {
        return bMmodeQuality;
    }

    public void SetMmodeQualityMsg(bool setqualitymsg)
    {
        bMmodeQualityMsg = setqualitymsg;
    }

    public bool GetMmodeQualityMsg()
    {
        return bMmodeQualityMsg;
    }

    public void SetMmodeAvailability(bool availability)
    {
        bMmodeAvailability = availability;
    }

    public bool GetMmodeAvailability()
    {
        return bMmodeAvailability;
    }

    public int GetMmodeVector()
    {
        return iMmodeVctrNum;
    }

    public int GetProbeVectorsNumber()
    {
        uint vectors;

        vectors = this.scanConverter.GetAcquisitionLines();

        GC.KeepAlive(this);

        return (int)vectors;
    }

    public int GetMmodeDistance()
    {
        return iMmodeDistance;
    }

    public float GetMmodeTime()
    {
        return fMmodeTime;
    }
   
    /// 
    ///  Audio mode member functions
    /// 
    public void StartAudioMode()
    {
        bAudioRecorded = true;
        bPlayingAudio = false;
    }
      
    public void KillAudioMode()
    {
        bPlayingAudio = false;
        bAudioRecorded = false;
    }

    public void SetAudioRecorded(bool playing)
    {
        bAudioRecorded = playing;
    }
    
    /// <summary>
    /// An existing reel is freed and reallocated with calloc for the current frame count. The loop
    /// then zeroes iTotalCineFrames * IMAGE_BUFFER_SIZE bytes, a product computed in int before the
    /// cast to uint.
    /// </summary>
    public unsafe void ClearCineBuffer() 
	{
        if (ulCineBuffer != null)
        {
            Module1.free((void*)ulCineBuffer);
            
            int cine_frames = GetCineFrames();
            ulCineBuffer = (byte*)Module1.calloc((uint)(IMAGE_BUFFER_SIZE * cine_frames), 1);
        }

        uint i = 0;
        if (i < (uint)(iTotalCineFrames * IMAGE_BUFFER_SIZE))
            do
            {
                (*(sbyte*)(ulCineBuffer + i)) = 0;
                i++;
            } while (i < (uint)(iTotalCineFrames * IMAGE_BUFFER_SIZE));
    }

    /// <summary>
    /// Same reset as ClearCineBuffer, but with the CFM frame size.
    /// </summary>
    public unsafe void ClearCFMCineBuffer()
    {
        if (ulCFMCineBuffer != null)
        {
            Module1.free((void*)(ulCFMCineBuffer));

            int cine_frames = GetCineFrames();
            ulCFMCineBuffer = (byte*)Module1.calloc((uint)(this.CFM_IMAGE_BUFFER_SIZE * cine_frames), 1);
        }

        uint i = 0;
        if (i < (uint)(iTotalCineFrames * this.CFM_IMAGE_BUFFER_SIZE))
            do
            {
                (*(sbyte*)(ulCFMCineBuffer + i)) = 0;
                i++;
            } while (i < (uint)(iTotalCineFrames * CFM_IMAGE_BUFFER_SIZE));
    }

    /// <summary>
    /// Acts only when a native CFM buffer already exists. Both CFM buffers are replaced with fresh
    /// allocations; the new managed array is zero-filled by the runtime.
    /// </summary>
    public unsafe void ClearCFMImageBuffer()
    {
        byte* zero = this.byCFMImageBuffer;
        if (zero != null)
        {
            Module1.DeleteBuffer((void*)zero);
            this.ucDisplayCFMImage = (byte[])null;
            this.byCFMImageBuffer = (byte*)Module1.NewBuffer((uint)this.CFM_IMAGE_BUFFER_SIZE);
            this.ucDisplayCFMImage = new byte[(this.MAX_CFM_SAMPLES * this.MAX_CFM_VECTORS)];

        }
    }

    public unsafe byte* GetCineBufferPtr()
    {
        return ulCineBuffer;
    }
    
    public unsafe byte* GetCFMCineBufferPtr()
    {
        return ulCFMCineBuffer;
    }

    /// <summary>
    /// Always returns byTmpLastImageBuffer. For a cine read from a file it is first filled with the
    /// current cine frame, which also updates ucRawImage.
    /// </summary>
    public unsafe byte* GetCurrentCineFramePtr() 
    {
        byte* zero = this.byTmpLastImageBuffer;
        if (Module1.GetCineFromFile())
        {
            GetCineFrame(zero);
        }
        return zero;
    }

    /// <summary>
    /// For a live reel the pointer addresses the selected frame inside the CFM cine buffer. For a
    /// cine read from a file it is byCFMImageBuffer instead.
    /// </summary>
    public unsafe byte* GetCurrentCineCFMFramePtr()
    {
        byte* ptr = ulCFMCineBuffer + this.CFM_IMAGE_BUFFER_SIZE * this.m_iCurrentFrameIdx;
        if (Module1.GetCineFromFile())
        {
            ptr = this.byCFMImageBuffer;
        }
        return ptr;
    }

    /// <summary>
    /// Any frame outside 0 to iTotalCineFrames - 1 returns the first frame's address.
    /// </summary>
    public unsafe byte* GetCineFramePtr(int frame)
    {
        if (frame >= 0 && frame < iTotalCineFrames)
            return ulCineBuffer + IMAGE_BUFFER_SIZE * frame;

        /// Default to first buffer frame
        return ulCineBuffer;
    }


    /// <summary>
    /// Unlike GetCineFramePtr, an out-of-range frame returns the separate CFM image buffer, not the
    /// first CFM cine frame.
    /// </summary>
    public unsafe byte* GetCineCFMFramePtr(int frame)
    {
        if (frame >= 0 && frame < iTotalCineFrames)
        {
            return ulCFMCineBuffer + this.CFM_IMAGE_BUFFER_SIZE * frame;
        }

        /// Default to the CFM image buffer
        return byCFMImageBuffer;
    }

    /// <summary>
    /// Sets the counter and draws only when a cine is available, from a file or a loaded buffer.
    /// Otherwise the new position takes effect at the next read.
    /// </summary>
    public void SetCineFrameNumber(int framenumber)
    {
        m_iFrameCounter = framenumber;
        if (Module1.GetCineFromFile() || Module1.GetCineBufferLoaded())
            DrawCineFrame(framenumber);
        GC.KeepAlive(this);
    }

    public int GetCineFrameNumber() 
	{
            return m_iFrameCounter;
    }

    public int GetCineFrames()
    {
        return iTotalCineFrames;
    }

    /// <summary>
    /// The counter wraps to the opposite end instead of stepping around the ring by the remainder.
    /// With 100 frames, 99 + 5 gives 0, not 4, and 0 - 1 gives 99. The stepped-to frame is then
    /// drawn through temporary buffers that are freed afterwards.
    /// </summary>
    public unsafe void StepCineBuffer(int step) 
	{
        m_iFrameCounter += step;
        if (step > 0)
        {
            if (m_iFrameCounter >= iTotalCineFrames)
                m_iFrameCounter = 0;
        }
        else if (m_iFrameCounter < 0)
        {
            m_iFrameCounter = iTotalCineFrames - 1;
        }

        byte* frame = (byte*)Module1.NewBuffer((uint)this.IMAGE_BUFFER_SIZE);
        byte* cfmFrame = (byte*)Module1.NewBuffer((uint)this.CFM_IMAGE_BUFFER_SIZE);

        GetCineFrame(frame);
        GetCineCFMFrame(cfmFrame);
        DrawUSImage(frame, cfmFrame);
        PreDrawImageGraphics();
        DrawNewImageGraphics();

        Module1.DeleteBuffer((void*)frame);
        Module1.DeleteBuffer((void*)cfmFrame);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// -1 makes the next SaveCineFrame store into slot 0, because that method increments the
    /// counter before anything else.
    /// </summary>
    public void ResetCineCounters()
    {
        m_iFrameCounter = -1;
        m_iOldFrameCounter = -1;
    }

    public unsafe void SetCineCycleTimes(short* cycletimes)
    {
        int i = 0;
        do
        {
            this.ScanCycleTimes[i] = cycletimes[i];
            i++;
        }
        while (i < 1024);
    }

    public unsafe void GetCineCycleTimes(short* scancycletimes)
    {
        int i = 0;
        do
        {
            scancycletimes[i] = this.ScanCycleTimes[i];
            i++;
        }
        while (i < 1024);
    }

    public int GetCurrentMPEGConversionTime()
    {
        return iCurrentMPEGConversionTime;
    }

    /// <summary>
    /// Restores the composed view, then lets the measurement overlay draw on top.
    /// UndoRefreshDisplay performs the first step only.
    /// </summary>
    public void RefreshDisplay()
    {
        bgDisplayBuffer.Render(gImageGraphics);
        MeasurementsOverlay();
    }

    public void CopyScreenToImage(Image image)
    {
        Bitmap img = new Bitmap(iImgWidth, iImgHeight, pxlFormat);
        Rectangle imgrect = new Rectangle();

        imgrect.X = 0;
        imgrect.Y = iImgYOff;
        imgrect.Width = iImgWidth;
        imgrect.Height = iImgHeight;

        Graphics.FromImage(img).DrawImage(bmpUSImage, imgrect);
        using (Graphics gTmpGraphics = Graphics.FromImage(Image.FromHbitmap((IntPtr)(img.GetHbitmap()))))
        {
            bgDisplayBuffer.Render(gTmpGraphics);
        }
        img?.Dispose();

        GC.KeepAlive(this);
    }

    /// <summary>
    /// gdi32 DeleteObject releases the HBITMAP created by Bitmap.GetHbitmap.
    /// </summary>
    [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    private static extern bool DeleteGdiObject(IntPtr hObject);

    /// <summary>
    /// DrawImage scales bmpUSImage into a rectangle of iImgWidth x iImgHeight at y = iImgYOff. The
    /// result is copied through an HBITMAP, whose handle is deleted right away because
    /// Image.FromHbitmap makes its own copy. The display buffer is rendered over the copy, and the
    /// caller owns the returned Image.
    /// </summary>
    public Image CopyScreenToImage()
    {
        Image returnImage;
        Bitmap tmpBmp;
        Graphics tmpGraphics;

        Rectangle tmpRect = new Rectangle();
        tmpRect.X = 0;
        tmpRect.Y = iImgYOff;
        tmpRect.Width = iImgWidth;
        tmpRect.Height = iImgHeight;

        tmpBmp = new Bitmap(tmpRect.Width, tmpRect.Height, pxlFormat);
        using (Graphics gTmpBmpGraphics = Graphics.FromImage(tmpBmp))
            gTmpBmpGraphics.DrawImage(bmpUSImage, tmpRect);
        IntPtr hTmpBmp = tmpBmp.GetHbitmap();
        returnImage = Image.FromHbitmap(hTmpBmp);
        DeleteGdiObject(hTmpBmp);

        tmpGraphics = Graphics.FromImage(returnImage);
        bgDisplayBuffer.Render(tmpGraphics);

        tmpBmp?.Dispose();
        tmpGraphics?.Dispose();
        GC.KeepAlive(this);
        return returnImage;
    }

    public void UndoRefreshDisplay()
    {
        bgDisplayBuffer.Render(gImageGraphics);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Forwards the output bitmap to the streaming path only while image streaming is enabled.
    /// </summary>
    public void PushToStreaming()
    {
        if (Module1.GetImageStreaming())
        {
            RenderUltrasoundStreaming(bmpImageOut);
        }
    }

    public void SetImageProbeID(short probeID)
    {
        shImageProbeID = probeID;
    }

    public short GetImageProbeID()
    {
        return shImageProbeID;
    }

    public int GetPeakVolumeIndex()
    {
        return iPeakVolumeIndex;
    }

    // Our threaded Imaging Functions 
    public unsafe void ImageForThread()
    {
        if (m_bImageScanOn)
        {
            while (Module1.WaitForSingleObject(imageEvent, 0xffffffff) == 0)
            {
                Module1.ResetEvent(imageEvent);
                if (m_iTotalScanCounter != 0 && !bFirstRun)
                {
                    DrawUSImage(byImageBuffer, byCFMImageBuffer);
                }
                Module1.SetEvent(cycleEvent);
                if (!m_bImageScanOn)
                    break;
            }
        }

        GC.KeepAlive(this);
    }

    // CFM Idler Thread Management
    public void StartCFMIdler()
    {
        Thread tmpthread;

        tmpthread = new Thread(new ThreadStart(RunningCFMIdler));
        trdCFMIdler = tmpthread;

        bIdlerOn = true;
        tmpthread.Start();
        trdCFMIdler.IsBackground = true;

        while (!trdCFMIdler.IsAlive) ;
    }

    /// <summary>
    /// Clears the flag the idler loop checks and waits at most 100 ms for it to end. The reference
    /// is dropped either way.
    /// </summary>
    public void StopCFMIdler()
    {
        Thread trd;

        trd = this.trdCFMIdler;

        if (trd != null)
        {
            bIdlerOn = false;

            trd.Join(100);
            this.trdCFMIdler = null;
        }
    }

    ///  Local USImage Member Functions
    unsafe tagDISPLAYSIZE* AdjustImageSize(tagDISPLAYSIZE* b, int imgHeight)
    {
        int imgWidth;

        imgHeight = imgHeight - (imgHeight % 2);

        imgWidth = (int)(Module1.GetProbeImageAspectRatio() * (double)imgHeight + 0.5);
        b[0].iHeight = imgHeight;
        imgWidth -= (imgWidth % 2);
        b[0].iWidth = imgWidth;

        GC.KeepAlive(this);

        return b;
    }

    /// <summary>
    /// Bytes per pixel times width, rounded up to a multiple of 4 as GDI rows require. Example: 8
    /// bpp and width 641 gives 641 + 3 = 644, which stays 644; 24 bpp and width 641 gives 1923 + 3
    /// = 1926, which becomes 1924.
    /// </summary>
    int GetImageStride(int width)
    {
        int stride;

        stride = (Image.GetPixelFormatSize(pxlFormat) + 7) / 8 * width + 3;
        stride = (stride / 4) * 4;

        GC.KeepAlive(this);
        return stride;
    }

    /// <summary>
    /// Capture callback that runs the whole draw pipeline on the calling thread.
    /// </summary>
    void DoRefresh(Capture sender, EventArgs e)
    {
        DrawUSImage();
    }

    /// <summary>
    /// Capture callback for live frames. It packs the frame and CFM data, wakes the imaging thread
    /// through imageEvent and counts the scan for the frame-rate display. It does nothing while
    /// bIsBusy is set.
    /// </summary>
    unsafe void ImageRefresh(Capture sender, EventArgs e)
    {
        int totalscans;

        if (!bIsBusy)
        {
            PutImageToBuffer(this.ucRawImage, this.byImageBuffer);
            PutCFMImageToBuffer(this.ucDisplayCFMImage, this.byCFMImageBuffer);
            Module1.SetEvent(imageEvent);
            totalscans = m_iTotalScanCounter + 1;
            m_iTotalScanCounter = totalscans;
            Module1.CalculateRealTimeFPS( totalscans );
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Works in place on inputdata and returns the same array. Each sample gets its depth's gain
    /// and is clamped to 0–255: 200 + 80 gives 255, 30 - 50 gives 0.
    /// </summary>
    unsafe byte[,] ApplyTGC(byte[,] inputdata)
    {
        short count;
        int vectors, samples;

        vectors = 0;
        if (vectors < MAX_VECTORS)
            do
            {
                samples = 0;
                if (samples < MAX_SAMPLES)
                {
                    do
                    {
                        count = inputdata[vectors, samples];
                        count += (short)this.userTGC[samples];
                        if (count < 0)
                        {
                            count = 0;
                        }
                        else
                        {
                            count = count <= 255 ? count : (short)255;
                        }
                        inputdata[vectors, samples] = (byte)count;
                        samples++;
                    } while (samples < MAX_SAMPLES);
                }
                vectors++;
            } while (vectors < MAX_VECTORS);

        return inputdata;
    }

    /// <summary>
    /// Returns a new array with every sample mapped through PrecompLUT; the input array is not
    /// modified.
    /// </summary>
    unsafe byte[,] ApplyLUT(byte[,] rawdata)
    {
        int samples, vectors;
        byte[,] outputdata = new byte[MAX_VECTORS, MAX_SAMPLES];
        vectors = 0;
        if (vectors < this.MAX_VECTORS)
        {
            samples = this.MAX_SAMPLES;
            do
            {
                int j = 0;
                if (j < samples)
                    do
                    {
                        int val = (int)rawdata[vectors, j];
                        outputdata[vectors, j] = this.PrecompLUT[val];
                        j += 1;
                        samples = this.MAX_SAMPLES;
                    } while (j < samples);
                vectors += 1;
            } while (vectors < this.MAX_VECTORS);
        }
        return outputdata;
    }

    /// <summary>
    /// In-place mapping through PrecompLUT over the vector-major flat layout.
    /// </summary>
    unsafe void ApplyPrecompLUTToBuffer(byte* buffer)
    {
        int samples, vectors;
        vectors = 0;
        if (vectors < this.MAX_VECTORS)
        {
            samples = this.MAX_SAMPLES;
            do
            {
                int j = 0;
                if (j < samples)
                    do
                    {
                        byte* val = buffer + (samples * vectors + j);
                        *val = this.PrecompLUT[*val];
                        j += 1;
                        samples = this.MAX_SAMPLES;
                    } while (j < samples);
                vectors += 1;
            } while (vectors < this.MAX_VECTORS);
        }
    }

    /// <summary>
    /// Same in-place mapping as ApplyPrecompLUTToBuffer, but through CompLUT.
    /// </summary>
    unsafe void ApplyCompLUTToBuffer(byte* buffer)
    {
        int samples, vectors;
        vectors = 0;
        if (vectors < this.MAX_VECTORS)
        {
            samples = this.MAX_SAMPLES;
            do
            {
                int j = 0;
                if (j < samples)
                    do
                    {
                        byte* val = buffer + (samples * vectors + j);
                        *val = this.CompLUT[*val];
                        j += 1;
                        samples = this.MAX_SAMPLES;
                    } while (j < samples);
                vectors += 1;
            } while (vectors < this.MAX_VECTORS);
        }
    }

    /// <summary>
    /// Packs data into a pinned managed array of IMAGE_BUFFER_SIZE bytes, processes it, and unpacks
    /// it back into data. The caller's array is changed in place and returned.
    /// </summary>
    unsafe byte[,] DisplayAcuEnhancedImage(byte[,] data)
    {
        byte[] imgdata = new byte[this.IMAGE_BUFFER_SIZE];
        fixed (byte* ptr = imgdata)
        {
            this.PutImageToBuffer(data, ptr);
            Module1.AcuImagesImageProcessing(ptr);
            this.GetImageFromBuffer(ptr, data);
        }
        GC.KeepAlive(this);
        return data;
    }

    /// <summary>
    /// Exponential blend of each new frame with the running average, with weight fCompoundingWeight
    /// on the new data. Example: weight 0.25, average 200 and new 100 gives 150 + 25 + 0.5, so 175
    /// is written to both data and the average. The first call after priming was cleared only
    /// copies data into the average.
    /// </summary>
    unsafe void CompoundAveraging(byte* data)
    {
        if (this.m_bImageScanOn || this.m_bCineOn)
        {
            if (this.m_bEnableProcessCompoundAvg)
            {
                if (this.m_bProcessCompoundAvg)
                {
                    int i = 0;
                    if (i < this.IMAGE_BUFFER_SIZE)
                    {
                        do
                        {
                            byte val2 = (byte)((uint)(this.byTmpImageBuffer[i] * (1.0 - this.fCompoundingWeight) + data[i] * (double)this.fCompoundingWeight + 0.5) & 0xFF);
                            data[i] = val2;
                            this.byTmpImageBuffer[i] = val2;
                            i++;
                        } while (i < this.IMAGE_BUFFER_SIZE);
                    }
                }
                else
                {
                    int j = 0;
                    if (j < this.IMAGE_BUFFER_SIZE)
                    {
                        do
                        {
                            this.byTmpImageBuffer[j] = data[j];
                            j += 1;
                        } while (j < this.IMAGE_BUFFER_SIZE);
                    }

                    bool val4 = !this.m_bProcessCompoundAvg;
                    this.m_bProcessCompoundAvg = val4;
                }
            }
        }
    }

    /// <summary>
    /// Locks the region, blends its bytes with the previous averaged bytes using
    /// fFrameAveragingWeight, and writes them back. Example: weight 0.5, previous 100 and new 50
    /// gives 75. The byte count is stride times the bitmap's full height, so rect must span the
    /// whole bitmap. The reference array is recreated whenever that size changes.
    /// </summary>
    void FrameAveraging(Rectangle rect, Bitmap data)
    {
        int depth, k, i;
        byte[] rgbValue;
        BitmapData m_Rectangle_Data = data.LockBits(rect, ImageLockMode.ReadOnly, data.PixelFormat);
        IntPtr ptr = m_Rectangle_Data.Scan0;
        depth = Math.Abs(m_Rectangle_Data.Stride) * data.Height;
        rgbValue = new byte[depth];

        if (this.rgbTmpValues == null || this.rgbTmpValues.Length != depth)
        {
            this.rgbTmpValues = new byte[depth];
        }

        Marshal.Copy(ptr, rgbValue, 0, depth);
        if (this.m_bImageScanOn || this.m_bCineOn)
        {
            if (this.m_bEnableFrameAvg)
            {
                if (this.m_bProcessCompoundAvg)
                {
                    k = 0;
                    if (k < depth)
                    {
                        do
                        {
                            byte val = (byte)((uint)(rgbTmpValues[k] * (1.0 - this.fFrameAveragingWeight) + rgbValue[k] * (double)this.fFrameAveragingWeight + 0.5) & 0xFF);

                            rgbValue[k] = val;
                            rgbTmpValues[k] = val;
                            k++;
                        } while (k < depth);
                    }
                }
                else
                {
                    i = 0;
                    if (i < depth)
                    {
                        do
                        {
                            this.rgbTmpValues[i] = rgbValue[i];
                            i++;
                        } while (i < depth);
                    }
                    var val4 = !this.m_bProcessCompoundAvg ? 1 : 0;
                    this.m_bProcessCompoundAvg = val4 != 0;
                }
            }
        }
        Marshal.Copy(rgbValue, 0, ptr, depth);

        data.UnlockBits(m_Rectangle_Data);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Index -1 is never classified. Every flag needs a gradient of 4 or more and an index not
    /// already listed. The value limit depends on the index: 75 for 0 and below, 0.9 * mean for 1
    /// to 127 (with mean 100, 90 passes and 91 does not), and 70 above 127.
    /// </summary>
    bool ClassifyDataPoint(int index, byte value, float gradient, double mean)
    {
        bool badFound = false;

        if (index != -1)
        {
            if (index <= 0)
            {
                if (gradient >= 4.0f && value <= 75 && (alBadVectors.Contains(index) == false))
                {
                    alBadVectors.Add(index);
                    badFound = true;
                }
                GC.KeepAlive(this);
                return badFound;
            }
            else if (index <= 127)
            {
                if (gradient >= 4.0f && value <= mean * 0.9 && (alBadVectors.Contains(index) == false))
                {
                    alBadVectors.Add(index);
                    badFound = true;
                }
                GC.KeepAlive(this);
                return badFound;
            }
            else
            {
                if (gradient >= 4.0f && value <= 70 && (alBadVectors.Contains(index) == false))
                {
                    alBadVectors.Add(index);
                    badFound = true;
                }
                GC.KeepAlive(this);
                return badFound;
            }
        }

        return false;
    }

    /// <summary>
    /// Test rendering onto an 8-bit indexed bitmap with a grey palette. The output has 2 *
    /// MAX_VECTORS - 1 slots, with odd slots black. Each sample fills v = rect.Height / 480 rows.
    /// Example: width 1020, 128 vectors and height 960 give 255 slots, x = 4 columns each and v =
    /// 2. Exactly 480 samples per vector are read.
    /// </summary>
    void TestArrayScanConverter(Rectangle rect, byte[,] imgdata, Bitmap bmpimage)
    {
        int vector, v, i, line, column, row, count, index;
        BitmapData m_Rectangle_Data = bmpimage.LockBits(rect, ImageLockMode.ReadOnly, bmpimage.PixelFormat);
        IntPtr ptr = m_Rectangle_Data.Scan0;
        ColorPalette colorpalette;
        int depth, stride, x, y, resizer;
        byte[] rgbactualbmp;
        bool evenVector;

        colorpalette = bmpimage.Palette;

        v = 0;
        do
        {
            Color tmp;
            tmp = Color.FromArgb(255, v, v, v);

            colorpalette.Entries[v] = tmp;

            v++;
        } while (v < 256);

        bmpimage.Palette = colorpalette;

        stride = Math.Abs(m_Rectangle_Data.Stride);
        depth = Math.Abs(m_Rectangle_Data.Stride) * bmpimage.Height;
        y = (stride - bmpimage.Width);

        rgbactualbmp = new byte[depth];

        resizer = MAX_VECTORS;

        x = (int)((double)rect.Width / (double)(resizer * 2 - 1));
        v = (int)(rect.Height / 480d);

        vector = 0;
        if (vector < (resizer * 2) - 1)
        {
            do
            {
                column = 0;
                if (column < x)
                {
                    do
                    {
                        i = 0;
                        line = 0;
                        do
                        {
                            if (v > 0)
                            {
                                evenVector = (vector & 1) == 0;
                                row = line;
                                count = v;
                                do
                                {
                                    index = vector * 2 + (column + (rect.Width + y) * row);
                                    if (evenVector)
                                        rgbactualbmp[index] = imgdata[vector >> 1, i];
                                    else
                                        rgbactualbmp[index] = 0;
                                    row++;
                                    count--;
                                } while (count != 0);
                            }
                            i++;
                            line = v + line;
                        } while (i < 480);
                        column++;
                    } while (column < x);
                }
                vector++;
            } while (vector < ((resizer * 2) - 1));
        }

        Marshal.Copy(rgbactualbmp, 0, ptr, depth);
        bmpimage.UnlockBits(m_Rectangle_Data);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Writes into an 8-bit grey-palette bitmap. Each vector contributes its even-indexed samples
    /// four times in a row, packed with no row padding: 512 samples give 256 bytes per copy, so
    /// 1024 bytes per vector. All vectors together must fit in stride * height bytes.
    /// </summary>
    void OurScanConverter(Rectangle rect, byte[,] imgdata, Bitmap bmpimage)
    {
        byte[] rgbvalue;
        int samples, vectors;
        BitmapData lskData = bmpimage.LockBits(rect, ImageLockMode.ReadOnly, bmpimage.PixelFormat);
        IntPtr ptr = lskData.Scan0;
        int imgdepth = Math.Abs(lskData.Stride) * bmpimage.Height;

        ColorPalette colorpalette = bmpimage.Palette;
        samples = 0;
        do
        {
            Color tmp = Color.FromArgb(255, samples, samples, samples);
            colorpalette.Entries[samples] = tmp;
            samples++;
        } while (samples < 256);
        bmpimage.Palette = colorpalette;

        rgbvalue = new byte[imgdepth];

        int startByte = 0;
        vectors = 0;
        if (vectors < MAX_VECTORS)
            do
            {
                int i = 4;
                do
                {
                    samples = 0;
                    if (samples < MAX_SAMPLES)
                    {
                        do
                        {
                            if (samples % 2 == 0)
                            {
                                rgbvalue[startByte] = imgdata[vectors, samples];
                                startByte++;
                            }
                            samples++;
                        } while (samples < MAX_SAMPLES);
                    }
                    i--;
                } while (i > 0);
                vectors++;
            } while (vectors < MAX_VECTORS);

        Marshal.Copy(rgbvalue, 0, ptr, imgdepth);
        bmpimage.UnlockBits(lskData);

        GC.KeepAlive(this);
    }

    void MmodeScanConverter(int vectoridx, Rectangle rect, byte[,] imgdata, Bitmap bmpimage)
    {
        int j, i;
        BitmapData m_Rectangle_Data = bmpimage.LockBits(rect, ImageLockMode.ReadOnly, bmpimage.PixelFormat);
        IntPtr ptr = m_Rectangle_Data.Scan0;
        int depth, mdepth, totaldepth;
        byte[] rgbBuffer;
        ColorPalette colorPalette;

        depth = Math.Abs(m_Rectangle_Data.Stride);
        mdepth = Math.Abs(m_Rectangle_Data.Stride) * bmpimage.Height;
        totaldepth = depth - bmpimage.Width;

        colorPalette = bmpimage.Palette;

        j = 0;
        do
        {
            Color color;

            color = Color.FromArgb(255, j, j, j);
            colorPalette.Entries[j] = color;

            j++;
        } while (j < 256);

        bmpimage.Palette = colorPalette;

        bool flag = vectoridx != 127;
        int vecIdx = flag ? vectoridx : 126;
        vectoridx = vecIdx;

        GenerateMmodeArray(vectoridx, imgdata, ucMmodeImage);
		
        rgbBuffer = new byte[mdepth];

        i = 0;
        if (i < MmodeRect.Width)
            do
            {
                j = 0;
                if (j < MmodeRect.Height)
                    do
                    {
                        int idxM = (MmodeRect.Width + totaldepth) * j + i;

                        rgbBuffer[idxM] = ucMmodeImage[i, j];
						
                        j++;
                    } while (j < MmodeRect.Height);
                i++;
            } while (i < MmodeRect.Width);

        Marshal.Copy(rgbBuffer, 0, ptr, mdepth);
        bmpimage.UnlockBits(m_Rectangle_Data);

        GC.KeepAlive(this);
    }

    /// 
    ///  Time between M-Mode calipers in seconds
    /// 
    unsafe float GetMmodeRealTimeDelta(int frame1, int frame2)
    {
        int frame1_index, tmpcurrentframe;

        short* cycletimeptr;
        int actuallength;

        frame1_index = 0;

        iFrameNum2 = GetFrameNumber(this.iTimeCaliper2);
        tmpcurrentframe = GetFrameNumber(this.iTimeCaliper1);
        actuallength = GetFrameNumber(iTimeCaliper2);
        if (frame2 < frame1)
        {
            tmpcurrentframe = GetFrameNumber(this.iTimeCaliper2);
            actuallength = GetFrameNumber(this.iTimeCaliper1);
        }
        if (tmpcurrentframe < actuallength)
        {
            cycletimeptr = (short*)(ScanCycleTimes + tmpcurrentframe);
            actuallength -= tmpcurrentframe;
            do
            {
                frame1_index = (int)cycletimeptr[0] + frame1_index;
                cycletimeptr = cycletimeptr + 1;
                actuallength--;
            } while (actuallength != 0);
        }

        return (float)(frame1_index / 1000.0);
    }

    /// <summary>
    /// The caliper spacing as a fraction of the strip width, times the reel duration. Example: 100
    /// px on a 500 px strip with a 2 s reel gives 0.4 s.
    /// </summary>
    float GetMmodeScaleTimeDelta(int cal1, int cal2)
    {
        float timeScale = (float)(Math.Abs((double)(cal2 - cal1)) / MmodeRect.Width);

        GC.KeepAlive(this);
        return (float)((double)this.GetScanTime() * timeScale);
    }

    /// <summary>
    /// The caliper spacing as a fraction of the strip height, times the probe depth (the file depth
    /// for a cine read from a file), rounded. Example: 60 px of 300 at depth 150 gives 30.
    /// </summary>
    int GetMmodeDistanceDelta(int cal1, int cal2)
    {
        float distScale = (float)(Math.Abs((double)(cal2 - cal1)) / MmodeRect.Height);
        int probeDepth;

        probeDepth = Module1.prbGetDepth();
        if (Module1.GetCineFromFile())
        {
            probeDepth = Module1.GetFileDepth();
        }

        GC.KeepAlive(this);
        return (int)((double)probeDepth * distScale + 0.5);
    }

    /// <summary>
    /// Linear map from strip x to frame index, truncated. Example: 100 frames, a width of 500 and x
    /// = 250 give frame 50.
    /// </summary>
    int GetFrameNumber(int ptx)
    {
        double fTemp;
        int frameNum;

        fTemp = (double)iTotalCineFrames * ptx;
        frameNum = (int)(fTemp / MmodeRect.Width);

        GC.KeepAlive(this);
        return frameNum;
    }

    /// <summary>
    /// Runs only when the enhanced-imaging filter is selected for the current probe. Smoothing,
    /// when enabled, runs the shot-noise filter over the acquired lines before the main processing.
    /// </summary>
    unsafe void ProcessEnhancedImageBuffer(byte* data)
    {
        if (Module1.GetImageFilterEnabled() && Module1.GetImageFilterType(Module1.GetProbeIndex()) == tagIMAGEFILTERTYPE.FILTER_ENH_IMAG)
        {
            if (Module1.GetSmoothingEnabled())
            {
                uint acquisiLines = this.scanConverter.GetAcquisitionLines();
                Module1.HorizontalShotNoiseFilter(MAX_SAMPLES, (int)acquisiLines, data);
            }
            Module1.AcuImagesImageProcessing(data);
        }

        GC.KeepAlive(this);
    }

    void RenderUltrasoundStreaming1(Bitmap bmpOut)
    {
        IntPtr ptrBitmap = ConvertBitmapToBuffer(bmpOut);
        RenderUSStreaming(ptrBitmap);
    }

    /// <summary>
    /// Size of one 640x480 frame. Bits per pixel come from bits 8–15 of the PixelFormat value, and
    /// the row is padded to 4 bytes. Example: 24 bpp gives 3 * 640 = 1920 bytes per row, so 921600
    /// in all. The mutex is created before streaming starts.
    /// </summary>
    int InitializeImageStreaming(Bitmap bmpOut)
    {
        Module1.lBufferSize = Math.Abs(((((int)bmpOut.PixelFormat >> 8 & 255) + 7) / 8 * 640 + 3) / 4 * 4) * 480;

        Module1.CreateOurMutex();

        InitializeUSStreaming(Module1.lBufferSize);

        return 0;
    }

    /// <summary>
    /// Locks a fixed 640x480 region from the origin, so bmpOut has to be at least that size. Scan0
    /// points into the locked bits.
    /// </summary>
    IntPtr ConvertBitmapToBuffer(Bitmap bmpOut)
    {
        Rectangle rect;
        rect = new Rectangle();

        rect.X = 0;
        rect.Y = 0;
        rect.Width = 640;
        rect.Height = 480;
        IntPtr ptr = bmpOut.LockBits(rect, ImageLockMode.ReadOnly, bmpOut.PixelFormat).Scan0;

        GC.KeepAlive(this);
        return ptr;
    }

    /// <summary>
    /// Waits at most 5 ms for the shared mutex. On success the bitmap is mapped and the mutex
    /// released. On timeout (0x102) the frame is skipped, and on abandonment or failure only the
    /// error is fetched.
    /// </summary>
    unsafe void RenderUSStreaming(IntPtr ptr)
    {
        uint waitStatus;

        this.hMutex = Module1.GetMutexHandle();

        if (this.hMutex != null)
        {
            waitStatus = Module1.WaitForSingleObject(this.hMutex, 5);
            switch (waitStatus)
            {
                case 0:
                    MapBitmapToMemory1(ptr);
                    Module1.ReleaseMutex(this.hMutex);
                    break;
                case 128:
                    Module1.GetLastError();
                    break;
                case 0xffffffff:
                    Module1.GetLastError();
                    break;
                case 0x102:                         
                    break;
            }
        }
        else
        {
            Module1.GetLastError();
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Unpacks the vector-major byTmpLastImageBuffer into image, which must be at least
    /// [MAX_VECTORS, MAX_SAMPLES].
    /// </summary>
    unsafe void GetLatestDataFrame(byte[,] image)
    {
        uint samples;

        uint vectors = 0;
        if (vectors < MAX_VECTORS)
        {
            samples = (uint)this.MAX_SAMPLES;
            do
            {
                uint j = 0;
                if (j < samples)
                    do
                    {
                        image[(int)vectors, (int)j] = *(byte*)(this.byTmpLastImageBuffer + (this.MAX_SAMPLES *vectors + j));
                        j += 1;
                        samples = (uint)this.MAX_SAMPLES;
                    } while (j < samples);
                vectors += 1;
            } while (vectors < MAX_VECTORS);
        }
    }

    /// <summary>
    /// After the ring buffer has wrapped, this rotates both reels so that the oldest frame comes
    /// first. Example: 10 frames and counter 3 copies slots 0–2 aside, moves 3–9 down to 0–6, and
    /// puts the saved frames at 7–9. Copying front to back works because each source frame lies
    /// after its destination. It does nothing when the counter is 0 or equals the total.
    /// </summary>
    unsafe void OrganizeCineBuffer()
    {
        int i, j, k, frames;

        frames = this.m_iFrameCounter;
        if (frames > 0)
        {
            byte* frame = null, cfmFrame = null;

            frame = (byte*)Module1.NewBuffer((uint)(this.IMAGE_BUFFER_SIZE * frames));
            cfmFrame = (byte*)Module1.NewBuffer((uint)(this.CFM_IMAGE_BUFFER_SIZE * this.m_iFrameCounter));
            
            frames = this.m_iFrameCounter;

            if (frames != this.iTotalCineFrames && this.m_bCineBufferRollover)
            {
                // Save the newest frames that sit at the beginning of the buffer
                i = 0;
                if (0 < frames)
                {
                    do
                    {
                        int tmpCounter = 0;
                        while (tmpCounter < this.IMAGE_BUFFER_SIZE)
                        {
                            int ptr1 = this.IMAGE_BUFFER_SIZE * i + tmpCounter;
                            frame[ptr1] = this.ulCineBuffer[ptr1];
                            ++tmpCounter;
                        }

                        int cfmtmpCounter = 0;
                        while (cfmtmpCounter < this.CFM_IMAGE_BUFFER_SIZE)
                        {
                            int ptr2 = this.CFM_IMAGE_BUFFER_SIZE * i + cfmtmpCounter;
                            cfmFrame[ptr2] = this.ulCFMCineBuffer[ptr2];
                            ++cfmtmpCounter;
                        }

                        i++;
                    } while (i < this.m_iFrameCounter);
                }

                // Move the oldest frames to the beginning of the buffer
                j = 0;
                if (0 < this.iTotalCineFrames - this.m_iFrameCounter)
                {
                    do
                    {
                        int tmpCounter = 0;
                        while (tmpCounter < this.IMAGE_BUFFER_SIZE)
                        {
                            this.ulCineBuffer[this.IMAGE_BUFFER_SIZE * j + tmpCounter] = this.ulCineBuffer[this.IMAGE_BUFFER_SIZE * (this.m_iFrameCounter + j) + tmpCounter];
                            ++tmpCounter;
                        }

                        int cfmtmpCounter = 0;
                        while (cfmtmpCounter < this.CFM_IMAGE_BUFFER_SIZE)
                        {
                            this.ulCFMCineBuffer[this.CFM_IMAGE_BUFFER_SIZE * j + cfmtmpCounter] = this.ulCFMCineBuffer[this.CFM_IMAGE_BUFFER_SIZE * (this.m_iFrameCounter + j) + cfmtmpCounter];
                            ++cfmtmpCounter;
                        }

                        j++;
                    } while (j < this.iTotalCineFrames - this.m_iFrameCounter);
                }

                // Append the saved newest frames at the end of the buffer
                k = 0;
                if (0 < this.m_iFrameCounter)
                {
                    do
                    {
                        int tmpCounter = 0;
                        while (tmpCounter < this.IMAGE_BUFFER_SIZE)
                        {
                            this.ulCineBuffer[((k - this.m_iFrameCounter) + this.iTotalCineFrames) * this.IMAGE_BUFFER_SIZE + tmpCounter] = frame[this.IMAGE_BUFFER_SIZE * k + tmpCounter];
                            ++tmpCounter;
                        }

                        int cfmtmpCounter = 0;
                        while (cfmtmpCounter < this.CFM_IMAGE_BUFFER_SIZE)
                        {
                            this.ulCFMCineBuffer[((k - this.m_iFrameCounter) + this.iTotalCineFrames) * this.CFM_IMAGE_BUFFER_SIZE + cfmtmpCounter] = cfmFrame[this.CFM_IMAGE_BUFFER_SIZE * k + cfmtmpCounter];
                            ++cfmtmpCounter;
                        }

                        k++;
                    } while (k < this.m_iFrameCounter);
                }
            }

            Module1.DeleteBuffer((void*)frame);
            Module1.DeleteBuffer((void*)(cfmFrame));
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Writes one CFM frame into the reel slot at the current counter. The counter is not advanced
    /// here.
    /// </summary>
    unsafe void SaveCineCFMFrameToBuffer(byte* buffer)
    {
        int i;
        int cfm_buffer_size = this.CFM_IMAGE_BUFFER_SIZE;
        uint total = (uint)(this.m_iFrameCounter * cfm_buffer_size);

        i = 0;
        if (i < cfm_buffer_size)
        {
            do
            {
                *(sbyte*)(this.ulCFMCineBuffer + i + (int)total) = *(sbyte*)(buffer + i);
                i += 1;
            } while (i < this.CFM_IMAGE_BUFFER_SIZE);
        }
    }

    /// <summary>
    /// Advances the counter first, wrapping at the reel length, then appends a clone of the frame
    /// to the in-memory list, so later changes to the caller's array do not reach the list.
    /// </summary>
    void SaveCineFrame(byte[,] frame)
    {
        int num = this.m_iFrameCounter + 1;
        this.m_iFrameCounter = num;
        if (num >= this.iTotalCineFrames)
        {
            this.m_iFrameCounter = 0;
        }
        if (this.ImageList.Count == this.ImageList.Capacity)
        {
            this.ImageList.RemoveAt(0);
        }
        this.ImageList.Add((byte[,])frame.Clone());
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Appends the array itself, not a copy, so later changes to that array show up in the list.
    /// </summary>
    void SaveCineCFMFrame(byte[] frame)
    {
        if (this.CFMImageList.Count == this.CFMImageList.Capacity)
        {
            this.CFMImageList.RemoveAt(0);
        }
        this.CFMImageList.Add(frame);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// An out-of-range counter restarts at frame 0. Reaching frame 0 while audio is playing
    /// triggers the audio loop. A cine read from a file is compressed, so the counter is divided by
    /// the ratio. With ratio 3, the last one or two frames are shifted back first: for 11 frames,
    /// frame 9 reads slot (9 - 2) / 3 = 2 and frame 10 reads slot 3. The frame is also unpacked
    /// into ucRawImage.
    /// </summary>
    unsafe void GetCineFrame(byte* frame)
    {
        uint offset;
        int i;

        int num = this.m_iFrameCounter;

        if (num >= this.iTotalCineFrames || num < 0)
        {
            this.m_iFrameCounter = 0;
            this.m_iOldFrameCounter = 1;
        }
        if (this.m_iFrameCounter == 0 && this.bPlayingAudio)
        {
            this.evnAudioEvent.Set();
            Module1.SetAudioDeviceMode(tagAUDIODEVICEMODE.AUDIO_PLAY);
        }

        offset = (uint)(this.IMAGE_BUFFER_SIZE * this.m_iFrameCounter);

        if (Module1.GetCineFromFile())
        {
            if (Module1.GetCineCompressionRatio() == 3 && this.iTotalCineFrames % 3 == 2)
            {
                if (this.m_iFrameCounter == (this.iTotalCineFrames - 2))
                {
                    int ratio = Module1.GetCineCompressionRatio();
                    offset = (uint)((this.IMAGE_BUFFER_SIZE * ((this.m_iFrameCounter - 2) / ratio)));
                }
                else if (this.m_iFrameCounter == (this.iTotalCineFrames - 1))
                {
                    int ratio = Module1.GetCineCompressionRatio();
                    offset = (uint)((this.IMAGE_BUFFER_SIZE * ((this.m_iFrameCounter - 1) / ratio)));
                }
                else
                {
                    int offRation = Module1.GetCineCompressionRatio();
                    offset = (uint)((this.IMAGE_BUFFER_SIZE * (this.m_iFrameCounter / offRation)));
                }
            }
            else if (Module1.GetCineCompressionRatio() == 3 && this.iTotalCineFrames % 3 == 1)
            {
                if (this.m_iFrameCounter == (this.iTotalCineFrames - 1))
                {
                    int ratio = Module1.GetCineCompressionRatio();
                    offset = (uint)((this.IMAGE_BUFFER_SIZE * ((this.m_iFrameCounter - 1) / ratio)));
                }
                else
                {
                    int offRation = Module1.GetCineCompressionRatio();
                    offset = (uint)((this.IMAGE_BUFFER_SIZE * (this.m_iFrameCounter / offRation)));
                }
            }
            else
            {
                int ratio1 = Module1.GetCineCompressionRatio();
                offset = (uint)((this.IMAGE_BUFFER_SIZE * (this.m_iFrameCounter / ratio1)));
            }
        }

        i = 0;
        if (i < this.IMAGE_BUFFER_SIZE)
        {
            do
            {
                frame[i] = this.ulCineBuffer[i + (int)offset];
                i++;
            } while (i < this.IMAGE_BUFFER_SIZE);
        }
        GetImageFromBuffer(frame, this.ucRawImage);
    }

    /// <summary>
    /// Does nothing when CFM is off, leaving the caller's buffer as it was. Otherwise it uses the
    /// same offset rules as GetCineFrame with the CFM frame size, and replaces ucDisplayCFMImage
    /// with the frame.
    /// </summary>
    unsafe void GetCineCFMFrame(byte* frame)
    {
        if (GetCFM())
        {
            int i;
            uint offset = (uint)(this.CFM_IMAGE_BUFFER_SIZE * this.m_iFrameCounter);

            if (Module1.GetCineFromFile())
            {
                if (Module1.GetCineCompressionRatio() == 3 && this.iTotalCineFrames % 3 == 2)
                {
                    if (this.m_iFrameCounter == (this.iTotalCineFrames - 2))
                    {
                        int ratio = Module1.GetCineCompressionRatio();
                        offset = (uint)((this.CFM_IMAGE_BUFFER_SIZE * ((this.m_iFrameCounter - 2) / ratio)));
                    }
                    else if (this.m_iFrameCounter == (this.iTotalCineFrames - 1))
                    {
                        int ratio = Module1.GetCineCompressionRatio();
                        offset = (uint)((this.CFM_IMAGE_BUFFER_SIZE * ((this.m_iFrameCounter - 1) / ratio)));
                    }
                    else
                    {
                        int offRation = Module1.GetCineCompressionRatio();
                        offset = (uint)((this.CFM_IMAGE_BUFFER_SIZE * (this.m_iFrameCounter / offRation)));
                    }
                }
                else if (Module1.GetCineCompressionRatio() == 3 && this.iTotalCineFrames % 3 == 1)
                {
                    if (this.m_iFrameCounter == (this.iTotalCineFrames - 1))
                    {
                        int ratio = Module1.GetCineCompressionRatio();
                        offset = (uint)((this.CFM_IMAGE_BUFFER_SIZE * ((this.m_iFrameCounter - 1) / ratio)));
                    }
                    else
                    {
                        int offRation = Module1.GetCineCompressionRatio();
                        offset = (uint)((this.CFM_IMAGE_BUFFER_SIZE * (this.m_iFrameCounter / offRation)));
                    }
                }
                else
                {
                    int ratio1 = Module1.GetCineCompressionRatio();
                    offset = (uint)((this.CFM_IMAGE_BUFFER_SIZE * (this.m_iFrameCounter / ratio1)));
                }
            }

            i = 0;
            if (i < this.CFM_IMAGE_BUFFER_SIZE)
            {
                do
                {
                    frame[i] = this.ulCFMCineBuffer[i + (int)offset];
                    i++;
                } while (i < this.CFM_IMAGE_BUFFER_SIZE);
            }
            this.ucDisplayCFMImage = this.GetCFMImageFromBuffer(frame);
        }
    }

    /// <summary>
    /// Returns a new array for the counter's frame. Only the upper bound wraps the counter, and no
    /// compression ratio is applied, so the offset is always counter * IMAGE_BUFFER_SIZE.
    /// </summary>
    unsafe byte[,] GetCineFrameFromBuffer()
    {
        uint samples;
        uint offset;
        byte[,] imgdata = new byte[MAX_VECTORS,MAX_SAMPLES];
        if (m_iFrameCounter >= iTotalCineFrames)
        {
            m_iFrameCounter = 0;
        }

        offset = (uint)(IMAGE_BUFFER_SIZE * m_iFrameCounter);

        uint vectors = 0;
        if (vectors < MAX_VECTORS)
        {
            do
            {
                samples = 0;
                if (samples < MAX_SAMPLES)
                    do
                    {
                        imgdata[vectors, samples] = *((byte*)(MAX_SAMPLES * vectors + ulCineBuffer + samples + offset));
                        ++samples;
                    } while (samples < MAX_SAMPLES);
                ++vectors;
            } while (vectors < MAX_VECTORS);
        }
        return imgdata;
    }

    byte[,] GetCineFrameFailed()
    {
        if (m_iFrameCounter >= iTotalCineFrames)
        {
            m_iFrameCounter = 0;
        }
        return null;
    }

    /// <summary>
    /// Copies BMP_IMAGE_WIDTH bytes from each of BMP_IMAGE_HEIGHT rows into the contiguous 3-D
    /// array, skipping stride minus bitmap width bytes after each row. The padding is dropped only
    /// when the bitmap width equals BMP_IMAGE_WIDTH.
    /// </summary>
    unsafe void Set3DBitmapArray(Rectangle rect, Bitmap bmpimage)
    {
        int vector, line, stride;
        BitmapData m_Rectangle_Data = bmpimage.LockBits(rect, ImageLockMode.ReadOnly, bmpimage.PixelFormat);
        IntPtr ptr = m_Rectangle_Data.Scan0;
        int i, tdepth, x, xx;
        byte[] bmpdata;
        stride = Math.Abs(m_Rectangle_Data.Stride) * bmpimage.Height;
        bmpdata = new byte[stride];

        Marshal.Copy(ptr, bmpdata, 0, stride);

        tdepth = stride / bmpimage.Height;

        i = 0;
        vector = 0;
        xx = 0;
        if (xx < BMP_IMAGE_HEIGHT)
        {
            line = BMP_IMAGE_WIDTH;
            do
            {
                x = 0;
                if (x < line)
                    do
                    {
                        this.bmp3DByteArray[vector] = bmpdata[i];
                        ++vector;
                        ++i;
                        ++x;
                        line = BMP_IMAGE_WIDTH;
                    } while (x < line);
                i = (tdepth - bmpimage.Width) + i;
                ++xx;
            } while (xx < BMP_IMAGE_HEIGHT);
        }

        bmpimage.UnlockBits(m_Rectangle_Data);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Treats 32767 as the zero level and maps each magnitude to 256 - |rf - 32767| / 128. Example:
    /// 32767 + 1280 gives 246 and 0 gives 1; 32767 itself gives 256, which becomes 0 in the default
    /// unchecked byte conversion.
    /// </summary>
    void CompressData(ushort[,] RFimage, byte[,] image)
    {
        int imgsamples, imgvectors;

        imgvectors = 0;
        if (imgvectors < MAX_VECTORS)
        {
            do
            {
                imgsamples = 0;
                if (imgsamples < MAX_SAMPLES)
                {
                    do
                    {
                        int number = RFimage[imgvectors, imgsamples] - 32767;
                        if (number < 0)
                            number = -number;
                        image[imgvectors, imgsamples] = (byte)(256 - (number >> 7));

                        imgsamples += 1;
                    } while (imgsamples < MAX_SAMPLES);
                }

                imgvectors += 1;
            } while (imgvectors < MAX_VECTORS);
        }
    }

    /// <summary>
    /// Writes a ramp of the sample index along each vector, wrapping every 256 samples, and zeroes
    /// ucRawImage at the same time.
    /// </summary>
    void GenerateGreyscalePattern(byte[,] image)
    {
        int xPos, yPos;

        xPos = 0;
        if (xPos < MAX_VECTORS)
        {
            yPos = MAX_SAMPLES;
            do
            {
                int i = 0;
                if (i < yPos)
                    do
                    {
                        ucRawImage[xPos, i] = 0;
                        image[xPos, i] = (byte)i;
                        ++i;
                        yPos = MAX_SAMPLES;
                    } while (i < yPos);

                ++xPos;
            } while (xPos < MAX_VECTORS);
        }
    }

    /// <summary>
    /// Clears both arrays, then fills bands of 15 vectors. The first band stays black; the next
    /// alternates 15 samples at 255 with 15 at 0 along each vector, and the bands repeat. pos runs
    /// from 0 up to 15 and back to choose each vector's band, and count runs from 0 up to 15 and
    /// back to switch values within a vector.
    /// </summary>
    void GenerateCheckerboardPattern(byte[,] image)
    {
        int yPos, xPos, value, vectors, checksize, pos, count, sample;
        bool direction = false;

        vectors = 0;
        if (vectors < MAX_VECTORS)
        {
            xPos = MAX_SAMPLES;
            do
            {
                pos = 0;
                if (pos < xPos)
                {
                    do
                    {
                        ucRawImage[vectors, pos] = 0x00;
                        image[vectors, pos] = 0x00;
                        ++pos;
                        xPos = MAX_SAMPLES;
                    } while (pos < xPos);
                }
                ++vectors;
            } while (vectors < MAX_VECTORS);
        }

        value = 0xFF;
        checksize = 1;
        yPos = 0;
        pos = 0;
        direction = false;
        vectors = 0;
        if (vectors < MAX_VECTORS)
        {
            xPos = MAX_SAMPLES;
            do
            {
                if (pos == 0)
                {
                    direction = false;
                    yPos = 1;
                }
                else
                {
                    if (pos == 15)
                    {
                        direction = true;
                        yPos = -1;
                    }
                }

                pos = yPos + pos;
                count = 0;
                sample = 0;
                if (sample < xPos)
                {
                    do
                    {
                        if (direction)
                        {
                            if (count == 0)
                            {
                                value = 0xFF;
                                checksize = 1;
                            }
                            else
                            {
                                if (count == 15)
                                {
                                    value = 0;
                                    checksize = -1;
                                }
                            }
                        }
                        else
                        {
                            if (count == 0)
                            {
                                value = 0;
                                checksize = -1;
                            }
                            else
                            {
                                if (count == 15)
                                {
                                    value = 0xFF;
                                    checksize = 1;
                                }
                            }
                        }
                        count = checksize + count;
                        image[vectors, sample] = (byte)value;
                        ++sample;
                        xPos = MAX_SAMPLES;
                    } while (sample < xPos);
                }
                ++vectors;
            } while (vectors < MAX_VECTORS);
        }
    }

    /// <summary>
    /// Sets one sample on vector 0 only, in both the given array and ucRawImage.
    /// </summary>
    void GenerateSinglePixel(byte[,] image, int pixel, byte value)
    {
        this.ucRawImage[0, pixel] = value;
        image[0, pixel] = value;
    }
    
    unsafe void PutAscanDataToBuffer(ushort[,] image, ushort* buffer)
    {
        int samples, vectors;
        vectors = 0;
        if (vectors < this.MAX_VECTORS)
        {
            samples = this.MAX_SAMPLES;
            do
            {
                int j = 0;
                if (j < samples)
                    do
                    {
                        buffer[this.MAX_SAMPLES * vectors + j] = image[vectors, j];
                        j += 1;
                        samples = this.MAX_SAMPLES;
                    } while (j < samples);
                vectors += 1;
            } while (vectors < this.MAX_VECTORS);
        }
    }

    /// <summary>
    /// Plain forward byte copy of size bytes; nothing is copied when size is 0 or negative.
    /// </summary>
    unsafe void CopyBufferToBuffer(byte* inbuffer, byte* outbuffer, int size)
    {
        int i;

        i = 0;
        if (i < size)
        {
            do
            {
                *(sbyte*)(i + outbuffer) = *(sbyte*)(i + inbuffer);
                i += 1;
            } while (i < size);
        }
    }

    /// <summary>
    /// Vector-major flattening: element [v, s] goes to offset v * MAX_SAMPLES + s. Example: with
    /// 512 samples, [3, 10] lands at 1546.
    /// </summary>
    unsafe void PutImageToBuffer(byte[,] image, byte* buffer)
    {
        int samples, vectors;

        vectors = 0;

        if (vectors < this.MAX_VECTORS)
        {
            samples = this.MAX_SAMPLES;
            do
            {
                int j = 0;
                if (j < samples)
                    do
                    {
                        buffer[this.MAX_SAMPLES * vectors + j] = image[vectors, j];
                        j += 1;
                        samples = this.MAX_SAMPLES;
                    } while (j < samples);
                vectors += 1;
            } while (vectors < MAX_VECTORS);
        }
    }

    /// <summary>
    /// When CFM is off this does nothing, so the native buffer keeps its previous contents.
    /// </summary>
    unsafe void PutCFMImageToBuffer(byte[] image, byte* buffer)
    {
        if (GetCFM())
        {
            int i;
            i = 0;
            if (i < this.CFM_IMAGE_BUFFER_SIZE)
            {
                do
                {
                    buffer[i] = image[i];
                    i += 1;
                } while (i < this.CFM_IMAGE_BUFFER_SIZE);
            }
        }
    }

    /// <summary>
    /// Inverse of PutImageToBuffer with the same vector-major offsets.
    /// </summary>
    unsafe void GetImageFromBuffer(byte* buffer, byte[,] image)
    {
        int samples;
        int vectors;

        vectors = 0;
        if (vectors < MAX_VECTORS)
        {
            samples = this.MAX_SAMPLES;
            do
            {
                int j = 0;
                if (j < samples)
                    do
                    {
                        image[vectors, j] = *(byte*)(samples * vectors + j + buffer);
                        j += 1;
                        samples = this.MAX_SAMPLES;
                    } while (j < samples);
                vectors += 1;
            } while (vectors < MAX_VECTORS);
        }
    }

    /// <summary>
    /// Always returns a new array of MAX_CFM_SAMPLES * MAX_CFM_VECTORS bytes. A null buffer yields
    /// an all-zero array instead of a failure.
    /// </summary>
    unsafe byte[] GetCFMImageFromBuffer(byte* buffer)
    {
        int i;

        int cfm_s_v = this.MAX_CFM_SAMPLES * this.MAX_CFM_VECTORS;
        byte[] CFMimage = new byte[cfm_s_v];

        if (buffer != null)
        {
            i = 0;
            if (i < cfm_s_v)
            {
                do
                {
                    CFMimage[i] = *(byte*)(i + buffer);
                    ++i;
                } while (i < cfm_s_v);
            }
        }

        return CFMimage;
    }

    /// <summary>
    /// Returns the first installed encoder whose FormatID matches the format's Guid, or null when
    /// no encoder matches.
    /// </summary>
    private System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(System.Drawing.Imaging.ImageFormat format)
    {
        var codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
        for (var i = 0; i < codecs.Length; i++)
            if (codecs[i].FormatID == format.Guid)
            {
                GC.KeepAlive(this);
                return codecs[i];
            }
        return null;
    }

    /// <summary>
    /// Draws a fixed 8-pixel yellow line from (20,200) to (500,200) directly on the window.
    /// </summary>
    unsafe void DrawThickLine(WindowHandle* hwnd)
    {
        Graphics gfx = System.Drawing.Graphics.FromHwnd((IntPtr)(void*)hwnd);
        Pen hilightPen = new Pen(Brushes.Yellow);
        
        Point p1;
        Point p2;

        hilightPen.Width = 8.0f;

        p1 = new Point(20, 200);
        
        p2 = new Point(500, 200);

        gfx.DrawLine(hilightPen, p1, p2);
        hilightPen.Dispose();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Ratio of the nominal bitmap width to the given bitmap's width; 640 against a 320 px bitmap
    /// gives 2.
    /// </summary>
    float GetBitmapScale(Bitmap bmp)
    {
        float scale;

        scale = (float)((double)BMP_IMAGE_WIDTH / bmp.Width);

        GC.KeepAlive(this);
        return scale;
    }

    /// <summary>
    /// Draws the depth ruler on the overlay, starting 10 px below the converter's zero line.
    /// Example: depth 150, 0.25 mm/px, zoom 1, probeRes 10 and scale 5 give 600 px in total, major
    /// ticks every 40 px, minor ticks every 20 px and labels 1 to 15. The top tick is labelled
    /// "cm", and the last major tick gets no minor ticks. Scale 0 redraws the previous ruler in
    /// black.
    /// </summary>
    void LinearScale(int scale, int depth)
    {
        int i, number, k, sat, n, probeRes;
        Brush brushFill, blackBrush;
        Pen pen, blackPen;
        int j, count, value;
        Font scaleFont;
        string str;
        Point startPoint = new Point();
        Point endPoint = new Point();
        float lenghtScale;
        
        // reimplmenting number existing pixels in our ruler
        int totalPixels, mmIncrement, yAxisIncrement;

        scaleFont = new Font("Arial", 10);
        
        blackPen = new Pen(Brushes.Black);
        blackBrush = new SolidBrush(Color.Black);
        
        pen = new Pen(Brushes.White);
        brushFill = new SolidBrush(Color.White);
        
        /// 
        ///  Determine if image is zoomed in
        /// 
        probeRes = Module1.GetDepthResolution(Module1.GetProbeIndex());

        if (scale == 0)
        {
            pen.Dispose();
            brushFill.Dispose();
            pen = blackPen;
            brushFill = blackBrush;
            scale = this.iLastGrid;
            depth = this.iLastDepth;
        }
        this.iLastGrid = scale;
        this.iLastDepth = depth;

        if (!(fCorrecetedmmPerPixel <= 0.0f))
        {
            lenghtScale = (float)depth;

            //  Calculating the new engine excuting scale capabilities accross the full dimentions
            totalPixels = (int)((double)lenghtScale / fCorrecetedmmPerPixel + 0.5);

            value = this.scanConverter.ZeroOfYScale + 10;

            mmIncrement = (int)((float)((double)totalPixels / fZoomScale / lenghtScale) * (double)probeRes + 0.5);
            yAxisIncrement = (int)((double)mmIncrement / probeRes * scale + 0.5);
            j = depth / probeRes;
            // Minor ticks per major interval, minus one. When scale exceeds probeRes this is
            // negative and no minor ticks are drawn.
            n = probeRes / scale - 1;

            startPoint.X = 15;
            startPoint.Y = value;
            gOverlayGraphics.DrawString("cm", scaleFont, brushFill, startPoint);
            
            count = 0;

            if (j >= 0)
            {
                k = 0;
                number = value;
                do
                {
                    startPoint.X = 0;
                    startPoint.Y = number;
                    endPoint.X = 8;
                    endPoint.Y = number;

                    gOverlayGraphics.DrawLine(pen, startPoint, endPoint);
              
                    if (count != j && n >= 0)
                    {
                        i = number;
                        sat = n + 1;
                        do
                        {
                            startPoint.X = 0;
                            startPoint.Y = i;
                            endPoint.X = 3;
                            endPoint.Y = i;
                            gOverlayGraphics.DrawLine(pen, startPoint, endPoint);
                            i = yAxisIncrement + i;
                            sat--;
                        } while (sat != 0);
                    }
                    if (count != 0)
                    {
                        // With probeRes 10 the label is the tick count. Otherwise it is the
                        // running total of probeRes divided by 10, with one decimal; probeRes 5
                        // gives 0.5, 1.0, and so on.
                        if (probeRes == 10)
                        {
                            str = string.Format("{0,2:d}", count);
                        }
                        else
                        {
                            str = string.Format("{0,2:N1}", ((double)k / 10));
                        }
                        startPoint.X = 15;
                        startPoint.Y = (number - 8);
                        gOverlayGraphics.DrawString(str, scaleFont, brushFill, startPoint);
                    }
                    count++;
                    number = mmIncrement + number;
                    k = probeRes + k;
                } while (count <= j);
            }

            GC.KeepAlive(this);
        }

        pen?.Dispose();
        brushFill?.Dispose();
        blackPen?.Dispose();
        blackBrush?.Dispose();
        scaleFont?.Dispose();
    }

    /// <summary>
    /// Draws the A-scan axes: a vertical line at iAscanXOffset, a horizontal base at mid-height,
    /// and six ticks labelled with sample numbers. Example: a width of 500 and 512 samples put
    /// ticks every 100 px, labelled 0, 102, 204, 306, 408 and 510. The first tick is 10 px long and
    /// the rest 14 px, because labelPoint.Y moves after the first one. Scale 0 draws in black.
    /// </summary>
    void AScanScale(int scale, int depth)
    {
        Pen pen, blackPen;
        Brush brushFill, blackBrush;
        Font scaleFont;

        int i, count, number;

        string str;

        Point startPoint = new Point();
        Point endPoint = new Point();
        Point startPoint2 = new Point();
        Point endPoint2 = new Point();
        Point labelPoint = new Point();

        int bmpHeight, bmpWidth, widthInterval, sampleNumber;

        scaleFont = new Font("Arial", 10);
        blackPen = new Pen(Brushes.Black);
        blackBrush = new SolidBrush(Color.Black);

        pen = new Pen(Brushes.White);
        brushFill = new SolidBrush(Color.White);

        bmpHeight = this.bmpUSImage.Size.Height;
        bmpWidth = this.bmpUSImage.Size.Width;

        /// 
        ///  Determine if image is zoomed in
        /// 

        if (scale == 0)
        {
            pen.Dispose();
            brushFill.Dispose();
            pen = blackPen;
            brushFill = blackBrush;
        }

        //graph vertical axes
        startPoint.X = this.iAscanXOffset;
        startPoint.Y = 10;
        endPoint.X = this.iAscanXOffset;
        endPoint.Y = bmpHeight;

        gOverlayGraphics.DrawLine(pen, startPoint, endPoint);

        //graph lateral base axis
        startPoint2.X = this.iAscanXOffset;
        startPoint2.Y = bmpHeight / 2;
 
        endPoint2.X = this.iAscanXOffset + bmpWidth;
        endPoint2.Y = startPoint2.Y;

        gOverlayGraphics.DrawLine(pen, startPoint2, endPoint2);

        //label x axis
        labelPoint.X = endPoint2.X + 50; 
        labelPoint.Y = endPoint2.Y + 10;
 
        str = "[samples]";

        gOverlayGraphics.DrawString(str, scaleFont, brushFill, labelPoint);

        //static initializations
        widthInterval = (int)((double)bmpWidth/5 + 0.5);
        sampleNumber = (int)((double)this.MAX_SAMPLES/5 + 0.5);
        
        number = 0;
        i = 0;
        count = 6;

        do
        {
            labelPoint.X = this.iAscanXOffset + i;
            startPoint2.X = labelPoint.X;
          
            gOverlayGraphics.DrawLine(pen, startPoint2, labelPoint);

            str = string.Format("{0,4:d}", number);

            labelPoint.X = labelPoint.X - 16;
            labelPoint.Y = endPoint2.Y + 14;
            
            gOverlayGraphics.DrawString(str, scaleFont, brushFill, labelPoint);
            
            i = widthInterval + i;

            number = sampleNumber + number;

            count--;

        } while (count > 0);

        pen?.Dispose();
        brushFill?.Dispose();
        blackPen?.Dispose();
        blackBrush?.Dispose();
        scaleFont?.Dispose();

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Ruler for the streaming frame. The pixel size comes from the converter, the start is the
    /// aspect ratio times ZeroOfYScale (1.25 * 20 gives 25), and the zoom multiplies the spacing.
    /// Example: depth 100, 0.25 mm/px, zoom 1 and scale 2 give 40 px per cm with five minor ticks 8
    /// px apart. Drawing stops once a tick passes totalPixels + 10.
    /// </summary>
    void LinearStreamScale(Graphics gGraph, int scale, int depth)
    {
        int i, j, sc, m, line, o, k;
        Brush brushFill, blackBrush;
        Pen pen, blackPen;

        Font scaleFont;
        string str;

        Point startPoint = new Point();
        Point endPoint = new Point();
        Point lenghtLabelScale = new Point();
        float lenghtScale;

        int totalPixels, mmIncrement, yAxisIncrement;
        scaleFont = new Font("Arial", 10);

        blackPen = new Pen(Brushes.Black);
        blackBrush = new SolidBrush(Color.Black);

        pen = new Pen(Brushes.White);
        brushFill = new SolidBrush(Color.White);

        /// 
        ///  Determine if image is zoomed in
        /// 

        if (scale == 0)
        {
            pen.Dispose();
            brushFill.Dispose();
            pen = blackPen;
            brushFill = blackBrush;
            scale = this.iLastGrid;
            depth = this.iLastDepth;
        }
        this.iLastGrid = scale;
        this.iLastDepth = depth;

        ///  Have to deal in millimeters pixel scale, instead depth is in cm
        lenghtScale = (float)depth;

        //  Calculating the new engine excuting scale capabilities accross the full dimentions
        totalPixels = (int)((double)lenghtScale / scanConverter.MmPerPixel + 0.5);

        sc = (int)(Module1.GetProbeImageAspectRatio() * (double)(float)scanConverter.ZeroOfYScale + 0.5);
        mmIncrement = (int)((float)(fZoomScale * (double)totalPixels / lenghtScale) * 10d + 0.5);
        yAxisIncrement = (int)((double)mmIncrement / 10d * scale + 0.5);

        j = depth / 10;
        m = 10 / scale - 1;

        lenghtLabelScale.X = 15;
        lenghtLabelScale.Y = sc;

        gGraph.DrawString("cm", scaleFont, brushFill, lenghtLabelScale);

        k = 0;
        if (k <= j)
        {
            i = sc;

            do
            {
                startPoint.X = 0;
                startPoint.Y = i;
                endPoint.X = 8;
                endPoint.Y = i;

                gGraph.DrawLine(pen, startPoint, endPoint);

                if (k != j)
                {
                    o = 0;
                    if (0 <= m)
                    {
                        line = i;
                        do
                        {
                            startPoint.X = 0;
                            startPoint.Y = line;
                            endPoint.X = 3;
                            endPoint.Y = line;
                            gGraph.DrawLine(pen, startPoint, endPoint);
                            if (endPoint.Y > (totalPixels + 10))
                                break;
                            o++;
                            line = yAxisIncrement + line;

                        } while (o <= m);

                    }
                }
                if (k != 0)
                {
                    str = string.Format("{0,2:d}", k);

                    lenghtLabelScale.X = 15;
                    lenghtLabelScale.Y = i - 8;

                    gGraph.DrawString(str, scaleFont, brushFill, lenghtLabelScale);
                }

                if (endPoint.Y > (totalPixels + 10))
                    break;

                k++;

                i = mmIncrement + i;
            } while (k <= j);
        }
        pen?.Dispose();
        brushFill?.Dispose();
        
        blackPen?.Dispose();
        blackBrush?.Dispose();
        
        scaleFont?.Dispose();

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Depth is divided by 10 for display, so 150 shows as "15.0 cm". The text sits at three times
    /// the module's vertical image offset, one row below the frequency.
    /// </summary>
    void DisplayProbeDepth(Graphics gGraph, int depth)
    {
        double doubleText;
        Font userFont;
        PointF middle;
        string str;
        Point textPoint = new Point();

        textPoint.X = Module1.iXImageXOffset;
        textPoint.Y = Module1.iYImageOffset * 3;
        userFont = new Font("Arial", 10);           
        doubleText = depth;
        str = string.Format("{0, 3:N1} cm", doubleText / 10);
        middle = (PointF)textPoint;

        gGraph.DrawString(str, userFont, fontWhiteBrush, middle);
        userFont?.Dispose();

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Drawn only when the rounded frequency is positive, as one decimal with "MHz", at twice the
    /// vertical image offset. fontWhiteBrush must already exist.
    /// </summary>
    void DisplayProbeFrequency(Graphics gGraph, float freq)
    {
        Font userFont;
        PointF middle;
        string str;
        Point textPoint = new Point();
        double doubleFreq;

        userFont = new Font("Arial", 10);

      
        if (Module1.prbRoundProbeFrequencyValue(freq) > 0.0f)
        {
            textPoint.X = Module1.iXImageXOffset;
            textPoint.Y = Module1.iYImageOffset * 2;
            doubleFreq = Module1.prbRoundProbeFrequencyValue(freq);
            str = string.Format("{0, 3:N1} MHz", doubleFreq);
            middle = (PointF)textPoint;

            gGraph.DrawString(str, userFont, fontWhiteBrush, middle);
        }

        userFont?.Dispose();

        GC.KeepAlive(this);
    }

    /// <summary>
    /// True only for the automatic bladder calculation with its result ready, some image source
    /// active (an image or cine file, a live scan, or a loaded cine buffer), and no probe test
    /// running.
    /// </summary>
    bool GetPerformingViewBladder()
    {
        tagCALCULATIONTYPE iCalcType;
        tagCUSTOMERTYPE iCustomer;
        tagPACKAGETYPE iPackage;
        bool bFile, bCineFile, bCineBuffLoad, bCINEOn, bImgScanOn,
             bPerfCalc, bCustomMeas, bAutoBladder;

        iCalcType = Module1.GetCalculationType();
        iCustomer = Module1.GetCustomer();
        iPackage = Module1.GetPackageType();
        iCustomer = Module1.GetCustomer();
        iPackage = Module1.GetPackageType();

        if (iCustomer == tagCUSTOMERTYPE.pnt)
            iPackage = Module1.GetPackageType();
        else if (iCustomer == tagCUSTOMERTYPE.blank)
            iPackage = Module1.GetPackageType();

        if (iCalcType == tagCALCULATIONTYPE.AUTO_BLADDER_VOLUME)
        {
            if (iCustomer != tagCUSTOMERTYPE.pnt || iPackage != tagPACKAGETYPE.X25)
            {
                if (iCustomer == tagCUSTOMERTYPE.blank)
                    iPackage = Module1.GetPackageType();
            }
        }

        bFile = Module1.GetImageFromFile();
        bCineFile = Module1.GetCineFromFile();
        bCineBuffLoad = Module1.GetCineBufferLoaded();
        bImgScanOn = GetScanRunning();
        bCINEOn = Module1.GetCineRunning();
        bPerfCalc = Module1.GetPerformingCalculations();
        bCustomMeas = Module1.GetMeasurements();
        bAutoBladder = Module1.GetAutoBladderVolumeReady();

        if (iCalcType == tagCALCULATIONTYPE.AUTO_BLADDER_VOLUME && bAutoBladder)
        {
            if ((bFile || bCineFile || bImgScanOn || bCineBuffLoad) && !(bProbeTesting))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Opens and then plays the recording; the return value is always 0.
    /// </summary>
    uint usiPlayAudioRecordingBufferFile()
    {
        usiOpenAudioRecordingFile();
        usiPlayAudioRecordingFile();

        return 0u;
    }

    /// <summary>
    /// Sends the MCI command only while audio mode is on; the return value is always 0.
    /// </summary>
    uint usiCloseAudioRecording()
    {
        if (Module1.bAudioMode)
        {
            Module1.mciSendCommandW(Module1.wDeviceID, 0x804u, 2u, 0u);
        }

        GC.KeepAlive(this);
        return 0u;
    }

    /// <summary>
    /// Loops until StopCFMIdler clears bIdlerOn. It sleeps 5 ms per pass while CFM is off and loops
    /// without sleeping while CFM is on.
    /// </summary>
    void RunningCFMIdler()
    {
        if (bIdlerOn)
        {
            do
            {
                if (!GetCFM())
                {
                    Thread.Sleep(5);
                }
            } while (bIdlerOn);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Builds, but does not start, a hidden process for the encoder executable, choosing the file
    /// name by platform and using the "MPEG" folder under the application folder as its working
    /// directory. The caller starts and disposes it. The file-utility object is disposed even if
    /// configuration throws.
    /// </summary>
    Process GetMPEGProcess()
    {
        FileUtilities fileUtil = new FileUtilities();

        try
        {
            Process proc = new Process();

            proc.StartInfo.FileName = Environment.OSVersion.Platform == PlatformID.Win32NT ? "ffmpeg.exe" : "ffmpeg";
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.WorkingDirectory = System.IO.Path.Combine(fileUtil.GetApplicationFolder(), "MPEG");

            GC.KeepAlive(this);
            return proc;

        }
        finally
        {
            ((IDisposable)fileUtil).Dispose();
        }
    }

    /// <summary>
    /// Releases everything through DestroyImage on the disposing path; the false path does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DestroyImage();
        }
    }

    /// <summary>
    /// Runs the full release and suppresses finalization for this instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
