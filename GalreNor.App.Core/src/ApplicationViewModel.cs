/*
 * Holds every on/off flag the shell binds to and changes them in groups when a button command
 * fires, so the view only reads state and invokes commands. Each property setter compares the new
 * value with the stored one and raises a change notification only when they differ. The action
 * methods assign several properties in a fixed order, so one click can raise several
 * notifications. The constructor wraps each action method in a RelayCommand and stores it in a
 * command property, which is what the view binds to. Several actions end by recomputing
 * OverlayOpacity from whichever menus and dialogs are open, so the order of assignments inside
 * them matters.
 */
using DataPersistance;
using System;
using System.Windows.Input;

namespace GalreNor.App.Core
{
    /// <summary>
    /// Apart from GoToPage, no method takes arguments: every action reads and writes the properties
    /// below directly. The action methods are public as well as wired to commands, so code can call
    /// them directly and get the same result as a click.
    /// </summary>
    public class ApplicationViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for CurrentPage; it is written only through the property setter, so the
        /// change guard always applies.
        /// </summary>
        private ApplicationPage currentPage;
        /// <summary>
        /// The setter is private, so code outside the class can change the page only through
        /// GoToPage; assigning the page that is already current raises no notification.
        /// </summary>
        public ApplicationPage CurrentPage
        {
            get { return currentPage; }
            private set
            {
                // This guard keeps repeated assignments, such as the many resets in the action
                // methods, from raising notifications when nothing changed. Every setter in this
                // class follows the same pattern.
                if (currentPage == value)
                    return;

                currentPage = value;
                // The name is a string literal, so renaming the property without updating this
                // string leaves bindings listening for the old name. The same holds for every
                // setter below.
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Read only by ShowAboutGalreNor and CancelAboutGalreNor, which compare it with
        /// CUSTOMERTYPE.TLFLX to decide whether the review menu is reopened. It has no property, so
        /// no binding can read or set it.
        /// </summary>
        private CUSTOMERTYPE customerType;

        /// <summary>
        /// Starts true, so the side menu is shown before any command runs; none of the action
        /// methods here assign it.
        /// </summary>
        private bool sideMenuVisible = true;
        public bool SideMenuVisible
        {
            get { return sideMenuVisible; }
            set
            {
                if (sideMenuVisible == value)
                    return;
                sideMenuVisible = value;
                OnPropertyChanged("SideMenuVisible");
            }
        }

        /// <summary>
        /// IsVisibleSP, IsVisibleGP and IsVisibleMicroConvex all start true and no action method
        /// here changes them; the main window sets them from the attached probes. They are separate from the IsChecked probe flags, which record the
        /// selection rather than whether a choice is offered.
        /// </summary>
        private bool isVisibleSP = true;
        public bool IsVisibleSP
        {
            get { return isVisibleSP; }
            set
            {
                if (isVisibleSP == value)
                    return;
                isVisibleSP = value;
                OnPropertyChanged("IsVisibleSP");
            }
        }

        private bool isVisibleGP = true;
        public bool IsVisibleGP
        {
            get { return isVisibleGP; }
            set
            {
                if (isVisibleGP == value)
                    return;
                isVisibleGP = value;
                OnPropertyChanged("IsVisibleGP");
            }
        }

        private bool isVisibleMicroConvex = true;
        public bool IsVisibleMicroConvex
        {
            get { return isVisibleMicroConvex; }
            set
            {
                if (isVisibleMicroConvex == value)
                    return;
                isVisibleMicroConvex = value;
                OnPropertyChanged("IsVisibleMicroConvex");
            }
        }

        /// <summary>
        /// IsCheckedSP, IsCheckedGP and IsCheckedMicroConvex form one choice: SPButton, GPButton
        /// and MicroConvexButton each set their own flag and clear the other two. All three start
        /// false, so no probe counts as selected until one of those handlers runs.
        /// </summary>
        private bool isCheckedSP;
        public bool IsCheckedSP
        {
            get { return isCheckedSP; }
            set
            {
                if (isCheckedSP == value)
                    return;
                isCheckedSP = value;
                OnPropertyChanged("IsCheckedSP");
            }
        }

        private bool isCheckedGP;
        public bool IsCheckedGP
        {
            get { return isCheckedGP; }
            set
            {
                if (isCheckedGP == value)
                    return;
                isCheckedGP = value;
                OnPropertyChanged("IsCheckedGP");
            }
        }

        private bool isCheckedMicroConvex;
        public bool IsCheckedMicroConvex
        {
            get { return isCheckedMicroConvex; }
            set
            {
                if (isCheckedMicroConvex == value)
                    return;
                isCheckedMicroConvex = value;
                OnPropertyChanged("IsCheckedMicroConvex");
            }
        }

        /// <summary>
        /// Every ReviewButton call sets this true, including the one that closes the review menu.
        /// Within this class only ReviewToScan clears it.
        /// </summary>
        private bool isCheckedReview;
        public bool IsCheckedReview
        {
            get { return isCheckedReview; }
            set
            {
                if (isCheckedReview == value)
                    return;
                isCheckedReview = value;
                OnPropertyChanged("IsCheckedReview");
            }
        }
        /// <summary>
        /// PatientButton clears this only when it finishes with nothing open. ReviewButton,
        /// SettingsButton, ShowAboutGalreNor and CheckUpdateButton clear it every time they run.
        /// </summary>
        private bool isCheckedPatient;
        public bool IsCheckedPatient
        {
            get { return isCheckedPatient; }
            set
            {
                if (isCheckedPatient == value)
                    return;
                isCheckedPatient = value;
                OnPropertyChanged("IsCheckedPatient");
            }
        }
        /// <summary>
        /// SettingsButton clears this only when it finishes with nothing open. ReviewButton,
        /// PatientButton, ShowAboutGalreNor and CheckUpdateButton clear it every time they run.
        /// </summary>
        private bool isCheckedSettings;
        public bool IsCheckedSettings
        {
            get { return isCheckedSettings; }
            set
            {
                if (isCheckedSettings == value)
                    return;
                isCheckedSettings = value;
                OnPropertyChanged("IsCheckedSettings");
            }
        }
        /// <summary>
        /// Starts true, and AdvancedScanVisible starts false, so the presets side is the one
        /// selected at start. OpenAdvanced is the one handler that clears it together with showing
        /// the advanced scan. ShowAboutGalreNor and CancelAboutGalreNor also clear it when
        /// customerType is TLFLX. The menu buttons, OpenPresets, ControlButton and
        /// CheckUpdateButton set it back to true.
        /// </summary>
        private bool isCheckedPresets = true;
        public bool IsCheckedPresets
        {
            get { return isCheckedPresets; }
            set
            {
                if (isCheckedPresets == value)
                    return;
                isCheckedPresets = value;
                OnPropertyChanged("IsCheckedPresets");
            }
        }
        /// <summary>
        /// Kept as the opposite of IsCheckedPresets by OpenPresets, OpenAdvanced and ControlButton.
        /// Every menu button, ShowAboutGalreNor and CheckUpdateButton reset it to false.
        /// </summary>
        private bool isCheckedAdvanced;
        public bool IsCheckedAdvanced
        {
            get { return isCheckedAdvanced; }
            set
            {
                if (isCheckedAdvanced == value)
                    return;
                isCheckedAdvanced = value;
                OnPropertyChanged("IsCheckedAdvanced");
            }
        }
        /// <summary>
        /// Only OpenAdvanced sets this true. OpenPresets, ControlButton, all three menu buttons,
        /// ShowAboutGalreNor and CheckUpdateButton hide it, so opening any menu or dialog leaves
        /// the advanced scan closed.
        /// </summary>
        private bool advancedScanVisible;
        public bool AdvancedScanVisible
        {
            get { return advancedScanVisible; }
            set
            {
                if (advancedScanVisible == value)
                    return;
                advancedScanVisible = value;
                OnPropertyChanged("AdvancedScanVisible");
            }
        }

        /// <summary>
        /// IsCheckedFemale and IsCheckedMale start false. After FemaleRadioButton or
        /// MaleRadioButton exactly one of them is true.
        /// </summary>
        private bool isCheckedFemale;
        public bool IsCheckedFemale
        {
            get { return isCheckedFemale; }
            set
            {
                if (isCheckedFemale == value)
                    return;
                isCheckedFemale = value;
                OnPropertyChanged("IsCheckedFemale");
            }
        }

        private bool isCheckedMale;
        public bool IsCheckedMale
        {
            get { return isCheckedMale; }
            set
            {
                if (isCheckedMale == value)
                    return;
                isCheckedMale = value;
                OnPropertyChanged("IsCheckedMale");
            }
        }

        /// <summary>
        /// SoftTissueButton clears IsCheckedEdgeEnhanced and EdgeEnhancedButton clears
        /// IsCheckedSoftTissue. Neither handler sets its own flag, so after either call at most the
        /// flag of the pressed button can still be true.
        /// </summary>
        private bool isCheckedSoftTissue;
        public bool IsCheckedSoftTissue
        {
            get { return isCheckedSoftTissue; }
            set
            {
                if (isCheckedSoftTissue == value)
                    return;
                isCheckedSoftTissue = value;
                OnPropertyChanged("IsCheckedSoftTissue");
            }
        }

        private bool isCheckedEdgeEnhanced;
        public bool IsCheckedEdgeEnhanced
        {
            get { return isCheckedEdgeEnhanced; }
            set
            {
                if (isCheckedEdgeEnhanced == value)
                    return;
                isCheckedEdgeEnhanced = value;
                OnPropertyChanged("IsCheckedEdgeEnhanced");
            }
        }

        /// <summary>
        /// Pointer, Annotate, Distance, Angle, Circle, Freehand and FivePoints form one seven-way
        /// choice of tool. Each handler clears the six other flags and leaves its own untouched, so
        /// after a handler runs at most that tool's flag is true. All seven start false.
        /// </summary>
        private bool isCheckedPointer;
        public bool IsCheckedPointer
        {
            get { return isCheckedPointer; }
            set
            {
                if (isCheckedPointer == value)
                    return;
                isCheckedPointer = value;
                OnPropertyChanged("IsCheckedPointer");
            }
        }

        private bool isCheckedAnnotate;
        public bool IsCheckedAnnotate
        {
            get { return isCheckedAnnotate; }
            set
            {
                if (isCheckedAnnotate == value)
                    return;
                isCheckedAnnotate = value;
                OnPropertyChanged("IsCheckedAnnotate");
            }
        }

        private bool isCheckedDistance;
        public bool IsCheckedDistance
        {
            get { return isCheckedDistance; }
            set
            {
                if (isCheckedDistance == value)
                    return;
                isCheckedDistance = value;
                OnPropertyChanged("IsCheckedDistance");
            }
        }

        private bool isCheckedAngle;
        public bool IsCheckedAngle
        {
            get { return isCheckedAngle; }
            set
            {
                if (isCheckedAngle == value)
                    return;
                isCheckedAngle = value;
                OnPropertyChanged("IsCheckedAngle");
            }
        }

        private bool isCheckedCircle;
        public bool IsCheckedCircle
        {
            get { return isCheckedCircle; }
            set
            {
                if (isCheckedCircle == value)
                    return;
                isCheckedCircle = value;
                OnPropertyChanged("IsCheckedCircle");
            }
        }

        private bool isCheckedFreehand;
        public bool IsCheckedFreehand
        {
            get { return isCheckedFreehand; }
            set
            {
                if (isCheckedFreehand == value)
                    return;
                isCheckedFreehand = value;
                OnPropertyChanged("IsCheckedFreehand");
            }
        }

        private bool isCheckedFivePoints;
        public bool IsCheckedFivePoints
        {
            get { return isCheckedFivePoints; }
            set
            {
                if (isCheckedFivePoints == value)
                    return;
                isCheckedFivePoints = value;
                OnPropertyChanged("IsCheckedFivePoints");
            }
        }

        /// <summary>
        /// SettingsMenuVisible, PatientMenuVisible and ReviewMenuVisible are kept mutually
        /// exclusive by their buttons: each button toggles its own menu and forces the other two
        /// false. ShowAboutGalreNor and CheckUpdateButton close all three before opening their own
        /// panel.
        /// </summary>
        private bool settingsMenuVisible;
        public bool SettingsMenuVisible
        {
            get { return settingsMenuVisible; }
            set
            {
                if (settingsMenuVisible == value)
                    return;
                settingsMenuVisible = value;
                OnPropertyChanged("SettingsMenuVisible");
            }
        }

        private bool patientMenuVisible;
        public bool PatientMenuVisible
        {
            get { return patientMenuVisible; }
            set
            {
                if (patientMenuVisible == value)
                    return;
                patientMenuVisible = value;
                OnPropertyChanged("PatientMenuVisible");
            }
        }

        private bool reviewMenuVisible;
        public bool ReviewMenuVisible
        {
            get { return reviewMenuVisible; }
            set
            {
                if (reviewMenuVisible == value)
                    return;
                reviewMenuVisible = value;
                OnPropertyChanged("ReviewMenuVisible");
            }
        }

        /// <summary>
        /// Cleared together with HelpPopupVisible by PopupClickaway, ViewHelpButton, the three menu
        /// buttons, ShowAboutGalreNor and CheckUpdateButton. ShowHelpPopup toggles the popup but
        /// leaves this flag as it is.
        /// </summary>
        private bool isCheckedHelp;
        public bool IsCheckedHelp
        {
            get { return isCheckedHelp; }
            set
            {
                if (isCheckedHelp == value)
                    return;
                isCheckedHelp = value;
                OnPropertyChanged("IsCheckedHelp");
            }
        }

        /// <summary>
        /// AnyPopupVisible has no field of its own and is computed from this flag, so this setter
        /// announces both names.
        /// </summary>
        private bool helpPopupVisible;
        public bool HelpPopupVisible
        {
            get { return helpPopupVisible; }
            set
            {
                if (helpPopupVisible == value)
                    return;
                helpPopupVisible = value;
                // The field is already updated before either notification, so a binding to
                // AnyPopupVisible reads the new value whichever name is raised first. Without this
                // line, that binding would keep its old value.
                OnPropertyChanged("AnyPopupVisible");
                OnPropertyChanged("HelpPopupVisible");
            }
        }

        /// <summary>
        /// Records whether any menu or dialog counts as open. The dialog open and close handlers
        /// set it directly. ReviewButton, PatientButton, SettingsButton, ShowNewExamDialog,
        /// CancelNewExamDialog, NewExam, ShowAboutGalreNor and CheckUpdateButton recompute it
        /// from the open-state flags after
        /// changing them.
        /// </summary>
        private bool overlayOpacity;
        public bool OverlayOpacity
        {
            get { return overlayOpacity; }
            set
            {
                if (overlayOpacity == value)
                    return;
                overlayOpacity = value;
                OnPropertyChanged("OverlayOpacity");
            }
        }

        private bool dialogOverlayOpacity;
        public bool DialogOverlayOpacity
        {
            get { return dialogOverlayOpacity; }
            set
            {
                if (dialogOverlayOpacity == value)
                    return;
                dialogOverlayOpacity = value;
                OnPropertyChanged("DialogOverlayOpacity");
            }
        }

        /// <summary>
        /// ShowNewExamDialog toggles this flag, so a second press of the same button hides the
        /// dialog again. CancelNewExamDialog and NewExam always hide it.
        /// </summary>
        private bool newExamDialogBoxVisible;
        public bool NewExamDialogBoxVisible
        {
            get { return newExamDialogBoxVisible; }
            set
            {
                if (newExamDialogBoxVisible == value)
                    return;
                newExamDialogBoxVisible = value;
                OnPropertyChanged("NewExamDialogBoxVisible");
            }
        }

        private bool aboutGalreNorVisible;
        public bool AboutGalreNorVisible
        {
            get { return aboutGalreNorVisible; }
            set
            {
                if (aboutGalreNorVisible == value)
                    return;
                aboutGalreNorVisible = value;
                OnPropertyChanged("AboutGalreNorVisible");
            }
        }

        /// <summary>
        /// Only the help popup counts here. The other dialogs and menus are covered by their own
        /// flags and by OverlayOpacity.
        /// </summary>
        public bool AnyPopupVisible
        {
            get{ return HelpPopupVisible; }
        }

        /// <summary>
        /// Shows the update panel: CheckUpdateButton opens it and CancelCheckUpdate closes it.
        /// Because it appears in every recompute condition, OverlayOpacity stays true after a menu
        /// button while this panel is open.
        /// </summary>
        private bool checkUpdateVisibility;
        public bool CheckUpdateVisibility
        {
            get { return checkUpdateVisibility; }
            set
            {
                if (checkUpdateVisibility == value)
                    return;
                checkUpdateVisibility = value;
                OnPropertyChanged("CheckUpdateVisibility");
            }
        }
        /// <summary>
        /// CheckingForUpdates, UpToDate, UpdateAvailable, UpdateIsRunning, SpinningVisible and
        /// UpdateControlsVisible all start false. Within this class only CheckUpdateButton assigns
        /// them, setting all six in one fixed block each time the panel opens.
        /// </summary>
        private bool checkingForUpdates;
        public bool CheckingForUpdates
        {
            get { return checkingForUpdates; }
            set
            {
                if (checkingForUpdates == value)
                    return;
                checkingForUpdates = value;
                OnPropertyChanged("CheckingForUpdates");
            }
        }
        private bool upToDate;
        public bool UpToDate
        {
            get { return upToDate; }
            set
            {
                if (upToDate == value)
                    return;
                upToDate = value;
                OnPropertyChanged("UpToDate");
            }
        }
        private bool updateAvailable;
        public bool UpdateAvailable
        {
            get { return updateAvailable; }
            set
            {
                if (updateAvailable == value)
                    return;
                updateAvailable = value;
                OnPropertyChanged("UpdateAvailable");
            }
        }
        private bool updateIsRunning;
        public bool UpdateIsRunning
        {
            get { return updateIsRunning; }
            set
            {
                if (updateIsRunning == value)
                    return;
                updateIsRunning = value;
                OnPropertyChanged("UpdateIsRunning");
            }
        }
        private bool spinningVisible;
        public bool SpinningVisible
        {
            get { return spinningVisible; }
            set
            {
                if(spinningVisible == value)
                    return;
                spinningVisible = value;
                OnPropertyChanged("SpinningVisible");
            }
        }
        /// <summary>
        /// Compared with the static String.Equals using ordinal rules: a null on either side
        /// compares without throwing, and a change only in letter case still counts as a change.
        /// Both version strings start null.
        /// </summary>
        private string currentVersion;
        public string CurrentVersion
        {
            get { return currentVersion; }
            set
            {
                if (String.Equals(currentVersion, value, StringComparison.Ordinal))
                    return;
                currentVersion = value;
                OnPropertyChanged("CurrentVersion");
            }
        }
        private string lastUpdated;
        public string LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (String.Equals(lastUpdated, value, StringComparison.Ordinal))
                    return;
                lastUpdated = value;
                OnPropertyChanged("LastUpdated");
            }
        }
        private bool updateControlsVisible;
        public bool UpdateControlsVisible
        {
            get { return updateControlsVisible; }
            set
            {
                if (updateControlsVisible == value)
                    return;
                updateControlsVisible = value;
                OnPropertyChanged("UpdateControlsVisible");

            }
        }

