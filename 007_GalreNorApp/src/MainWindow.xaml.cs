using System.Windows;
using DataPersistance;
using GalreNor.App.Core;
using UltrasoundControl;

namespace GalreNor.App
{
    /// <summary>
    /// Main window: starts the imaging control, holds the screens and binds them to the view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        // the window that hosts the image-filter manager while it is open
        public Window winFilterDialog;

        public MainWindow()
        {
            DataDispatcher.MainWindowHandle = this;

            // the screens' constructors use the imaging control, so it exists before they are built
            ImagingControl.ImagingHandle = new UltrasoundArrayControl();
            // the control's customer type follows the program's: MIDEREN is the control's type 1
            ImagingControl.ImagingHandle.SetCustomerType(ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.MIDEREN ? 1 : 0);

            DataContext = new ApplicationViewModel();
            InitializeComponent();

            // the patient menu (PatientInformationControl) is set up for every customer but MIDEREN and TLFLX
            CUSTOMERTYPE customer = ImagingControl.CustomInterfaceHandle.GetCustomerType();
            if (customer == CUSTOMERTYPE.MIDEREN || customer == CUSTOMERTYPE.TLFLX) MainButtonPatient.Visibility = Visibility.Collapsed;

            // depth and frequency chosen on the probe and advanced screens go to the imaging control
            DataDispatcher.ProbeSelectionControlHandle.OnUpdateDepthEvent += ImagingControl.ImagingHandle.SetDepth;
            DataDispatcher.ProbeSelectionControlHandle.OnUpdateFrequencyEvent += ImagingControl.ImagingHandle.SetFrequencyIndex;
            DataDispatcher.AdvancedScanControlHandle.OnUpdateDepthEvent += ImagingControl.ImagingHandle.SetDepth;
            DataDispatcher.AdvancedScanControlHandle.OnUpdateFrequencyEvent += ImagingControl.ImagingHandle.SetFrequencyIndex;
        }

        /// <summary>
        /// The window (and with it the imaging control's host) is up, and it loads before the
        /// screens do: the hardware is initialized and the first attached probe selected, so the
        /// screens find the probe when they load.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ImagingControl.WindowScale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
            ImagingControl.ImagingHandle.InitializeUltrasoundControlHardware();
            if (ImagingControl.ImagingHandle.GetNumberOfProbes() > 0)
            {
                ImagingControl.ImagingHandle.SelectThisProbe(0);
            }
            ImagingControl.ProbeInitialized = true;
            ImagingControl.ApplicationInitialized = true;

            // apply the attached probe's settings and presets, then scan
            string probename = ImagingControl.ImagingHandle.GetCurrentProbeName();
            if (probename.Length > 0)
            {
                DataDispatcher.ProbeSelectionControlHandle.SetProbeDefaultSettings(probename);
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSettings();
                DataDispatcher.ProbeSelectionControlHandle.InitializePresets();
                DataDispatcher.ScanPageHandle.ProbeStartStop(" ");
            }
        }

        private void MainWindow_Closed(object sender, System.EventArgs e)
        {
            ImagingControl.ImagingHandle.StopProbe();
            ImagingControl.ImagingHandle.CloseComponent();
        }
    }
}
