using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LanvoVex.Imaging;

/// 
///  USImage scan-and-draw core: display layout, scan converter set-up, scanning,
///  drawing of the live/cine/file image, cine buffer and M-mode
/// 
internal unsafe partial class USImage
{
    /// 
    ///  Display member functions
    /// 
    public void InitializeDisplay()
    {
        // the control's picture box, handed on through Module1.SetImageHandle
        m_hWnd = Module1.GetImageHandle();
        Size viewSize = Control.FromHandle((IntPtr)m_hWnd).ClientSize;

        int viewHeight = viewSize.Height;
        if (Module1.GetM_Mode())
            viewHeight /= 2;
        LayoutImageView(viewSize.Width, viewHeight);

        InitializeImageEnvironment();
    }

    public void InitializeImageEnvironment()
    {
        Rectangle displayRect = new Rectangle(0, 0, dsViewSize->iWidth, Module1.GetM_Mode() ? dsViewSize->iHeight * 2 : dsViewSize->iHeight);

        if (bgcDisplayContext == null)
            bgcDisplayContext = BufferedGraphicsManager.Current;
        bgcDisplayContext.MaximumBuffer = new Size(displayRect.Width + 1, displayRect.Height + 1);

        bgDisplayBuffer?.Dispose();
        bgDisplayBuffer = bgcDisplayContext.Allocate(gImageGraphics, displayRect);
        gDisplayGraphics = bgDisplayBuffer.Graphics;
        gDisplayGraphics.Clear(Color.Black);
        gOverlayGraphics = gDisplayGraphics;
        m_bUseOverlay = true;

        if (WhitePen == null)
        {
            WhitePen = new Pen(Color.White);
            BlackPen = new Pen(Color.Black);
            YellowPen = new Pen(Color.Yellow);
            RedPen = new Pen(Color.Red);
            GreenPen = new Pen(Color.Green);
            BluePen = new Pen(Color.Blue);
            scaleFont = new Font("Arial", 10);
            fontYellowBrush = new SolidBrush(Color.Yellow);
            fontWhiteBrush = new SolidBrush(Color.White);
            fontBlackBrush = new SolidBrush(Color.Black);
            stopWatch = new Stopwatch();
            ScanCycles = new System.Collections.Generic.List<int>();
        }

        // the measurement graphics draw on the control's graphics
        Module1.InitializeDisplayOverlay(gImageGraphics, *dsViewSize, *dsRawImageSize, iImgXOff, iImgYOff);
        Module1.SetFonts();
        if (!bMeasurementsInitialized)
        {
            Module1.InitializeMeasurements();
            Module1.InitializeAutoBladderVolume(gImageGraphics);
            bMeasurementsInitialized = true;
        }
    }

    private bool bMeasurementsInitialized;

    public void LayoutImageView(int width, int height)
    {
        tagDISPLAYSIZE imgSize;

        dsViewSize->iWidth = width;
        dsViewSize->iHeight = height;

        // the image keeps the aspect ratio of the probe at the shown image's depth and fills the view height
        iLayoutDepth = Module1.GetImageDepth();
        AdjustImageSize(&imgSize, height);
        if (imgSize.iWidth > width)
        {
            imgSize.iWidth = width - (width % 2);
        }
        BMP_IMAGE_WIDTH = imgSize.iWidth;
        BMP_IMAGE_HEIGHT = imgSize.iHeight;

        ImageRect = new Rectangle(0, 0, BMP_IMAGE_WIDTH, BMP_IMAGE_HEIGHT);
        iImgXOff = ImageRect.X;
        iImgYOff = ImageRect.Y;
        iImgWidth = ImageRect.Width;
        iImgHeight = ImageRect.Height;

        // M-mode trace below the 2D image
        if (Module1.GetM_Mode())
        {
            MmodeRect = new Rectangle(0, 0, width, height);
            MmodeImgRect = new Rectangle(0, height, width, height);
        }
        else
        {
            MmodeRect = new Rectangle();
            MmodeImgRect = new Rectangle();
        }

        Module1.iXImageXOffset = ImageRect.Right - 80;
        Module1.iYImageOffset = 15;
        SetMmodeImageBuffers();

        if (gImageGraphics != null && gDisplayGraphics != null)
            InitializeImageEnvironment();
    }

    public void SetViewSize(tagDISPLAYSIZE size)
    {
        *dsViewSize = size;
    }

