/*
 * Provides the advanced imaging panel of the scan screen: sliders for brightness, contrast, near,
 * mid and far gain, CFM gain and power, two image filter buttons, and the preset reset button. The
 * constructor registers the control in DataDispatcher, subscribes to the probe selection, scan
 * page and review exam controls when they exist, and reads the user settings file. Changes flow
 * two ways. When the user moves a slider, the new value is stored in DataDispatcher, applied
 * through ImagingControl.ImagingHandle and announced through this control's events. When another
 * control pushes a value in, the matching Handle*Change method sets the slider with
 * bControlClicked cleared, so the slider handler does not echo it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace GalreNor.App
{
    /// <summary>
    /// Interaction logic for AdvancedScanControl.xaml
    /// </summary>
    public partial class AdvancedScanControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Mirror the two filter buttons; every handler that sets them keeps at most one of the
        /// pair true, starting from both false.
        /// </summary>
        bool bSoftTissueFilter = false;
        bool bEnhancedImage = false;
        /// <summary>
        /// Cleared by the Handle*Change methods while they set a slider from outside, so the slider
        /// ValueChanged handlers skip writing to DataDispatcher, the hardware and the events during
        /// that set.
        /// </summary>
        bool bControlClicked = true;
        /// <summary>
        /// The filter last applied through HandleImageFilterChange. The button click handlers
        /// compare their new filter against it to decide whether the preset header is greyed and a
        /// change is announced.
        /// </summary>
        string sPresetImageFilter = "2";
        public bool bScanningMode = true;
        /// <summary>
        /// Re-entrancy guard for AdvancedSliderCFMGain_ValueChanged. A ValueChanged raised while
        /// the handler is already running is ignored.
        /// </summary>
        private bool bSettingCFMGain = false;

        /// <summary>
        /// Holds the header's original foreground, captured in the Loaded handler, so
        /// SetPresetNameEnabled(true) can undo the grey brush.
        /// </summary>
        private System.Windows.Media.Brush brushText = null;
        /// <summary>
        /// Read in the constructor and re-read before every filter write, so only
        /// UserPrefImageFilter is changed by this control.
        /// </summary>
        private DataPersistance.UserSettingsFile userSettingsFile;

        /// <summary>
        /// Brightness is raised only from the brightness slider. Depth and frequency are raised
        /// only from HandleScanningSettingsChange, and only when they differ from the hardware.
        /// Any-setting is raised by slider and filter changes. Activate-preset is raised by the
        /// reset button.
        /// </summary>
        public event ProbeAdvSettingNumHandler OnUpdateBrightnessEvent;
        public event ProbeAdvSettingNumHandler OnUpdateDepthEvent;
        public event ProbeAdvSettingNumHandler OnUpdateFrequencyEvent;
        public event ProbeAdvAnySettingChangedHandler OnUpdateAnySettingEvent;
        public event ProbeAdvSettingStringHandler OnUpdateActivatePresetEvent;

        public delegate void ProbeAdvSettingNumHandler(int num);
        public delegate void ProbeAdvAnySettingChangedHandler();
        public delegate void ProbeAdvSettingStringHandler(string name);

        /// <summary>
        /// The order matters here. The shared ProbeInitialized flag is cleared before any slider
        /// range is set, so a ValueChanged raised by range coercion does not reach the hardware.
        /// </summary>
        public AdvancedScanControl()
        {
            this.InitializeComponent();

            // Shared flag checked by every handler in this control. While it is false, slider
            // changes and incoming values are not applied to the probe.
            ImagingControl.ProbeInitialized = false;

            // The Update*Event helpers raise events through this handle, so subscribers of the
            // most recently constructed instance receive them.
            DataDispatcher.AdvancedScanControlHandle = this;

            AdvancedSliderBrightness.Minimum = -10;
            AdvancedSliderBrightness.Maximum = 10;
            AdvancedSliderBrightness.TickFrequency = 1;
            AdvancedSliderBrightness.IsSnapToTickEnabled = true;
            AdvancedSliderBrightness.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            AdvancedSliderBrightness.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

            AdvancedSliderContrast.Minimum = -10;
            AdvancedSliderContrast.Maximum = 10;
            AdvancedSliderContrast.TickFrequency = 1;
            AdvancedSliderContrast.IsSnapToTickEnabled = true;
            AdvancedSliderContrast.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            AdvancedSliderContrast.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

            AdvancedSliderNearGain.Minimum = 0;
            AdvancedSliderNearGain.Maximum = 50;
            AdvancedSliderNearGain.TickFrequency = 1;
            AdvancedSliderNearGain.IsSnapToTickEnabled = true;
            AdvancedSliderNearGain.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            AdvancedSliderNearGain.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

            AdvancedSliderMidGain.Minimum = 0;
            AdvancedSliderMidGain.Maximum = 50;
            AdvancedSliderMidGain.TickFrequency = 1;
            AdvancedSliderMidGain.IsSnapToTickEnabled = true;
            AdvancedSliderMidGain.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            AdvancedSliderMidGain.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

            AdvancedSliderFarGain.Minimum = 0;
            AdvancedSliderFarGain.Maximum = 50;
            AdvancedSliderFarGain.TickFrequency = 1;
            AdvancedSliderFarGain.IsSnapToTickEnabled = true;
            AdvancedSliderFarGain.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            AdvancedSliderFarGain.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

            // Minimum 1 coerces the default Value of 0 up to 1 and raises ValueChanged, which the
            // cleared ProbeInitialized flag ignores. The maximum comes from the imaging layer, not
            // a fixed number.
            AdvancedSliderCFMGain.Minimum = 1;
            AdvancedSliderCFMGain.Maximum = ImagingControl.ImagingHandle.GetMaxCFMGain();
            AdvancedSliderCFMGain.TickFrequency = 1;
            AdvancedSliderCFMGain.IsSnapToTickEnabled = true;
            AdvancedSliderCFMGain.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            AdvancedSliderCFMGain.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

            AdvancedSliderPower.Minimum = 0;
            AdvancedSliderPower.Maximum = 10;
            AdvancedSliderPower.TickFrequency = 1;
            AdvancedSliderPower.IsSnapToTickEnabled = true;
            AdvancedSliderPower.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            AdvancedSliderPower.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

            // Subscribes only to publishers that already exist at construction time. A publisher
            // created later is not wired by this constructor.
            if (DataDispatcher.ProbeSelectionControlHandle != null)
            {
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateBrightnessEvent += new ProbeSelectionControl.ProbeSettingHandler(this.HandleBrightnessChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateContrastEvent += new ProbeSelectionControl.ProbeSettingHandler(this.HandleContrastChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateNearGainEvent += new ProbeSelectionControl.ProbeSettingHandler(this.HandleNearGainChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateMidGainEvent += new ProbeSelectionControl.ProbeSettingHandler(this.HandleMidGainChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateFarGainEvent += new ProbeSelectionControl.ProbeSettingHandler(this.HandleFarGainChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateVoltageEvent += new ProbeSelectionControl.ProbeSettingHandler(this.HandlePowerChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateImageFilterEvent += new ProbeSelectionControl.PresetSelectedHandler(this.HandleImageFilterChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateCFMGainEvent += new ProbeSelectionControl.ProbeSettingHandler(this.HandleCFMGainChange);
                DataDispatcher.ProbeSelectionControlHandle.OnUpdatePresetNameEvent += new ProbeSelectionControl.PresetSelectedHandler(this.HandleAddNewPresetName);
            }
            // The scan page pushes whole settings sets, probe and control state, and CFM mode on
            // or off into this control.
            if (DataDispatcher.ScanPageHandle != null)
            {
                DataDispatcher.ScanPageHandle.OnUpdateImageFilterEvent += new ScanPage.FilterSettingHandler(this.HandleImageFilterChange);
                DataDispatcher.ScanPageHandle.OnUpdateScanSettingsEvent += new ScanPage.ProbeActionHandler(this.HandleScanningSettingsChange);
                DataDispatcher.ScanPageHandle.OnUpdateControlsSettingsEvent += new ScanPage.ProbeActionHandler(this.HandleControlsSettingsChange);
                DataDispatcher.ScanPageHandle.OnUpdateCFMModeEvent += new ScanPage.CFMModeHandler(this.HandleCFMMode);
            }
            // Only the brightness, contrast and three gain values are pushed from exam review;
            // power, CFM gain and filter are not.
            if (DataDispatcher.ReviewExamControlHandle != null)
            {
                DataDispatcher.ReviewExamControlHandle.OnUpdateBrightnessEvent += new ReviewExamThumbnailControl.ControlsReviewSettingHandler(this.HandleBrightnessChange);
                DataDispatcher.ReviewExamControlHandle.OnUpdateContrastEvent += new ReviewExamThumbnailControl.ControlsReviewSettingHandler(this.HandleContrastChange);
                DataDispatcher.ReviewExamControlHandle.OnUpdateNearGainEvent += new ReviewExamThumbnailControl.ControlsReviewSettingHandler(this.HandleNearGainChange);
                DataDispatcher.ReviewExamControlHandle.OnUpdateMidGainEvent += new ReviewExamThumbnailControl.ControlsReviewSettingHandler(this.HandleMidGainChange);
                DataDispatcher.ReviewExamControlHandle.OnUpdateFarGainEvent += new ReviewExamThumbnailControl.ControlsReviewSettingHandler(this.HandleFarGainChange);
            }

            //////////////////// Persisted user settings //////////////////////
            userSettingsFile = new DataPersistance.UserSettingsFile();
            // Loads the persisted preferences once here; each filter click reads the file again
            // before writing it.
            userSettingsFile.ReadUserSettingsIniFile();
            ////////////////////////////////////////////////////////////////////////

            // Hide/show controls based on custom interface:
            AdvancedSliderBrightness.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().GainSliderVisibility;
            AdvancedSliderContrast.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().ContrastSliderVisibility;
            AdvancedSliderNearGain.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().NearGainSliderVisibility;
            AdvancedSliderMidGain.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().MidGainSliderVisibility;
            AdvancedSliderFarGain.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().FarGainSliderVisibility;
            AdvancedSliderCFMGain.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().CFMGainSliderVisibility;
            AdvancedSliderPower.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().PowerSliderVisibility;

            AdvancedButtonSoftTissue.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().Filter1ButtonVisibility;
            AdvancedButtonEdgeEnhance.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().Filter2ButtonVisibility;
            AdvancedButtonSave.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().SavePresetButtonVisibility;
            AdvancedButtonReset.Visibility = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().ResetPresetButtonVisibility;

            // PreviewKeyDown tunnels from the root, so Space toggles probing even when a slider
            // inside this control has keyboard focus.
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler((sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Space)
                {
                    DataDispatcher.ScanPageHandle.ProbeStartStop(" ");
                }
            });
            ImagingControl.ImagingHandle.SetCFMVoltage((int) Convert.ToByte(10)); // prevent hardware from leaving bad starting value
            // Hides the CFM gain slider, label and icon regardless of the custom interface
            // visibility set above. They are shown again only by HandleCFMMode(true).
            SetCFMGainControlVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// Fills the sliders from the current hardware values and applies the hardware's current
        /// filter name to the buttons. With no probe name, the preset buttons, power and CFM gain
        /// stay disabled.
        /// </summary>
        private void AdvancedScanControl1_Loaded(object sender, RoutedEventArgs e)
        {
            SelectedPresetHeader.Text = DataDispatcher.ProbeSelectionControlHandle.sCurrentPresetName;
            // Kept before anything can grey the header, so SetPresetNameEnabled(true) restores
            // this brush.
            brushText = SelectedPresetHeader.Foreground;
            string sCurProbeName = ImagingControl.ImagingHandle.GetCurrentProbeName();

            if (ImagingControl.ImagingHandle != null)
            {
                AdvancedSliderBrightness.Value = ImagingControl.ImagingHandle.GetIntensity();
                AdvancedSliderContrast.Value = ImagingControl.ImagingHandle.GetContrast();
                AdvancedSliderNearGain.Value = ImagingControl.ImagingHandle.GetNearFieldGain();
                AdvancedSliderMidGain.Value = ImagingControl.ImagingHandle.GetMidFieldGain();
                AdvancedSliderFarGain.Value = ImagingControl.ImagingHandle.GetFarFieldGain();
                AdvancedSliderCFMGain.Value = ImagingControl.ImagingHandle.GetCFMGain();
                AdvancedSliderPower.Value = ImagingControl.ImagingHandle.GetVoltage();

                string sImageFilter = ImagingControl.ImagingHandle.GetImageFilterName();
                this.HandleImageFilterChange(sImageFilter);

                sCurProbeName = ImagingControl.ImagingHandle.GetCurrentProbeName();
                // An empty probe name is treated as no probe selected, so the preset buttons and
                // the hardware-specific sliders cannot be used.
                if (sCurProbeName.Length == 0)
                {
                    AdvancedButtonReset.IsEnabled = false;
                    AdvancedButtonSave.IsEnabled = false;
                    AdvancedSliderPower.IsEnabled = false;
                    AdvancedSliderCFMGain.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Restores a saved scanning state from the DataDispatcher fields that the slider handlers
        /// write. The hardware is set first, then the sliders.
        /// </summary>
        private void HandleScanningSettingsChange()
        {
            ImagingControl.ImagingHandle.SetIntensity(DataDispatcher.iScanningIntensity);
            ImagingControl.ImagingHandle.SetContrast(DataDispatcher.iScanningContrast);
            ImagingControl.ImagingHandle.SetNearFieldGain(DataDispatcher.iScanningNearGain);
            ImagingControl.ImagingHandle.SetMidFieldGain(DataDispatcher.iScanningMidGain);
            ImagingControl.ImagingHandle.SetFarFieldGain(DataDispatcher.iScanningFarGain);
            ImagingControl.ImagingHandle.SetVoltage(DataDispatcher.byScanningVoltage);
            ImagingControl.ImagingHandle.SetCFMGain(DataDispatcher.byScanningCFMGain);

            // bControlClicked stays true here, so any slider whose value actually changes also
            // runs its ValueChanged handler. That writes the same value again and raises the
            // change events.
            AdvancedSliderBrightness.Value = DataDispatcher.iScanningIntensity;
            AdvancedSliderContrast.Value = DataDispatcher.iScanningContrast;
            AdvancedSliderNearGain.Value = DataDispatcher.iScanningNearGain;
            AdvancedSliderMidGain.Value = DataDispatcher.iScanningMidGain;
            AdvancedSliderFarGain.Value = DataDispatcher.iScanningFarGain;
            AdvancedSliderPower.Value = DataDispatcher.byScanningVoltage;
            AdvancedSliderCFMGain.Value = DataDispatcher.byScanningCFMGain;
            
            // Depth and frequency are forwarded only on a real difference. For example, a stored
            // depth of 8 against a hardware depth of 8 raises no event.
            if (DataDispatcher.iScanningDepth != ImagingControl.ImagingHandle.GetDepth())
            {
                this.UpdateDepthEvent(DataDispatcher.iScanningDepth);
            }
            this.HandleImageFilterChange(DataDispatcher.sScanningImageFilter);
            if (DataDispatcher.iScanningFreqIndex != ImagingControl.ImagingHandle.GetFrequencyIndex())
            {
                this.UpdateFrequencyEvent(DataDispatcher.iScanningFreqIndex);
            }
        }

        /// <summary>
        /// Re-evaluates the enabled state of the preset buttons and the power and CFM sliders after
        /// the probe or interface changes. With a probe selected, the custom interface flags decide
        /// each one.
        /// </summary>
        private void HandleControlsSettingsChange()
        {
            string sCurProbeName = ImagingControl.ImagingHandle.GetCurrentProbeName();
            if (sCurProbeName.Length == 0)
            {
                AdvancedButtonReset.IsEnabled = false;
                AdvancedButtonSave.IsEnabled = false;
                AdvancedSliderPower.IsEnabled = false;
                AdvancedSliderCFMGain.IsEnabled = false;
            }
            else
            {
                AdvancedSliderCFMGain.IsEnabled = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().CFMGainSlider;
                AdvancedSliderPower.IsEnabled = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().PowerSlider;
                AdvancedButtonSave.IsEnabled = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().SavePresetButton;
                AdvancedButtonReset.IsEnabled = ImagingControl.CustomInterfaceHandle.GetAdvControlsItems().ResetPresetButton;
            }
        }

        /// <summary>
        /// Applies a brightness pushed from another control. The slider is set with bControlClicked
        /// false so its ValueChanged handler does not re-send the value or raise
        /// UpdateBrightnessEvent back to the sender. The hardware is then set directly.
        /// </summary>
        public void HandleBrightnessChange(int brightness)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                // Contrast, the three gains and power below follow the same clear, set, restore
                // pattern.
                bControlClicked = false;
                if (AdvancedSliderBrightness.Value != brightness)
                {
                    AdvancedSliderBrightness.Value = brightness;
                }
                bControlClicked = true;
                ImagingControl.ImagingHandle.SetIntensity(brightness);
            }
        }

        /// <summary>
        /// Only the header text changes; its colour, grey or not, is left as it is.
        /// </summary>
        public void HandleAddNewPresetName(string presetname)
        {
            SelectedPresetHeader.Text = presetname;
        }

        public void HandleContrastChange(int contrast)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                bControlClicked = false;
                if (AdvancedSliderContrast.Value != contrast)
                {
                    AdvancedSliderContrast.Value = contrast;
                }
                bControlClicked = true;
                ImagingControl.ImagingHandle.SetContrast(contrast);
            }
        }

        public void HandleNearGainChange(int gain)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                bControlClicked = false;
                if (AdvancedSliderNearGain.Value != gain)
                {
                    AdvancedSliderNearGain.Value = gain;
                }
                bControlClicked = true;
                ImagingControl.ImagingHandle.SetNearFieldGain(gain);
            }
        }

        public void HandleMidGainChange(int gain)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                bControlClicked = false;
                if (AdvancedSliderMidGain.Value != gain)
                {
                    AdvancedSliderMidGain.Value = gain;
                }
                bControlClicked = true;
                ImagingControl.ImagingHandle.SetMidFieldGain(gain);
            }
        }

        public void HandleFarGainChange(int gain)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                bControlClicked = false;
                if (AdvancedSliderFarGain.Value != gain)
                {
                    AdvancedSliderFarGain.Value = gain;
                }
                bControlClicked = true;
                ImagingControl.ImagingHandle.SetFarFieldGain(gain);
            }
        }

        /// <summary>
        /// Also called from AdvancedSliderPower_ValueChanged, where the slider already holds the
        /// value, so only the hardware write happens.
        /// </summary>
        public void HandlePowerChange(int power)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                bControlClicked = false;
                if (AdvancedSliderPower.Value != power)
                {
                    AdvancedSliderPower.Value = power;
                }
                bControlClicked = true;
                // The same slider drives two hardware settings. In CFM mode the value goes to the
                // CFM voltage, otherwise to the normal voltage. Convert.ToByte throws for values
                // outside 0 to 255, and the slider range is 0 to 10.
                if (ImagingControl.ImagingHandle.GetCFMmode())
                {
                    ImagingControl.ImagingHandle.SetCFMVoltage(Convert.ToByte(power));
                }
                else
                {
                    ImagingControl.ImagingHandle.SetVoltage(Convert.ToByte(power));
                }
            }
        }

        /// <summary>
        /// Unlike the other Handle methods, this one leaves bControlClicked true. A changed slider
        /// value therefore also runs AdvancedSliderCFMGain_ValueChanged, which stores it in
        /// DataDispatcher and writes it to the hardware too.
        /// </summary>
        public void HandleCFMGainChange(int gain)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                if (AdvancedSliderCFMGain.Value != gain)
                {
                    AdvancedSliderCFMGain.Value = gain;
                }
                ImagingControl.ImagingHandle.SetCFMGain(Convert.ToByte(gain));
            }
        }

        /// <summary>
        /// Keeps the CFM gain slider, its name and its icon in one visibility state.
        /// </summary>
        private void SetCFMGainControlVisibility(Visibility visibility)
        {
            AdvancedSliderCFMGain.Visibility = visibility;
            CFMGainName.Visibility = visibility;
            CFMGainIcon.Visibility = visibility;
        }

        /// <summary>
        /// Shows the CFM gain row and loads the power slider from the CFM voltage on entry; on exit
        /// it hides the row and loads the normal voltage. Nothing happens before the probe is
        /// initialised.
        /// </summary>
        private void HandleCFMMode(bool enabled)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                if (enabled == true)
                {
                    // A power value that differs runs AdvancedSliderPower_ValueChanged with
                    // bControlClicked true. That stores it in byScanningVoltage, writes it back
                    // through HandlePowerChange and raises the any-setting event.
                    SetCFMGainControlVisibility(Visibility.Visible);

                    // set power to cfm mode setting during this mode
                    AdvancedSliderPower.Value = ImagingControl.ImagingHandle.GetCFMVoltage(); 
                }
                else
                {
                    SetCFMGainControlVisibility(Visibility.Hidden);

                    // retreive previous mode power setting
                    AdvancedSliderPower.Value = ImagingControl.ImagingHandle.GetVoltage();
                }
            }
        }

        /// <summary>
        /// User change path: store the value for HandleScanningSettingsChange, apply it to the
        /// hardware, redraw a frozen image, then notify listeners. Contrast and the three gain
        /// handlers below repeat this without the brightness event.
        /// </summary>
        private void AdvancedSliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((ImagingControl.ProbeInitialized == true) && (true == bControlClicked))
            {
                // Convert.ToInt32 rounds the double, and snap-to-tick already keeps it whole, for
                // example 3.0 becomes 3.
                DataDispatcher.iScanningIntensity = Convert.ToInt32(e.NewValue);
                ImagingControl.ImagingHandle.SetIntensity(Convert.ToInt32(e.NewValue));
                // While scanning, new frames pick up the change. When frozen, the selected image
                // is redrawn so the slider's effect is visible.
                if (ImagingControl.ImagingHandle.IsScanning == false)
                {
                    ImagingControl.ImagingHandle.RefreshSelectedDisplay();
                }
                // Only brightness has its own outgoing event; other sliders raise just the
                // any-setting event.
                this.UpdateBrightnessEvent(Convert.ToInt32(e.NewValue));
                this.UpdateAnySettingEvent();
            }
        }

        private void AdvancedSliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((ImagingControl.ProbeInitialized == true) && (true == bControlClicked))
            {
                DataDispatcher.iScanningContrast = Convert.ToInt32(e.NewValue);
                ImagingControl.ImagingHandle.SetContrast(Convert.ToInt32(e.NewValue));
                if (ImagingControl.ImagingHandle.IsScanning == false)
                {
                    ImagingControl.ImagingHandle.RefreshSelectedDisplay();
                }
                this.UpdateAnySettingEvent();
            }
        }

        private void AdvancedSliderNearGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((ImagingControl.ProbeInitialized == true) && (true == bControlClicked))
            {
                DataDispatcher.iScanningNearGain = Convert.ToInt32(e.NewValue);
                ImagingControl.ImagingHandle.SetNearFieldGain(Convert.ToInt32(e.NewValue));
                if (ImagingControl.ImagingHandle.IsScanning == false)
                {
                    ImagingControl.ImagingHandle.RefreshSelectedDisplay();
                }
                this.UpdateAnySettingEvent();
            }
        }

        private void AdvancedSliderMidGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((ImagingControl.ProbeInitialized == true) && (true == bControlClicked))
            {
                DataDispatcher.iScanningMidGain = Convert.ToInt32(e.NewValue);
                ImagingControl.ImagingHandle.SetMidFieldGain(Convert.ToInt32(e.NewValue));
                if (ImagingControl.ImagingHandle.IsScanning == false)
                {
                    ImagingControl.ImagingHandle.RefreshSelectedDisplay();
                }
                this.UpdateAnySettingEvent();
            }
        }

        private void AdvancedSliderFarGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((ImagingControl.ProbeInitialized == true) && (true == bControlClicked))
            {
                DataDispatcher.iScanningFarGain = Convert.ToInt32(e.NewValue);
                ImagingControl.ImagingHandle.SetFarFieldGain(Convert.ToInt32(e.NewValue));
                if (ImagingControl.ImagingHandle.IsScanning == false)
                {
                    ImagingControl.ImagingHandle.RefreshSelectedDisplay();
                }
                this.UpdateAnySettingEvent();
            }
        }

        /// <summary>
        /// The guard wraps the whole body, so a nested ValueChanged during SetCFMGain is ignored.
        /// The flag is reset afterwards even when nothing was applied.
        /// </summary>
        private void AdvancedSliderCFMGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!bSettingCFMGain)
            {
                bSettingCFMGain = true;
                if ((ImagingControl.ProbeInitialized == true) && (true == bControlClicked))
                {
                    // Convert.ToByte rounds the slider double. The slider range starts at 1 and
                    // ends at GetMaxCFMGain.
                    DataDispatcher.byScanningCFMGain = Convert.ToByte(e.NewValue);
                    ImagingControl.ImagingHandle.SetCFMGain(Convert.ToByte(e.NewValue));
                }
                bSettingCFMGain = false;
            }
        }

        /// <summary>
        /// Stores the value as byScanningVoltage even in CFM mode, where HandlePowerChange sends it
        /// to the CFM voltage instead.
        /// </summary>
        private void AdvancedSliderPower_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((ImagingControl.ProbeInitialized == true) && (true == bControlClicked))
            {
                DataDispatcher.byScanningVoltage = Convert.ToByte(e.NewValue);
                this.HandlePowerChange(Convert.ToInt32(e.NewValue));
                this.UpdateAnySettingEvent();
            }
        }

        /// <summary>
        /// Applies a filter name from the hardware, a preset or the scan page, and records it as
        /// the preset filter. Only "2" and "4" check a button, soft tissue and edge enhance
        /// respectively. "0" and any other name clear both buttons.
        /// </summary>
        public void HandleImageFilterChange(string filtername)
        {
            if (ImagingControl.ProbeInitialized == true)
            {
                // Recorded even for names that match no button, so later click comparisons are
                // made against that name.
                sPresetImageFilter = filtername;
                ImagingControl.ImagingHandle.SetImageFilter(filtername);
                if (filtername == "0")
                {
                    bSoftTissueFilter = false;
                    bEnhancedImage = false;
                    AdvancedButtonSoftTissue.IsChecked = false;
                    AdvancedButtonEdgeEnhance.IsChecked = false;
                }
                else if (filtername == "2")
                {
                    bEnhancedImage = false;
                    bSoftTissueFilter = true;
                    AdvancedButtonSoftTissue.IsChecked = true;
                    AdvancedButtonEdgeEnhance.IsChecked = false;
                }
                else if (filtername == "4")
                {
                    bSoftTissueFilter = false;
                    bEnhancedImage = true;
                    AdvancedButtonEdgeEnhance.IsChecked = true;
                    AdvancedButtonSoftTissue.IsChecked = false;
                }
                else
                {
                    bSoftTissueFilter = false;
                    bEnhancedImage = false;
                    AdvancedButtonSoftTissue.IsChecked = false;
                    AdvancedButtonEdgeEnhance.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Toggles soft tissue: on gives "2" and clears the edge flag, off gives "0". The result is
        /// applied, saved as the user preference, and if it differs from the preset filter the
        /// header is greyed and listeners are told.
        /// </summary>
        private void AdvancedButtonSoftTissue_Click(object sender, RoutedEventArgs e)
        {
            string filtername = "0";

            if (ImagingControl.ProbeInitialized == true)
            {
                // Soft tissue filter
                bSoftTissueFilter = !bSoftTissueFilter;
                if (bSoftTissueFilter == true)
                {
                    bEnhancedImage = false;
                    filtername = "2";
                }
                ImagingControl.ImagingHandle.SetImageFilter(filtername);

                userSettingsFile.ReadUserSettingsIniFile(); // other screens write the file too
                // Only this field changes; the rest of the file is written back as just read.
                userSettingsFile.UserPrefImageFilter = filtername;
                userSettingsFile.WriteUserSettingsIniFile();

                // For example, with preset filter "2", turning soft tissue off gives "0", which
                // differs, so the header turns grey. Turning it on again gives "2", which matches,
                // so nothing is raised.
                if (filtername != sPresetImageFilter)
                {
                    this.SetPresetNameEnabled(false);
                    this.UpdateAnySettingEvent();
                }
            }
        }

        /// <summary>
        /// Mirror of the soft tissue handler: on gives "4" and clears the soft tissue flag, off
        /// gives "0".
        /// </summary>
        private void AdvancedButtonEdgeEnhance_Click(object sender, RoutedEventArgs e)
        {
            string filtername = "0";

            if (ImagingControl.ProbeInitialized == true)
            {
                // Edge enhance filter
                bEnhancedImage = !bEnhancedImage;
                if (bEnhancedImage == true)
                {
                    bSoftTissueFilter = false;
                    filtername = "4";
                }
                ImagingControl.ImagingHandle.SetImageFilter(filtername);

                userSettingsFile.ReadUserSettingsIniFile(); // other screens write the file too
                userSettingsFile.UserPrefImageFilter = filtername;
                userSettingsFile.WriteUserSettingsIniFile();

                // Compared with the filter recorded by HandleImageFilterChange, not with the
                // previous click.
                if (filtername != sPresetImageFilter)
                {
                    this.SetPresetNameEnabled(false);
                    this.UpdateAnySettingEvent();
                }
            }
        }

        private void AdvancedButtonSave_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Grey marks the shown preset as no longer matching the current settings. The brush
        /// restored on true is the one cached at Loaded.
        /// </summary>
        public void SetPresetNameEnabled(bool enable)
        {
            if (enable == true)
            {
                SelectedPresetHeader.Foreground = brushText;
            }
            else
            {
                SelectedPresetHeader.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// Asks listeners to activate again the preset that the probe selection control reports as
        /// current, which brings its stored values back.
        /// </summary>
        private void AdvancedButtonReset_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateActivatePresetEvent(DataDispatcher.ProbeSelectionControlHandle.sCurrentPresetName);
        }

        // call function to pass event back to ScanPage
        protected void UpdateBrightnessEvent(int num)
        {
            // Raised through the registered handle rather than this instance. The null check skips
            // the call when no one has subscribed. The depth, frequency, any-setting and preset
            // helpers below follow the same pattern.
            if (DataDispatcher.AdvancedScanControlHandle.OnUpdateBrightnessEvent != null)
            {
                DataDispatcher.AdvancedScanControlHandle.OnUpdateBrightnessEvent(num);
            }
        }
        protected void UpdateDepthEvent(int num)
        {
            if (DataDispatcher.AdvancedScanControlHandle.OnUpdateDepthEvent != null)
            {
                DataDispatcher.AdvancedScanControlHandle.OnUpdateDepthEvent(num);
            }
        }
        protected void UpdateFrequencyEvent(int num)
        {
            if (DataDispatcher.AdvancedScanControlHandle.OnUpdateFrequencyEvent != null)
            {
                DataDispatcher.AdvancedScanControlHandle.OnUpdateFrequencyEvent(num);
            }
        }
        protected void UpdateAnySettingEvent()
        {
            if (DataDispatcher.AdvancedScanControlHandle.OnUpdateAnySettingEvent != null)
            {
                DataDispatcher.AdvancedScanControlHandle.OnUpdateAnySettingEvent();
            }
        }
        protected void UpdateActivatePresetEvent(string name)
        {
            if (DataDispatcher.AdvancedScanControlHandle.OnUpdateActivatePresetEvent != null)
            {
                DataDispatcher.AdvancedScanControlHandle.OnUpdateActivatePresetEvent(name);
            }
        }
        private void AdvancedSliderBrightness_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderBrightness_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderContrast_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderContrast_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderNearGain_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderNearGain_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderMidGain_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderMidGain_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderFarGain_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderFarGain_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderPower_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderPower_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderCFMGain_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void AdvancedSliderCFMGain_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }
    }
}
