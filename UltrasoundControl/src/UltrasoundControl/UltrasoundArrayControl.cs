using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Management;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UltrasoundControl
{
    /// <summary>
    /// Summary description for UltrasoundControl.
    /// </summary>
    public partial class UltrasoundArrayControl : System.Windows.Forms.UserControl
    {

        #region UltrasoundArrayControl Events

        // creating custom events for Ultrasound Control
        public delegate void ProbeAttachedEventHandler(object sender, System.EventArgs e);
        public delegate void ProbeDetachedEventHandler(object sender, System.EventArgs e);
        public delegate void PushbuttonPressedEventHandler(object sender, System.EventArgs e);
        public delegate void UpdatedEventHandler(object sender, System.EventArgs e);
        public delegate void CalcUpdatedEventHandler(object sender, string e);
        public delegate void MmodeDisableEventHandler(object sender, System.EventArgs e);
        public delegate void MmodeDisplayInfoEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);

        #endregion

        #region UltrasoundArrayControl Variables
        
        private string sComponentVersion;
        private string sCalculationsMsg;
        private Point ptStartingPoint;
        private bool bMouseDown, bEnableZooming, bZoomingLeftClick;
        private bool bDoubleAperture, bCalculationsStarted;
        private int iProbesAttached, iProbeFrequencyIdx, iProbeVoltage;
        private int iMaxWidth, iMaxHeight;
        private int iProbeIdx;
        private float fZoomScale;
        private byte ucCFMGain;
        private bool bSettingCFMGain;
        private int iDisplayHeight, iDisplayWidth;

        // globals for the device detection code
        ManagementEventWatcher _deviceRemovedWatcher;
        ManagementEventWatcher _deviceArrivedWatcher;

        // global bitmap for the overlay setup
        System.Drawing.Bitmap bmpOverlay;
        Graphics gOverlay;

        // handlers of the Ultrasound Array Control events
        private ProbeAttachedEventHandler probeAttachedHandler;
        private ProbeDetachedEventHandler probeDetachedHandler;
        private PushbuttonPressedEventHandler scanOnButtonPressHandler;
        private UpdatedEventHandler imageUpdatedHandler;
        private CalcUpdatedEventHandler calculationsUpdatedHandler;
        private MmodeDisableEventHandler mmodeStatusUpdatedHandler;
        private MmodeDisplayInfoEventHandler mmodeInfoUpdatedHandler;

        // Variables used to save the gain settings prior to entering or after exiting MMode
        int m_OldNearGainValue;
        int m_OldMidGainValue;
        int m_OldFarGainValue;

        // timers used to poll the probes, the pushbutton, the image and the calculations
        private readonly System.Windows.Forms.Timer timerCheckProbesConnected;
        private readonly System.Windows.Forms.Timer timerCheckProbeButton;
        private readonly System.Windows.Forms.Timer timerImageWasUpdated;
        private readonly System.Windows.Forms.Timer timerPerformingCalculations;

        #endregion

        #region UltrasoundArrayControl Functions
        public UltrasoundArrayControl()
        {
            InitializeComponent();

            // the global objects that Module1's functions work on
            Module1.CreateGlobalProbeManager();
            Module1.CreateMeasurementsGraphics();
            Module1.CreateSharedEnhancement();
            Module1.CreateAutoBladderVolumeInstance();

            // the CFM gain starts at its default
            ucCFMGain = GetDefaultCFMGain();
            sComponentVersion = GetType().Assembly.GetName().Version.ToString();

            // timers used to poll the probes, the pushbutton, the image and the calculations
            components = new System.ComponentModel.Container();
            timerCheckProbesConnected = new System.Windows.Forms.Timer(components);
            timerCheckProbesConnected.Interval = 1000;
            timerCheckProbesConnected.Tick += new EventHandler(ProbesConnected);
            timerCheckProbesConnected.Tick += new EventHandler(ProbesDisconnected);
            timerCheckProbeButton = new System.Windows.Forms.Timer(components);
            timerCheckProbeButton.Interval = 100;
            timerCheckProbeButton.Tick += new EventHandler(PushbuttonPressed);
            timerImageWasUpdated = new System.Windows.Forms.Timer(components);
            timerImageWasUpdated.Interval = 50;
            timerImageWasUpdated.Tick += new EventHandler(ImageRefreshed);
            timerPerformingCalculations = new System.Windows.Forms.Timer(components);
            timerPerformingCalculations.Interval = 100;
            timerPerformingCalculations.Tick += new EventHandler(PerformingCalculations);
        }

        // hands the picture box to the image and starts watching for new images
        private unsafe void SetImageWindow()
        {
            iDisplayWidth = pictureBox1.Width;
            iDisplayHeight = pictureBox1.Height;
            Module1.SetImageHandle((WindowHandle*)pictureBox1.Handle.ToPointer());
            Module1.SetControlsGraphics(pictureBox1.CreateGraphics());
            timerImageWasUpdated.Start();
        }

        // this function initializes the probe image class
        public void InitializeProbeImage()
        {
            Module1.InitializeUSProbeImageClass();
            SetImageWindow();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function initializes all hardware-related information including the scan converter image (initial call)
        public void InitializeUltrasoundControlHardware()
        {
            Module1.InitialCheckForProbeAttached();
            Module1.InitializeUSProbeImageClass();
            SetImageWindow();
            Module1.InitializeImageVariables();
            Module1.InitializeProbeImageVariables();
            Module1.InitializeHardware();
            Module1.SetApplicationInitialized(true);
            timerCheckProbesConnected.Start();
            timerCheckProbeButton.Start();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function starts scanning on the selected probe
        public void StartProbe()
        {
            Module1.StartRunningProbe();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function stops the currently-running probe
        public void StopProbe()
        {
            Module1.StopRunningProbe();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function gets the probe contrast value
        public int GetContrast()
        {
            int index = Module1.GetProbeContrast();
            
            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return index;
        }

        // this function gets the probe intensity value
        public int GetIntensity()
        {
            int index = Module1.GetProbeIntensity();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return index;
        }

        // this function gets the selected probe frequency
        public float GetFrequency(int index)
        {
            float frequency = Module1.GetProbeFrequency(index);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return frequency;
        }

        // this function gets the number of maximum probe frequencies
        public int GetMaxFrequencies()
        {
            return 3;
        }

        // this function gets the minimum depth of the selected probe
        public int GetMinimumDepth(int probeindex)
        {
            int depth = Module1.prbGetProbeMinDepth(probeindex);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return depth;
        }

        // this function gets the maximum depth of the selected probe
        public int GetMaximumDepth(int probeindex)
        {
            int depth = Module1.prbGetProbeMaxDepth(probeindex);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return depth;
        }

        // this function gets the depth increment value of the probe
        public int GetDepthIncrement(int probeindex)
        {
            int resolution = Module1.GetDepthResolution(probeindex);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return resolution;
        }

        // this function toggles the filter enhancement for enhanced image display
        public void SetImageEnhancement([MarshalAs(UnmanagedType.U1)] bool enhance)
        {
            Module1.SetImageFilterEnabled(enhance);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function gets the total number of connected probes
        public int GetNumberOfProbes()
        {
            int numberofprobes = Module1.GetProbesNumber();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return numberofprobes;
        }

        // this function sets the currently selected probe
        public void SelectThisProbe(int index)
        {
            Module1.SelectProbe(index);
            Module1.SetCompound(false);
            Module1.SetDoubler(bDoubleAperture);
            Module1.SetQuad(false);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function plays the currently-loaded cine file
        public void PlayCine([MarshalAs(UnmanagedType.U1)] bool play)
        {
            if (play)
            {
                Module1.StartPlayingCine();
            }
            else
            {
                Module1.StopPlayingCine();
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the current component version
        public string GetComponentVersion()
        {
            return sComponentVersion;
        }

        // this function sets the number of cine frames (only while neither scanning nor playing cine)
        public int SetCineBufferSize(int frames)
        {
            if (!Module1.GetScanRunning() && !Module1.GetCineRunning())
            {
                int setframes = Module1.SetCineBuffer(frames);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return setframes;
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return 0;
        }

        // this function gets the total number of cine frames
        public int GetCineBufferSize()
        {
            int cineframes = Module1.GetCineFrames();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return cineframes;
        }

        // this function gets the index of the current displayed cine frame
        public int GetCineFrameIndex()
        {
            int frameindex = Module1.GetCineFrameNumber();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return frameindex;
        }

        // this function toggles streaming video
        public void SetStreaming([MarshalAs(UnmanagedType.U1)] bool streaming)
        {
            Module1.SetImageStreaming(streaming);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function gets the millimeters-per-pixel scale factor of the scanner
        public float GetMMPerPixel()
        {
            float scale = Module1.GetMMPerPixelScale();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return scale;
        }

        public float ConvertPixelsToCentimeters()
        {
            float scale = Module1.GetMMPerPixelScale() / 10.0f;

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return scale;
        }

        // this function will rotate the image 90-degrees
        public void ImageRotation90(int deg)
        {
            Module1.RotateImage(deg);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        #endregion

        #region UltrasoundArrayControl-CalculationEngines Events
        // this event notifies the calling program when a probe was attached
        public event ProbeAttachedEventHandler ProbeAttached
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                probeAttachedHandler = (ProbeAttachedEventHandler)Delegate.Combine(probeAttachedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                probeAttachedHandler = (ProbeAttachedEventHandler)Delegate.Remove(probeAttachedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_ProbeAttached(object sender, System.EventArgs e)
        {
            ProbeAttachedEventHandler handler = probeAttachedHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        // this event notifies the calling program when a probe was detached
        public event ProbeDetachedEventHandler ProbeDetached
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                probeDetachedHandler = (ProbeDetachedEventHandler)Delegate.Combine(probeDetachedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                probeDetachedHandler = (ProbeDetachedEventHandler)Delegate.Remove(probeDetachedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_ProbeDetached(object sender, System.EventArgs e)
        {
            ProbeDetachedEventHandler handler = probeDetachedHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        // this event notifies the calling program when the probe pushbutton froze the image
        public event PushbuttonPressedEventHandler ScanOnButtonPress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                scanOnButtonPressHandler = (PushbuttonPressedEventHandler)Delegate.Combine(scanOnButtonPressHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                scanOnButtonPressHandler = (PushbuttonPressedEventHandler)Delegate.Remove(scanOnButtonPressHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_ScanOnButtonPress(object sender, System.EventArgs e)
        {
            PushbuttonPressedEventHandler handler = scanOnButtonPressHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        // this event notifies the calling program when a new image is available
        public event UpdatedEventHandler ImageUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                imageUpdatedHandler = (UpdatedEventHandler)Delegate.Combine(imageUpdatedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                imageUpdatedHandler = (UpdatedEventHandler)Delegate.Remove(imageUpdatedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_ImageUpdated(object sender, System.EventArgs e)
        {
            UpdatedEventHandler handler = imageUpdatedHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        // events to allow for the calling program to know when calculation windows need to be updated
        public event CalcUpdatedEventHandler CalculationsUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                calculationsUpdatedHandler = (CalcUpdatedEventHandler)Delegate.Combine(calculationsUpdatedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                calculationsUpdatedHandler = (CalcUpdatedEventHandler)Delegate.Remove(calculationsUpdatedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_CalculationsUpdated(object sender, string e)
        {
            CalcUpdatedEventHandler handler = calculationsUpdatedHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event MmodeDisableEventHandler MmodeStatusUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mmodeStatusUpdatedHandler = (MmodeDisableEventHandler)Delegate.Combine(mmodeStatusUpdatedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mmodeStatusUpdatedHandler = (MmodeDisableEventHandler)Delegate.Remove(mmodeStatusUpdatedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_MmodeStatusUpdated(object sender, System.EventArgs e)
        {
            MmodeDisableEventHandler handler = mmodeStatusUpdatedHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        // this event updates the calling program when M-Mode cursor is moving
        public event MmodeDisplayInfoEventHandler MmodeInfoUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mmodeInfoUpdatedHandler = (MmodeDisplayInfoEventHandler)Delegate.Combine(mmodeInfoUpdatedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mmodeInfoUpdatedHandler = (MmodeDisplayInfoEventHandler)Delegate.Remove(mmodeInfoUpdatedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_MmodeInfoUpdated(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MmodeDisplayInfoEventHandler handler = mmodeInfoUpdatedHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion
        
        #region UltrasoundArrayControl-CalculationEngines Functions
        // this function zooms the image by a specified increment
        public void IncrementZoom(float scale)
        {
            Module1.ZoomImageIncrement(scale);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the current zooming scale
        public float GetZoomingScale()
        {
            float scale = Module1.GetZoomScale();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return scale;
        }

        // this function gets the copy of the current updated image for calculations
        public System.Drawing.Bitmap GetImageBitmap()
        {
            Bitmap bmp = Module1.GetUpdatedImageBitmap();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return bmp;
        }

        // checks if the cine file is currently playing
        public bool IsPlayingCine
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool bPlaying = Module1.GetCineRunning();

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return bPlaying;
            }
        }

        // checks if the probe is currently scanning
        public bool IsScanning
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool bScanning = Module1.GetScanRunning();

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return bScanning;
            }
        }

        // this function returns whether or not the current image is frozen
        public bool IsFrozen
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool bFrozen = false;
                if (!Module1.GetCineRunning() && !Module1.GetScanRunning())
                {
                    bFrozen = true;
                }

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return bFrozen;
            }
        }

        // this function returns the M-Mode vector index
        public int MmodeVectorNumber
        {
            get
            {
                int vector = Module1.GetMmodeVector();

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return vector;
            }
        }

        // this function returns the currently got M-Mode distance
        public int MmodeDistance
        {
            get
            {
                int distance = Module1.GetMmodeDistance();

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
                
                return distance;
            }
        }

        // this function returns the currently got M-Mode time
        public float MmodeTime
        {
            get
            {
                float time = Module1.GetMmodeTime();

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return time;
            }
        }

        // this function refreshes the still image, OEM image, or cine image
        public void RefreshImageDisplay()
        {
            Module1.DisplayStillImage();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function redraws the current image without clearing the 2D Scan Converter
        public void RefreshDisplay1()
        {
            Module1.RefreshDisplay();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function enables zooming on the picturebox during calculations
        public void EnableZooming([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            bEnableZooming = enable;
            Module1.SetZoomingEnabled(enable);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function enables drawing on the picturebox during calculations
        public Graphics GetControlGraphics()
        {
            Graphics g = Module1.GetDisplayGraphics();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return g;
        }

        // this function enables/disables OEM imaging
        public void EnableOEMDisplay([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            Module1.EnableOEMImaging(enable);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function allows for custom drawing on the image (used for custom overlays in calculations)
        public Graphics GetImageGraphics()
        {
            Graphics g = Module1.DrawUSCustomImage();
            
            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return g;
        }

        // we need to draw the image first before we get the image graphics (this function should be done after the first call to DrawUSCustomImage)
        public void DrawImageGraphics()
        {
            Module1.DrawNewImageGraphics();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function draws the cine frame image on the screen based on the cine frame number
        public void SetCineFrameIndex(int framenumber)
        {
            Module1.SetCineFrameNumber(framenumber);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function will set the horizontal image orientation
        public void SetImageHorizontalLeftOrientation([MarshalAs(UnmanagedType.U1)] bool set)
        {
            Module1.SetImgHorizontalLeftOrientation(set);
            Module1.GetScanRunning();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns whether or not the horizontal left orientation is set for current image
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetImageHorizontalLeftOrientation()
        {
            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return Module1.GetImgHorizontalLeftOrientation();
        }

        // this function will set the vertical image orientation
        public void SetImageVerticalUpOrientation([MarshalAs(UnmanagedType.U1)] bool set)
        {
            Module1.SetImgVerticalUpOrientation(set);
            Module1.GetScanRunning();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns whether or not the vertical up orientation is set for current image
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetImageVerticalUpOrientation()
        {
            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return Module1.GetImgVerticalUpOrientation();
        }

        // this function draws the cine frame image on the screen
        public void DrawCineFrameImage(int framenumber)
        {
            Module1.DrawCineFrame(framenumber);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function blanks the displayed image
        public void BlankImage()
        {
            Module1.BlankDisplay();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function allows for the button event on the transducer to freeze the image
        public void PushbuttonImageEnabled([MarshalAs(UnmanagedType.U1)] bool set)
        {
            Module1.SetPushbuttonImageEnabled(set);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the probe ID
        public int GetProbeID(int probeindex)
        {
            int id = Module1.prbGetProbeID(probeindex);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return (int)id;
        }

        // this function returns the current depth of the ultrasound array
        public int GetDepth()
        {
            int depth = Module1.prbGetDepth();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return depth;
        }

        // this function returns the probe library version number
        public string GetProbeLibraryVersion()
        {
            string sVersion = "";
            unsafe
            {
                sbyte* pArr2 = (sbyte*)Module1.NewBuffer(Convert.ToUInt32(33));
                Module1.prbGetProbeDLLVersion(pArr2);
                sVersion = new string(pArr2);
                Module1.DeleteBuffer(pArr2); // free unmanage memory
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return sVersion;
        }

        // this function returns the base library version number
        public string GetBaseLibraryVersion()
        {
            string pVersion;
            unsafe
            {
                sbyte* pArr1 = (sbyte*)Module1.NewBuffer(33);
                Module1.prbGetDLLVersion(pArr1);
                pVersion = new string(pArr1);
                Module1.DeleteBuffer(pArr1); // free unmanage memory
                pVersion = pVersion.Remove(0, 20);
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return pVersion;
        }

        // this function allows for the linear scale to either be enabled/disabled
        public void SetLinearScaleGrid(int grid)
        {
            Module1.SetGrid(grid);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function disables the initialization beep that occurs upon starting a probe
        public void DisableProbeBeep([MarshalAs(UnmanagedType.U1)] bool disable)
        {
            Module1.DisableScanningBeep(disable);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the FPS rate of the ultrasound control
        public int GetFramesPerSecRate()
        {
            int fps = Module1.GetFPSRate();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return fps;
        }

        // this function sets the image filter by name
        public void SetImageFilter(string filtername)
        {
            Module1.SelectAcuImageFilterSet(filtername);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the recording compression ratio
        public void SetCineCompression(short ratio)
        {
            Module1.SetCineCompressionRatio(ratio);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function toggles on or off the doubler aperture mode for super-resolution imaging
        public void EnableDoubler([MarshalAs(UnmanagedType.U1)] bool set)
        {
            bDoubleAperture = set;

            // first, disable scanning send initialization beep, but remember if scanning was already running
            Module1.DisableScanningBeep(true);
            bool scanning = false;
            if (Module1.GetScanRunning())
            {
                scanning = true;
                Module1.StopRunningProbe();
            }

            // set the doubler with the double-aperture flag and invoke the probe re-initialization
            Module1.SetDoubler(bDoubleAperture);
            Module1.SetCurrentDoublerMode(bDoubleAperture);

            // start probe if it was already scanning before new settings
            if (scanning == true)
            {
                Module1.StartRunningProbe();
            }

            // re-enable scanning beep upon initialization
            Module1.DisableScanningBeep(false);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function toggles the CFM mode on or off
        public void TurnCFMmode([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            Module1.DisableScanningBeep(true);
            bool scanning = false;
            if (Module1.GetScanRunning())
            {
                scanning = true;
                Module1.StopRunningProbe();
            }

            if (enable)
            {
                // now disable doubler mode ... re-enable later when switching off CFM mode
                Module1.SetDoubler(false);
                Module1.SetCurrentDoublerMode(false);
            }

            Module1.EnableCFMmode(enable);
            if (enable)
            {
                Module1.prbSetCFMGain(ucCFMGain);
                Module1.SelectPRF(1);
            }
            else
            {
                // re-enable doubler mode, if necessary
                Module1.SetDoubler(bDoubleAperture);
                Module1.SetCurrentDoublerMode(bDoubleAperture);
            }

            if (scanning == true)
            {
                Module1.StartRunningProbe();
            }
            Module1.DisableScanningBeep(false);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the CFM gain value (default is 7)
        public void SetCFMGain(byte gain)
        {
            ucCFMGain = gain;
            Module1.ApplyCFMGain(gain);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // returns the default CFM Gain
        public byte GetDefaultCFMGain()
        {
            return 7;
        }

        // returns the max CFM gain value of the probes
        public byte GetMaxCFMGain()
        {
            byte iMaxCFMGain = (byte)(Module1.prbGetMaxCFMGain() - 1);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return iMaxCFMGain;
        }

        // this function gets the current selected probe index
        public int GetCurrentProbeIndex()
        {
            int index = Module1.GetProbeIndex();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return index;
        }

        // this function gets the near field gain setting
        public int GetNearFieldGain()
        {
            return m_OldNearGainValue;
        }

        // this function gets the mid field gain setting
        public int GetMidFieldGain()
        {
            return m_OldMidGainValue;
        }

        // this function gets the far field gain setting
        public int GetFarFieldGain()
        {
            return m_OldFarGainValue;
        }

        // this function gets the index in the frequency array corresponding to the frequency value
        public int GetFrequencyIndex(float frequency)
        {
            int index = Module1.prbGetProbeFrequencyIndex(frequency);
            
            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return index;
        }

        // this function returns the current probe frequency index
        public int GetFrequencyIndex()
        {
            return Module1.GetProbeFrequencyIndex();
        }

        // this function gets the voltage setting of the system
        public int GetVoltage()
        {
            int voltage = Module1.prbGetHighVoltage();
            
            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return voltage;
        }

        // this function gets the CFM voltage setting of the system
        public int GetCFMVoltage()
        {
            int voltage = Module1.prbGetCFMVoltage();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return voltage;
        }

        // this function gets the CFM gain setting
        public byte GetCFMGain()
        {
            return ucCFMGain;
        }

        // this function sets the centerline on the image
        public void SetImageCenterline([MarshalAs(UnmanagedType.U1)] bool set)
        {
            Module1.SetCenterline(set);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function gets the name of the current image filter
        public string GetImageFilterName()
        {
            string filtername = Module1.GetAcuFilterSetName();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return filtername;
        }

        // this function allows for the scanconverter to be resized (i.e. when going to a 4:3 aspect ratio or 1:1 aspect ratio from an initial 16:9 aspect ratio)
        public void ResizeScanConverter(int width, int height)
        {
            Module1.InitializeScan2D(width, height);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }
        
        // this function sets bitmap region image
        public void SetImageBitmapSize(int xOff, int yOff, int width, int height)
        {
            Module1.SetImgBitmapSize(xOff, yOff, width, height);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the measurement tool type
        public void SetMeasurementsType(string meastype)
        {
            Module1.SetMeasurements(true);
            if (meastype == "POINTER")
            {
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_POINTER);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
            else if (meastype == "DISTANCE")
            {
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_DISTANCE);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
            else if (meastype == "CIRCLE")
            {
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_CIRCLE);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
            else if (meastype == "FREEHAND")
            {
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_FREEHAND);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
            else if (meastype == "SPLINE")
            {
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_SPLINE);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
            else if (meastype == "ANNOTATE")
            {
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_ANNOTATE);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
            else if (meastype == "ANGLE")
            {
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_ANGLE);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
            else
            {
                Module1.SetMeasurements(false);
                Module1.SetMeasurementType(tagMEASUREMENT.MEASUREMENT_NONE);

                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);
            }
        }

        // this function gets the current measurement type
        public string GetMeasurementsType()
        {
            if (Module1.GetMeasurementType() == tagMEASUREMENT.MEASUREMENT_POINTER)
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return "POINTER";
            }
            else if (Module1.GetMeasurementType() == tagMEASUREMENT.MEASUREMENT_DISTANCE)
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return "DISTANCE";
            }
            else if (Module1.GetMeasurementType() == tagMEASUREMENT.MEASUREMENT_CIRCLE)
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return "CIRCLE";
            }
            else if (Module1.GetMeasurementType() == tagMEASUREMENT.MEASUREMENT_FREEHAND)
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return "FREEHAND";
            }
            else if (Module1.GetMeasurementType() == tagMEASUREMENT.MEASUREMENT_SPLINE)
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return "SPLINE";
            }
            else if (Module1.GetMeasurementType() == tagMEASUREMENT.MEASUREMENT_ANNOTATE)
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return "ANNOTATE";
            }
            else if (Module1.GetMeasurementType() == tagMEASUREMENT.MEASUREMENT_ANGLE)
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return "ANGLE";
            }

            return "NOMEASUREMENT";
        }

        // this function sends the character key input for the annotation function
        public void EnterAnnotationString(string key)
        {
            Module1.AnnotationCharInput(key);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function clears all measurement tool drawings on the image
        public void ClearAllMeasurements()
        {
            Module1.RemoveAllMeasurements();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the path of the calculations folder and starts performing calculations
        public void InitializeCalculations(string calcpath)
        {
            Module1.RemoveAllEntities();
            Module1.SetCalculationsFolderPath(calcpath);
            Module1.ClearCalculationsMeasurements();
            Module1.SetPerformingCalculations(true);
            if (Module1.GetCalculationType() == tagCALCULATIONTYPE.CALCULATION_TYPE_BLADDER)
            {
                Module1.SetAutoBladderVolumeReady(true);
            }
            bCalculationsStarted = true;
            timerPerformingCalculations.Start();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function starts calculation engines
        public void StartCalculations()
        {
            Module1.RemoveAllEntities();
            Module1.RedrawDisplay();
            if (Module1.GetCalculationType() == tagCALCULATIONTYPE.CALCULATION_TYPE_BLADDER)
            {
                Module1.SetAutoBladderVolumeReady(true);
            }
            bCalculationsStarted = true;
            timerPerformingCalculations.Start();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function stops any calculations in progress
        public void StopCalculations()
        {
            Module1.CloseCalculations();
            Module1.SetPerformingCalculations(false);
            Module1.ClearCalculationsMeasurements();
            if ((Module1.GetCalculationType() == tagCALCULATIONTYPE.CALCULATION_TYPE_BLADDER ) && (Module1.GetPackageType() != tagPACKAGETYPE.PACKAGE_TYPE_RESEARCH_4DLIVE))
            {
                Module1.SetAutoBladderVolumeReady(false);
            }
            Module1.RemoveAllEntities();
            timerPerformingCalculations.Stop();
            bCalculationsStarted = false;
        }

        // this function sets the calculations type using a string
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetCalculationsType(string sCalcType)
        {
            bool success = Module1.SetCalculationTypeFromString(sCalcType);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return success;
        }

        // this function gets the current calculations type
        public string GetCalculationsType()
        {
            string returnCalc = Module1.GetCalculationTypeFromString();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return returnCalc;
        }

        // this function returns the tick time of the system
        public uint GetSystemTicks()
        {
            uint ticks = Module1.GetTickCount();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return ticks;
        }

        // this function clears all measurements and displays the originally selected image (refreshes the image on the screen)
        public void RefreshSelectedDisplay()
        {
            ClearAllMeasurements();
            Module1.DisplaySelectedImage();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function gets whether or not CFM mode is enabled
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetCFMmode()
        {
            bool enabled = Module1.GetCFM();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return enabled;
        }

        // this function returns the Image color intensity setting value
        public int GetImageFileIntensity()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return -1;
            }
            int intensitylevel = Module1.GetImageIntensity();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return intensitylevel;
        }

        // this function returns the Image contrast setting value
        public int GetImageFileContrast()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return -1;
            }
            int contrastlevel = Module1.GetImageContrast();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return contrastlevel;
        }

        // this function toggles the audio mode for recording
        public void SetAudio([MarshalAs(UnmanagedType.U1)] bool mode)
        {
            Module1.SetAudioMode(mode);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function gets the current state of audio mode
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetAudio()
        {
            bool bAudio = Module1.GetAudioMode();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return bAudio;
        }

        // this function starts recording volume for a specified number of milliseconds
        public int StartVoiceRecording(int dwMilliSeconds)
        {
            uint time = Module1.StartAudioRecording(dwMilliSeconds);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return (int)time;
        }

        // this function stops the voice recording
        public int StopVoiceRecording()
        {
            uint time = Module1.StopAudioRecording();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return (int)time;
        }

        public int PlayRecordingBuffer()
        {
            return 1;
        }

        public int OpenPlayingVoiceRecording()
        {
            Module1.OpenAudioRecordingFileForPlay();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return 1;
        }

        public int CloseVoiceRecording()
        {
            return 1;
        }

        // this function will play the full voice recording
        public int PlayVoiceRecording()
        {
            uint milliseconds = Module1.PlayFullAudioRecordingFile();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return (int)milliseconds;
        }

        // this function pauses the played voice recording
        public int PauseVoiceRecording()
        {
            Module1.PauseAudioWAVFile();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return 1;
        }

        // this function resumes/replays the paused voice recording
        public int ResumeVoiceRecording()
        {
            Module1.ResumeAudioWAVFile();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return 1;
        }

        // this function toggles the M-Mode for  the ultrasound image
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetMmode([MarshalAs(UnmanagedType.U1)] bool mode)
        {
            bool success = true;
            if (!Module1.GetCineRunning() && !Module1.GetScanRunning())
            {
                Module1.SetM_Mode(mode);
                int height = iDisplayHeight;
                if (mode) height /= 2;
                Module1.LayoutImageView(iDisplayWidth, height);
                if (mode)
                {
                    int saveframes = Module1.GetCineFrames();
                    if (saveframes == Module1.SetCineBuffer(saveframes))
                    {
                        success = true;
                    }
                    else success = false;
                }
                Module1.InitializeScan2D();
                Module1.InitializeMmodeImageVariables();
                Module1.InitializeProbeImageVariables();
                if (mode)
                {
                    ClearAllMeasurements();
                    Module1.InitializeMmodeVariables();
                }
                Module1.RebuildScanConverter();
                if (Module1.GetZoomScale() > 1.0f)
                {
                    Module1.ResetZoomImage();
                }
                Module1.RedrawDisplay();

            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return success;
        }

        // this function gets whether or not the MMode function is enabled
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMmode()
        {
            bool mode = Module1.GetM_Mode();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return mode;
        }

        // this function gets whether or not the MMode function is available
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMmodeEnabled()
        {
            bool enabled = Module1.GetMmodeAvailability();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return enabled;
        }

        // this function close the program
        public void CloseComponent()
        {
            Module1.CloseProgram();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        #endregion

        #region UltrasoundArrayControl-CalculationEngines Additional Functions

        // this function sets the customer type (0: default, 1: lorritix, 2: recursion)
        public void SetCustomerType(int customernumber)
        {
            switch (customernumber)
            {
                case 0:
                    Module1.SetCustomer(tagCUSTOMERTYPE.CUSTOMER_DEFAULT);
                    break;
                case 1:
                    Module1.SetCustomer(tagCUSTOMERTYPE.CUSTOMER_LORRITIX);
                    break;
                case 2:
                    Module1.SetCustomer(tagCUSTOMERTYPE.CUSTOMER_RECURSION);
                    break;
                default:
                    Module1.SetCustomer(tagCUSTOMERTYPE.CUSTOMER_DEFAULT);
                    break;
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function saves the cine file for the lorritix customer type
        public void SaveCustomerCineFile()
        {
            if (Module1.GetCustomer() == tagCUSTOMERTYPE.CUSTOMER_LORRITIX)
            {
                Module1.SaveCineForMIDEREN();
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the folder of the image filter ini file
        public void SetImageFilterFolderName(string filename)
        {
            Module1.SetAccuImageFilterIniFolderName(filename);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }
        
        // this function gets the image filter default parameters for the desired filter name
        public List<float> GetDefaultImageFilterParams(string filtername)
        {
            List<float> p = Module1.GetAccuFilterParams(filtername);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return p;
        }

        // this fucntion applies the desired image filter setting with parameter values
        public void ApplyImageFilterSet(List<float> parameters)
        {
            Module1.ApplyAcuImageFilterSet(parameters);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function enables/disables the current image filter
        public void SetImageFilterEnable([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            Module1.SetImageFilterEnabled(enable);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the Image voltage setting value from frozen image file
        public float GetImageFileVoltage()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                // we need to keep the object from getting garbage collected so that event handling is preserved
                GC.KeepAlive(this);

                return -1;
            }
            float voltage = Module1.GetImageVoltage();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
            
            return voltage;
        }

        // this function saves the cine file as an MPEG (specify the file path with the MPEG saving)
        public void SaveCineMPEG(string lpszPathName)
        {
            Module1.SaveCineLoopToMPEG(lpszPathName);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function allows for the CFM scale to be bitmapped to implement non-square aspect-ratio scaling of CFM images displayed later on
        public void SetCFMScaleBitmap(System.Drawing.Bitmap bmp)
        {
            Module1.CFMScaleBitmap(bmp);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function saves the auto bladder calculations for the exam patient
        public void SaveBladderAutoCalculationData()
        {
            Module1.SaveBladderAutoCalculations();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the default application folder path to be used with calculations
        public void SetCalculationsDefaultFolder(string calcpath)
        {
            Module1.SetCalculationsFolderPath(calcpath);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function allows a beep to happen from the control audio instead of the calling-program audio
        public void BeepSignal()
        {
            Module1.MessageBeep(0); // see declaration for types of beeps available

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function allows for differentiating saving files to be saved in the 'Measurements' folder versus the 'CalculationResults' folder
        public void SetInMeasurementsMode([MarshalAs(UnmanagedType.U1)] bool set)
        {
            Module1.InMeasurementsMode(set);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the time recorded from converting the cine file to an mpeg file
        public int GetMPEGConversionTime()
        {
            int time = Module1.GetCineToMPEGConversionTime();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return time;
        }

        // this function gets the current estimated MPEG Conversion time
        public int GetUpdatedMPEGConversionTime()
        {
            int currentTime = Module1.GetCurrentMPEGConversionTime();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return currentTime;
        }

        // this function checks current probe for bad vectors
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TestProbe()
        {
            bool success = Module1.PerformProbeTesting();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return success;
        }

        // this function returns a list of vectors which are 'bad vectors' (so they can be ignored for calculations purposes) when 'testing' the probe
        public ArrayList GetBadVectorsList()
        {
            ArrayList list = Module1.GetBadTransducersList();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return list;
        }

        // this function sets the digital gain value for the control
        public void SetDigitalGainValue(byte gain)
        {
            Module1.SetDigitalGain((sbyte)gain);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function enables/disables trapezoidal imaging
        public void SetTrapezoidal([MarshalAs(UnmanagedType.U1)] bool trapezoidal)
        {
            Module1.SetTrapezoidalAngle(trapezoidal);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the default image filter names
        public List<string> GetDefaultImageFilterNames()
        {
            List<string> names = Module1.GetFilterDefaultNames();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return names;
        }

        // this function returns an image representation of the entire ultrasound control (use to grab entire screen image)
        public System.Drawing.Image GetScreenshotImage()
        {
            Image img = Module1.ScreenshotImage();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return img;
        }

        // this function allows to view a bladder in 2D mode (but doesn't process any calculations) when set to 'true'
        public void SetViewBladderMode([MarshalAs(UnmanagedType.U1)] bool mode)
        {
            Module1.SetAutoBladderVolumeReady(mode);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function resets the calculations indices to start new 3DLive calculation tests
        public void ResetCalculationsIndices()
        {
            Module1.ResetCalcIdx();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the speckle reduction filter in combination with the image filter setting
        public void SetSRFilter([MarshalAs(UnmanagedType.U1)] bool SRfilter)
        {
            Module1.SetSpeckleReductionFilter(SRfilter);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        #endregion

        #region UltrasoundArrayControl Timer Handlers

        private void mouseClick(object sender, EventArgs e)
        {
            // intentionally left empty
        }

        // checks whether a new probe was attached
        private void ProbesConnected(object sender, System.EventArgs e)
        {
            if (Module1.GetApplicationInitialized() && !Module1.GetScanRunning() && !Module1.GetCineRunning() && iProbesAttached < Module1.CheckProbeAttached())
            {
                iProbesAttached = Module1.CheckProbeAttached();
                raise_ProbeAttached(this, e);
            }
        }

        // checks whether a probe was detached
        private void ProbesDisconnected(object sender, System.EventArgs e)
        {
            if (Module1.GetApplicationInitialized() && !Module1.GetScanRunning() && !Module1.GetCineRunning() && iProbesAttached > Module1.CheckProbeAttached())
            {
                iProbesAttached = Module1.CheckProbeAttached();
                raise_ProbeDetached(this, e);
            }
        }

        // freezes the probe when its pushbutton was pressed
        private void PushbuttonPressed(object sender, System.EventArgs e)
        {
            if (Module1.prbProbeButtonPressed() && Module1.GetPushbuttonImageEnabled())
            {
                Module1.FreezeProbe(tagFREEZETYPE.FREEZE_NORMAL);
                raise_ScanOnButtonPress(this, e);
            }
        }

        // notifies the calling program about new images and M-Mode quality changes
        private void ImageRefreshed(object sender, System.EventArgs e)
        {
            if (Module1.GetNewImageUpdated())
            {
                raise_ImageUpdated(this, e);
                Module1.SetNewImageUpdated(false);
            }
            if (Module1.GetM_Mode() && Module1.GetScanRunning() && !Module1.GetMmodeQuality() && Module1.GetMmodeQualityMsg())
            {
                Module1.SetMmodeQualityMsg(false);
                raise_MmodeStatusUpdated(this, e);
            }
        }

        // processes the calculations and notifies the calling program when the result message changes
        private void PerformingCalculations(object sender, System.EventArgs e)
        {
            if (bCalculationsStarted)
            {
                string sMsg = Module1.ProcessCalculations();
                if (sCalculationsMsg != sMsg)
                {
                    sCalculationsMsg = sMsg;
                    raise_CalculationsUpdated(this, sMsg);
                    if (!Module1.GetPerformingCalculations())
                    {
                        timerPerformingCalculations.Stop();
                    }
                }
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        private void TestImageRefreshed(object sender, System.Drawing.Bitmap e)
        {
            if (Module1.GetNewImageUpdated())
            {
                Module1.SetNewImageUpdated(false);
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        #endregion

        #region UltrasoundArrayControl Component Designer generated code

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            // intentionally left empty
        }

        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            // intentionally left empty
        }

        private void pictureBox1_DoubleClick(object sender, EventArgs e)
        {
            if (bEnableZooming)
            {
                Module1.ResetZoomImage(); // reset zoom to be zero
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            // left-mouse controller
            bMouseDown = true;
            ptStartingPoint.X = e.X;
            ptStartingPoint.Y = e.Y;
            Module1.ButtonMouseDown(ptStartingPoint);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            Point clientPoint = new Point();
            clientPoint.X = e.X; clientPoint.Y = e.Y;
            Module1.ButtonMouseMove(clientPoint);

            // update the calling program with new mmode information in real-time
            if ((bMouseDown) && (GetMmode()))
            {
                raise_MmodeInfoUpdated(this, e);
            }
        }

        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // left-mouse controller
            bMouseDown = false;

            Point clientPoint = new Point();
            clientPoint.X = e.X; clientPoint.Y = e.Y;
            Module1.ButtonMouseUp(clientPoint);

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        private void UltrasoundControl_Resize(object sender, System.EventArgs e)
        {
            pictureBox1.Size = this.Size; // now have the image always the size of the ultrasound control
            iDisplayWidth = pictureBox1.Width;
            iDisplayHeight = pictureBox1.Height;

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        private Image GetThisControlImage()
        {
            Image img = pictureBox1.Image;

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);

            return img;
        }

        #endregion
    }
} 
