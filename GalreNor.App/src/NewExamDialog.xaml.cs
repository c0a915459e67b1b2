/*
 * Starts a new exam by closing the current one. The constructor registers the dialog as
 * DataDispatcher.NewExamDialogHandle and relabels it in FenraRa11 mode. CloseRecentExam acts only
 * for NONE or FENRARA customers. It writes the full report and marks the exam saved. When a
 * patient last name exists, it copies calculation images and calculations.txt from the generic
 * images folder into the exam folder. It then deletes the working files there, resets the patient
 * inputs, report manager and review control, and points calculations back at the generic folder.
 * It returns false, doing nothing, for other customer types.
 */
using System.IO;
using DataPersistance;
using System.Windows;
using System.Windows.Controls;
using PatientDatabase;
using UtilsLibrary;

namespace GalreNor.App
{
    /// <summary>
    /// Interaction logic for NewExamDialog.xaml
    /// </summary>
    public partial class NewExamDialog : UserControl
    {
        public NewExamDialog()
        {
            InitializeComponent();
            DataDispatcher.NewExamDialogHandle = this;
            // Exact, case-sensitive string match on the mode name.
            if (ImagingControl.CustomInterfaceHandle.sApplicationMode == "FenraRa11")
            {
                StartNewExamName.Text = "Start New Patient?";
                NewExamNewExamButton.Content = "PATIENT";
            }
        }

        public bool CloseRecentExam()
        {
            if ((ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.NONE) ||
                (ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.FENRARA))
            {
                // The report is generated first, while the working files it may read still exist.
                DataDispatcher.ReviewExamControlHandle.GenerateFullExamReportFile();

                //Copy Calculations Images
                DataPersistance.ConfigFiles config = new DataPersistance.ConfigFiles();
                string tempFolder = config.ImagesGenericFolder;
                DataDispatcher.PatientInformationControlHandle.UpdatePatientInfoDisplay("");
                DataDispatcher.PatientInformationControlHandle.bExamSaved = true;
                string destinationfolder = DataDispatcher.ReportManagerHandle.GetExamFolderPath();
                int i = 1;
                // With an empty last name nothing is copied, but the working files are still
                // deleted below.
                if (DataDispatcher.ReportManagerHandle.PatientLastName.Length > 0)
                {
                    // Files are taken in sequence from 1 and stop at the first missing number,
                    // e.g. CalcImage1 and CalcImage2 present but CalcImage3 absent means
                    // CalcImage4 is ignored.
                    while (File.Exists(tempFolder + "\\CalcImage" + i + ".jpg"))
                    {
                        System.IO.File.Copy(tempFolder + "\\CalcImage" + i + ".jpg",
                            destinationfolder + "\\CalcImage" + i + ".jpg");
                        i++;
                    }
                    if(File.Exists(tempFolder + "\\calculations.txt"))
                    System.IO.File.Copy(tempFolder + "\\calculations.txt",
                            destinationfolder + "\\calculations.txt");
                }
                i = 1;

                // The loop runs on the .bs file; for each index both the .jpg and the .bs are
                // removed.
                while (File.Exists(tempFolder + "\\Image" + i + ".bs"))
                {
                    System.IO.File.Delete(tempFolder + "\\Image" + i + ".jpg");
                    System.IO.File.Delete(tempFolder + "\\Image" + i + ".bs");
                    i++;
                }
                if (File.Exists(tempFolder + "\\calculations.txt"))
                    System.IO.File.Delete(tempFolder + "\\calculations.txt");
                i = 1;
                while (File.Exists(tempFolder + "\\CalcImage" + i + ".jpg"))
                {
                    System.IO.File.Delete(tempFolder + "\\CalcImage" + i + ".jpg");
                    i++;
                }
                // FENRARA keeps the entered patient details for the next exam.
                if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != CUSTOMERTYPE.FENRARA)
                {
                    DataDispatcher.PatientInformationControlHandle.EmptyInputs();
                }
                DataDispatcher.ReportManagerHandle.ClearLastExamFolders();
                DataDispatcher.ReviewExamControlHandle.InitializeNewExam();
                string calcfolder = config.ImagesGenericFolder + "\\";
                // The trailing backslash added on the line above is part of the folder path passed
                // here.
                ImagingControl.ImagingHandle.SetCalculationsDefaultFolder(calcfolder);
                return true;
            }
            else
                return false;
        }

        private void NewExamNewExamButton_Click(object sender, RoutedEventArgs e)
        {
            CloseRecentExam();
        }
    }
}