        private bool addPresetDialogVisible;
        public bool AddPresetDialogVisible
        {
            get { return addPresetDialogVisible; }
            set
            {
                if (addPresetDialogVisible == value)
                    return;
                addPresetDialogVisible = value;
                OnPropertyChanged("AddPresetDialogVisible");
            }
        }
        /// <summary>
        /// OpenDeletePreset raises this together with OverlayOpacity. DeletePresetCancel and
        /// DeletePresetDelete both lower the pair.
        /// </summary>
        private bool deletePresetDialogVisible;
        public bool DeletePresetDialogVisible
        {
            get { return deletePresetDialogVisible; }
            set
            {
                if (deletePresetDialogVisible == value)
                    return;
                deletePresetDialogVisible = value;
                OnPropertyChanged("DeletePresetDialogVisible");
            }
        }
        /// <summary>
        /// StartCalculationVisible starts false and StopCalculationVisible starts true. That is the
        /// same state StopCalculation leaves, so before either command runs the flags look as if a
        /// calculation had just been stopped.
        /// </summary>
        private bool startCalculationVisible;
        public bool StartCalculationVisible
        {
            get { return startCalculationVisible; }
            set
            {
                if (startCalculationVisible == value)
                    return;
                startCalculationVisible = value;
                OnPropertyChanged("StartCalculationVisible");
            }
        }
        /// <summary>
        /// Always the opposite of StartCalculationVisible after StartCalculation or
        /// StopCalculation, because both handlers assign the two flags together.
        /// </summary>
        private bool stopCalculationVisible = true;
        public bool StopCalculationVisible
        {
            get { return stopCalculationVisible; }
            set
            {
                if (stopCalculationVisible == value)
                    return;
                stopCalculationVisible = value;
                OnPropertyChanged("StopCalculationVisible");
            }
        }
        /// <summary>
        /// Follows StartCalculationVisible: StartCalculation shows the message and StopCalculation
        /// hides it.
        /// </summary>
        private bool instructionMessageVisible;
        public bool InstructionMessageVisible
        {
            get { return instructionMessageVisible; }
            set
            {
                if (instructionMessageVisible == value)
                    return;
                instructionMessageVisible = value;
                OnPropertyChanged("InstructionMessageVisible");
            }
        }

