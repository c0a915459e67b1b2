/*
 * Lets the user pick one of three probes and a named preset, then pushes the chosen imaging
 * settings into the imaging system, into shared DataDispatcher fields, and out through per-setting
 * events so other controls follow. A probe button click stops scanning if needed and selects the
 * probe. SetProbeDefaultSettings then loads that probe's default file into the cached fields,
 * UpdateProbeSettings raises one event per setting, and InitializePresets lists the presets and
 * applies the name remembered in the user settings file. The list holds application presets first
 * and custom presets after them, so an index below alApplicationPresets.Count marks an application
 * row; delete enabling and new-row index math rely on that. Other controls drive this one through
 * events it subscribes to on Loaded. In "ViewBladder11" mode list selections act only on mouse-up,
 * and a one-second timer shows the preset's reference image.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using PresetsLibrary;
using DataPersistance;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace GalreNor.App
{
    /// <summary>
    /// Handles the Controls Menu Tab
    /// </summary>
    public partial class ProbeSelectionControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Delegate shared by the image filter event and the preset name event; both pass a single
        /// string.
        /// </summary>
        public delegate void PresetSelectedHandler(string name);
        public event PresetSelectedHandler OnUpdateImageFilterEvent;
        /// <summary>
        /// Holds "Default" after SetProbeDefaultSettings, the requested name after SetThisPreset,
        /// and the selected row's name in HandleDeletePreset; those writes go through
        /// DataDispatcher.ProbeSelectionControlHandle, which the constructor points at this
        /// instance.
        /// </summary>
        public string sCurrentPresetName = "";
        public delegate void ProbeSelectionHandler();
        /// <summary>
        /// Raised through UpdateProbeSelectionEvent on the registered instance, once in each probe
        /// button path and once more inside InitializePresets.
        /// </summary>
        public event ProbeSelectionHandler OnUpdateProbeSelectionEvent;
        /// <summary>
        /// Every per-setting event carries a plain int: the byte voltage and CFM gain widen to it,
        /// and horizontal orientation is sent as 1 for true and 0 for false.
        /// </summary>
        public delegate void ProbeSettingHandler(int num);
        public event ProbeSettingHandler OnUpdateDepthEvent;
        public event ProbeSettingHandler OnUpdateFrequencyEvent;
        public event ProbeSettingHandler OnUpdateBrightnessEvent;
        public event ProbeSettingHandler OnUpdateContrastEvent;
        public event ProbeSettingHandler OnUpdateNearGainEvent;
        public event ProbeSettingHandler OnUpdateMidGainEvent;
        public event ProbeSettingHandler OnUpdateFarGainEvent;
        public event ProbeSettingHandler OnUpdateVoltageEvent;
        public event ProbeSettingHandler OnUpdateCFMGainEvent;
        public event ProbeSettingHandler OnUpdateHorizontalOrientationEvent;
        public event PresetSelectedHandler OnUpdatePresetNameEvent;
        /// <summary>
        /// DisplayPresetImage does nothing while this is false; within this class it is only ever
        /// set to true, by a mouse-up on the list in "ViewBladder11" mode.
        /// </summary>
        public bool ShowReferenceImage = false;
        /// <summary>
        /// Reads, writes and deletes preset files and exposes the loaded preset's values through
        /// its Presets* properties.
        /// </summary>
        PresetsManager presetsMgr;
        string sReferenceDataFolder;
        DataPersistance.UserSettingsFile userSettingsFile;
        /// <summary>
        /// Filled by DisplayPresetNames, which must have run before any handler that reads Count or
        /// IndexOf on this list or the custom list below.
        /// </summary>
        private List<string> alApplicationPresets;
        private List<string> alCustomPresets;
        /// <summary>
        /// True except for the moment the code itself sets SliderBrightness.Value.
        /// SliderBrightness_ValueChanged therefore reacts only to user moves and not to values
        /// pushed in by presets.
        /// </summary>
        private bool bControlClicked = true;
        private bool bSettingsChanged = false;
        /// <summary>
        /// Loaded from DefaultProbeReferenceLeft in SetProbeDefaultSettings and sent as 1 or 0 by
        /// UpdateProbeSettings.
        /// </summary>
        private bool bImageHorizontalOrientation = true;
        /// <summary>
        /// List index that was last applied: -1 after defaults are loaded, otherwise the row set by
        /// InitializePresets or a mouse-up. A mouse-up on the row that already matches it reverts
        /// to the factory defaults.
        /// </summary>
        int iCurrentPresetNo = 0;
        int iImageSector = 0;
        /// <summary>
        /// Cached settings that UpdateProbeSettings sends to subscribers; they are overwritten from
        /// the default file, from a loaded preset, or from live imaging values when a preset is
        /// saved.
        /// </summary>
        int iIntensity = 0;
        int iContrast = 0;
        int iNearGain = 1;
        int iMidGain = 10;
        int iFarGain = 25;
        int iDepth = 60;
        int iFreqIndex = 1;
        byte byVoltage = 5;
        string sImageFilter = "2";
        /// <summary>
        /// Set when Space is pressed. The probe button handlers ignore the next Click while it is
        /// set and then clear it, so the Space key that toggles scanning does not also re-select
        /// the probe on a focused button.
        /// </summary>
        bool bPreviewKeyDownHit = false;
        /// <summary>
        /// Started by InitializePresets and ticks every second. Only a tick in "ViewBladder11" mode
        /// stops it, after showing the reference image.
        /// </summary>
        DispatcherTimer dataUpdateTimer;
        /// <summary>
        /// Constructor
        /// </summary>
        public ProbeSelectionControl()
        {
            // Must come first, because the slider, list box and buttons used below are created by
            // it.
            InitializeComponent();
            // Registers this instance globally; the probe click handlers and several event helpers
            // reach the control through this handle rather than through this.
            DataDispatcher.ProbeSelectionControlHandle = this;
            ConfigFiles files = new DataPersistance.ConfigFiles();
            sReferenceDataFolder = files.DefaultReferenceDataFolder;
            // The manager and DisplayPresetImage share this folder. Application presets sit in an
            // "Application <probe name>" subfolder of it.
            presetsMgr = new PresetsManager(sReferenceDataFolder);

            // Range -10 to 10 with snapping to whole ticks, so e.NewValue in the value-changed
            // handler is always an integer and Convert.ToInt32 does not round.
            SliderBrightness.Minimum = -10;
            SliderBrightness.Maximum = 10;
            SliderBrightness.TickFrequency = 1;
            SliderBrightness.IsSnapToTickEnabled = true;
            SliderBrightness.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
            SliderBrightness.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;
            userSettingsFile = new DataPersistance.UserSettingsFile();
            // Loaded here so GetPresetName can return the saved per-probe preset name before any
            // probe is selected.
            userSettingsFile.ReadUserSettingsIniFile();
            PresetsListbox.Items.Clear(); // Will be set in input button selection
            SliderBrightness.Visibility = ImagingControl.CustomInterfaceHandle.GetPresetsItems().GainSliderVisibility;
            // In "ViewBladder11" mode the control-scan button is hidden, and the presets button
            // takes its width (doubled) and a new caption.
            if(ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
            { //set for views specific only to bladder scanning
                ScanButtonControl.Visibility = Visibility.Hidden;
                ScanButtonPresets.Width *= 2.0;
                ScanButtonPresets.Content = "Target Bladder Volume";
                Probe_GPC01.Text = "Probe";
                GainName.Text = "Brightness";
            }
            // Only wired up here; InitializePresets starts it after a preset has been applied.
            dataUpdateTimer = new DispatcherTimer();
            dataUpdateTimer.Tick += HandleDisplayPresetImage;
            dataUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);  // One second
        }
        #region UI Handlers
        /// <summary>
        /// Hand held probe selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProbeSelectButtonSP_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Records whether scanning was running, so it is restarted once the new probe's
            // settings are in place.
            bool bRestart = false;
            // Skipped when the click came from the Space key, and in "ViewBladder11" mode.
            if ((!bPreviewKeyDownHit) && (ImagingControl.CustomInterfaceHandle.sApplicationMode != "ViewBladder11"))
            {
                // Scanning is stopped before the probe is switched and restarted at the end if it
                // had been running.
                if (ImagingControl.ImagingHandle.IsScanning == true)
                {
                    ImagingControl.ImagingHandle.StopProbe();
                    bRestart = true;
                }
                ImagingControl.ImagingHandle.SelectProbeByName("SP-L01");
                // Order matters: the defaults must be in the cached fields before
                // UpdateProbeSettings sends them. InitializePresets then applies the remembered
                // preset to the cached fields and DataDispatcher without raising the per-setting
                // events again.
                DataDispatcher.ProbeSelectionControlHandle.SetProbeDefaultSettings("SP-L01");
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSettings();
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSelectionEvent();
                DataDispatcher.ProbeSelectionControlHandle.InitializePresets();
                if (bRestart) { ImagingControl.ImagingHandle.StartProbe(); }
            }
            // Cleared whether or not the click acted, so one Space press swallows at most one
            // click.
            bPreviewKeyDownHit = false;
        }

        /// <summary>
        /// GP Probe selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProbeSelectButtonGP_Click(object sender, RoutedEventArgs e)
        {
            bool bRestart = false;
            // Same flow as the SP-L01 handler; only the probe name differs.
            if ((!bPreviewKeyDownHit) && (ImagingControl.CustomInterfaceHandle.sApplicationMode != "ViewBladder11"))
            {
                if (ImagingControl.ImagingHandle.IsScanning == true)
                {
                    ImagingControl.ImagingHandle.StopProbe();
                    bRestart = true;
                }
                ImagingControl.ImagingHandle.SelectProbeByName("GP-C01");
                DataDispatcher.ProbeSelectionControlHandle.SetProbeDefaultSettings("GP-C01");
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSettings();
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSelectionEvent();
                DataDispatcher.ProbeSelectionControlHandle.InitializePresets();
                if (bRestart) { ImagingControl.ImagingHandle.StartProbe(); }
            }
            bPreviewKeyDownHit = false;
        }

        /// <summary>
        /// Micro Convex Probe Selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProbeSelectButtonMicroConvex_Click(object sender, RoutedEventArgs e)
        {
            bool bRestart = false;
            // Unlike the other two probe handlers, this one has no application-mode check, so this
            // probe can still be selected in "ViewBladder11" mode.
            if ((!bPreviewKeyDownHit))
            {
                if (ImagingControl.ImagingHandle.IsScanning == true)
                {
                    ImagingControl.ImagingHandle.StopProbe();
                    bRestart = true;
                }
                // The same probe name is passed to both the imaging system and the default file
                // lookup, and SetPresetName/GetPresetName use it to choose which preset slot to
                // use.
                ImagingControl.ImagingHandle.SelectProbeByName("SP-C01");
                DataDispatcher.ProbeSelectionControlHandle.SetProbeDefaultSettings("SP-C01");
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSettings();
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSelectionEvent();
                DataDispatcher.ProbeSelectionControlHandle.InitializePresets();
                if (bRestart) { ImagingControl.ImagingHandle.StartProbe(); }
            }
            bPreviewKeyDownHit = false;
        }

        /// <summary>
        /// Initialize preset names from disk, if available <br/>
        /// Called by ProbeSelectionControl<br/>
        /// </summary>
        /// <returns></returns>
        public bool InitializePresets()
        {
            bool bInit = false;
            // With no probe selected the list is cleared and false is returned; nothing else is
            // touched.
            if (ImagingControl.ImagingHandle.GetCurrentProbeName().Length > 0)
            {
                string probeRef = ImagingControl.ImagingHandle.GetCurrentProbeName();
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSelectionEvent();
                // Rebuilds both name lists before SetThisPreset looks up the row index of the
                // remembered name.
                DisplayPresetNames();
                // The remembered name can be empty or missing from disk; SetThisPreset then falls
                // back to the probe defaults and leaves no row selected.
                SetThisPreset(GetPresetName());

                // The first tick, one second later, shows the reference image in "ViewBladder11"
                // mode.
                dataUpdateTimer.Start();

                // Since Presets control does not know what the previous setting was, inform the Review/Overlay
                // and Scan controls to update Preset to the selection of None
                UpdatePresetNameEvent(GetPresetName());

                bInit = true;
                // Becomes -1 when the remembered preset is not in the list, so the next mouse-up
                // on any row is treated as a new selection.
                iCurrentPresetNo = PresetsListbox.SelectedIndex; // Save the current selected index
                // Delete is disabled for application rows and in "ViewBladder11" mode. With 3
                // application and 2 custom presets, only indexes 3 and 4 enable it; -1 (nothing
                // selected) is also below 3 and disables it.
                if (PresetsListbox.SelectedIndex < alApplicationPresets.Count || ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
                {
                    DeletePresetButton.IsEnabled = false;
                }
                else
                {
                    DeletePresetButton.IsEnabled = true;
                }
            }
            else
            {
                PresetsListbox.Items.Clear();
            }
            return bInit;
        }

        /// <summary>
        /// Display the preset's reference image
        /// </summary>
        private void DisplayPresetImage(string presetname)
        {
            // No reference image is loaded while live scanning or cine playback owns the display.
            if (ImagingControl.ImagingHandle.IsScanning)
                return;

            if (ImagingControl.ImagingHandle.IsPlayingCine)
                return;

            if (presetname.Length == 0)
                return;

            // "Default" is the name SetProbeDefaultSettings records, and it has no reference
            // image.
            if (presetname == "Default")
                return;

            if (ImagingControl.ImagingHandle.GetCurrentProbeName().Length > 0 && ShowReferenceImage == true)
            {
                // an application preset's image lies beside it, in Reference\Application <probe>\
                string folder = presetsMgr.GetPresetFileFolder();
                // For a custom preset the folder comes from presetsMgr. For an application preset
                // named "P1" on probe GP-C01, the file opened is <reference folder>\Application
                // GP-C01\P1.bs.
                if (alApplicationPresets.Contains(presetname))
                {
                    folder = sReferenceDataFolder + "\\Application " + ImagingControl.ImagingHandle.GetCurrentProbeName() + "\\";
                }
                // OpenRawImage returning false is reported to the user; the display is left as it
                // was.
                if (!(ImagingControl.ImagingHandle.OpenRawImage(folder + presetname + ".bs")))
                {
                    MessageBox.Show("Reference image not found.", "Error", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Display the preset's reference image when the references button is pressed in ViewBladder mode.
        /// (This is to updated an initial delay, where the orientation is not correct, immediately
        /// after the selection. )
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleDisplayPresetImage(object sender, EventArgs e)
        {
            // Outside "ViewBladder11" mode the tick does nothing and the timer is not stopped.
            if (ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
            {
                DisplayPresetImage(GetPresetName());
                dataUpdateTimer.Stop();
            }
        }
        /// <summary>
        /// Update the brightness setting in the imaging system when the brightness slider value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderBrightness_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // bControlClicked is false while code moves the slider, so only user moves reach the
            // imaging system here.
            if (ImagingControl.ProbeInitialized && bControlClicked && ImagingControl.ApplicationInitialized)
            {
                ImagingControl.ImagingHandle.SetIntensity(System.Convert.ToInt32(e.NewValue));

                // A frozen image is redrawn so the new brightness shows; during scanning the next
                // frame carries it.
                if (!ImagingControl.ImagingHandle.IsScanning)
                {
                    ImagingControl.ImagingHandle.RefreshImageDisplay();
                }

                UpdateBrightnessEvent(System.Convert.ToInt32(e.NewValue));
                // Clearing the selection also raises SelectionChanged; with index -1,
                // SettingPreset applies nothing outside "ViewBladder11" mode.
                PresetsListbox.SelectedIndex = -1; //Since this is a preset 'differential' - clear the name
                DataDispatcher.AdvancedScanControlHandle.SetPresetNameEnabled(false);
            }
            bSettingsChanged = false;
        }

        /// <summary>
        /// Set the index in the preset list box to -1 when an advanced setting has changed
        /// </summary>
        private void HandleDeselectPreset()
        {
            // Subscribed on Loaded to OnUpdateAnySettingEvent of the advanced scan control and the
            // scan page: any manual change there means the settings no longer match the selected
            // preset.
            PresetsListbox.SelectedIndex = -1;
            DataDispatcher.AdvancedScanControlHandle.SetPresetNameEnabled(false);
        }

        /// <summary>
        /// Set the selected preset to the one selected in the Advanced Scan Screen
        /// </summary>
        /// <param name="presetname"></param>
        private void HandleActivePreset(string presetname)
        {
            // Subscribed to the advanced scan and settings controls. It applies the preset to the
            // cached fields and DataDispatcher but does not call UpdateProbeSettings.
            SetThisPreset(presetname);
            if (ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
            {
                // In "ViewBladder11" mode the reference image is shown only when the settings
                // control has ViewBladderMode on; otherwise the display is blanked.
                if (DataDispatcher.SettingsControlHandle.ViewBladderMode)
                {
                    DisplayPresetImage(presetname);
                }
                else
                {
                    ImagingControl.ImagingHandle.BlankImage();
                }
            }
        }

        /// <summary>
        /// Update the brightness in the imaging system when a preset sets it using the brightness slider and update the brightness value in the thumbnail control
        /// </summary>
        /// <param name="brightness"></param>
        private void HandleBrightnessChange(int brightness)
        {
            // Subscribed to brightness events of the advanced scan and review exam controls. It
            // moves the slider without letting the change handler clear the preset selection or
            // re-raise the brightness event.
            if (ImagingControl.ProbeInitialized)
            {
                bSettingsChanged = true;

                bControlClicked = false;
                SliderBrightness.Value = brightness;
                bControlClicked = true;

                ImagingControl.ImagingHandle.SetIntensity(brightness);
            }
        }

        /// <summary>
        /// Update the factory default presets list box items
        /// </summary>
        /// <param name="num"></param>
        private void HandleUpdateFactoryDefaultPresets(int num)
        {
            // The int argument is ignored; any probe-name event from the factory defaults control
            // just rebuilds the list once the probe is initialized.
            if (ImagingControl.ProbeInitialized)
                DisplayPresetNames();
        }
        #endregion

        #region Preset Handlers
        /// <summary>
        /// Refreshed the list box with preset names
        /// </summary>
        public void DisplayPresetNames()
        {
            if (ImagingControl.ImagingHandle.GetCurrentProbeName() != "")
            {
                // Application names are added first and custom names after them, so a custom
                // preset at position k in alCustomPresets appears at row
                // alApplicationPresets.Count + k.
                PresetsListbox.Items.Clear();

                // Application presets are looked up under "Application <probe>" and custom ones
                // under the bare probe name.
                alApplicationPresets = presetsMgr.GetAllPresetNames("Application " + ImagingControl.ImagingHandle.GetCurrentProbeName());
                for (int i = 0; i < alApplicationPresets.Count; i++)
                {
                    PresetsListbox.Items.Add(alApplicationPresets[i].ToString());
                }

                alCustomPresets = presetsMgr.GetAllPresetNames(ImagingControl.ImagingHandle.GetCurrentProbeName());
                for (int i = 0; i < alCustomPresets.Count; i++)
                {
                    PresetsListbox.Items.Add(alCustomPresets[i].ToString());
                }
            }
        }
        #endregion

        #region Method ProbeSelect_Loaded
        /// <summary>
        /// When the page is loaded, subscribe to the setting events of the other controls.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProbeSelect_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            int iHeight = System.Convert.ToInt32(ImagingControl.WindowScale * this.ActualHeight);
            int iWidth = System.Convert.ToInt32(ImagingControl.WindowScale * this.ActualWidth);
            int iWindowWidth = System.Convert.ToInt32(this.ActualWidth);

            // Subscriptions happen only once a probe is selected; before that the delete button is
            // just disabled.
            if (ImagingControl.ImagingHandle.GetCurrentProbeName() != "")
            {
                if (DataDispatcher.AdvancedScanControlHandle != null)
                {
                    // Each handler is removed before it is added, so repeated Loaded events (for
                    // example when the tab is shown again) leave exactly one subscription per
                    // handler.
                    DataDispatcher.AdvancedScanControlHandle.OnUpdateBrightnessEvent -= HandleBrightnessChange;
                    DataDispatcher.AdvancedScanControlHandle.OnUpdateBrightnessEvent += HandleBrightnessChange;
                    DataDispatcher.AdvancedScanControlHandle.OnUpdateAnySettingEvent -= HandleDeselectPreset;
                    DataDispatcher.AdvancedScanControlHandle.OnUpdateAnySettingEvent += HandleDeselectPreset;
                    DataDispatcher.AdvancedScanControlHandle.OnUpdateActivatePresetEvent -= HandleActivePreset;
                    DataDispatcher.AdvancedScanControlHandle.OnUpdateActivatePresetEvent += HandleActivePreset;
                }

                if (DataDispatcher.ReviewExamControlHandle != null)
                {
                    DataDispatcher.ReviewExamControlHandle.OnUpdateBrightnessEvent -= HandleBrightnessChange;
                    DataDispatcher.ReviewExamControlHandle.OnUpdateBrightnessEvent += HandleBrightnessChange;
                }

                if (DataDispatcher.ProbeFactoryDefaultsHandle != null)
                {
                    DataDispatcher.ProbeFactoryDefaultsHandle.OnUpdateProbeName -= HandleUpdateFactoryDefaultPresets;
                    DataDispatcher.ProbeFactoryDefaultsHandle.OnUpdateProbeName += HandleUpdateFactoryDefaultPresets;
                }

                if (DataDispatcher.SaveChangesPresetControlHandle != null)
                {
                    DataDispatcher.SaveChangesPresetControlHandle.OnAddNewPresetEvent -= HandleAddNewPreset;
                    DataDispatcher.SaveChangesPresetControlHandle.OnAddNewPresetEvent += HandleAddNewPreset;
                }

                if (DataDispatcher.ScanPageHandle != null)
                {
                    DataDispatcher.ScanPageHandle.OnUpdateAnySettingEvent -= HandleDeselectPreset;
                    DataDispatcher.ScanPageHandle.OnUpdateAnySettingEvent += HandleDeselectPreset;
                }

                if (DataDispatcher.DeletePresetControlHandle != null)
                {
                    DataDispatcher.DeletePresetControlHandle.OnDeletePresetEvent -= HandleDeletePreset;
                    DataDispatcher.DeletePresetControlHandle.OnDeletePresetEvent += HandleDeletePreset;
                }

                if (DataDispatcher.SettingsControlHandle != null)
                {
                    DataDispatcher.SettingsControlHandle.OnUpdateActivatePresetEvent -= HandleActivePreset;
                    DataDispatcher.SettingsControlHandle.OnUpdateActivatePresetEvent += HandleActivePreset;
                }

                // Re-read on each load because other screens may have changed the saved per-probe
                // preset names.
                userSettingsFile.ReadUserSettingsIniFile();

                if (ImagingControl.ImagingHandle != null)
                {
                    string probeName = ImagingControl.ImagingHandle.GetCurrentProbeName();

                }
            }
            else
            {
                DeletePresetButton.IsEnabled = false;
            }
        }
        #endregion

        #region Update Events
        /// <summary>
        /// Update the probe selection for event subscribers 
        /// </summary>
        protected void UpdateProbeSelectionEvent()
        {
            // Raised on the registered instance's event rather than this instance's; with no
            // subscribers nothing happens.
            if (DataDispatcher.ProbeSelectionControlHandle.OnUpdateProbeSelectionEvent != null)
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateProbeSelectionEvent();
        }

        /// <summary>
        /// Update the preset name for event subscribers
        /// </summary>
        /// <param name="name"></param>
        protected void UpdatePresetNameEvent(string name)
        {
            if (DataDispatcher.ProbeSelectionControlHandle.OnUpdatePresetNameEvent != null)
                DataDispatcher.ProbeSelectionControlHandle.OnUpdatePresetNameEvent(name);
        }

        /// <summary>
        /// Update the depth for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateDepthEvent(int num)
        {
            if (DataDispatcher.ProbeSelectionControlHandle.OnUpdateDepthEvent != null)
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateDepthEvent(num);
        }

        /// <summary>
        /// Update the frequency for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateFrequencyEvent(int num)
        {
            if (DataDispatcher.ProbeSelectionControlHandle.OnUpdateFrequencyEvent != null)
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateFrequencyEvent(num);
        }

        /// <summary>
        /// Update the brightness for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateBrightnessEvent(int num)
        {
            // From here on the helpers raise this instance's own events, with the same null check
            // for no subscribers.
            if (OnUpdateBrightnessEvent != null)
                OnUpdateBrightnessEvent(num);
        }

        /// <summary>
        /// Update the contrast for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateContrastEvent(int num)
        {
            if (OnUpdateContrastEvent != null)
                OnUpdateContrastEvent(num);
        }

        /// <summary>
        /// Update the near gain for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateNearGain(int num)
        {
            if (OnUpdateNearGainEvent != null)
                OnUpdateNearGainEvent(num);
        }

        /// <summary>
        /// Update the mid gain for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateMidGain(int num)
        {
            if (OnUpdateMidGainEvent != null)
                OnUpdateMidGainEvent(num);
        }

        /// <summary>
        /// Update the far gain for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateFarGain(int num)
        {
            if (OnUpdateFarGainEvent != null)
                OnUpdateFarGainEvent(num);
        }

        /// <summary>
        /// Update the voltage for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateVoltage(byte num)
        {
            // The byte widens to the int that ProbeSettingHandler takes.
            if (OnUpdateVoltageEvent != null)
                OnUpdateVoltageEvent(num);
        }

        /// <summary>
        /// Update the CFM gain for event subscribers
        /// </summary>
        /// <param name="num"></param>
        protected void UpdateCFMGain(byte num)
        {
            if (OnUpdateCFMGainEvent != null)
                OnUpdateCFMGainEvent(num);
        }

        /// <summary>
        /// Update the Filter Name for event subscribers
        /// </summary>
        /// <param name="name"></param>
        protected void UpdateImageFilter(string name)
        {
            if (OnUpdateImageFilterEvent != null)
                OnUpdateImageFilterEvent(name);
        }
        #endregion

        #region Method SetProbeDefaultSettings
        /// <summary>
        /// Initialize this method by reading in the Default Probe Settings file for the specific probe <br/>
        /// and updating the values in the Presets Control.
        /// </summary>
        /// <param name="probename"></param>
        public void SetProbeDefaultSettings(string probename)
        {
            // "Default" marks the defaults as active; DisplayPresetImage skips that name.
            DataDispatcher.ProbeSelectionControlHandle.sCurrentPresetName = "Default";
            // Both the list selection and the remembered index become -1, so the next mouse-up on
            // any row is treated as a new selection.
            PresetsListbox.SelectedIndex = iCurrentPresetNo = -1;
            DataDispatcher.AdvancedScanControlHandle.SetPresetNameEnabled(false);

            DataPersistance.DefaultConfigFile defaultSettings = new DataPersistance.DefaultConfigFile();

            // A missing file is reported, but the method continues and copies whatever values the
            // DefaultConfigFile object holds.
            if (!(defaultSettings.ReadDefaultIniFile(probename)))
            {
                MessageBox.Show("Default values file not found.", "Error", MessageBoxButton.OK);
            }
            // Re-read so the user's preferred image filter is current; it is used unless the
            // imaging system is in CFM mode.
            userSettingsFile.ReadUserSettingsIniFile();
            if (ImagingControl.ImagingHandle.GetCFMmode())
            {
                sImageFilter = "0"; // No image filter in CF mode.
            }
            else
            {
                sImageFilter = userSettingsFile.UserPrefImageFilter;
            }
            iImageSector = defaultSettings.DefaultProbeImageSector;
            bImageHorizontalOrientation = defaultSettings.DefaultProbeReferenceLeft;
            iIntensity = defaultSettings.DefaultProbeIntensity;
            iContrast = defaultSettings.DefaultProbeContrast;
            iNearGain = defaultSettings.DefaultProbeNearGain;
            iMidGain = defaultSettings.DefaultProbeMidGain;
            iFarGain = defaultSettings.DefaultProbeFarGain;
            iDepth = defaultSettings.DefaultProbeDepth;
            iFreqIndex = defaultSettings.DefaultProbeFrequencyIndex;
            byVoltage = defaultSettings.DefaultProbeVoltage;

            // Mirrors the defaults into the shared DataDispatcher fields; the CFM gain comes from
            // the imaging system's default rather than from the file.
            DataDispatcher.iScanningIntensity = defaultSettings.DefaultProbeIntensity;
            DataDispatcher.iScanningContrast = defaultSettings.DefaultProbeContrast;
            DataDispatcher.iScanningNearGain = defaultSettings.DefaultProbeNearGain;
            DataDispatcher.iScanningMidGain = defaultSettings.DefaultProbeMidGain;
            DataDispatcher.iScanningFarGain = defaultSettings.DefaultProbeFarGain;
            DataDispatcher.iScanningDepth = defaultSettings.DefaultProbeDepth;
            DataDispatcher.sScanningImageFilter = sImageFilter;
            DataDispatcher.iScanningFreqIndex = defaultSettings.DefaultProbeFrequencyIndex;
            DataDispatcher.byScanningVoltage = defaultSettings.DefaultProbeVoltage;
            DataDispatcher.byScanningCFMGain = ImagingControl.ImagingHandle.GetDefaultCFMGain();
        }
        #endregion

        #region Set Methods
        /// <summary>
        /// Method to apply a preset to the scanning system that has previously been created.  The individual preset file name is add to the presetsMgr.GetPresetFileFolder() to locate the file.
        /// </summary>
        /// <param name="presetname"></param>
        private void SetThisPreset(string presetname)
        {
            // Recorded even when the preset cannot be loaded.
            DataDispatcher.ProbeSelectionControlHandle.sCurrentPresetName = presetname;
            if (ImagingControl.ImagingHandle != null)
            {
                // GetPresetSettings runs before the length check, so the manager is asked even for
                // an empty name; an empty name still ends in the defaults branch.
                if (presetsMgr.GetPresetSettings(presetname) && presetname.Length > 0)
                {
                    DataDispatcher.iScanningIntensity = presetsMgr.PresetsProbeIntensity;
                    DataDispatcher.iScanningContrast = presetsMgr.PresetsProbeContrast;
                    DataDispatcher.iScanningNearGain = presetsMgr.PresetsProbeNearGain;
                    DataDispatcher.iScanningMidGain = presetsMgr.PresetsProbeMidGain;
                    DataDispatcher.iScanningFarGain = presetsMgr.PresetsProbeFarGain;
                    DataDispatcher.iScanningDepth = presetsMgr.PresetsProbeDepth;
                    DataDispatcher.sScanningImageFilter = presetsMgr.PresetsFilterName;
                    DataDispatcher.iScanningFreqIndex = presetsMgr.PresetsProbeFrequencyIndex;
                    DataDispatcher.byScanningVoltage = presetsMgr.PresetsProbeVoltage;

                    iIntensity = presetsMgr.PresetsProbeIntensity;
                    iContrast = presetsMgr.PresetsProbeContrast;
                    iNearGain = presetsMgr.PresetsProbeNearGain;
                    iMidGain = presetsMgr.PresetsProbeMidGain;
                    iFarGain = presetsMgr.PresetsProbeFarGain;
                    iDepth = presetsMgr.PresetsProbeDepth;

                    // The preset's filter name still goes to DataDispatcher above, but the cached
                    // filter sent by UpdateProbeSettings is forced off in CFM mode.
                    if (ImagingControl.ImagingHandle.GetCFMmode())
                    {
                        sImageFilter = "0"; // No image filter in CF mode.
                    }
                    else
                    {
                        sImageFilter = presetsMgr.PresetsFilterName;
                    }
                    byVoltage = presetsMgr.PresetsProbeVoltage;
                    iFreqIndex = presetsMgr.PresetsProbeFrequencyIndex;
                    // IndexOf returns -1 when the name is not in the list, which leaves no row
                    // selected.
                    PresetsListbox.SelectedIndex = PresetsListbox.Items.IndexOf(presetname);
                    DataDispatcher.AdvancedScanControlHandle.SetPresetNameEnabled(true);
                }
                else
                {
                    // An empty or unknown name loads the current probe's factory defaults instead.
                    SetProbeDefaultSettings(ImagingControl.ImagingHandle.GetCurrentProbeName());

                    string msg = "The factory default settings will be applied.";
                    if (presetname.Length > 0)
                    {
                        msg = "There is no such preset as " + presetname + ". " + msg;
                    }
                    else
                    {
                        msg = "Presets are missing. " + msg;
                    }
                }
                // The name is saved for the current probe even when it could not be loaded, so the
                // next InitializePresets asks for the same name again.
                SetPresetName(presetname);
            }
        }

        /// <summary>
        /// Update this method's settings in the scanning system and then update state of buttons.
        /// </summary>
        public void UpdateProbeSettings()
        {
            // Nothing is sent before the application finishes initializing.
            if (ImagingControl.ApplicationInitialized)
            {
                var imagingHandle = ImagingControl.ImagingHandle;

                // The event goes out first. The slider is then moved with its handler suppressed,
                // and HandleBrightnessChange moves it again and sets the intensity in the imaging
                // system.
                UpdateBrightnessEvent(iIntensity);
                this.bControlClicked = false;
                SliderBrightness.Value = iIntensity;
                this.bControlClicked = true;
                HandleBrightnessChange(iIntensity);
                UpdateContrastEvent(iContrast);
                UpdateVoltage(byVoltage);
                UpdateNearGain(iNearGain);
                UpdateMidGain(iMidGain);
                UpdateFarGain(iFarGain);
                UpdateDepthEvent(iDepth);
                UpdateFrequencyEvent(iFreqIndex);
                OnUpdateHorizontalOrientationEvent?.Invoke(bImageHorizontalOrientation ? 1 : 0);
                UpdateImageFilter(sImageFilter);
                // CFM gain is taken from the imaging system's default, not from a cached field, so
                // presets do not carry it.
                UpdateCFMGain(ImagingControl.ImagingHandle.GetDefaultCFMGain());

                // The factory defaults control gets the depth directly as well as through the
                // depth event.
                DataDispatcher.ProbeFactoryDefaultsHandle.SetDepthEvent(iDepth);

                if (ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
                {
                    if (DataDispatcher.SettingsControlHandle.ViewBladderMode)
                    {
                        // In "ViewBladder11" mode the selected preset's reference image is shown;
                        // ShowReferenceImage and the scanning and cine checks in
                        // DisplayPresetImage still apply.
                        if (PresetsListbox.SelectedItem != null && PresetsListbox.SelectedIndex != -1)
                        {
                            DisplayPresetImage(PresetsListbox.SelectedItem.ToString());
                        }
                    }
                    else
                    {
                        ImagingControl.ImagingHandle.BlankImage();
                    }
                }
                else if (!ImagingControl.ImagingHandle.IsScanning)
                {
                    ImagingControl.ImagingHandle.RefreshImageDisplay();
                }
            }
        }
        #endregion

        #region Preset Access Methods
        /// <summary>
        /// Set the preset's name for the scanning head
        /// </summary>
        /// <param name="presetname"></param>
        private void SetPresetName(string presetname)
        {
            userSettingsFile.ReadUserSettingsIniFile(); // other screens write the file too
            // Only the three known probe names have a slot. For any other probe nothing is stored,
            // but the file is still written back.
            switch (ImagingControl.ImagingHandle.GetCurrentProbeName())
            {
                case "SP-L01":
                    userSettingsFile.UserPrefSP_L01Preset = presetname;
                    break;
                case "GP-C01":
                    userSettingsFile.UserPrefGP_C01Preset = presetname;
                    break;
                case "SP-C01":
                    userSettingsFile.UserPrefSP_C01Preset = presetname;
                    break;
            }
            userSettingsFile.WriteUserSettingsIniFile();
        }

        /// <summary>
        /// Get the preset's name for the scanning head
        /// </summary>
        private string GetPresetName()
        {
            string presetname = "";
            // Returns "" for an unknown probe, which makes SetThisPreset fall back to defaults.
            switch (ImagingControl.ImagingHandle.GetCurrentProbeName())
            {
                case "SP-L01":
                    presetname = userSettingsFile.UserPrefSP_L01Preset;
                    break;
                case "GP-C01":
                    presetname = userSettingsFile.UserPrefGP_C01Preset;
                    break;
                case "SP-C01":
                    presetname = userSettingsFile.UserPrefSP_C01Preset;
                    break;
            }
            return presetname;
        }

        /// <summary>
        /// Add a new preset based on the prseetname
        /// </summary>
        /// <param name="presetname"></param>
        private void HandleAddNewPreset(string presetname)
        {
            int iNumFactPresets = alApplicationPresets.Count;
            int iNumPresets = alCustomPresets.Count;

            // Three cases: the name of an application preset is rejected; a new name is appended
            // to the custom list and the list box; an existing custom name is overwritten only
            // after the user answers Yes.
            if (alApplicationPresets.IndexOf(presetname) != -1)
            {
                // Application preset names must not be overwritten. To save changes, applicator must enter another name.
                MessageBox.Show("Application presets cannot be changed. To save changes you made as a new preset, enter a new name and press SAVE", "Error", MessageBoxButton.OK);
                return;
            }
            else if (alCustomPresets.IndexOf(presetname) == -1)
            {
                alCustomPresets.Add(presetname);
                PresetsListbox.Items.Add(presetname);
            }
            else
            {
                if (MessageBox.Show("Do you want to overwrite this preset?", "Adding preset", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // Set preset characteristics to the present probe settings
            iIntensity = presetsMgr.PresetsProbeIntensity = ImagingControl.ImagingHandle.GetIntensity();
            presetsMgr.PresetsProbeContrast = ImagingControl.ImagingHandle.GetContrast();
            presetsMgr.PresetsProbeVoltage = Convert.ToByte(ImagingControl.ImagingHandle.GetVoltage());
            presetsMgr.PresetsProbeNearGain = ImagingControl.ImagingHandle.GetNearFieldGain();
            presetsMgr.PresetsProbeMidGain = ImagingControl.ImagingHandle.GetMidFieldGain();
            presetsMgr.PresetsProbeFarGain = ImagingControl.ImagingHandle.GetFarFieldGain();
            presetsMgr.PresetsProbeDepth = ImagingControl.ImagingHandle.GetDepth();
            presetsMgr.PresetsProbeFrequencyIndex = ImagingControl.ImagingHandle.GetFrequencyIndex();
            presetsMgr.PresetsFilterName = ImagingControl.ImagingHandle.GetImageFilterName();

            iIntensity = presetsMgr.PresetsProbeIntensity;
            iContrast = presetsMgr.PresetsProbeContrast;
            byVoltage = presetsMgr.PresetsProbeVoltage;
            iNearGain = presetsMgr.PresetsProbeNearGain;
            iMidGain = presetsMgr.PresetsProbeMidGain;
            iFarGain = presetsMgr.PresetsProbeFarGain;
            iDepth = presetsMgr.PresetsProbeDepth;
            iFreqIndex = presetsMgr.PresetsProbeFrequencyIndex;

            if (ImagingControl.ImagingHandle.GetCFMmode())
            {
                sImageFilter = "0"; // No image filter in CF mode.
            }
            else
            {
                sImageFilter = presetsMgr.PresetsFilterName;
            }
            // The preset file, a raw image (.bs) and a JPEG are written side by side in the custom
            // preset folder; DisplayPresetImage later opens the .bs file for custom presets.
            presetsMgr.AddPreset(presetname);
            string sPresetsFile = presetsMgr.GetPresetFileFolder();
            string sFileName = sPresetsFile + presetname + ".bs";
            ImagingControl.ImagingHandle.SaveRawImage(sFileName);
            sFileName = sPresetsFile + presetname + ".jpg";
            ImagingControl.ImagingHandle.SaveImageAsGraphicsFile(sFileName, "jpg");
            DisplayPresetNames();
            // With 3 application presets and the new name at position 2 in alCustomPresets, row 5
            // is selected. Outside "ViewBladder11" mode this also raises SelectionChanged, which
            // applies the just-saved preset through SettingPreset.
            PresetsListbox.SelectedIndex = alApplicationPresets.Count + alCustomPresets.IndexOf(presetname);
            UpdatePresetNameEvent(presetname);
            // Stores the new name as this probe's remembered preset in the user settings file.
            SetPresetName(presetname);
        }

        /// <summary>
        /// Delete a preset
        /// </summary>
        private void HandleDeletePreset()
        {
            // Acts only when a row is selected; the deleted name is taken from that row.
            if (PresetsListbox.SelectedIndex >= 0)
            {
                int iNumFactPresets = alApplicationPresets.Count;
                sCurrentPresetName = this.PresetsListbox.SelectedItem.ToString();
                presetsMgr.DeletePreset(sCurrentPresetName);
                DisplayPresetNames();
                // After deletion the probe defaults are loaded and sent out, the selection is
                // cleared, and the remembered name is set to "", so the next InitializePresets
                // also starts from defaults.
                SetProbeDefaultSettings(ImagingControl.ImagingHandle.GetCurrentProbeName());
                UpdateProbeSettings();
                this.PresetsListbox.SelectedIndex = -1;
                SetPresetName("");
                UpdatePresetNameEvent("");
            }
        }
        #endregion
        /// <summary>
        /// Shared by SelectionChanged outside "ViewBladder11" mode and by mouse-up inside it. It
        /// applies the selected row, sends the settings and announces the preset name.
        /// </summary>
        private void SettingPreset()
        {
            if (PresetsListbox.SelectedIndex > -1)
            {
                string name = PresetsListbox.SelectedItem.ToString();
                // Same rule as in InitializePresets: rows before the first custom preset cannot be
                // deleted.
                if(PresetsListbox.SelectedIndex < alApplicationPresets.Count)
                {
                    DeletePresetButton.IsEnabled = false;
                }else
                {
                    DeletePresetButton.IsEnabled = true;
                }
                SetThisPreset(PresetsListbox.SelectedItem.ToString());
                UpdateProbeSettings();

                int iCurrentIndex = PresetsListbox.SelectedIndex; //Save the current selected index
                UpdatePresetNameEvent(PresetsListbox.SelectedItem.ToString());
            } else {
                // With nothing selected in "ViewBladder11" mode the display is blanked.
                if (ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
                {
                    ImagingControl.ImagingHandle.BlankImage();
                }
            }
        }
        private void PresetsListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In "ViewBladder11" mode selection changes are ignored, so SelectedIndex changes made
            // by code do not apply presets there; only a mouse-up does.
            if (ImagingControl.CustomInterfaceHandle.sApplicationMode != "ViewBladder11")
            {
                SettingPreset();
            }
        }

        private void PresetsListbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // In "ViewBladder11" mode a click turns on reference images and applies the clicked
            // row.
            if (ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
            {
                DataDispatcher.ProbeSelectionControlHandle.ShowReferenceImage = true;
                SettingPreset();
            } else
            {
                // SelectionChanged has already applied a newly clicked row before mouse-up.
                // Clicking row 2 from -1 applies it and stores 2; clicking row 2 again changes no
                // selection, so 2 == 2 reverts to defaults and stores -1.
                if (iCurrentPresetNo == PresetsListbox.SelectedIndex)
                {
                    // Toggle Preset to a factory default setting
                    SetThisPreset("");
                    UpdateProbeSettings();
                    UpdatePresetNameEvent("");
                    PresetsListbox.SelectedIndex = -1;
                }

                iCurrentPresetNo = PresetsListbox.SelectedIndex;
            }
        }

        private void SliderBrightness_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void SliderBrightness_LostMouseCapture(object sender, MouseEventArgs e)
        {

        }

        private void ProbeSelect_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Comparing the key's name is the same test as e.Key == Key.Space. The flag is set
            // before the scan page toggles start/stop, so the button Click that follows is
            // ignored.
            if (e.Key.ToString() == "Space")
            {
                bPreviewKeyDownHit = true;
                DataDispatcher.ScanPageHandle.ProbeStartStop(" ");
            }
        }
    }
}
