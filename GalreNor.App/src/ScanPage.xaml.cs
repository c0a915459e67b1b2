/*
 * Hosts the imaging control and turns the user's start, freeze, save, cine and colour-flow actions
 * into calls on it. It then reports each change through its events so the other screens can
 * follow. Starting goes through ProbeStartStop: it stops any cine playback, puts the scanning
 * settings back, hides the M-mode readout, starts the probe and disables the cine button.
 * Freezing, whether through ProbeStartStop or the probe's own button, ends in ScanStopped, which
 * enables cine. In Loaded the page subscribes to the patient and review screens, whose events fill
 * its text boxes and its cine button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreNor.App
{
    /// <summary>
    /// The scan page: it shows the imaging control, starts and freezes scanning, saves the shown
    /// image to the review strip, plays the cine buffer and turns colour-flow mode on and off, and
    /// tells the other screens about each of these through its events.
    /// </summary>
    public partial class ScanPage : UserControl
    {
        /// <summary>
        /// Signatures for the events below: no argument, a filter name, the colour-flow state, and
        /// start (true) or stop (false).
        /// </summary>
        public delegate void ProbeActionHandler();
        public delegate void FilterSettingHandler(string name);
        public delegate void CFMModeHandler(bool enabled);
        public delegate void ScanStateHandler(bool start);

        /// <summary>
        /// Raised by the save-image button; the page adds nothing to the strip itself and leaves
        /// that to whatever listens.
        /// </summary>
        public event ProbeActionHandler OnAddNewThumbnailImageEvent;
        /// <summary>
        /// Raised with true after the probe starts and with false once scanning has frozen,
        /// whichever path froze it.
        /// </summary>
        public event ScanStateHandler OnStartStopScanEvent;
        /// <summary>
        /// Raised when cine playback starts or stops, including the stop that restarting the scan
        /// forces.
        /// </summary>
        public event ScanStateHandler OnStartStopCineEvent;
        public event ProbeActionHandler OnUpdateAnySettingEvent;
        public event FilterSettingHandler OnUpdateImageFilterEvent;
        /// <summary>
        /// Raised when scanning restarts after the advanced screen has left scanning mode, so the
        /// scanning settings can go back on the probe.
        /// </summary>
        public event ProbeActionHandler OnUpdateScanSettingsEvent;
        /// <summary>
        /// Raised whenever the control reports a probe attached or detached.
        /// </summary>
        public event ProbeActionHandler OnUpdateControlsSettingsEvent;
        public event CFMModeHandler OnUpdateCFMModeEvent;

        // true while there are frames to play: after a scan was frozen or a cine file was loaded
        public bool bCineButtonActive = false;

        /// <summary>
        /// Must be built after the main window has created the imaging control, since the page
        /// hosts that control and hooks its events here.
        /// </summary>
        public ScanPage()
        {
            InitializeComponent();
            DataDispatcher.ScanPageHandle = this;

            ImagingHost.Child = ImagingControl.ImagingHandle;
            // The probe's button freezes the image inside the control itself, so only the page's
            // state and its listeners are updated here.
            ImagingControl.ImagingHandle.ScanOnButtonPress += (sender, e) => ScanStopped();
            // Each M-mode update from the control shows the readout with the new distance and
            // time.
            ImagingControl.ImagingHandle.MmodeInfoUpdated += (sender, e) => MmodeInfoDisplay(true);
            ImagingControl.ImagingHandle.ProbeAttached += (sender, e) => UpdateControlsSettingsEvent();
            ImagingControl.ImagingHandle.ProbeDetached += (sender, e) => UpdateControlsSettingsEvent();
        }

        /// <summary>
        /// Subscribes once the page has loaded. A screen that has not registered its handle is
        /// skipped, and the displays it would fill stay as they are.
        /// </summary>
        private void ScanPage1_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataDispatcher.PatientInformationControlHandle != null)
            {
                DataDispatcher.PatientInformationControlHandle.OnDisplayPatientInfo += HandleDisplayPatientInfo;
                // the patient a customer's program handed over (MIDEREN) is shown from the start
                HandleDisplayPatientInfo(DataDispatcher.PatientInformationControlHandle.sPatientDisplayData);
            }
            if (DataDispatcher.ReviewExamControlHandle != null)
            {
                DataDispatcher.ReviewExamControlHandle.OnUpdateDisplayProbeNameEvent += HandleDisplayProbeName;
                DataDispatcher.ReviewExamControlHandle.OnUpdateDisplayDepthEvent += HandleDisplayDepth;
                DataDispatcher.ReviewExamControlHandle.OnUpdateDisplayFrequencyEvent += HandleDisplayFrequency;
                DataDispatcher.ReviewExamControlHandle.OnUpdateCineBufferLoadedEvent += HandleCineBufferLoaded;
            }
        }

        /// <summary>
        /// Starts scanning on the selected probe, or freezes it when it is scanning. Scanning after
        /// a reviewed image or cine first puts the scanning settings back on the probe.
        /// </summary>
        public void ProbeStartStop(string key)
        {
            // While scanning, the probe is stopped and the page runs the same freeze steps as for
            // the probe's own button.
            if (ImagingControl.ImagingHandle.IsScanning)
            {
                ImagingControl.ImagingHandle.StopProbe();
                ScanStopped();
            }
            else if (ImagingControl.ImagingHandle.GetCurrentProbeName().Length > 0)
            {
                // Playback and live scanning don't run together, so a playing cine is stopped and
                // its listeners are told first.
                if (ImagingControl.ImagingHandle.IsPlayingCine)
                {
                    ImagingControl.ImagingHandle.PlayCine(false);
                    UpdateStartStopCineEvent(false);
                }
                if (DataDispatcher.AdvancedScanControlHandle != null && !DataDispatcher.AdvancedScanControlHandle.bScanningMode)
                {
                    // The flag is set before the event so that listeners already see scanning mode
                    // when they apply the settings.
                    DataDispatcher.AdvancedScanControlHandle.bScanningMode = true;
                    UpdateScanSettingsEvent();
                }
                // The M-mode readout belongs to the frozen image, so it is hidden before live
                // frames arrive.
                MmodeInfoDisplay(false);
                ImagingControl.ImagingHandle.StartProbe();
                // Live scanning leaves nothing to play until the next freeze, so the cine button
                // is turned off.
                bCineButtonActive = false;
                ScanButtonCine.IsEnabled = false;
                UpdateStartStopScanEvent(true);
            }
        }

        /// <summary>
        /// Shows or hides the M-mode distance and time of the shown image.
        /// </summary>
        public void MmodeInfoDisplay(bool show)
        {
            // Collapsed rather than Hidden, so the readout takes no layout space while it is off.
            ScanMmodeInfo.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (show)
            {
                // The values are joined as the control formats them; no units are added.
                ScanMmodeInfo.Text = "M-mode distance " + ImagingControl.ImagingHandle.MmodeDistance +
                                     "  time " + ImagingControl.ImagingHandle.MmodeTime;
            }
        }

        /// <summary>
        /// Common end of every freeze: the frames can now be played, so cine is offered and
        /// listeners receive false.
        /// </summary>
        private void ScanStopped()
        {
            bCineButtonActive = true;
            ScanButtonCine.IsEnabled = true;
            UpdateStartStopScanEvent(false);
        }

        private void ScanButtonStartStop_Click(object sender, RoutedEventArgs e)
        {
            ProbeStartStop(" ");
        }

        private void ScanButtonSaveImage_Click(object sender, RoutedEventArgs e)
        {
            UpdateAddNewThumbnailImageEvent();
        }

        /// <summary>
        /// Cine plays only while frozen, and a click toggles it. For example, frozen and idle gives
        /// play = true, and a second click gives false.
        /// </summary>
        private void ScanButtonCine_Click(object sender, RoutedEventArgs e)
        {
            if (!ImagingControl.ImagingHandle.IsScanning)
            {
                bool play = !ImagingControl.ImagingHandle.IsPlayingCine;
                ImagingControl.ImagingHandle.PlayCine(play);
                UpdateStartStopCineEvent(play);
            }
        }

        private void ScanButtonCFM_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; anything but true, including null, turns colour flow off.
            bool enable = ScanButtonCFM.IsChecked == true;
            ImagingControl.ImagingHandle.TurnCFMmode(enable);
            UpdateCFMModeEvent(enable);
            // no image filter in CF mode; the scanning filter comes back when it is turned off
            UpdateImageFilterEvent(enable ? "0" : DataDispatcher.sScanningImageFilter);
            // Raised last, once the mode and the filter have changed.
            UpdateAnySettingEvent();
        }

        /// <summary>
        /// Space anywhere in the page starts or freezes scanning; marking the key handled in the
        /// preview pass keeps it from also reaching the focused control.
        /// </summary>
        private void ScanPage1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                ProbeStartStop(" ");
            }
        }

        /// <summary>
        /// Takes the text exactly as the patient screen formatted it.
        /// </summary>
        private void HandleDisplayPatientInfo(string patientinfo)
        {
            ScanPatientInfo.Text = patientinfo;
        }

        private void HandleDisplayProbeName(string probename)
        {
            ScanProbeName.Text = probename;
        }

        private void HandleDisplayDepth(string depth)
        {
            // Depth arrives as text and only gets the unit appended, e.g. "4.5" shows as "4.5 cm".
            ScanDepth.Text = depth + " cm";
        }

        private void HandleDisplayFrequency(string frequency)
        {
            ScanFrequency.Text = frequency + " MHz";
        }

        /// <summary>
        /// A loaded cine file enables the cine button even without a frozen scan.
        /// </summary>
        private void HandleCineBufferLoaded(bool loaded)
        {
            ScanButtonCine.IsEnabled = loaded;
        }

        /// <summary>
        /// Each raiser below calls its event only when something has subscribed, so a page with no
        /// listeners raises nothing and does not throw.
        /// </summary>
        protected void UpdateAddNewThumbnailImageEvent()
        {
            if (OnAddNewThumbnailImageEvent != null)
                OnAddNewThumbnailImageEvent();
        }

        protected void UpdateStartStopScanEvent(bool start)
        {
            if (OnStartStopScanEvent != null)
                OnStartStopScanEvent(start);
        }

        protected void UpdateStartStopCineEvent(bool start)
        {
            if (OnStartStopCineEvent != null)
                OnStartStopCineEvent(start);
        }

        protected void UpdateAnySettingEvent()
        {
            if (OnUpdateAnySettingEvent != null)
                OnUpdateAnySettingEvent();
        }

        protected void UpdateImageFilterEvent(string name)
        {
            if (OnUpdateImageFilterEvent != null)
                OnUpdateImageFilterEvent(name);
        }

        protected void UpdateScanSettingsEvent()
        {
            if (OnUpdateScanSettingsEvent != null)
                OnUpdateScanSettingsEvent();
        }

        protected void UpdateControlsSettingsEvent()
        {
            if (OnUpdateControlsSettingsEvent != null)
                OnUpdateControlsSettingsEvent();
        }

        protected void UpdateCFMModeEvent(bool enabled)
        {
            if (OnUpdateCFMModeEvent != null)
                OnUpdateCFMModeEvent(enabled);
        }
    }
}