        /// <summary>
        /// Starts true and none of the action methods here assign it, so it keeps whatever a
        /// binding or other caller sets.
        /// </summary>
        private bool instructionContinueVisible = true;
        public bool InstructionContinueVisible
        {
            get { return instructionContinueVisible; }
            set
            {
                if (instructionContinueVisible == value)
                    return;
                instructionContinueVisible = value;
                OnPropertyChanged("InstructionContinueVisible");
            }
        }
        /// <summary>
        /// AdvancedSave raises this together with OverlayOpacity. SaveChangesCancel and
        /// SaveChangesSave both lower the pair.
        /// </summary>
        private bool saveChangesDialogVisible;
        public bool SaveChangesDialogVisible
        {
            get { return saveChangesDialogVisible; }
            set
            {
                if (saveChangesDialogVisible == value)
                    return;
                saveChangesDialogVisible = value;
                OnPropertyChanged("SaveChangesDialogVisible");
            }
        }
        /// <summary>
        /// Command properties have public setters with the same change guard, so a different
        /// command can be swapped in at run time and bound controls are notified. The static
        /// Object.Equals is used so that a null on either side compares without throwing.
        /// </summary>
        private ICommand scanButtonCommand;
        public ICommand ScanButtonCommand
        {
            get { return scanButtonCommand; }
            set
            {
                if (Object.Equals(scanButtonCommand, value))
                    return;
                scanButtonCommand = value;
                OnPropertyChanged("ScanButtonCommand");
            }
        }

