/*
 * Collects, looks up, saves and removes patient records on a WPF user control, keeping the form
 * controls, two cached lists and a shared ReportManager in step. The constructor creates the
 * ReportManager, publishes it and the control through DataDispatcher, and fills the last-name
 * combo box through SortPatientData. Most actions pick a record with SetExamPatientIndex and then
 * read or write the manager's current-patient properties, so the index is set before those
 * properties are touched. Saving runs through SavingPatient and CopyPatientData. The exit button
 * ends the flow: it saves when needed, may raise the exam-folder event and then raises the display
 * event.
 */
using System.Collections;
using DataPersistance;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreNor.App
{
    /// <summary>
    /// Page for collection patient information.
    /// </summary>
    public partial class PatientInformationControl : UserControl
    {
        /// <summary>
        /// Shared with other screens through DataDispatcher.ReportManagerHandle. It is assigned
        /// only in the constructor's two customer-type branches.
        /// </summary>
        public PatientDatabase.ReportManager reportMgr;

        /// <summary>
        /// Filled from reportMgr by SortPatientData, and again after a new patient is saved or one
        /// is removed. SavingPatient loops over its Count when it searches for an existing patient.
        /// </summary>
        private ArrayList alLastNames;
        /// <summary>
        /// PatientTextboxPatientID_KeyDown uses an index in this list as the combo box and exam
        /// index. The list is therefore treated as lining up with the last-name list and the combo
        /// box items.
        /// </summary>
        private ArrayList alPatientsID;
        private DataPersistance.UserSettingsFile userSettingsFile;
        /// <summary>
        /// Supplies the default settings and patient folders at start-up and the generic images
        /// folder that the exit button checks.
        /// </summary>
        private DataPersistance.ConfigFiles cfgFiles;
        public string sPatientDataFolder;
        private bool bNewPatientSaved;
        public string sPatientDisplayData = "";
        /// <summary>
        /// Holds the single delimiter character of stored birth dates as a string, or "" until one
        /// has been found. For text shaped like dd.MM.yyyy, IndexOfAny returns 2, so this becomes
        /// ".".
        /// </summary>
        private string sDateFormat = "";
        /// <summary>
        /// Every character that can separate the parts of a date. The first one found in a birth
        /// date becomes sDateFormat.
        /// </summary>
        private char[] DateDelimiters = { '/', '-', ':', ';', '+', '+', '(', ')', '%', '{', '}', '[', ']', '|', '\\', '.', ',' };
        /// <summary>
        /// The current culture's short date pattern. It is the only format CopyPatientData accepts,
        /// and it is shown in the empty date box as a hint.
        /// </summary>
        private string sysDateFormat = "";
        public delegate void PatientInfoHandler(string input);
        public event PatientInfoHandler OnDisplayPatientInfo;
        public delegate void PatientExamFolderHandler();
        public event PatientExamFolderHandler OnPatientExamFolder;
        public string sExamedPatientID = "";
        /// <summary>
        /// Index of the selected patient in the combo box and in reportMgr, or -1 when none is
        /// selected.
        /// </summary>
        private int iPatientIndex = -1;
        private int iExamNo = -1;
        /// <summary>
        /// Set after the first successful exit. From then on, leaving the screen first closes the
        /// recent exam if it was not saved.
        /// </summary>
        private bool bFirstExam = false;
        /// <summary>
        /// Set to false each time the exit button accepts a patient. Save and exit call
        /// CloseRecentExam while it is false and keep the value that call returns.
        /// </summary>
        public bool bExamSaved = true;

        public PatientInformationControl()
        {
            InitializeComponent();

            // Registers this instance so that other screens can reach it, for example to call
            // EmptyInputs or UpdatePatientDataFolder.
            DataDispatcher.PatientInformationControlHandle = this;

            // Only this branch and the MIDEREN branch below create reportMgr and cfgFiles. No
            // other customer type assigns them.
            if ((ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.SLP4Plus) || ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.VIEWBLADDER || ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.NONE || ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.FENRARA)
            {
                cfgFiles = new DataPersistance.ConfigFiles();
                cfgFiles.GetDataPeristanceLibVersion();
                string sDefSettingsFolder = cfgFiles.DefaultDataSettingsFolder;

                userSettingsFile = new DataPersistance.UserSettingsFile();
                userSettingsFile.ReadUserSettingsIniFile();
                string sSavePatientDataFolder = userSettingsFile.UserPrefPatientDataFolder;

                // An empty saved preference falls back to the default patient folder. That default
                // is written back to the settings file, so the next start finds it.
                if (sSavePatientDataFolder.Length == 0)
                {
                    sSavePatientDataFolder = cfgFiles.DefaultPatientsDataFolder;
                    userSettingsFile.UserPrefPatientDataFolder = cfgFiles.DefaultPatientsDataFolder;
                    userSettingsFile.WriteUserSettingsIniFile();
                }

                DataDispatcher.ReportManagerHandle = new PatientDatabase.ReportManager();
                reportMgr = DataDispatcher.ReportManagerHandle;

                // The settings path and the data folder are given to the manager before
                // SortPatientData makes its first read.
                reportMgr.SetSettingsPath(sDefSettingsFolder);

                sysDateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                // The box shows the pattern itself as a hint. The GotFocus handler clears it when
                // the user enters the box.
                PatientTextboxDateOfBirth.Text = sysDateFormat;
                PatientNameOrderCheckBox.IsChecked = userSettingsFile.UserPrefSortPatients;
                reportMgr.SetPatientDataFolder(sSavePatientDataFolder);
                SortPatientData(userSettingsFile.UserPrefSortPatients);
            }
            else if (ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.MIDEREN)
            {
                // This type reads no settings files and loads no list. Its patient comes from the
                // customer interface, and calls that move the exam patient index are skipped for
                // it throughout the control.
                cfgFiles = new DataPersistance.ConfigFiles();
                DataDispatcher.ReportManagerHandle = new PatientDatabase.ReportManager();
                reportMgr = DataDispatcher.ReportManagerHandle;

                sPatientDisplayData = "";
                // Each non-empty customer field is appended with ", " after it, except sex. For
                // example, name N and ID 42 with an empty birth date and sex give "N, 42, ".
                if (ImagingControl.CustomInterfaceHandle.sCustomerPatientName != "") sPatientDisplayData += ImagingControl.CustomInterfaceHandle.sCustomerPatientName + ", ";
                if (ImagingControl.CustomInterfaceHandle.sCustomerPatientID != "") sPatientDisplayData += ImagingControl.CustomInterfaceHandle.sCustomerPatientID + ", ";
                if (ImagingControl.CustomInterfaceHandle.sCustomerPatientDOB != "") sPatientDisplayData += ImagingControl.CustomInterfaceHandle.sCustomerPatientDOB + ", ";
                if (ImagingControl.CustomInterfaceHandle.sCustomerPatientSex != "") sPatientDisplayData += ImagingControl.CustomInterfaceHandle.sCustomerPatientSex;
            }
        }

        /// <summary>
        /// Reloads the whole patient list into the combo box. The sort order comes from
        /// userSettingsFile.UserPrefSortPatients, so callers set that preference before they call
        /// this method.
        /// </summary>
        private void SortPatientData(bool sort)
        {
            int readPatients = reportMgr.ReadAllPatientsData(userSettingsFile.UserPrefSortPatients);

            // A result of -2 is reported as a corrupt database. The method still goes on and
            // rebuilds the list from whatever the manager returns.
            if (readPatients == -2)
            {
                MessageBox.Show("The patient database file is corrupt.", "Patient database error");
            }

            // Both the cached list and the combo items are cleared before the reload, so entries
            // are not added twice.
            if (alLastNames != null)
            {
                alLastNames.Clear();
                PatientComboBoxLastName.Items.Clear();
            }
            alLastNames = reportMgr.GetPatientsLastName();
            alPatientsID = reportMgr.GetPatientsID();

            if (alLastNames.Capacity > 0)
            {
                for (int i = 0; i < alLastNames.Count; i++)
                {
                    PatientComboBoxLastName.Items.Add(alLastNames[i]);
                }
                // Selects the first record so that its stored birth date can be used to learn the
                // delimiter below.
                reportMgr.SetExamPatientIndex(0);

                int iDateFormatIndex = reportMgr.PatientBirthDate.IndexOfAny(DateDelimiters);  // Patient's birth date formatting - the same for all collected date fields.
                // A result greater than 0 is required, so a delimiter found at position 0 and the
                // -1 of "no delimiter" are both ignored.
                if (iDateFormatIndex > 0)
                {
                    sDateFormat = reportMgr.PatientBirthDate.Substring(iDateFormatIndex, 1);
                }

                // After the delimiter has been learned, the selection is cleared again, so that no
                // patient is shown after a reload.
                iPatientIndex = -1;
                reportMgr.SetExamPatientIndex(iPatientIndex);
                PatientComboBoxLastName.SelectedIndex = iPatientIndex;

                if (iPatientIndex >= 0)
                {
                    FillInPatientData(PatientComboBoxLastName.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Called from outside to change the patient data folder. Both the local copy and the
        /// manager are updated.
        /// </summary>
        public void UpdatePatientDataFolder(string folder)
        {
            sPatientDataFolder = folder;
            reportMgr.SetPatientDataFolder(folder);
        }

        /// <summary>
        /// Raises OnDisplayPatientInfo only when it has a subscriber. The event field is null while
        /// nobody is subscribed.
        /// </summary>
        public void UpdatePatientInfoDisplay(string patientinfo)
        {
            if (OnDisplayPatientInfo != null)
            {
                OnDisplayPatientInfo(patientinfo);
            }
        }

        /// <summary>
        /// Raises OnPatientExamFolder with the same null guard. The exit button calls it when the
        /// user agrees to save exam images.
        /// </summary>
        public void UpdatePatientExamFolder()
        {
            if (OnPatientExamFolder != null)
            {
                OnPatientExamFolder();
            }
        }

        /// <summary>
        /// Selects the record at index and compares newpatient with that record's last name, first
        /// name, ID, birth date and sex, joined with no separator.
        /// </summary>
        private bool IsThisPatientInDatabaseOld(int index, string newpatient)
        {
            if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != CUSTOMERTYPE.MIDEREN) reportMgr.SetExamPatientIndex(index);

            string sCurrentPatient = reportMgr.PatientLastName +
                                     reportMgr.PatientFirstName +
                                     reportMgr.PatientID +
                                     reportMgr.PatientBirthDate +
                                     reportMgr.PatientSex;

            if (newpatient != sCurrentPatient)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A match needs both the last name and the ID in the ID text box to equal the record at
        /// index. First name and birth date are not compared, so the same last name with a
        /// different ID returns false.
        /// </summary>
        private bool IsThisPatientInDatabase(int index, string newpatientlastname)
        {
            // This moves the manager's exam index as a side effect, so after a search the manager
            // points at the last index checked.
            if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != CUSTOMERTYPE.MIDEREN) reportMgr.SetExamPatientIndex(index);

            if (newpatientlastname == reportMgr.PatientLastName)
            {
                if (reportMgr.PatientID == PatientTextboxPatientID.Text)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// For an index of 0 or more, selects that record in the combo box and in reportMgr and
        /// copies its fields into the controls. A negative index changes nothing.
        /// </summary>
        private void FillInPatientData(int index)
        {
            if (index >= 0)
            {
                iPatientIndex = index;

                PatientComboBoxLastName.SelectedIndex = index;
                if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != CUSTOMERTYPE.MIDEREN) reportMgr.SetExamPatientIndex(index);
                PatientTextboxFirstName.Text = reportMgr.PatientFirstName;
                PatientTextboxPatientID.Text = reportMgr.PatientID;
                PatientTextboxDateOfBirth.Text = reportMgr.PatientBirthDate;
                PatientTextBoxNotes.Text = reportMgr.PatientNote;

                // Both radio buttons are cleared first. A stored sex other than "F" or "M"
                // therefore leaves neither checked.
                PatientRadioButtonMale.IsChecked = false;
                PatientRadioButtonFemale.IsChecked = false;

                if (reportMgr.PatientSex == "F") PatientRadioButtonFemale.IsChecked = true;
                if (reportMgr.PatientSex == "M") PatientRadioButtonMale.IsChecked = true;

                if (reportMgr.PatientBirthDate != "")
                {
                    int iDateFormatIndex = PatientTextboxDateOfBirth.Text.IndexOfAny(DateDelimiters);  // Patient's birth date formatting - the same for all collected date fields.
                    if (iDateFormatIndex > 0)
                    {
                        sDateFormat = reportMgr.PatientBirthDate.Substring(iDateFormatIndex, 1);
                    }
                }
            }
        }

        /// <summary>
        /// The list is reloaded every time the drop-down opens. SortPatientData can reset the
        /// selection to -1, so the saved flag is worked out after the reload.
        /// </summary>
        private void PatientComboBoxLastName_DropDownOpened(object sender, System.EventArgs e)
        {
            SortPatientData(PatientNameOrderCheckBox.IsChecked.Value);

            if (PatientComboBoxLastName.SelectedIndex == -1) bNewPatientSaved = false;
            else bNewPatientSaved = true;
        }

        /// <summary>
        /// Fills the form from the chosen item and records it as the current, already stored
        /// patient. An empty list does nothing.
        /// </summary>
        private void PatientComboBoxLastName_DropDownClosed(object sender, System.EventArgs e)
        {
            if (PatientComboBoxLastName.Items.Count > 0)
            {
                FillInPatientData(PatientComboBoxLastName.SelectedIndex);
                iExamNo++;

                // Builds the display text from last name, first name, ID and birth date. It is
                // shown only later, when the exit button raises the event.
                sPatientDisplayData = PatientComboBoxLastName.Text + ", " + PatientTextboxFirstName.Text + ", " + PatientTextboxPatientID.Text + ", " + PatientTextboxDateOfBirth.Text;
                iPatientIndex = PatientComboBoxLastName.SelectedIndex;

                if (PatientComboBoxLastName.SelectedIndex == -1) bNewPatientSaved = false;
                else bNewPatientSaved = true;
            }
        }

        /// <summary>
        /// Returns true only when every form field and the loaded record's last name are non-empty,
        /// and at least one of last name, first name, birth date or ID differs from the loaded
        /// record. Notes and sex are not compared. Editing only the first name of a loaded patient
        /// returns true.
        /// </summary>
        private bool CheckForModifiedPatientRecord()
        {
            if ((PatientComboBoxLastName.Text.Length > 0) &&
                (PatientTextboxFirstName.Text.Length > 0) &&
                (PatientTextboxPatientID.Text.Length > 0) &&
                (PatientTextboxDateOfBirth.Text.Length > 0) &&
                (PatientTextboxPatientID.Text.Length > 0) &&
                 reportMgr.PatientLastName.Length > 0)
            {
                if ((PatientComboBoxLastName.Text != reportMgr.PatientLastName) ||
                    (PatientTextboxFirstName.Text != reportMgr.PatientFirstName) ||
                    (PatientTextboxDateOfBirth.Text != reportMgr.PatientBirthDate) ||
                    (PatientTextboxPatientID.Text != reportMgr.PatientID))
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Overwrites the currently selected record with the form. It stops before writing if
        /// CopyPatientData rejects the sex or the date.
        /// </summary>
        private void SavePatientRecord()
        {
            if (CopyPatientData() == false) return;
            reportMgr.PatientLastName = PatientComboBoxLastName.Text;
            reportMgr.SavePatientExamRecord();
            reportMgr.OverwriteThisPatient(false);
            bNewPatientSaved = true;
        }

        private void SavingPatient()
        {
            PatientComboBoxLastName.Text = PatientComboBoxLastName.Text.TrimStart();  // Remove leading spaces if any
            PatientComboBoxLastName.Text = PatientComboBoxLastName.Text.TrimEnd();    // Remove trailing spaces if any
            PatientTextboxFirstName.Text = PatientTextboxFirstName.Text.TrimStart(); // Remove leading spaces if any
            PatientTextboxFirstName.Text = PatientTextboxFirstName.Text.TrimEnd();    // Remove trailing spaces if any
            PatientTextboxPatientID.Text = PatientTextboxPatientID.Text.TrimStart(); // Remove leading spaces if any
            PatientTextboxPatientID.Text = PatientTextboxPatientID.Text.TrimEnd();    // Remove trailing spaces if any

            // These casts throw if IsChecked is null. The radio buttons are only ever set to true
            // or false in this control.
            bool isFemale = (bool)PatientRadioButtonFemale.IsChecked;
            bool isMale = (bool)PatientRadioButtonMale.IsChecked;

            if ((PatientComboBoxLastName.Text == "") ||
                (PatientTextboxFirstName.Text == "") ||
                (PatientTextboxPatientID.Text == "") ||
                (PatientTextboxDateOfBirth.Text == "") ||
                ((!isMale) && (!isFemale)))
            {
                MessageBox.Show("All patient records need to be filled.", "Error", MessageBoxButton.OK);
                return;
            }

            // When a loaded record was edited and the user answers Yes, that record is
            // overwritten. Unedited records and a No answer fall through to the new-patient
            // search.
            if ((CheckForModifiedPatientRecord() == true) &&
                (MessageBox.Show("Do you want to overwrite this patient record?",
                                "Patient record",
                                 MessageBoxButton.YesNo) == MessageBoxResult.Yes))
            {
                SavePatientRecord();
                return;
            }
            // The ID list is refreshed and the form copied into reportMgr before the search, so
            // invalid sex or date input stops the save here.
            alPatientsID = reportMgr.GetPatientsID();
            if (CopyPatientData() == false)
            {
                return;
            }

            if (PatientComboBoxLastName.Text != "")
            {
                bool bExists = false;
                // The search stops at the first index whose last name and ID both match the form.
                for (int i = 0; i < alLastNames.Count; i++)
                {
                    if ((bExists = IsThisPatientInDatabase(i, PatientComboBoxLastName.Text)) == true) break;
                }
                if (bExists == false)
                {
                    // Copies the form again, because the search loop above has moved the exam
                    // patient index.
                    CopyPatientData();
                    reportMgr.SaveNewPatient();
                    alLastNames = reportMgr.GetPatientsLastName();
                    alPatientsID = reportMgr.GetPatientsID();

                    PatientComboBoxLastName.Items.Add(PatientComboBoxLastName.Text);
                    // The new name is appended to the combo box, so its index is the last item's
                    // index. The selection and iPatientIndex both point at it.
                    iPatientIndex = PatientComboBoxLastName.Items.Count - 1;
                    PatientComboBoxLastName.SelectedIndex = iPatientIndex;
                    bNewPatientSaved = true;
                    MessageBox.Show("Patient data has been saved.", "Patient saved");
                }
                else
                {
                    // Patient already exists.
                    bNewPatientSaved = true;
                    // For an existing patient only the note can change here, and only after the
                    // user confirms. The overwrite then goes to the record the search matched.
                    if ((PatientTextBoxNotes.Text != reportMgr.PatientNote) &&
                        (MessageBox.Show("Do you want to change this patient's note?",
                                         "Editing patient",
                                         MessageBoxButton.YesNo) == MessageBoxResult.Yes))
                    {
                        reportMgr.PatientNote = PatientTextBoxNotes.Text;
                        reportMgr.OverwriteThisPatient(false);
                    }
                }
            }
            else
            {
                MessageBox.Show("Enter patient's last name.", "Patient information error");
            }
        }

        /// <summary>
        /// Closes an unsaved recent exam before it saves the patient. The close result becomes the
        /// new bExamSaved.
        /// </summary>
        private void PatientButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (bExamSaved == false)
            {
                bExamSaved = DataDispatcher.NewExamDialogHandle.CloseRecentExam();
            }
            SavingPatient();
        }

        /// <summary>
        /// Returns "F" when Female is checked, otherwise "M" when Male is checked. It returns ""
        /// when neither is checked, and CopyPatientData treats that as an error.
        /// </summary>
        private string GetPatientSex()
        {
            if (PatientRadioButtonFemale.IsChecked == true) return "F";
            else if (PatientRadioButtonMale.IsChecked == true)
                return "M";

            return "";
        }

        /// <summary>
        /// Just empty all controls
        /// </summary>
        public void EmptyInputs()
        {
            // The birth date box gets the culture pattern back as its hint, not an empty string.
            PatientComboBoxLastName.Text = "";
            PatientTextboxFirstName.Text = "";
            PatientTextboxPatientID.Text = "";
            PatientTextboxDateOfBirth.Text = sysDateFormat;
            PatientTextBoxNotes.Text = "";

            // the exam's patient is forgotten too, so no folder or report is made for an empty patient
            sExamedPatientID = "";
            reportMgr.SetExamPatientIndex(-1);
            reportMgr.PatientLastName = PatientComboBoxLastName.Text;
            reportMgr.PatientFirstName = PatientTextboxFirstName.Text;
            reportMgr.PatientID = PatientTextboxPatientID.Text;
            reportMgr.PatientBirthDate = PatientTextboxDateOfBirth.Text;
            reportMgr.PatientNote = PatientTextBoxNotes.Text;
            reportMgr.PatientClinician = DataDispatcher.SettingsControlHandle.sClinician;
            reportMgr.PatientFacility = DataDispatcher.SettingsControlHandle.sFacility;

            PatientRadioButtonMale.IsChecked = false;
            PatientRadioButtonFemale.IsChecked = false;
            PatientComboBoxLastName.SelectedIndex = -1;
        }

        /// <summary>
        /// Checks the date box against sDateFormat. With a known delimiter, the first delimiter
        /// found in the box is compared with it, and a different one is replaced throughout after a
        /// message. With no known delimiter, the first one found after position 0 is learned.
        /// </summary>
        private string GetFormatedDate()
        {
            int iDateFormatIndex = PatientTextboxDateOfBirth.Text.IndexOfAny(DateDelimiters);  // Patient's birth date formatting - the same for all collected date fields.
            if (sDateFormat != "")
            {
                string tmp = PatientTextboxDateOfBirth.Text.Substring(iDateFormatIndex, 1);
                if (sDateFormat != tmp)
                {
                    MessageBox.Show("Inconsistent date format. It will be corrected now.", "Date formatting info");
                    PatientTextboxDateOfBirth.Text = PatientTextboxDateOfBirth.Text.Replace(tmp, sDateFormat);
                }
            }
            else if (iDateFormatIndex > 0)
            {
                sDateFormat = PatientTextboxDateOfBirth.Text.Substring(iDateFormatIndex, 1);
            }
            return PatientTextboxDateOfBirth.Text;
        }

        /// <summary>
        /// Returns false without touching reportMgr when sex is missing or the birth date does not
        /// parse. Only when both are valid does it copy all form fields, plus clinician and
        /// facility from the settings screen.
        /// </summary>
        private bool CopyPatientData()
        {
            if (GetPatientSex() == "")
            {
                MessageBox.Show("Patient's sex needs to be checked.", "Error", MessageBoxButton.OK);
                return false;
            }

            // The date must match sysDateFormat exactly. For a pattern M/d/yyyy, text with '-'
            // separators or a time part fails and shows the expected pattern.
            if (System.DateTime.TryParseExact(PatientTextboxDateOfBirth.Text,
                                              sysDateFormat,
                                              System.Globalization.CultureInfo.CurrentCulture,
                                              System.Globalization.DateTimeStyles.None,
                                              out System.DateTime ParsedDate) == true)
            {
                reportMgr.PatientSex = GetPatientSex();
                reportMgr.PatientLastName = PatientComboBoxLastName.Text;
                reportMgr.PatientFirstName = PatientTextboxFirstName.Text;
                reportMgr.PatientID = PatientTextboxPatientID.Text;

                reportMgr.PatientBirthDate = ParsedDate.Date.ToShortDateString();   // Date saved with user's culture short date

                reportMgr.PatientNote = PatientTextBoxNotes.Text;
                reportMgr.PatientClinician = DataDispatcher.SettingsControlHandle.sClinician;
                reportMgr.PatientFacility = DataDispatcher.SettingsControlHandle.sFacility;
            }
            else
            {
                MessageBox.Show("Incorrect data format. It should conform to: " + sysDateFormat, "Date formatting error");
                return false;
            }
            return true;
        }

        private void PatientButtonClear_Click(object sender, RoutedEventArgs e)
        {
            EmptyInputs();
            bNewPatientSaved = false;
        }

        /// <summary>
        /// Removes the patient selected in the combo box from both the list and the database after
        /// the user confirms. With no selection it only shows a message.
        /// </summary>
        private void PatientButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (PatientComboBoxLastName.SelectedIndex >= 0)
            {
                string sMessage1 = "Are you sure you want to remove";
                string sMessage2 = "from the database?";
                if (MessageBox.Show(sMessage1 + " " + PatientComboBoxLastName.Text + " " +
                                              PatientTextboxFirstName.Text + " " + sMessage2,

                                    "Remove patient",
                                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The manager index is taken from SelectedIndex before the item is removed,
                    // because RemoveAt changes the selection.
                    reportMgr.SetExamPatientIndex(PatientComboBoxLastName.SelectedIndex);
                    PatientComboBoxLastName.Items.RemoveAt(PatientComboBoxLastName.SelectedIndex);
                    reportMgr.RemoveThisPatient();

                    EmptyInputs();
                    // The cached lists are read again after the removal, so later indexes match
                    // the shorter combo box list.
                    alLastNames = reportMgr.GetPatientsLastName();
                    alPatientsID = reportMgr.GetPatientsID();
                }
            }
            else
            {
                MessageBox.Show("No patient selected.", "Remove patient", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Leaves at once when no name is typed and nothing is selected. Otherwise it makes sure
        /// the patient is stored, ties the exam to that patient and publishes the display text.
        /// </summary>
        private void PatientInformationExitButton_Click(object sender, RoutedEventArgs e)
        {
            if ((PatientComboBoxLastName.Text.Length == 0) && (PatientComboBoxLastName.SelectedIndex == -1))
            {
                // Alows only to exit Patient info menu.
                return;
            }

            if (PatientComboBoxLastName.Text != "")
            {
                if (bFirstExam == true && bExamSaved == false)
                {
                    bExamSaved = DataDispatcher.NewExamDialogHandle.CloseRecentExam();
                }

                // Is this one of patients already in database...
                if (bNewPatientSaved == false)
                {
                    SavingPatient();
                    // Stops when SavingPatient left the flag false, which happens after an
                    // empty-field or date error. The exam state and display then stay unchanged.
                    if (bNewPatientSaved == false) return;
                }
                bExamSaved = false;
                // Points the manager at the chosen patient before the exam-folder event fires.
                if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != CUSTOMERTYPE.MIDEREN) reportMgr.SetExamPatientIndex(iPatientIndex);

                string sPath = cfgFiles.ImagesGenericFolder;
                // Offers to save the exam only when a first image file, either .bs or .jpg, exists
                // in the generic images folder.
                if (System.IO.File.Exists(sPath + "\\image1.bs") == true || System.IO.File.Exists(sPath + "\\image1.jpg") == true)
                {
                    if (MessageBox.Show("Do you want to save the current exam data for this patient?",
                                "Save exam",
                                 MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        UpdatePatientExamFolder();
                    }
                }

                sPatientDisplayData = PatientComboBoxLastName.Text + ", " +
                                      PatientTextboxFirstName.Text + ", " +
                                      PatientTextboxPatientID.Text + ", " +
                                      PatientTextboxDateOfBirth.Text;
                UpdatePatientInfoDisplay(sPatientDisplayData);
                // Stores the ID of the patient now being examined. EmptyInputs clears it again.
                sExamedPatientID = PatientTextboxPatientID.Text;
                bFirstExam = true;
            }
        }

        /// <summary>
        /// The box is emptied on every focus, including when it holds a stored birth date, so the
        /// user types the date afresh.
        /// </summary>
        private void PatientTextboxDateOfBirth_GotFocus(object sender, RoutedEventArgs e)
        {
            PatientTextboxDateOfBirth.Text = "";
        }

        /// <summary>
        /// The user settings are read before the change, the preference is set before
        /// SortPatientData reads it, and the file is written last.
        /// </summary>
        private void PatientNameOrderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            userSettingsFile.ReadUserSettingsIniFile(); // other screens write the file too
            userSettingsFile.UserPrefSortPatients = PatientNameOrderCheckBox.IsChecked.Value;
            EmptyInputs();
            SortPatientData(PatientNameOrderCheckBox.IsChecked.Value);
            userSettingsFile.WriteUserSettingsIniFile();
        }

        private void PatientTextboxPatientID_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Enter looks up the typed ID. An unknown ID clears the other fields and reportMgr's
        /// copies of them. IndexOf then returns -1, so FillInPatientData does nothing. A known ID
        /// fills the form from that record.
        /// </summary>
        private void PatientTextboxPatientID_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking the key as handled keeps Enter from being passed on to other handlers.
                e.Handled = true;
                if (alPatientsID.Contains(PatientTextboxPatientID.Text) == false)
                {
                    PatientComboBoxLastName.Text = "";
                    PatientTextboxFirstName.Text = "";
                    PatientTextboxDateOfBirth.Text = "";
                    PatientTextBoxNotes.Text = "";

                    reportMgr.PatientLastName = PatientComboBoxLastName.Text;
                    reportMgr.PatientFirstName = PatientTextboxFirstName.Text;
                    reportMgr.PatientBirthDate = PatientTextboxDateOfBirth.Text;
                    reportMgr.PatientNote = PatientTextBoxNotes.Text;
                    reportMgr.PatientClinician = DataDispatcher.SettingsControlHandle.sClinician;
                    reportMgr.PatientFacility = DataDispatcher.SettingsControlHandle.sFacility;

                    PatientRadioButtonMale.IsChecked = false;
                    PatientRadioButtonFemale.IsChecked = false;
                }
                FillInPatientData(alPatientsID.IndexOf(PatientTextboxPatientID.Text));
            }
        }

    }
}