    public tagDISPLAYSIZE* GetViewSize(tagDISPLAYSIZE* b)
    {
        b[0] = *dsViewSize;
        return b;
    }

    public void SetImgBitmapSize(int xOff, int yOff, int width, int height)
    {
        iImgXOff = xOff;
        iImgYOff = yOff;
        iImgWidth = width;
        iImgHeight = height;
        ImageRect = new Rectangle(xOff, yOff, width, height);
    }

    /// 
    ///  Scan converter member functions
    /// 
    public void InitializeScan2D()
    {
        if (gDisplayGraphics == null)
        {
            InitializeDisplay();
        }
        InitializeScan2D(BMP_IMAGE_WIDTH, BMP_IMAGE_HEIGHT);
    }

    public void InitializeScan2D(int width, int height)
    {
        SC_IMAGE_WIDTH = width;
        SC_IMAGE_HEIGHT = height;

        if (scanConverter == null)
        {
            scanConverter = new ScanConverter();
            imageBuilding = new ImageBuilding();
            scan2D = new Capture();
            scan2D.NewImageTick += ImageRefresh;
        }

        RebuildScanConverterCore();
    }

    // lays the image out in the view and makes the scan converter for the depth of the shown image
    void LayoutForShownDepth()
    {
        LayoutImageView(dsViewSize->iWidth, dsViewSize->iHeight);
        InitializeScan2D(BMP_IMAGE_WIDTH, BMP_IMAGE_HEIGHT);
    }

    // the depth that the image was laid out for
    private int iLayoutDepth;

    void RebuildScanConverterCore()
    {
        int depth = Module1.GetImageDepth();
        int cfmDepth = iDepthCFMBox;

        scanConverter.HardInitScanConverter(depth, SC_IMAGE_WIDTH, SC_IMAGE_HEIGHT, Module1.GetSteeringAngle(), cfmDepth, ref scan2D, ref imageBuilding);

        UpdateScanConverterParams(SC_IMAGE_WIDTH, SC_IMAGE_HEIGHT);
    }

    public void UpdateScanConverterParams(int width, int height)
    {
        int oldVectors = MAX_VECTORS;

        MAX_VECTORS = (int)scanConverter.GetAcquisitionLines();
        MAX_SAMPLES = ScanConverter.MAX_SAMPLES;
        IMAGE_BUFFER_SIZE = MAX_VECTORS * MAX_SAMPLES;
        MAX_CFM_VECTORS = ScanConverter.MAX_CFMLINE;
        MAX_CFM_SAMPLES = 684;  // 683 CFM samples per line at most, plus the line header
        CFM_IMAGE_BUFFER_SIZE = MAX_CFM_VECTORS * MAX_CFM_SAMPLES;
        dsRawImageSize->iWidth = MAX_VECTORS;
        dsRawImageSize->iHeight = MAX_SAMPLES;

        if (bmpImageOut == null || bmpImageOut.Width != width || bmpImageOut.Height != height)
        {
            bmpImageOut = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        }
        bmpUSImage = bmpImageOut;
        pxlFormat = PixelFormat.Format24bppRgb;

        ZoomRect = new Rectangle(0, 0, width, height);
        if (fZoomScale <= 0.0f)
            fZoomScale = 1.0f;

        // mm per displayed pixel: the scan converted bitmap is drawn into the image rectangle
        fCorrecetedmmPerPixel = (float)(scanConverter.MmPerPixel * (double)height / ImageRect.Height);
        Module1.SetMetricToPixel(fCorrecetedmmPerPixel);
        Module1.SetImageZero(scanConverter.ZeroOfYScale);

        // a new line count needs new frame buffers (doubler, probe change)
        if (ucRawImage != null && oldVectors != MAX_VECTORS)
        {
            InitializeImageVariables();
            Module1.InitializeProbeImageVariables();
        }
    }

    /// 
    ///  Scanning member functions
    /// 
    public void ResetLoopCycle()
    {
        m_iFrameCounter = 0;
        m_iOldFrameCounter = 0;
        m_iCurrentFrameIdx = 0;
        m_iLastFrameIdx = 0;
        m_iTotalScanCounter = 0;
        m_bCineBufferRollover = false;
        m_bFirstFrame = true;
        iCycleCntr = 0;
        iCurrentBufferTime = 0;
        iMmodeVctrIndex = 0;
        ScanCycles?.Clear();
    }