        private ICommand openPresetsCommand;
        public ICommand OpenPresetsCommand
        {
            get { return openPresetsCommand; }
            set
            {
                if (Object.Equals(openPresetsCommand, value))
                    return;
                openPresetsCommand = value;
                OnPropertyChanged("OpenPresetsCommand");
            }
        }

        private ICommand openAdvancedCommand;
        public ICommand OpenAdvancedCommand
        {
            get { return openAdvancedCommand; }
            set
            {
                if (Object.Equals(openAdvancedCommand, value))
                    return;
                openAdvancedCommand = value;
                OnPropertyChanged("OpenAdvancedCommand");
            }
        }

        private ICommand reviewButtonCommand;
        public ICommand ReviewButtonCommand
        {
            get { return reviewButtonCommand; }
            set
            {
                if (Object.Equals(reviewButtonCommand, value))
                    return;
                reviewButtonCommand = value;
                OnPropertyChanged("ReviewButtonCommand");
            }
        }

        private ICommand patientButtonCommand;
        public ICommand PatientButtonCommand
        {
            get { return patientButtonCommand; }
            set
            {
                if (Object.Equals(patientButtonCommand, value))
                    return;
                patientButtonCommand = value;
                OnPropertyChanged("PatientButtonCommand");
            }
        }

        private ICommand controlButtonCommand;
        public ICommand ControlButtonCommand
        {
            get { return controlButtonCommand; }
            set
            {
                if (Object.Equals(controlButtonCommand, value))
                    return;
                controlButtonCommand = value;
                OnPropertyChanged("ControlButtonCommand");
            }
        }

        private ICommand settingsButtonCommand;
        public ICommand SettingsButtonCommand
        {
            get { return settingsButtonCommand; }
            set
            {
                if (Object.Equals(settingsButtonCommand, value))
                    return;
                settingsButtonCommand = value;
                OnPropertyChanged("SettingsButtonCommand");
            }
        }

        private ICommand showHelpPopupCommand;
        public ICommand ShowHelpPopupCommand
        {
            get { return showHelpPopupCommand; }
            set
            {
                if (Object.Equals(showHelpPopupCommand, value))
                    return;
                showHelpPopupCommand = value;
                OnPropertyChanged("ShowHelpPopupCommand");
            }
        }

        private ICommand popupClickawayCommand;
        public ICommand PopupClickawayCommand
        {
            get { return popupClickawayCommand; }
            set
            {
                if (Object.Equals(popupClickawayCommand, value))
                    return;
                popupClickawayCommand = value;
                OnPropertyChanged("PopupClickawayCommand");
            }
        }

        private ICommand newExamButtonCommand;
        public ICommand NewExamButtonCommand
        {
            get { return newExamButtonCommand; }
            set
            {
                if (Object.Equals(newExamButtonCommand, value))
                    return;
                newExamButtonCommand = value;
                OnPropertyChanged("NewExamButtonCommand");
            }
        }

        private ICommand newExamCancelCommand;
        public ICommand NewExamCancelCommand
        {
            get { return newExamCancelCommand; }
            set
            {
                if (Object.Equals(newExamCancelCommand, value))
                    return;
                newExamCancelCommand = value;
                OnPropertyChanged("NewExamCancelCommand");
            }
        }

        private ICommand newExamNewExamCommand;
        public ICommand NewExamNewExamCommand
        {
            get { return newExamNewExamCommand; }
            set
            {
                if (Object.Equals(newExamNewExamCommand, value))
                    return;
                newExamNewExamCommand = value;
                OnPropertyChanged("NewExamNewExamCommand");
            }
        }

        private ICommand aboutGalreNorButtonCommand;
        public ICommand AboutGalreNorButtonCommand
        {
            get { return aboutGalreNorButtonCommand; }
            set
            {
                if (Object.Equals(aboutGalreNorButtonCommand, value))
                    return;
                aboutGalreNorButtonCommand = value;
                OnPropertyChanged("AboutGalreNorButtonCommand");
            }
        }

        private ICommand viewHelpButtonCommand;
        public ICommand ViewHelpButtonCommand
        {
            get { return viewHelpButtonCommand; }
            set
            {
                if (Object.Equals(viewHelpButtonCommand, value))
                    return;
                viewHelpButtonCommand = value;
                OnPropertyChanged("ViewHelpButtonCommand");
            }
        }

        private ICommand aboutGalreNorOKCommand;
        public ICommand AboutGalreNorOKCommand
        {
            get { return aboutGalreNorOKCommand; }
            set
            {
                if (Object.Equals(aboutGalreNorOKCommand, value))
                    return;
                aboutGalreNorOKCommand = value;
                OnPropertyChanged("AboutGalreNorOKCommand");
            }
        }

        private ICommand sPButtonCommand;
        public ICommand SPButtonCommand
        {
            get { return sPButtonCommand; }
            set
            {
                if (Object.Equals(sPButtonCommand, value))
                    return;
                sPButtonCommand = value;
                OnPropertyChanged("SPButtonCommand");
            }
        }

        private ICommand gPButtonCommand;
        public ICommand GPButtonCommand
        {
            get { return gPButtonCommand; }
            set
            {
                if (Object.Equals(gPButtonCommand, value))
                    return;
                gPButtonCommand = value;
                OnPropertyChanged("GPButtonCommand");
            }
        }

        private ICommand microConvexButtonCommand;
        public ICommand MicroConvexButtonCommand
        {
            get { return microConvexButtonCommand; }
            set
            {
                if (Object.Equals(microConvexButtonCommand, value))
                    return;
                microConvexButtonCommand = value;
                OnPropertyChanged("MicroConvexButtonCommand");
            }
        }

