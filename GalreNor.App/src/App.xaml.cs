using System;
using System.Windows;
using CustomizationLibrary;
using DataPersistance;

namespace GalreNor.App
{
    /// <summary>
    /// Start of the program. Command line: [customer type] [application mode] [patient name]
    /// [patient ID] [patient date of birth] [patient sex]; all optional. The customer type is a
    /// CUSTOMERTYPE name (NONE when absent or unknown), the mode e.g. "ViewBladder11" or
    /// "FenraRa11" ("" when absent); the patient is the one a customer program hands over.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            string[] args = e.Args;
            CUSTOMERTYPE customertype = CUSTOMERTYPE.NONE; // also what a failed parse leaves
            if (args.Length > 0) Enum.TryParse(args[0], true, out customertype);
            CustomInterface customInterface = new CustomInterface(customertype, args.Length > 1 ? args[1] : "");
            if (args.Length > 2) customInterface.sCustomerPatientName = args[2];
            if (args.Length > 3) customInterface.sCustomerPatientID = args[3];
            if (args.Length > 4) customInterface.sCustomerPatientDOB = args[4];
            if (args.Length > 5) customInterface.sCustomerPatientSex = args[5];
            ImagingControl.CustomInterfaceHandle = customInterface;

            if (customertype == CUSTOMERTYPE.MIDEREN)
            {
                DataDispatcher.CustomerMIDERENHandle = new CustomerMIDEREN();
            }

            MainWindow window = new MainWindow();
            window.Show();
        }
    }
}
