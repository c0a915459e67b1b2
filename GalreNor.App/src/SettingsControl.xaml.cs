/*
 * Keeps the clinician and facility picked from the user-settings lists and stores the chosen index
 * back to the settings file. In ViewBladder11 mode it also offers a check box for showing the
 * preset's reference image. Every change reads the file again before writing it, so values that
 * other screens stored are kept. Toggling the check box raises an event that names the current
 * preset, so a listener can apply that preset again. The image-filter button opens at most one
 * filter manager window, owned by the main window.
 */
using System.Windows;
using System.Windows.Controls;
using DataPersistance;

namespace GalreNor.App
{
    /// <summary>
    /// Settings menu: the clinician and facility that go into the patient records, chosen from the
    /// user settings' lists, and in ViewBladder mode whether the preset's reference image is shown.
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        /// <summary>
        /// Carries the name of the preset to apply again after the reference-image setting changes.
        /// </summary>
        public delegate void SettingsPresetHandler(string name);
        public event SettingsPresetHandler OnUpdateActivatePresetEvent;

        /// <summary>
        /// Empty until a selection is made. Setting the saved index in the constructor already
        /// raises the selection handler, which fills it in.
        /// </summary>
        public string sClinician = "";
        public string sFacility = "";
        private UserSettingsFile userSettingsFile;

        public SettingsControl()
        {
            InitializeComponent();
            DataDispatcher.SettingsControlHandle = this;

            // Read once here to get the lists, the saved indexes and the reference-image flag.
            userSettingsFile = new UserSettingsFile();
            userSettingsFile.ReadUserSettingsIniFile();

            foreach (object clinician in userSettingsFile.UserPrefClinician)
            {
                SettingsComboBoxClinician.Items.Add(clinician.ToString());
            }
            foreach (object facility in userSettingsFile.UserPrefFacility)
            {
                SettingsComboBoxFacility.Items.Add(facility.ToString());
            }
            // A saved index at or past the end of the list is not applied, so nothing is selected.
            // Selecting here raises the handler, which writes nothing because the index matches
            // the file.
            if (userSettingsFile.UserPrefClinicianIdx < SettingsComboBoxClinician.Items.Count)
            {
                SettingsComboBoxClinician.SelectedIndex = userSettingsFile.UserPrefClinicianIdx;
            }
            if (userSettingsFile.UserPrefFacilityIdx < SettingsComboBoxFacility.Items.Count)
            {
                SettingsComboBoxFacility.SelectedIndex = userSettingsFile.UserPrefFacilityIdx;
            }

            SettingsViewBladderModeCheckBox.IsChecked = userSettingsFile.UserPrefDisplayReference;
            // Only ViewBladder11 mode offers the check box; in every other mode it is collapsed.
            if (ImagingControl.CustomInterfaceHandle.sApplicationMode != "ViewBladder11")
            {
                SettingsViewBladderModeCheckBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// In ViewBladder mode: true shows the preset's reference image, false blanks the image.
        /// </summary>
        public bool ViewBladderMode
        {
            // Returns the flag as this control last read or wrote it, not a fresh read of the
            // file.
            get { return userSettingsFile.UserPrefDisplayReference; }
        }

        private void SettingsComboBoxClinician_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index means the selection was cleared, and nothing is stored then.
            if (SettingsComboBoxClinician.SelectedIndex >= 0)
            {
                userSettingsFile.ReadUserSettingsIniFile(); // other screens write the file too
                sClinician = SettingsComboBoxClinician.SelectedItem.ToString();
                // The file is written only on a real change; e.g. a saved index of 2 with
                // selection 2 writes nothing.
                if (userSettingsFile.UserPrefClinicianIdx != SettingsComboBoxClinician.SelectedIndex)
                {
                    userSettingsFile.UserPrefClinicianIdx = SettingsComboBoxClinician.SelectedIndex;
                    userSettingsFile.WriteUserSettingsIniFile();
                }
            }
        }

        private void SettingsComboBoxFacility_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SettingsComboBoxFacility.SelectedIndex >= 0)
            {
                userSettingsFile.ReadUserSettingsIniFile(); // other screens write the file too
                sFacility = SettingsComboBoxFacility.SelectedItem.ToString();
                if (userSettingsFile.UserPrefFacilityIdx != SettingsComboBoxFacility.SelectedIndex)
                {
                    userSettingsFile.UserPrefFacilityIdx = SettingsComboBoxFacility.SelectedIndex;
                    userSettingsFile.WriteUserSettingsIniFile();
                }
            }
        }

        private void SettingsViewBladderModeCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Re-read first, so the write carries the other screens' latest values along with the
            // new flag.
            userSettingsFile.ReadUserSettingsIniFile();
            userSettingsFile.UserPrefDisplayReference = SettingsViewBladderModeCheckBox.IsChecked == true;
            userSettingsFile.WriteUserSettingsIniFile();

            // apply the current preset again, so its reference image is shown or not
            if (OnUpdateActivatePresetEvent != null)
            {
                OnUpdateActivatePresetEvent(DataDispatcher.ProbeSelectionControlHandle.sCurrentPresetName);
            }
        }

        /// <summary>
        /// Opens the image-filter manager in its own window; closing the window goes through the manager's closing.
        /// </summary>
        private void SettingsButtonImageFilters_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = DataDispatcher.MainWindowHandle;
            // A non-null window means the manager is already open, and the click then does
            // nothing.
            if (main.winFilterDialog == null)
            {
                FilterManagerControl manager = new FilterManagerControl();
                main.winFilterDialog = new Window { Title = "Image Filters", Owner = main, SizeToContent = SizeToContent.WidthAndHeight };
                main.winFilterDialog.Content = manager;
                main.winFilterDialog.Closing += manager.HandleClosingFilterDialog;
                // Clearing the field when the window closes lets the next click open a fresh
                // manager.
                main.winFilterDialog.Closed += (s, a) => main.winFilterDialog = null;
                main.winFilterDialog.Show();
            }
        }
    }
}