        private ICommand femaleRadioButtonCommand;
        public ICommand FemaleRadioButtonCommand
        {
            get { return femaleRadioButtonCommand; }
            set
            {
                if (Object.Equals(femaleRadioButtonCommand, value))
                    return;
                femaleRadioButtonCommand = value;
                OnPropertyChanged("FemaleRadioButtonCommand");
            }
        }

        private ICommand maleRadioButtonCommand;
        public ICommand MaleRadioButtonCommand
        {
            get { return maleRadioButtonCommand; }
            set
            {
                if (Object.Equals(maleRadioButtonCommand, value))
                    return;
                maleRadioButtonCommand = value;
                OnPropertyChanged("MaleRadioButtonCommand");
            }
        }

        private ICommand softTissueButtonCommand;
        public ICommand SoftTissueButtonCommand
        {
            get { return softTissueButtonCommand; }
            set
            {
                if (Object.Equals(softTissueButtonCommand, value))
                    return;
                softTissueButtonCommand = value;
                OnPropertyChanged("SoftTissueButtonCommand");
            }
        }

        private ICommand edgeEnhancedButtonCommand;
        public ICommand EdgeEnhancedButtonCommand
        {
            get { return edgeEnhancedButtonCommand; }
            set
            {
                if (Object.Equals(edgeEnhancedButtonCommand, value))
                    return;
                edgeEnhancedButtonCommand = value;
                OnPropertyChanged("EdgeEnhancedButtonCommand");
            }
        }

        private ICommand pointerCommand;
        public ICommand PointerCommand
        {
            get { return pointerCommand; }
            set
            {
                if (Object.Equals(pointerCommand, value))
                    return;
                pointerCommand = value;
                OnPropertyChanged("PointerCommand");
            }
        }

        private ICommand annotateCommand;
        public ICommand AnnotateCommand
        {
            get { return annotateCommand; }
            set
            {
                if (Object.Equals(annotateCommand, value))
                    return;
                annotateCommand = value;
                OnPropertyChanged("AnnotateCommand");
            }
        }

        private ICommand distanceCommand;
        public ICommand DistanceCommand
        {
            get { return distanceCommand; }
            set
            {
                if (Object.Equals(distanceCommand, value))
                    return;
                distanceCommand = value;
                OnPropertyChanged("DistanceCommand");
            }
        }

        private ICommand angleCommand;
        public ICommand AngleCommand
        {
            get { return angleCommand; }
            set
            {
                if (Object.Equals(angleCommand, value))
                    return;
                angleCommand = value;
                OnPropertyChanged("AngleCommand");
            }
        }

        private ICommand circleCommand;
        public ICommand CircleCommand
        {
            get { return circleCommand; }
            set
            {
                if (Object.Equals(circleCommand, value))
                    return;
                circleCommand = value;
                OnPropertyChanged("CircleCommand");
            }
        }

        private ICommand freehandCommand;
        public ICommand FreehandCommand
        {
            get { return freehandCommand; }
            set
            {
                if (Object.Equals(freehandCommand, value))
                    return;
                freehandCommand = value;
                OnPropertyChanged("FreehandCommand");
            }
        }

        private ICommand fivePointsCommand;
        public ICommand FivePointsCommand
        {
            get { return fivePointsCommand; }
            set
            {
                if (Object.Equals(fivePointsCommand, value))
                    return;
                fivePointsCommand = value;
                OnPropertyChanged("FivePointsCommand");
            }
        }

        private ICommand undoCommand;
        public ICommand UndoCommand
        {
            get { return undoCommand; }
            set
            {
                if (Object.Equals(undoCommand, value))
                    return;
                undoCommand = value;
                OnPropertyChanged("UndoCommand");
            }
        }

        private ICommand clearAllCommand;
        public ICommand ClearAllCommand
        {
            get { return clearAllCommand; }
            set
            {
                if (Object.Equals(clearAllCommand, value))
                    return;
                clearAllCommand = value;
                OnPropertyChanged("ClearAllCommand");
            }
        }
        private ICommand updateCommand;
        public ICommand UpdateCommand
        {
            get { return updateCommand; }
            set
            {
                if (Object.Equals(updateCommand, value))
                    return;
                updateCommand = value;
                OnPropertyChanged("UpdateCommand");
            }
        }
        private ICommand checkUpdateButtonCommand;
        public ICommand CheckUpdateButtonCommand
        {
            get { return checkUpdateButtonCommand; }
            set
            {
                if (Object.Equals(checkUpdateButtonCommand, value))
                    return;
                checkUpdateButtonCommand = value;
                OnPropertyChanged("CheckUpdateButtonCommand");
            }
        }
        private ICommand checkUpdateCancelCommand;
        public ICommand CheckUpdateCancelCommand
        {
            get { return checkUpdateCancelCommand; }
            set
            {
                if (Object.Equals(checkUpdateCancelCommand, value))
                    return;
                checkUpdateCancelCommand = value;
                OnPropertyChanged("CheckUpdateCancelCommand");
            }
        }
        private ICommand openDeletePresetCommand;
        public ICommand OpenDeletePresetCommand
        {
            get { return openDeletePresetCommand; }
            set
            {
                if (Object.Equals(openDeletePresetCommand, value))
                    return;
                openDeletePresetCommand = value;
                OnPropertyChanged("OpenDeletePresetCommand");
            }
        }
        private ICommand deletePresetCancelCommand;
        public ICommand DeletePresetCancelCommand
        {
            get { return deletePresetCancelCommand; }
            set
            {
                if (Object.Equals(deletePresetCancelCommand, value))
                    return;
                deletePresetCancelCommand = value;
                OnPropertyChanged("DeletePresetCancelCommand");
            }
        }
        private ICommand deletePresetDeleteCommand;
        public ICommand DeletePresetDeleteCommand
        {
            get { return deletePresetDeleteCommand; }
            set
            {
                if (Object.Equals(deletePresetDeleteCommand, value))
                    return;
                deletePresetDeleteCommand = value;
                OnPropertyChanged("DeletePresetDeleteCommand");
            }
        }
        private ICommand startCalculationCommand;
        public ICommand StartCalculationCommand
        {
            get { return startCalculationCommand; }
            set
            {
                if (Object.Equals(startCalculationCommand, value))
                    return;
                startCalculationCommand = value;
                OnPropertyChanged("StartCalculationCommand");
            }
        }
        private ICommand stopCalculationCommand;
        public ICommand StopCalculationCommand
        {
            get { return stopCalculationCommand; }
            set
            {
                if (Object.Equals(stopCalculationCommand, value))
                    return;
                stopCalculationCommand = value;
                OnPropertyChanged("StopCalculationCommand");
            }
        }
        private ICommand saveChangesCancelCommand;
        public ICommand SaveChangesCancelCommand
        {
            get { return saveChangesCancelCommand; }
            set
            {
                if (Object.Equals(saveChangesCancelCommand, value))
                    return;
                saveChangesCancelCommand = value;
                OnPropertyChanged("SaveChangesCancelCommand");
            }
        }
        private ICommand saveChangesSaveCommand;
        public ICommand SaveChangesSaveCommand
        {
            get { return saveChangesSaveCommand; }
            set
            {
                if (Object.Equals(saveChangesSaveCommand, value))
                    return;
                saveChangesSaveCommand = value;
                OnPropertyChanged("SaveChangesSaveCommand");
            }
        }
        private ICommand advancedSaveCommand;
        public ICommand AdvancedSaveCommand
        {
            get { return advancedSaveCommand; }
            set
            {
                if (Object.Equals(advancedSaveCommand, value))
                    return;
                advancedSaveCommand = value;
                OnPropertyChanged("AdvancedSaveCommand");
            }
        }