    public void StartImageScan()
    {
        // (re)program the probe for the current depth and line count, with the live brightness/contrast;
        // after a file's image at another depth the live image is laid out for the probe's depth again
        if (iLayoutDepth != Module1.prbGetDepth())
            LayoutForShownDepth();
        else
            RebuildScanConverterCore();
        Module1.CreateProbeImageLUT(Module1.GetProbeIntensity(), Module1.GetProbeContrast());

        m_bImageScanOn = true;
        m_bScanFinished = false;
        m_bProbeConnected = true;
        stopWatch?.Restart();

        imgTask = Task.Factory.StartNew(imgAction, TaskCreationOptions.LongRunning);

        if (GetCFM())
        {
            scan2D.StartCFMReadScan(ref ucRawImage, ref ucDisplayCFMImage);
            Module1.prbStartCFMModeScan();
        }
        else
        {
            scan2D.StartReadScan(ref ucRawImage);
            Module1.prbStartBModeScan();
        }
    }

    public void StopImageScan()
    {
        Module1.prbStopScan();
        scan2D.StopReadScan();

        m_bImageScanOn = false;
        m_bScanFinished = true;

        // wake the drawing thread so that it ends
        Module1.SetEvent(imageEvent);
        imgTask?.Wait(1000);

        // the oldest frame first, then the last recorded frame is the current one
        m_iLastFrameIdx = m_bCineBufferRollover ? iTotalCineFrames - 1 : m_iFrameCounter - 1;
        OrganizeCineBuffer();
        m_iFrameCounter = m_iLastFrameIdx < 0 ? 0 : m_iLastFrameIdx;
        m_iCurrentFrameIdx = m_iFrameCounter;
    }

    public void GetImageForMeasurements()
    {
        // the frozen image becomes the image that measurements and screenshots use
        GetLatestDataFrame(ucRawImage);
        Module1.PushImageBitmap(bmpImageOut);
    }

    /// 
    ///  Drawing member functions
    /// 
    public void DrawUSImage(byte* image, byte* cfmimage)
    {
        lock (bmpImageOut)
        {
            if (m_bImageScanOn)
            {
                // keep the newest frame and record it in the cine buffer
                CopyBufferToBuffer(image, byTmpLastImageBuffer, IMAGE_BUFFER_SIZE);
                if (iTotalCineFrames > 0)
                {
                    CopyBufferToBuffer(image, ulCineBuffer + IMAGE_BUFFER_SIZE * m_iFrameCounter, IMAGE_BUFFER_SIZE);
                    if (GetCFM())
                        SaveCineCFMFrameToBuffer(cfmimage);
                    if (ScanCycleTimes != null && m_iFrameCounter < 1024)
                        ScanCycleTimes[m_iFrameCounter] = (short)stopWatch.ElapsedMilliseconds;
                    stopWatch.Restart();

                    m_iCurrentFrameIdx = m_iFrameCounter;
                    m_iFrameCounter++;
                    if (m_iFrameCounter >= iTotalCineFrames)
                    {
                        m_iFrameCounter = 0;
                        m_bCineBufferRollover = true;
                    }
                }
                m_iFPS = Module1.GetRealtTimeFPS();

                if (bProbeTesting)
                    TestProbeVectors(image);
            }

            // image processing on a working copy: filters, compounding, TGC and the brightness/contrast LUT
            CopyBufferToBuffer(image, byImageBufferOut, IMAGE_BUFFER_SIZE);
            ProcessEnhancedImageBuffer(byImageBufferOut);
            CompoundAveraging(byImageBufferOut);
            GetImageFromBuffer(byImageBufferOut, ucDisplayImage);
            if (m_bUseTGC)
                ApplyTGC(ucDisplayImage);
            ucTmpDisplayImage = ApplyLUT(ucDisplayImage);
            if (GetCFM())
                ucDisplayCFMImage = GetCFMImageFromBuffer(cfmimage);

            // scan conversion
            if (scanConverter.Compound)
                imageBuilding.Build2D(ref bmpImageOut, ucTmpDisplayImage, ucDisplayPreviousImage, scanConverter);
            else
                imageBuilding.Build2D(ref bmpImageOut, ucTmpDisplayImage, ucDisplayCFMImage, scanConverter);
            Buffer.BlockCopy(ucTmpDisplayImage, 0, ucDisplayPreviousImage, 0, ucTmpDisplayImage.Length);

            if (m_bEnableFrameAvg)
                FrameAveraging(new Rectangle(0, 0, bmpImageOut.Width, bmpImageOut.Height), bmpImageOut);

            OrientImage(!GetImgHorizontalLeftOrientation(), GetImgVerticalUpOrientation());

            if (GetPerformingViewBladder())
                ProcessAutoBladderVolume(bmpImageOut);

            // the trace takes new frames only
            if (m_bImageScanOn && Module1.GetM_Mode() && bmpMmodeImageOut != null)
                MmodeScanConverter(iMmodeVctrNum, new Rectangle(0, 0, MmodeRect.Width, MmodeRect.Height), ucTmpDisplayImage, bmpMmodeImageOut);
        }

        // the live image goes on the screen on the control's own thread
        if (m_bImageScanOn && !bDisplayPending)
        {
            bDisplayPending = true;
            InvokeOnView(() =>
            {
                bDisplayPending = false;
                PreDrawImageGraphics();
                DrawNewImageGraphics();
            });
        }

        m_bImageUpdated = true;
    }

