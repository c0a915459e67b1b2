/*
 * Hosts the filter-manager panel: it loads named image-filter parameter sets from the data
 * settings folder, shows up to eight of their values (indices 4, 5, 6, 7, 13, 15, 16 and 19) on
 * sliders, and sends every user slider move to the imaging layer as a live filter set. Two stores
 * are kept: fileParameters.FilterParams feeds the sliders and is what Save writes to disk, while
 * lfTmpParams holds the set applied live. UpdateSliders turns stored values into slider positions,
 * and UpdateParameters and ApplyFilterParameters turn positions back, so those encodings must stay
 * inverse. bControlClicked blocks the ValueChanged handlers while sliders are set in code. Closing
 * the dialog puts back the filter that was active when the control was built.
 */
using DataPersistance;
using static GalreNor.App.ImagingControl;
using PresetsLibrary;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace GalreNor.App
{
    public partial class FilterManagerControl : UserControl
    {
        #region Private Member Variables
        /// <summary>
        /// Guards the slider ValueChanged handlers. It is false during construction, when Minimum
        /// and Maximum changes can move slider values, and while UpdateSliders assigns values, so
        /// only user moves reach ApplyFilterParameters. It becomes true at the end of the first
        /// UpdateSliders call.
        /// </summary>
        bool bControlClicked = false;
        /// <summary>
        /// Mirrors the enable checkbox. The click handler toggles this flag and then forces
        /// IsChecked to match it, instead of reading the checkbox state.
        /// </summary>
        bool bFilterEnable = true;
        /// <summary>
        /// Chooses between two sets of slider ranges, labels and value encodings. It is read in the
        /// constructor, SlidersEnabled, UpdateSliders, UpdateParameters and ApplyFilterParameters,
        /// and nothing in this class assigns it after initialization.
        /// </summary>
        bool bEngineering = true;

        /// <summary>
        /// Loaded and persisted set. Its FilterParams are what UpdateSliders displays and what
        /// UpdateParameters fills before WriteAcuFilterParamsFile saves them under a filter name.
        /// Because indices up to 19 are used, FilterParams must hold at least 20 entries.
        /// </summary>
        AcuImageFilter fileParameters;

        PresetsManager presetMgr;
        /// <summary>
        /// Filter names found in the settings folder, or the imaging defaults when none were found.
        /// It is used only to fill FilterComboBoxName.
        /// </summary>
        List<String> FiltersList;
        /// <summary>
        /// Custom preset names for the current probe, listed after the blank entry in
        /// FilterComboBoxPreset.
        /// </summary>
        List<String> alCustomPresets;
        /// <summary>
        /// Working set that is handed to ApplyImageFilterSet on every user slider move. It is
        /// reloaded from file, or from the defaults, when a filter is chosen or Cancel is pressed.
        /// Indices 4 to 19 are written, so it needs at least 20 entries or the List indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        List<float> lfTmpParams;

        /// <summary>
        /// Preset chosen in FilterComboBoxPreset. Save compares it with sBlankPreset, so the
        /// placeholder entry is never saved as a preset.
        /// </summary>
        string sPresetName = "";
        string sBlankPreset = "No preset";

        /// <summary>
        /// Label prefixes. UpdateSliders and ApplyFilterParameters append the current value to each
        /// one. When bEngineering is set, the constructor replaces these bracketed ranges with
        /// wider ones.
        /// </summary>
        string sP4Name = "Edge Enhancement P4[1010..2020] = ";
        string sP5Name = "Edge Enhancement P5[1010..2020] = ";
        string sP6Name = "Uniformity P6[1010..4040] = ";
        string sP7Name = "Uniformity P7[1010..4040] = ";
        string sP13Name = "Eveness P13[1111..3333] = ";
        string sP15Name = "Connectivity P15[2211..2244] = ";
        string sP16Name = "Feature P16[1.0..100.0] = ";
        string sP19Name = "Tensor Filter Coefficient P19[1111..8888] = ";

        /// <summary>
        /// Filter active in the imaging layer when the control is built. HandleClosingFilterDialog
        /// restores it.
        /// </summary>
        string currentFilter = "0";
 
        #endregion

        #region Constructor
        public FilterManagerControl()
        {
            InitializeComponent();
            // Registers this instance for other parts of the program.
            // FilterManagerControl1_Unloaded clears the handle again.
            DataDispatcher.FilterManagerControlHandle = this;

            // Read before anything here calls SetImageFilter, so it holds the filter that was in
            // use before the dialog opened.
            currentFilter = ImagingHandle.GetImageFilterName();

            ConfigFiles configFiles = new ConfigFiles();

            UserSettingsFile usf = new UserSettingsFile();
            usf.ReadUserSettingsIniFile();

            // Parameter sets are read from and written to the default data settings folder. The
            // imaging layer is pointed at the same folder next, so both work on the same files.
            fileParameters = new AcuImageFilter(configFiles.DefaultDataSettingsFolder);

            ImagingHandle.SetImageFilterFolderName(configFiles.DefaultDataSettingsFolder);

            // Engineering ranges. P4 and P5 run 5..30, and P6 and P7 run 5..90, because
            // UpdateSliders shows the n of a value stored as 101 × n (0505..3030 and 0505..9090).
            // P13, P15 and P19 use raw values. The P16 position is ten times the stored value.
            if (bEngineering)
            {
                sP4Name = "Edge Enhancement P4[0505..3030] = ";
                sP5Name = "Edge Enhancement P5[0505..3030] = ";
                sP6Name = "Uniformity P6[0505..9090] = ";
                sP7Name = "Uniformity P7[0505..9090] = ";
                sP13Name = "Eveness P13[0000..9999] = ";
                sP15Name = "Connectivity P15[0..9999] = ";
                sP16Name = "Feature P16[1.0..2.0] = ";
                sP19Name = "Tensor Filter Coefficient P19[0..7777] = ";

                this.AcuFilterSliderP4.Minimum = 5;
                this.AcuFilterSliderP4.Maximum = 30;
                this.AcuFilterSliderP4.TickFrequency = 1;
                this.AcuFilterSliderP4.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP4.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP4.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP5.Minimum = 5;
                this.AcuFilterSliderP5.Maximum = 30;
                this.AcuFilterSliderP5.TickFrequency = 1;
                this.AcuFilterSliderP5.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP5.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP5.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP6.Minimum = 5;
                this.AcuFilterSliderP6.Maximum = 90;
                this.AcuFilterSliderP6.TickFrequency = 1;
                this.AcuFilterSliderP6.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP6.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP6.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP7.Minimum = 5;
                this.AcuFilterSliderP7.Maximum = 90;
                this.AcuFilterSliderP7.TickFrequency = 1;
                this.AcuFilterSliderP7.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP7.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP7.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                // With snapping on, P13, P15 and P19 move in steps of 111 from 0. For example, ten
                // steps give 1110.
                this.AcuFilterSliderP13.Minimum = 0;
                this.AcuFilterSliderP13.Maximum = 9999;
                this.AcuFilterSliderP13.TickFrequency = 111;
                this.AcuFilterSliderP13.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP13.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP13.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP15.Minimum = 0;
                this.AcuFilterSliderP15.Maximum = 9999;
                this.AcuFilterSliderP15.TickFrequency = 111;
                this.AcuFilterSliderP15.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP15.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP15.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                // This 0..20 slider maps to a stored 0.0..2.0 through the divide-by-ten in
                // UpdateParameters. For example, position 15 is stored as 1.5.
                this.AcuFilterSliderP16.Minimum = 0;
                this.AcuFilterSliderP16.Maximum = 20;
                this.AcuFilterSliderP16.TickFrequency = 1;
                this.AcuFilterSliderP16.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP16.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP16.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP19.Minimum = 0;
                this.AcuFilterSliderP19.Maximum = 7777;
                this.AcuFilterSliderP19.TickFrequency = 111;
                this.AcuFilterSliderP19.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP19.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP19.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;
            }
            else
            {
                // Non-engineering ranges. P4 and P5 run 10..20 and P6 runs 10..40, which the 101 ×
                // n encoding stores as 1010..2020 and 1010..4040. P13 and P19 step by 1111.
                this.AcuFilterSliderP4.Minimum = 10;
                this.AcuFilterSliderP4.Maximum = 20;
                this.AcuFilterSliderP4.TickFrequency = 1;
                this.AcuFilterSliderP4.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP4.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP4.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP5.Minimum = 10;
                this.AcuFilterSliderP5.Maximum = 20;
                this.AcuFilterSliderP5.TickFrequency = 1;
                this.AcuFilterSliderP5.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP5.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP5.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP6.Minimum = 10;
                this.AcuFilterSliderP6.Maximum = 40;
                this.AcuFilterSliderP6.TickFrequency = 1;
                this.AcuFilterSliderP6.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP6.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP6.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                // P7 is left out in this mode. Its slider and label are disabled, UpdateSliders
                // and the parameter writers skip index 7, and SlidersEnabled keeps the slider off.
                this.AcuFilterSliderP7.IsEnabled = false;
                this.AcuFilterP7Name.IsEnabled = false;

                this.AcuFilterSliderP13.Minimum = 1111;
                this.AcuFilterSliderP13.Maximum = 3333;
                this.AcuFilterSliderP13.TickFrequency = 1111;
                this.AcuFilterSliderP13.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP13.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP13.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                // This slider takes 11, 22 or 33. The value is stored as 2200 plus the position,
                // except that position 33 is stored as 2244.
                this.AcuFilterSliderP15.Minimum = 11;
                this.AcuFilterSliderP15.Maximum = 33;
                this.AcuFilterSliderP15.TickFrequency = 11;
                this.AcuFilterSliderP15.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP15.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP15.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                // Here the 0..20 slider maps to a stored 1.00..1.20, using value = 1 + position /
                // 100.
                this.AcuFilterSliderP16.Minimum = 0;
                this.AcuFilterSliderP16.Maximum = 20;
                this.AcuFilterSliderP16.TickFrequency = 1;
                this.AcuFilterSliderP16.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP16.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP16.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;

                this.AcuFilterSliderP19.Minimum = 1111;
                this.AcuFilterSliderP19.Maximum = 9999;
                this.AcuFilterSliderP19.TickFrequency = 1111;
                this.AcuFilterSliderP19.IsSnapToTickEnabled = true;
                this.AcuFilterSliderP19.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
                this.AcuFilterSliderP19.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;
            }

            FiltersList = fileParameters.GetAllFilterNames();

            string sR = fileParameters.GetFilterRevision();

            // No filter file was found. The imaging defaults are written to disk one name at a
            // time so later reads find them, and the header then shows "Rev. Default".
            if (FiltersList.Count == 0)
            {
                System.Windows.MessageBox.Show("Filter parameters file does not exist. Default parameters will be loaded, instead.", "Filter warning", System.Windows.MessageBoxButton.OK);
                FiltersList = ImagingHandle.GetDefaultImageFilterNames();
                for (int i = 0; i < FiltersList.Count; i++)
                {
                    // FilterParams is set before each write, the same order Save uses, because
                    // WriteAcuFilterParamsFile is given only the name.
                    fileParameters.FilterParams = ImagingHandle.GetDefaultImageFilterParams(FiltersList[i]);
                    fileParameters.WriteAcuFilterParamsFile(FiltersList[i]);
                }
                sR = "Default";
            }

            // The revision comes from the file, or is "Default" after the fallback above.
            this.AcuFilterHeader.Text = this.AcuFilterHeader.Text + "\nRev. " + sR;

            for (int i = 0; i < FiltersList.Count; i++)
            {
                this.FilterComboBoxName.Items.Add(FiltersList[i].ToString());
            }
            // Selecting index 0 and the reads below need at least one filter name, from the file
            // or from the defaults.
            this.FilterComboBoxName.SelectedIndex = 0;

            // An empty list from the file read falls back to the imaging defaults for the same
            // name.
            lfTmpParams = fileParameters.ReadAcuFilterParamsFile(this.FilterComboBoxName.SelectedItem.ToString());
            if (lfTmpParams.Count == 0)
            {
                lfTmpParams = ImagingHandle.GetDefaultImageFilterParams(this.FilterComboBoxName.SelectedItem.ToString());
            }
            // UpdateSliders reads fileParameters.FilterParams, not lfTmpParams. It ends by setting
            // bControlClicked, and from then on slider moves are applied live.
            UpdateSliders();

            //check for custom presets and combine them
            this.FilterComboBoxPreset.Items.Add(sBlankPreset);
            // Presets are kept in the reference data folder and are listed per probe.
            presetMgr = new PresetsManager(configFiles.DefaultReferenceDataFolder);
            alCustomPresets = presetMgr.GetAllPresetNames(ImagingHandle.GetCurrentProbeName());
            for (int i = 0; i < alCustomPresets.Count; i++)
            {
                this.FilterComboBoxPreset.Items.Add(alCustomPresets[i].ToString());
            }
            // Index 0 is sBlankPreset, so the next line records the placeholder name. Save links
            // nothing to a preset until the user picks a real one.
            this.FilterComboBoxPreset.SelectedIndex = 0;

            sPresetName = this.FilterComboBoxPreset.Text;

            // The checkbox, the imaging layer and the sliders all start from bFilterEnable. The
            // selected filter is made active only when filtering is enabled.
            this.FilterEnableCheckbox.IsChecked = bFilterEnable;
            ImagingHandle.SetImageFilterEnable(bFilterEnable);
            SlidersEnabled(bFilterEnable);
            if (bFilterEnable)
            {
                ImagingHandle.SetImageFilter(this.FilterComboBoxName.SelectedItem.ToString());
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Enables or disables the sliders together. In non-engineering mode P7 stays disabled
        /// whatever is passed, matching the constructor.
        /// </summary>
        private void SlidersEnabled(bool enabled)
        {
            this.AcuFilterSliderP4.IsEnabled = enabled;
            this.AcuFilterSliderP5.IsEnabled = enabled;
            this.AcuFilterSliderP6.IsEnabled = enabled;
            if (bEngineering)
            {
                this.AcuFilterSliderP7.IsEnabled = enabled;
            }
            else
            {
                this.AcuFilterSliderP7.IsEnabled = false;
            }
            this.AcuFilterSliderP13.IsEnabled = enabled;
            this.AcuFilterSliderP15.IsEnabled = enabled;
            this.AcuFilterSliderP16.IsEnabled = enabled;
            this.AcuFilterSliderP19.IsEnabled = enabled;
        }

        /// <summary>
        /// Turns fileParameters.FilterParams into slider positions and label texts. bControlClicked
        /// is cleared first so the ValueChanged events raised by these assignments do not call
        /// ApplyFilterParameters. It is set again at the end.
        /// </summary>
        private void UpdateSliders()
        {
            bControlClicked = false;
            if (bEngineering)
            {
                // P4 to P7 are stored as 101 × n and shown as n. For example, 1515 gives (1515 −
                // 1010) % 100 = 5, plus 10 = 15. C# % keeps the sign of the dividend, so 505 gives
                // −505 % 100 = −5, plus 10 = 5. This recovers n for any n from 5 to 99.
                this.AcuFilterSliderP4.Value = 10 + ((int)(fileParameters.FilterParams[4])-1010) % 100;
                this.AcuFilterSliderP5.Value = 10 + ((int)(fileParameters.FilterParams[5]) - 1010) % 100;
                this.AcuFilterSliderP6.Value = 10 + ((int)(fileParameters.FilterParams[6]) - 1010) % 100;
                this.AcuFilterSliderP7.Value = 10 + ((int)(fileParameters.FilterParams[7]) - 1010) % 100;
                this.AcuFilterSliderP13.Value =   fileParameters.FilterParams[13];
                this.AcuFilterSliderP15.Value =  (int)fileParameters.FilterParams[15];
                // Stored P16 is multiplied by ten and cast to int. For example, 1.5 becomes
                // position 15.
                this.AcuFilterSliderP16.Value = (int)(fileParameters.FilterParams[16] * 10);
                this.AcuFilterSliderP19.Value = (int)fileParameters.FilterParams[19];

                // Labels show the stored value itself, such as 1515, not the slider position.
                this.AcuFilterP4Name.Text = sP4Name + fileParameters.FilterParams[4].ToString();
                this.AcuFilterP5Name.Text = sP5Name + fileParameters.FilterParams[5].ToString();
                this.AcuFilterP6Name.Text = sP6Name + fileParameters.FilterParams[6].ToString();
                this.AcuFilterP7Name.Text = sP7Name + fileParameters.FilterParams[7].ToString();
                this.AcuFilterP13Name.Text = sP13Name + fileParameters.FilterParams[13].ToString();
                this.AcuFilterP15Name.Text = sP15Name + fileParameters.FilterParams[15].ToString();
                this.AcuFilterP16Name.Text = sP16Name + fileParameters.FilterParams[16].ToString();
                this.AcuFilterP19Name.Text = sP19Name + fileParameters.FilterParams[19].ToString();
            }
            else
            {
                this.AcuFilterSliderP4.Value = 10 + ((int)(fileParameters.FilterParams[4]) - 1010) % 100;
                this.AcuFilterSliderP5.Value = 10 + ((int)(fileParameters.FilterParams[5]) - 1010) % 100;
                this.AcuFilterSliderP6.Value = 10 + ((int)(fileParameters.FilterParams[6]) - 1010) % 100;
                this.AcuFilterSliderP13.Value = fileParameters.FilterParams[13];
                // P15 is stored as 2211, 2222 or 2244. Subtracting 2200 gives 11, 22 or 44, and 44
                // is shown at the slider's top position 33 because the slider snaps only to
                // multiples of 11 up to 33.
                float tmp = fileParameters.FilterParams[15] - 2200;
                if (tmp == 44)
                {
                    tmp = 33;
                }
                this.AcuFilterSliderP15.Value = tmp;
                // The stored 1 + p / 100 is shown as p. For example, 1.1 gives position 10.
                this.AcuFilterSliderP16.Value = (int)((fileParameters.FilterParams[16] - 1.0) * 100.0);
                this.AcuFilterSliderP19.Value = fileParameters.FilterParams[19];

                this.AcuFilterP4Name.Text = sP4Name + fileParameters.FilterParams[4].ToString();
                this.AcuFilterP5Name.Text = sP5Name + fileParameters.FilterParams[5].ToString();
                this.AcuFilterP6Name.Text = sP6Name + fileParameters.FilterParams[6].ToString();
                this.AcuFilterP13Name.Text = sP13Name + fileParameters.FilterParams[13].ToString();
                this.AcuFilterP15Name.Text = sP15Name + fileParameters.FilterParams[15].ToString();
                this.AcuFilterP16Name.Text = sP16Name + fileParameters.FilterParams[16].ToString();
                this.AcuFilterP19Name.Text = sP19Name + fileParameters.FilterParams[19].ToString();
            }
            bControlClicked = true;
        }

        /// <summary>
        /// Inverse of UpdateSliders. It writes the current slider positions back into
        /// fileParameters.FilterParams, ready for WriteAcuFilterParamsFile. It changes neither the
        /// labels nor the live filter.
        /// </summary>
        private void UpdateParameters()
        {
            if (bEngineering)
            {
                // Position n is stored as 100 × n + n. For example, 15 becomes 1515 and 5 becomes
                // 505, which UpdateSliders turns back into 15 and 5.
                fileParameters.FilterParams[4] = 100.0f * (float)AcuFilterSliderP4.Value + (float)AcuFilterSliderP4.Value;
                fileParameters.FilterParams[5] = 100.0f * (float)AcuFilterSliderP5.Value + (float)AcuFilterSliderP5.Value;
                fileParameters.FilterParams[6] = 100.0f * (float)AcuFilterSliderP6.Value + (float)AcuFilterSliderP6.Value;
                fileParameters.FilterParams[7] = 100.0f * (float)AcuFilterSliderP7.Value + (float)AcuFilterSliderP7.Value;
                fileParameters.FilterParams[13] = (float)AcuFilterSliderP13.Value;
                fileParameters.FilterParams[15] = (float)AcuFilterSliderP15.Value;
                fileParameters.FilterParams[16] = (float)(AcuFilterSliderP16.Value / 10.0);
                fileParameters.FilterParams[19] = (float)AcuFilterSliderP19.Value;
            }
            else
            {
                fileParameters.FilterParams[4] = 100.0f * (float)AcuFilterSliderP4.Value + (float)AcuFilterSliderP4.Value;
                fileParameters.FilterParams[5] = 100.0f * (float)AcuFilterSliderP5.Value + (float)AcuFilterSliderP5.Value;
                fileParameters.FilterParams[6] = 100.0f * (float)AcuFilterSliderP6.Value + (float)AcuFilterSliderP6.Value;
                fileParameters.FilterParams[13] = (float)AcuFilterSliderP13.Value;
                // Position 33 is stored as 2244, not 2233, reversing the 44-to-33 mapping in
                // UpdateSliders. Positions 11 and 22 become 2211 and 2222.
                float AcuFilterSliderP15Value = (float)AcuFilterSliderP15.Value;
                if (AcuFilterSliderP15.Value == 33)
                {
                    AcuFilterSliderP15Value = 44;
                }
                fileParameters.FilterParams[15] = 2200 + AcuFilterSliderP15Value;
                // Position p becomes 1 + p / 100. For example, 20 becomes 1.2.
                double AcuFilterSliderP16Value = (float)AcuFilterSliderP16.Value;
                AcuFilterSliderP16Value = 1.0 + AcuFilterSliderP16Value / 100.0;
                fileParameters.FilterParams[16] = (float)AcuFilterSliderP16Value;
                fileParameters.FilterParams[19] = (float)AcuFilterSliderP19.Value;
            }
        }

        /// <summary>
        /// Builds the live set from the sliders, using the same encodings as UpdateParameters but
        /// writing into lfTmpParams. It then refreshes the labels from that set and hands it to
        /// ApplyImageFilterSet. fileParameters is not touched, so nothing reaches disk until Save.
        /// In non-engineering mode, index 7 keeps whatever was loaded.
        /// </summary>
        private void ApplyFilterParameters()
        {
            if (bEngineering)
            {
                lfTmpParams[4] = 100.0f * (float)AcuFilterSliderP4.Value + (float)AcuFilterSliderP4.Value;
                lfTmpParams[5] = 100.0f * (float)AcuFilterSliderP5.Value + (float)AcuFilterSliderP5.Value;
                lfTmpParams[6] = 100.0f * (float)AcuFilterSliderP6.Value + (float)AcuFilterSliderP6.Value;
                lfTmpParams[7] = 100.0f * (float)AcuFilterSliderP7.Value + (float)AcuFilterSliderP7.Value;
                lfTmpParams[13] = (float)AcuFilterSliderP13.Value;
                lfTmpParams[15] = (float)AcuFilterSliderP15.Value;
                lfTmpParams[16] = (float)(AcuFilterSliderP16.Value / 10.0);
                lfTmpParams[19] = (float)AcuFilterSliderP19.Value;

                this.AcuFilterP4Name.Text = sP4Name + lfTmpParams[4].ToString();
                this.AcuFilterP5Name.Text = sP5Name + lfTmpParams[5].ToString();
                this.AcuFilterP6Name.Text = sP6Name + lfTmpParams[6].ToString();
                this.AcuFilterP7Name.Text = sP7Name + lfTmpParams[7].ToString();
                this.AcuFilterP13Name.Text = sP13Name + lfTmpParams[13].ToString();
                this.AcuFilterP15Name.Text = sP15Name + lfTmpParams[15].ToString();
                this.AcuFilterP16Name.Text = sP16Name + lfTmpParams[16].ToString();
                this.AcuFilterP19Name.Text = sP19Name + lfTmpParams[19].ToString();
            }
            else
            {
                lfTmpParams[4] = 100.0f * (float)AcuFilterSliderP4.Value + (float)AcuFilterSliderP4.Value;
                lfTmpParams[5] = 100.0f * (float)AcuFilterSliderP5.Value + (float)AcuFilterSliderP5.Value;
                lfTmpParams[6] = 100.0f * (float)AcuFilterSliderP6.Value + (float)AcuFilterSliderP6.Value;
                lfTmpParams[13] = (float)AcuFilterSliderP13.Value;
                float AcuFilterSliderP15Value = (float)AcuFilterSliderP15.Value;
                if (AcuFilterSliderP15.Value == 33)
                {
                    AcuFilterSliderP15Value = 44;
                }
                lfTmpParams[15] = 2200 + AcuFilterSliderP15Value;
                double AcuFilterSliderP16Value = (float)AcuFilterSliderP16.Value;
                AcuFilterSliderP16Value = 1.0 + AcuFilterSliderP16Value / 100.0;
                lfTmpParams[16] = (float)AcuFilterSliderP16Value;
                lfTmpParams[19] = (float)AcuFilterSliderP19.Value;

                this.AcuFilterP4Name.Text = sP4Name + lfTmpParams[4].ToString();
                this.AcuFilterP5Name.Text = sP5Name + lfTmpParams[5].ToString();
                this.AcuFilterP6Name.Text = sP6Name + lfTmpParams[6].ToString();
                this.AcuFilterP13Name.Text = sP13Name + lfTmpParams[13].ToString();
                this.AcuFilterP15Name.Text = sP15Name + lfTmpParams[15].ToString();
                this.AcuFilterP16Name.Text = sP16Name + lfTmpParams[16].ToString();
                this.AcuFilterP19Name.Text = sP19Name + lfTmpParams[19].ToString();
            }

            // Called after every index is written, so the imaging layer receives one complete set
            // for each slider event.
            ImagingHandle.ApplyImageFilterSet(this.lfTmpParams);
       }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Records the chosen preset for Save and asks presetMgr to load that preset's settings.
        /// </summary>
        private void FilterComboBoxPreset_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            sPresetName = FilterComboBoxPreset.SelectedItem.ToString();
            presetMgr.GetPresetSettings(sPresetName);
        }            

        /// <summary>
        /// Runs whenever the filter list closes, whether or not the choice changed. It reloads the
        /// selected set (falling back to the defaults if the file read is empty), makes it the
        /// imaging layer's filter, and refreshes the sliders. The index check skips the case where
        /// nothing is selected.
        /// </summary>
        private void FilterComboBoxName_DropDownClosed(object sender, EventArgs e)
        {
            if (this.FilterComboBoxName.SelectedIndex > -1)
            {
                lfTmpParams = fileParameters.ReadAcuFilterParamsFile(this.FilterComboBoxName.SelectedItem.ToString());
                if (lfTmpParams.Count == 0)
                {
                    lfTmpParams = ImagingHandle.GetDefaultImageFilterParams(this.FilterComboBoxName.SelectedItem.ToString());
                }
                ImagingHandle.SetImageFilter(this.FilterComboBoxName.SelectedItem.ToString());
                UpdateSliders();
            }
        }

        private void FilterComboBoxPreset_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void FilterComboBoxName_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Saves under the name in the combo box text, so typing a new name creates a new filter
        /// set. That name is added to the list only once.
        /// </summary>
        private void FilterParamsButtonSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.FilterComboBoxName.Text.Length > 0)
            {
                if (this.FilterComboBoxName.Items.IndexOf(this.FilterComboBoxName.Text) == -1)
                    this.FilterComboBoxName.Items.Add(this.FilterComboBoxName.Text);
                // Sliders are copied into FilterParams before the write, so the file receives the
                // values shown on screen.
                UpdateParameters();
                fileParameters.WriteAcuFilterParamsFile(this.FilterComboBoxName.Text);

                //save the filter specific preset settings too
                if (System.Windows.MessageBox.Show("Are you sure you want to link this filter settings to the selected preset.", "Saving filter to preset", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
                {
                    // A real preset has the filter name stored in it and is saved, which links the
                    // two. The placeholder entry is skipped even after the user confirms.
                    if (sPresetName != this.sBlankPreset)
                    {
                        presetMgr.PresetsFilterName = this.FilterComboBoxName.Text;
                        presetMgr.SavePreset(sPresetName);
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("The filter set has to have a name.", "Saving filter error");
            }
        }

        /// <summary>
        /// Discards unsaved slider changes by reloading the selected set and reselecting it in the
        /// imaging layer. UpdateSliders runs with bControlClicked false, so restoring the sliders
        /// sends no live updates.
        /// </summary>
        private void FilterParamsButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            lfTmpParams = fileParameters.ReadAcuFilterParamsFile(this.FilterComboBoxName.SelectedItem.ToString());
            if (lfTmpParams.Count == 0)
            {
                lfTmpParams = ImagingHandle.GetDefaultImageFilterParams(this.FilterComboBoxName.SelectedItem.ToString());
            }
            UpdateSliders();
            ImagingHandle.SetImageFilter(this.FilterComboBoxName.SelectedItem.ToString());
        }

        private void FilterEnableCheckbox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The flag is toggled rather than read from IsChecked, and the checkbox is then set to
            // match it.
            bFilterEnable = !bFilterEnable;
            if (bFilterEnable)
            {
                this.FilterEnableCheckbox.IsChecked = true;
                SlidersEnabled(true);
            }
            else
            {
                this.FilterEnableCheckbox.IsChecked = false;
                SlidersEnabled(false);
            }
            // The imaging layer is told only after the sliders have been enabled or disabled.
            ImagingHandle.SetImageFilterEnable(bFilterEnable);
        }
   
        private void CloseFilterManagerButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //close the filter dialog window: its closing runs HandleClosingFilterDialog
            if (DataDispatcher.MainWindowHandle.winFilterDialog != null)
            {
                // Only the window held by MainWindowHandle is closed. With no such window, the
                // click does nothing.
                DataDispatcher.MainWindowHandle.winFilterDialog.Close();
            }
        }

        // the filter dialog window is closing (through its own close button or the Close button above): the filter in effect before is put back
        public void HandleClosingFilterDialog(object sender, EventArgs e)
        {
            // currentFilter is read once in the constructor, so this puts back that filter even
            // after a set has been saved under another name.
            ImagingHandle.SetImageFilter(currentFilter);
        }

        /// <summary>
        /// Each ValueChanged handler applies the whole slider set live once bControlClicked is
        /// true. Values set from code inside UpdateSliders are ignored.
        /// </summary>
        private void AcuFilterSliderP4_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                lfTmpParams[4] = (float)AcuFilterSliderP4.Value;
                ApplyFilterParameters();
            }
        }

        private void AcuFilterSliderP5_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                lfTmpParams[5] = (float)AcuFilterSliderP5.Value;
                ApplyFilterParameters();
            }
        }

        /// <summary>
        /// From here on, the handlers call ApplyFilterParameters directly; it rebuilds every index
        /// from the sliders.
        /// </summary>
        private void AcuFilterSliderP6_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                ApplyFilterParameters();
            }
        }

        private void AcuFilterSliderP7_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                ApplyFilterParameters();
            }
        }

        private void AcuFilterSliderP13_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                ApplyFilterParameters();
            }
        }

        private void AcuFilterSliderP15_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                ApplyFilterParameters();
            }
        }

        private void AcuFilterSliderP16_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                ApplyFilterParameters();
            }
        }

        private void AcuFilterSliderP19_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlClicked)
            {
                ApplyFilterParameters();
            }
        }

        /// <summary>
        /// The mouse-capture handlers have empty bodies, so live updates come only from the
        /// ValueChanged handlers, once per snapped value change during a drag.
        /// </summary>
        private void AcuFilterSliderP4_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP4_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP5_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP5_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP6_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP6_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP7_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP7_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP13_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP13_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP15_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP15_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP16_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP16_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP19_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void AcuFilterSliderP19_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        /// <summary>
        /// Clears the shared handle set in the constructor, so DataDispatcher no longer refers to
        /// an unloaded control.
        /// </summary>
        private void FilterManagerControl1_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            DataDispatcher.FilterManagerControlHandle = null;
        }
        #endregion
    }
}
