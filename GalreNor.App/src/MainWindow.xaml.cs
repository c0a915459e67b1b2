using System.Collections.Generic;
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
            // the probe's "Reference Left" default sets the image's horizontal orientation
            DataDispatcher.ProbeSelectionControlHandle.OnUpdateHorizontalOrientationEvent += left => ImagingControl.ImagingHandle.SetImageHorizontalLeftOrientation(left != 0);

            // the probe buttons offer the probes that are attached
            ImagingControl.ImagingHandle.ProbeAttached += (sender, e) => ShowAttachedProbeButtons();
            ImagingControl.ImagingHandle.ProbeDetached += (sender, e) => ShowAttachedProbeButtons();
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
            // filter sets from the settings folder's filter.ini and filtering on, as the filter manager sets them
            ImagingControl.ImagingHandle.SetImageFilterFolderName(new ConfigFiles().DefaultDataSettingsFolder);
            ImagingControl.ImagingHandle.SetImageFilterEnable(true);
            // the probe's button freezes the image (ScanPage handles ScanOnButtonPress)
            ImagingControl.ImagingHandle.PushbuttonImageEnabled(true);
            if (ImagingControl.ImagingHandle.GetNumberOfProbes() > 0)
            {
                ImagingControl.ImagingHandle.SelectThisProbe(0);
            }
            ImagingControl.ProbeInitialized = true;
            ImagingControl.ApplicationInitialized = true;
            ShowAttachedProbeButtons();
        }

        /// <summary>
        /// The screens have loaded (the advanced screen has kept its preset header's brush): the
        /// attached probe's settings and presets are applied, then it scans.
        /// </summary>
        private void MainWindow_ContentRendered(object sender, System.EventArgs e)
        {
            string probename = ImagingControl.ImagingHandle.GetCurrentProbeName();
            if (probename.Length > 0)
            {
                DataDispatcher.ProbeSelectionControlHandle.SetProbeDefaultSettings(probename);
                DataDispatcher.ProbeSelectionControlHandle.UpdateProbeSettings();
                DataDispatcher.ProbeSelectionControlHandle.InitializePresets();
                DataDispatcher.ScanPageHandle.ProbeStartStop(" ");
            }
        }

        /// <summary>
        /// Shows the probe buttons (the view model's IsVisible flags) of the attached probes only.
        /// </summary>
        private void ShowAttachedProbeButtons()
        {
            List<string> attached = new List<string>();
            for (int i = 0; i < ImagingControl.ImagingHandle.GetNumberOfProbes(); i++)
            {
                attached.Add(ImagingControl.ImagingHandle.GetProbeName(i));
            }
            ApplicationViewModel model = (ApplicationViewModel)DataContext;
            model.IsVisibleSP = attached.Contains("SP-L01");
            model.IsVisibleGP = attached.Contains("GP-C01");
            model.IsVisibleMicroConvex = attached.Contains("SP-C01");
        }

        private void MainWindow_Closed(object sender, System.EventArgs e)
        {
            ImagingControl.ImagingHandle.StopProbe();
            ImagingControl.ImagingHandle.CloseComponent();
        }
    }
}