        /// <summary>
        /// Wires every command before any binding can read it. Each lambda captures this instance,
        /// so a command always acts on the view model that created it. The assignments go through
        /// the setters; the backing fields start null, so each one raises a notification even on a
        /// fresh instance.
        /// </summary>
        public ApplicationViewModel()
        {
            ScanButtonCommand = new RelayCommand(() => ReviewToScan());
            NewExamButtonCommand = new RelayCommand(() => ShowNewExamDialog());
            NewExamCancelCommand = new RelayCommand(() => CancelNewExamDialog());
            NewExamNewExamCommand = new RelayCommand(() => NewExam());
            OpenPresetsCommand = new RelayCommand(() => OpenPresets());
            OpenAdvancedCommand = new RelayCommand(() => OpenAdvanced());
            ReviewButtonCommand = new RelayCommand(() => ReviewButton());
            PatientButtonCommand = new RelayCommand(() => PatientButton());
            SettingsButtonCommand = new RelayCommand(() => SettingsButton());
            ShowHelpPopupCommand = new RelayCommand(() => ShowHelpPopup());
            AboutGalreNorButtonCommand = new RelayCommand(() => ShowAboutGalreNor());
            AboutGalreNorOKCommand = new RelayCommand(() => CancelAboutGalreNor());
            PopupClickawayCommand = new RelayCommand(() => PopupClickaway());
            SPButtonCommand = new RelayCommand(() => SPButton());
            GPButtonCommand = new RelayCommand(() => GPButton());
            MicroConvexButtonCommand = new RelayCommand(() => MicroConvexButton());
            FemaleRadioButtonCommand = new RelayCommand(() => FemaleRadioButton());
            MaleRadioButtonCommand = new RelayCommand(() => MaleRadioButton());
            SoftTissueButtonCommand = new RelayCommand(() => SoftTissueButton());
            EdgeEnhancedButtonCommand = new RelayCommand(() => EdgeEnhancedButton());
            PointerCommand = new RelayCommand(() => Pointer());
            AnnotateCommand = new RelayCommand(() => Annotate());
            DistanceCommand = new RelayCommand(() => Distance());
            AngleCommand = new RelayCommand(() => Angle());
            CircleCommand = new RelayCommand(() => Circle());
            FreehandCommand = new RelayCommand(() => Freehand());
            FivePointsCommand = new RelayCommand(() => FivePoints());
            UndoCommand = new RelayCommand(() => Undo());
            ClearAllCommand = new RelayCommand(() => ClearAll());
            ViewHelpButtonCommand = new RelayCommand(() => ViewHelpButton());
            UpdateCommand = new RelayCommand(()=> Update());
            CheckUpdateButtonCommand = new RelayCommand(() => CheckUpdateButton());
            CheckUpdateCancelCommand = new RelayCommand(() => CancelCheckUpdate());
            OpenDeletePresetCommand = new RelayCommand(() => OpenDeletePreset());
            DeletePresetCancelCommand = new RelayCommand(() => DeletePresetCancel());
            DeletePresetDeleteCommand = new RelayCommand(() => DeletePresetDelete());
            StartCalculationCommand = new RelayCommand(() => StartCalculation());
            StopCalculationCommand = new RelayCommand(() => StopCalculation());
            SaveChangesCancelCommand = new RelayCommand(() => SaveChangesCancel());
            SaveChangesSaveCommand = new RelayCommand(() => SaveChangesSave());
            AdvancedSaveCommand = new RelayCommand(() => AdvancedSave());
            ControlButtonCommand = new RelayCommand(() => ControlButton());
        }

        /// <summary>
        /// Leaves the same final state as OpenPresets, assigned in a different order. Only the
        /// order of the notifications differs.
        /// </summary>
        public void ControlButton()
        {
            IsCheckedAdvanced = false;
            IsCheckedPresets = true;
            AdvancedScanVisible = false;
        }

        /// <summary>
        /// Only unchecks the review toggle. ReviewMenuVisible and OverlayOpacity keep their current
        /// values, so a review menu that is still open stays open.
        /// </summary>
        public void ReviewToScan()
        {
            IsCheckedReview = false;
        }
        /// <summary>
        /// Closes the save-changes dialog opened by AdvancedSave. SaveChangesSave, which starts on
        /// the same line as this method's closing brace, leaves exactly the same state.
        /// </summary>
        public void SaveChangesCancel()
        {
            SaveChangesDialogVisible = false;
            OverlayOpacity = false;
        }public void SaveChangesSave()
        {
            SaveChangesDialogVisible = false;
            OverlayOpacity = false;
        }
        /// <summary>
        /// Raises the dialog and OverlayOpacity as a pair, matching the pair that SaveChangesCancel
        /// and SaveChangesSave lower.
        /// </summary>
        public void AdvancedSave()
        {
            SaveChangesDialogVisible = true;
            OverlayOpacity = true;
        }
        /// <summary>
        /// StartCalculation and StopCalculation each assign all three flags. Calling either one
        /// twice in a row therefore leaves the same state, and the setter guards suppress the
        /// second round of notifications.
        /// </summary>
        public void StartCalculation()
        {
            StartCalculationVisible = true;
            StopCalculationVisible = false;
            InstructionMessageVisible = true;
        }
        public void StopCalculation()
        {
            StartCalculationVisible = false;
            StopCalculationVisible = true;
            InstructionMessageVisible = false;
        }
        /// <summary>
        /// Raises the delete dialog and OverlayOpacity together. Either DeletePresetCancel or
        /// DeletePresetDelete lowers both again.
        /// </summary>
        public void OpenDeletePreset()
        {
            DeletePresetDialogVisible = true;
            OverlayOpacity = true;
        }
        public void DeletePresetCancel()
        {
            DeletePresetDialogVisible = false;
            OverlayOpacity = false;
        }
        public void DeletePresetDelete()
        {
            DeletePresetDialogVisible = false;
            OverlayOpacity = false;
        }
        /// <summary>
        /// Closes the panel that CheckUpdateButton opened and clears OverlayOpacity.
        /// </summary>
        public void CancelCheckUpdate()
        {
            CheckUpdateVisibility = false;            
            OverlayOpacity = false;
        }
        /// <summary>
        /// Opens the update panel after closing the help popup, all three menus and the advanced
        /// scan, and resets the tab and menu toggles to their defaults.
        /// </summary>
        public void CheckUpdateButton()
        {
            

            CheckUpdateVisibility = true;
            HelpPopupVisible = false;
            IsCheckedHelp = false;
            SettingsMenuVisible = false;
            PatientMenuVisible = false;
            ReviewMenuVisible = false;
            AdvancedScanVisible = false;
            IsCheckedPresets = true;
            IsCheckedAdvanced = false;
            IsCheckedSettings = false;
            IsCheckedPatient = false;
            // CheckUpdateVisibility was set true at the start of this method and is part of this
            // condition, so the condition always holds here and OverlayOpacity always ends true.
            if (ReviewMenuVisible || SettingsMenuVisible || PatientMenuVisible || AboutGalreNorVisible || CheckUpdateVisibility || SaveChangesDialogVisible || DeletePresetDialogVisible || NewExamDialogBoxVisible)
            {
                OverlayOpacity = true;
            }
            else
            {
                OverlayOpacity = false;
            }
            // The six update-status flags are assigned in one block after the panel is visible.
            // Opening the panel again repeats the same values, so the setter guards raise no
            // notifications for them the second time.
            UpToDate = false;
            UpdateIsRunning = false;
            UpdateAvailable = false;
            CheckingForUpdates = true;
            SpinningVisible = true;
            UpdateControlsVisible = false;

        }
        /// <summary>
        /// Leaves the same state as PopupClickaway: the help popup is hidden and the help toggle
        /// unchecked.
        /// </summary>
        public void ViewHelpButton()
        {
            HelpPopupVisible = false;
            IsCheckedHelp = false;
        }
        public void Update() 
        {
        }
        /// <summary>
        /// Shows the about dialog after closing the help popup, the menus and the advanced scan.
        /// The menus are first reset unconditionally and only then is the TLFLX case applied.
        /// Moving the override above the resets would lose it.
        /// </summary>
        public void ShowAboutGalreNor()
        {
            AboutGalreNorVisible = true;
            HelpPopupVisible = false;
            IsCheckedHelp = false;
            SettingsMenuVisible = false;
            PatientMenuVisible = false;
            ReviewMenuVisible = false;
            IsCheckedPresets = true;
            // For TLFLX the review menu is reopened and the presets toggle cleared.
            // ReviewMenuVisible can therefore flip false and then true within one call, raising
            // two notifications.
            if(customerType == CUSTOMERTYPE.TLFLX)
            {
                ReviewMenuVisible = true;
                IsCheckedPresets = false;
            }
            AdvancedScanVisible = false;
            IsCheckedAdvanced = false;
            IsCheckedSettings = false;
            IsCheckedPatient = false;
            // AboutGalreNorVisible was set true at the start of this method and is part of this
            // condition, so OverlayOpacity always ends true here.
            if (ReviewMenuVisible || SettingsMenuVisible || PatientMenuVisible || AboutGalreNorVisible || CheckUpdateVisibility || SaveChangesDialogVisible || DeletePresetDialogVisible)
            {
                OverlayOpacity = true;
            }
            else
            {
                OverlayOpacity = false;
            }

        }

