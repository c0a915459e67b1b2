using CustomizationLibrary;
using PatientDatabase;

namespace GalreNor.App
{
    /// <summary>
    /// Registry the screens use to reach each other: every screen puts itself in its handle when it
    /// is built, and the probe settings currently scanned with are kept here for all of them.
    /// </summary>
    public static class DataDispatcher
    {
        public static MainWindow MainWindowHandle;
        public static ScanPage ScanPageHandle;
        public static ProbeSelectionControl ProbeSelectionControlHandle;
        public static AdvancedScanControl AdvancedScanControlHandle;
        public static ReviewExamThumbnailControl ReviewExamControlHandle;
        public static PatientInformationControl PatientInformationControlHandle;
        public static NewExamDialog NewExamDialogHandle;
        public static SaveChangesPresetControl SaveChangesPresetControlHandle;
        public static DeletePresetControl DeletePresetControlHandle;
        public static SettingsControl SettingsControlHandle;
        public static ProbeFactoryDefaults ProbeFactoryDefaultsHandle;
        public static FilterManagerControl FilterManagerControlHandle;

        public static ReportManager ReportManagerHandle;
        public static CustomerMIDEREN CustomerMIDERENHandle;

        // settings of the probe while scanning (from the probe defaults, a preset or the controls)
        public static int iScanningIntensity;
        public static int iScanningContrast;
        public static int iScanningNearGain;
        public static int iScanningMidGain;
        public static int iScanningFarGain;
        public static int iScanningDepth;
        public static int iScanningFreqIndex;
        public static byte byScanningVoltage;
        public static byte byScanningCFMGain;
        public static string sScanningImageFilter = "";
    }
}