    private volatile bool bDisplayPending;

    // The orientation, in the bitmap itself, so that the screen, the measurements' image, the bladder analysis and
    // the cine video see the same image: the normal one shows acquired line 0 on the right (as the M-mode vector
    // counts the lines), horizontal-left on the left; vertical-up turns it upside down
    void OrientImage(bool flipX, bool flipY)
    {
        if (!flipX && !flipY)
            return;
        int width = bmpImageOut.Width, height = bmpImageOut.Height;
        BitmapData data = bmpImageOut.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        int* pixels = (int*)data.Scan0;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                // each pixel trades places with its mirror once
                int i = y * width + x, j = (flipY ? height - 1 - y : y) * width + (flipX ? width - 1 - x : x);
                if (i < j)
                {
                    int t = pixels[i];
                    pixels[i] = pixels[j];
                    pixels[j] = t;
                }
            }
        bmpImageOut.UnlockBits(data);
    }

    // runs the drawing on the thread of the control's picture box (the image and cine threads may not draw on it)
    void InvokeOnView(Action draw)
    {
        Control view = Control.FromHandle((IntPtr)m_hWnd);
        if (view != null && view.IsHandleCreated)
            view.BeginInvoke(draw);
    }

    // probe test: a line much darker than its neighbours near the transducer face comes from a bad element
    void TestProbeVectors(byte* image)
    {
        int samples = Math.Min(200, MAX_SAMPLES);
        double[] level = new double[MAX_VECTORS];
        double mean = 0.0;

        for (int v = 0; v < MAX_VECTORS; v++)
        {
            int sum = 0;
            for (int j = 1; j < samples; j++)
                sum += image[MAX_SAMPLES * v + j];
            level[v] = (double)sum / (samples - 1);
            mean += level[v];
        }
        mean /= MAX_VECTORS;

        for (int v = 0; v < MAX_VECTORS; v++)
        {
            double neighbours = v == 0 ? level[1] : (v == MAX_VECTORS - 1 ? level[v - 1] : (level[v - 1] + level[v + 1]) / 2.0);
            ClassifyDataPoint(v, (byte)(level[v] + 0.5), (float)(neighbours - level[v]), mean);
        }

        bProbeTestResult = alBadVectors.Count == 0;
    }

    public Graphics PreDrawImageGraphics()
    {
        lock (bmpImageOut)
        {
            gDisplayGraphics.Clear(Color.Black);

            // the rotation (the bitmap is already oriented): the corners of the image go to these points of the
            // image rectangle
            float[,] corners = { { 0, 0 }, { 1, 0 }, { 0, 1 } };
            Point[] destination = new Point[3];
            for (int i = 0; i < 3; i++)
            {
                float x = corners[i, 0], y = corners[i, 1], t = x;
                switch (rotateFlipImage)
                {
                    case RotateFlipType.Rotate90FlipNone:
                        x = 1 - y;
                        y = t;
                        break;
                    case RotateFlipType.Rotate180FlipNone:
                        x = 1 - x;
                        y = 1 - y;
                        break;
                    case RotateFlipType.Rotate270FlipNone:
                        x = y;
                        y = 1 - t;
                        break;
                }
                destination[i] = new Point(ImageRect.X + (int)(x * ImageRect.Width), ImageRect.Y + (int)(y * ImageRect.Height));
            }
            gDisplayGraphics.DrawImage(bmpImageOut, destination, ZoomRect, GraphicsUnit.Pixel);

            if (Module1.GetM_Mode() && bmpMmodeImageOut != null)
                gDisplayGraphics.DrawImage(bmpMmodeImageOut, MmodeImgRect);
        }

        GC.KeepAlive(this);
        return gDisplayGraphics;
    }

    public void DrawNewImageGraphics()
    {
        int depth = Module1.GetImageDepth();

        // linear scale (grid), depth and frequency labels and the centre line
        if (Module1.GetGrid() > 0)
            LinearScale(Module1.GetGrid(), depth);
        DisplayProbeDepth(gDisplayGraphics, depth);
        bool fromFile = Module1.GetImageFromFile() || Module1.GetCineFromFile();
        DisplayProbeFrequency(gDisplayGraphics, fromFile ? Module1.fFileFrequency : Module1.prbGetProbeCurrentFrequency());
        if (Module1.GetCenterline())
        {
            int x = ImageRect.X + ImageRect.Width / 2;
            gDisplayGraphics.DrawLine(YellowPen, x, ImageRect.Y, x, ImageRect.Bottom);
        }

        RefreshDisplay();

        GC.KeepAlive(this);
    }

    void DisplayAscanOverlay()
    {
        AScanScale(1, Module1.prbGetDepth());
    }

    public void BufferImageForPreview()
    {
        // the displayed image is the one the host previews (ImageUpdated event)
        m_bImageUpdated = true;
    }

    /// 
    ///  Cine member functions
    /// 
    public int SetCineBuffer(int frames)
    {
        if (ulCineBuffer != null)
            Module1.free((void*)ulCineBuffer);
        if (ulCFMCineBuffer != null)
            Module1.free((void*)ulCFMCineBuffer);

        iTotalCineFrames = frames;
        ulCineBuffer = (byte*)Module1.calloc((uint)(IMAGE_BUFFER_SIZE * frames), 1);
        ulCFMCineBuffer = (byte*)Module1.calloc((uint)(CFM_IMAGE_BUFFER_SIZE * frames), 1);

        if (ScanCycleTimes == null)
        {
            ScanCycleTimes = (short*)Module1.calloc(1024u, 2);
        }

        m_iFrameCounter = 0;
        m_iCurrentFrameIdx = 0;
        m_iLastFrameIdx = 0;
        m_bCineBufferRollover = false;

        GC.KeepAlive(this);
        return iTotalCineFrames;
    }

    public void PlayCine(bool play)
    {
        if (play)
        {
            if (trdCineShow == null)
            {
                m_bCineOn = true;
                trdCineShow = new Thread(new ThreadStart(PlayingCineLoop));
                trdCineShow.IsBackground = true;
                trdCineShow.Start();
            }
        }
        else
        {
            m_bCineOn = false;
            trdCineShow?.Join(1000);
            trdCineShow = null;
        }
    }

    void PlayingCineLoop()
    {
        int frames = m_iLastFrameIdx + 1;
        int frameRate = Module1.GetCineFromFile() ? Module1.GetCineFrameRate() : Module1.prbGetProbeFrameRate();
        int frameTime = frameRate > 0 ? 1000 / frameRate : 40;

        int frame = 0;
        while (m_bCineOn && Module1.GetCineRunning() && frames > 0)
        {
            int shown = frame;
            InvokeOnView(() => DrawCineFrame(shown));
            frame = (frame + 1) % frames;
            Thread.Sleep(frameTime);
        }
    }

    /// 
    ///  M-mode member functions
    /// 
    public int SetMmodeImageBuffers()
    {
        ucMmodeImage = new byte[MmodeRect.Width, MmodeRect.Height];
        bmpMmodeImageOut = null;
        if (MmodeRect.Width > 0 && MmodeRect.Height > 0)
            bmpMmodeImageOut = new Bitmap(MmodeRect.Width, MmodeRect.Height, PixelFormat.Format8bppIndexed);

        return MmodeRect.Width * MmodeRect.Height;
    }

    // the columns of the frame just recorded: the cine buffer spread across the width, as GetFrameNumber reads it;
    // the rows are the line's samples to the depth, as the 2D image shows them
    void GenerateMmodeArray(int vectoridx, byte[,] imgdata, byte[,] mmodeimage)
    {
        int samples = scanConverter.GetSamplesPerLine();
        if (mmodeimage.GetLength(0) == 0 || mmodeimage.GetLength(1) == 0)
            return;

        for (int i = 0; i < MmodeRect.Width; i++)
        {
            if (GetFrameNumber(i) != m_iCurrentFrameIdx)
                continue;
            for (int j = 0; j < MmodeRect.Height; j++)
                mmodeimage[i, j] = imgdata[vectoridx, (int)((long)j * samples / MmodeRect.Height)];
        }
    }

    // the M-mode overlay: the vector over the B image, the time and distance calipers and the time scale over the
    // trace, and the info beside the image
    void DrawMmodeOverlay()
    {
        DrawMmodeVector(gImageGraphics);
        Module1.DrawMmodeTimeCaliper(gImageGraphics, MmodeImgRect, iTimeCaliper1);
        Module1.DrawMmodeTimeCaliper(gImageGraphics, MmodeImgRect, iTimeCaliper2);
        Module1.DrawMmodeDistanceCaliper(gImageGraphics, MmodeImgRect, iDistCaliper1);
        Module1.DrawMmodeDistanceCaliper(gImageGraphics, MmodeImgRect, iDistCaliper2);
        Module1.DrawMmodeTimeScale(MmodeImgRect, GetScanTime());
        Module1.DisplayMmodeInfo(gImageGraphics, ImageRect.Right + 10, ImageRect.Y + 10, iMmodeVctrNum, iMmodeDistance, fMmodeTime);
    }

    // the vector geometry has the image centred in the view, 10 pixels down: the shift to the image's place
    Size MmodeVectorShift()
    {
        return new Size(ImageRect.X + ImageRect.Width / 2 - dsViewSize->iWidth / 2, ImageRect.Y - 10);
    }

    // draws the M-mode vector over the B image and keeps its tip, where the mouse takes it
    void DrawMmodeVector(Graphics graphics)
    {
        Size shift = MmodeVectorShift();
        graphics.TranslateTransform(shift.Width, shift.Height);
        ptVectorTip = Module1.DrawMmodeVector(graphics, fMmodeScaling, iMmodeVctrNum) + shift;
        graphics.ResetTransform();
    }

    /// 
    ///  Mouse member functions
    /// 
    public void SetStartingMouseLocation(Point pt)
    {
        ptMouseStart = pt;
    }

    public bool CheckBoundaries(tagPOINT* pt)
    {
        return pt->x >= ImageRect.Left && pt->x <= ImageRect.Right && pt->y >= ImageRect.Top && pt->y <= ImageRect.Bottom;
    }

    public void ZoomImage(Point pt1, Point pt2)
    {
        // zoom box in view coordinates -> scan converter bitmap coordinates
        double scaleX = (double)SC_IMAGE_WIDTH / ImageRect.Width;
        double scaleY = (double)SC_IMAGE_HEIGHT / ImageRect.Height;
        int x = (int)((Math.Min(pt1.X, pt2.X) - ImageRect.X) * scaleX);
        int y = (int)((Math.Min(pt1.Y, pt2.Y) - ImageRect.Y) * scaleY);
        int height = (int)(Math.Abs(pt2.Y - pt1.Y) * scaleY);

        if (height > 0)
        {
            // keep the aspect ratio of the image
            int width = (int)((double)height * SC_IMAGE_WIDTH / SC_IMAGE_HEIGHT);
            ZoomRect = new Rectangle(x, y, width, height);
            fZoomScale = (float)SC_IMAGE_HEIGHT / height;
            if (fZoomScale > GetMaxZoomScale())
                fZoomScale = GetMaxZoomScale();
            Module1.SetZoomScale(fZoomScale);
            Module1.RemoveAllMeasurements();
        }

        m_bZoomingStarted = false;
        Module1.DisplayStillImage();
    }

    /// 
    ///  Streaming member functions: the image goes to a shared memory block guarded by the mutex
    /// 
    void RenderUltrasoundStreaming(Bitmap bmpOut)
    {
        if (pStreamingView == null)
        {
            InitializeImageStreaming(bmpOut);
        }
        RenderUltrasoundStreaming1(bmpOut);
    }

    void InitializeUSStreaming(int buffersize)
    {
        void* hMapFile = Module1.CreateFileMappingW((void*)(-1), null, 4u, 0u, (uint)buffersize, null);
        pStreamingView = Module1.MapViewOfFile(hMapFile, 0xF001Fu, 0u, 0u, (uint)buffersize);
    }

    void MapBitmapToMemory1(IntPtr ptr)
    {
        Buffer.MemoryCopy((void*)ptr, pStreamingView, Module1.lBufferSize, Module1.lBufferSize);
    }

    private void* pStreamingView;
}