        /// <summary>
        /// For TLFLX the review menu stays open after the dialog closes, matching the state
        /// ShowAboutGalreNor left. OverlayOpacity is cleared in both cases.
        /// </summary>
        public void CancelAboutGalreNor()
        {
            AboutGalreNorVisible = false;
            if (customerType == CUSTOMERTYPE.TLFLX)
            {
                ReviewMenuVisible = true;
                IsCheckedPresets = false;
            }
            OverlayOpacity = false;
        }
        /// <summary>
        /// Toggles the new-exam dialog, then recomputes the overlay. Example: with nothing else
        /// open, the first press makes the dialog and OverlayOpacity true; the second press hides
        /// the dialog, and OverlayOpacity turns false unless a menu or another dialog is still
        /// open.
        /// </summary>
        public void ShowNewExamDialog()
        {
            
            NewExamDialogBoxVisible = !NewExamDialogBoxVisible;
            if (ReviewMenuVisible || SettingsMenuVisible || PatientMenuVisible || AboutGalreNorVisible || CheckUpdateVisibility || SaveChangesDialogVisible || DeletePresetDialogVisible || NewExamDialogBoxVisible)
            {
                OverlayOpacity = true;
            }
            else
            {
                OverlayOpacity = false;
            }
        }

        /// <summary>
        /// Closes the dialog whether or not it was open; calling it twice in a row raises no second
        /// notification.
        /// </summary>
        public void CancelNewExamDialog()
        {
            NewExamDialogBoxVisible = false;
            OverlayOpacity = ReviewMenuVisible || SettingsMenuVisible || PatientMenuVisible || AboutGalreNorVisible || CheckUpdateVisibility || SaveChangesDialogVisible || DeletePresetDialogVisible;
        }

        /// <summary>
        /// Leaves exactly the same state as CancelNewExamDialog.
        /// </summary>
        public void NewExam()
        {
            CancelNewExamDialog();
        }
        /// <summary>
        /// Toggles the popup without touching IsCheckedHelp. Because the HelpPopupVisible setter
        /// also announces AnyPopupVisible, bindings to that name follow each toggle.
        /// </summary>
        public void ShowHelpPopup()
        {
            HelpPopupVisible = !HelpPopupVisible;
        }
        /// <summary>
        /// Used to dismiss the help popup by clicking away from it; it also unchecks the help
        /// toggle so both stay in step.
        /// </summary>
        public void PopupClickaway()
        {
            HelpPopupVisible = false;
            IsCheckedHelp = false;
        }

        /// <summary>
        /// Clears the six other tool flags and leaves IsCheckedPointer as it is. The six handlers
        /// below follow the same rule, each listing the other flags in its own order with the same
        /// final result.
        /// </summary>
        public void Pointer()
        {
            IsCheckedAnnotate = false;
            IsCheckedDistance = false;
            IsCheckedAngle = false;
            IsCheckedCircle = false;
            IsCheckedFreehand = false;
            IsCheckedFivePoints = false;
        }
        /// <summary>
        /// Clears every tool flag except IsCheckedAnnotate.
        /// </summary>
        public void Annotate()
        {
            IsCheckedPointer = false;
            IsCheckedDistance = false;
            IsCheckedAngle = false;
            IsCheckedCircle = false;
            IsCheckedFreehand = false;
            IsCheckedFivePoints = false;
        }
        /// <summary>
        /// Clears every tool flag except IsCheckedDistance.
        /// </summary>
        public void Distance()
        {
            IsCheckedAnnotate = false;
            IsCheckedPointer = false;
            IsCheckedAngle = false;
            IsCheckedCircle = false;
            IsCheckedFreehand = false;
            IsCheckedFivePoints = false;
        }
        /// <summary>
        /// Clears every tool flag except IsCheckedAngle.
        /// </summary>
        public void Angle()
        {
            IsCheckedAnnotate = false;
            IsCheckedPointer = false;
            IsCheckedDistance = false;
            IsCheckedCircle = false;
            IsCheckedFreehand = false;
            IsCheckedFivePoints = false;
        }
        /// <summary>
        /// Clears every tool flag except IsCheckedCircle.
        /// </summary>
        public void Circle()
        {
            IsCheckedAnnotate = false;
            IsCheckedDistance = false;
            IsCheckedPointer = false;
            IsCheckedAngle = false;
            IsCheckedFreehand = false;
            IsCheckedFivePoints = false;
        }
        /// <summary>
        /// Clears every tool flag except IsCheckedFreehand.
        /// </summary>
        public void Freehand()
        {
            IsCheckedAnnotate = false;
            IsCheckedDistance = false;
            IsCheckedCircle = false;
            IsCheckedPointer = false;
            IsCheckedAngle = false;
            IsCheckedFivePoints = false;
        }
        /// <summary>
        /// Clears every tool flag except IsCheckedFivePoints.
        /// </summary>
        public void FivePoints()
        {
            IsCheckedAnnotate = false;
            IsCheckedDistance = false;
            IsCheckedCircle = false;
            IsCheckedFreehand = false;
            IsCheckedAngle = false;
            IsCheckedPointer = false;
        }
        public void Undo()
        {
        }
        public void ClearAll()
        {
        }
        /// <summary>
        /// Makes the presets side current: the advanced scan is hidden and the two tab toggles are
        /// set to presets.
        /// </summary>
        public void OpenPresets()
        {
            AdvancedScanVisible = false;
            IsCheckedPresets = true;
            IsCheckedAdvanced = false;
        }
        /// <summary>
        /// The only handler that shows the advanced scan. It also moves the tab toggles from
        /// presets to advanced so the three flags agree.
        /// </summary>
        public void OpenAdvanced()
        {
            AdvancedScanVisible = true;
            IsCheckedAdvanced = true;
            IsCheckedPresets = false;
        }

        /// <summary>
        /// Toggles the review menu, closes everything else a menu button controls, and recomputes
        /// the overlay. Example: first press with nothing open makes ReviewMenuVisible true and
        /// OverlayOpacity true; second press makes ReviewMenuVisible false, and OverlayOpacity
        /// turns false unless the update panel or a dialog is still open.
        /// </summary>
        public void ReviewButton()
        {
            ReviewMenuVisible = !ReviewMenuVisible;
            SettingsMenuVisible = false;
            PatientMenuVisible = false;
            HelpPopupVisible = false;
            AboutGalreNorVisible = false;
            AdvancedScanVisible = false;
            // Set true even on the press that closes the menu; within this class only ReviewToScan
            // clears it.
            IsCheckedReview = true;
            IsCheckedSettings = false;
            IsCheckedPatient = false;
            IsCheckedHelp = false;
            IsCheckedPresets = true;
            IsCheckedAdvanced = false;
            if (ReviewMenuVisible || SettingsMenuVisible || PatientMenuVisible || AboutGalreNorVisible || CheckUpdateVisibility || SaveChangesDialogVisible || DeletePresetDialogVisible || NewExamDialogBoxVisible)
            {
                OverlayOpacity = true;
            }
            else
            {
                OverlayOpacity = false;
            }

        }
        /// <summary>
        /// Toggles the patient menu and closes the other menus, the help popup, the about dialog
        /// and the advanced scan before recomputing the overlay.
        /// </summary>
        public void PatientButton()
        {
            PatientMenuVisible = !PatientMenuVisible;
            SettingsMenuVisible = false;
            ReviewMenuVisible = false;
            HelpPopupVisible = false;
            AboutGalreNorVisible = false;
            AdvancedScanVisible = false;
            IsCheckedSettings = false;
            IsCheckedHelp = false;
            IsCheckedPresets = true;
            IsCheckedAdvanced = false;
            // When anything in the condition is open, the method returns early and
            // IsCheckedPatient keeps its value. Example: opening the menu makes PatientMenuVisible
            // true, so it returns with the toggle still checked. Closing it while the update panel
            // is open also returns early, leaving the toggle checked.
            if (ReviewMenuVisible || SettingsMenuVisible || PatientMenuVisible || AboutGalreNorVisible || CheckUpdateVisibility || SaveChangesDialogVisible || DeletePresetDialogVisible || NewExamDialogBoxVisible)
            {
                OverlayOpacity = true;
                return;
            }
            else
            {
                OverlayOpacity = false;
            }
            // Reached only when nothing in the condition is open, so the toggle is cleared only
            // after the last menu or dialog has closed.
            IsCheckedPatient = false;
        }
        /// <summary>
        /// Follows the same steps as PatientButton with the roles of the settings and patient menus
        /// swapped.
        /// </summary>
        public void SettingsButton()
        {
            SettingsMenuVisible = !SettingsMenuVisible;
            PatientMenuVisible = false;
            ReviewMenuVisible = false;
            HelpPopupVisible = false;
            AboutGalreNorVisible = false;
            AdvancedScanVisible = false;
            IsCheckedPatient = false;
            IsCheckedHelp = false;
            IsCheckedPresets = true;
            IsCheckedAdvanced = false;
            // Returns early while anything in the condition is open, so IsCheckedSettings stays
            // checked while the settings menu is shown.
            if (ReviewMenuVisible || SettingsMenuVisible || PatientMenuVisible || AboutGalreNorVisible || CheckUpdateVisibility || SaveChangesDialogVisible || DeletePresetDialogVisible || NewExamDialogBoxVisible)
            {
                OverlayOpacity = true;
                return;
            }
            else
            {
                OverlayOpacity = false;
            }
            // Reached only when nothing in the condition is open, so the toggle is cleared only
            // after the last menu or dialog has closed.
            IsCheckedSettings = false;
        }

        /// <summary>
        /// Clears only the opposite mode; IsCheckedSoftTissue keeps whatever value it already has.
        /// </summary>
        public void SoftTissueButton()
        {
            IsCheckedEdgeEnhanced = false;
        }
        /// <summary>
        /// Clears only the opposite mode; IsCheckedEdgeEnhanced keeps whatever value it already
        /// has.
        /// </summary>
        public void EdgeEnhancedButton()
        {
            IsCheckedSoftTissue = false;
        }

        /// <summary>
        /// Unlike the tool and image-mode handlers, the probe handlers set their own flag as well
        /// as clearing the others, so exactly one probe flag is true afterwards.
        /// </summary>
        public void SPButton()
        {
            IsCheckedSP = true;
            IsCheckedGP = false;
            IsCheckedMicroConvex = false;
        }
        /// <summary>
        /// Leaves IsCheckedGP as the only true probe flag.
        /// </summary>
        public void GPButton()
        {
            IsCheckedGP = true;
            IsCheckedSP = false;
            IsCheckedMicroConvex = false;
        }
        /// <summary>
        /// Leaves IsCheckedMicroConvex as the only true probe flag.
        /// </summary>
        public void MicroConvexButton()
        {
            IsCheckedMicroConvex = true;
            IsCheckedGP = false;
            IsCheckedSP = false;
        }
        /// <summary>
        /// Sets both flags, so exactly one of the pair is true afterwards whatever the previous
        /// state.
        /// </summary>
        public void FemaleRadioButton()
        {
            IsCheckedFemale = true;
            IsCheckedMale = false;
        }
        /// <summary>
        /// Mirror of FemaleRadioButton; afterwards IsCheckedMale is the only true flag of the pair.
        /// </summary>
        public void MaleRadioButton()
        {
            IsCheckedMale = true;
            IsCheckedFemale = false;
        }
        /// <summary>
        /// The only way code outside the class can change CurrentPage. Passing the page that is
        /// already current raises no notification, because of the setter guard.
        /// </summary>
        public void GoToPage(ApplicationPage page)
        {
            CurrentPage = page;
        }
    }
}
