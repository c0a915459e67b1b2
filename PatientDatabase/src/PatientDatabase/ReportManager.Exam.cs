/*
 * The exam side of the report manager: the patient's folder and the exam's folder under the
 * patient data folder, the images chosen for the report, the exam's patient data file and the
 * HTML report written into the exam folder.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using UtilsLibrary;

namespace PatientDatabase
{
    public partial class ReportManager
    {
        private String sSettingsPath;

        // <summary>Folder of the program's settings files.</summary>
        public void SetSettingsPath(string path)
        {
            sSettingsPath = path;
        }

        // <summary>Forget the current exam, so that the next image starts a new exam
        // folder.</summary>
        public void ClearLastExamFolders()
        {
            sExamFolderPath = "";
            sExamFolderName = "";
            sPatientDataFileName = "";
            sPatientReportFileName = "";
            sExamDate = "";
            sExamTime = "";
            SavedImages.Clear();
        }

        // <summary>Make (if missing) the current patient's folder under the patient data folder:
        // "last name_first name_ID".</summary>
        public void CreatePatientFolderPath()
        {
            using (FileUtilities FileUtil = new FileUtilities())
            {
                sPatientFolder = sLastNameData + "_" + sFirstNameData + "_" + sPatientIDData;
                sPatientFolderPath = sPatientsDataPath + @"\" + sPatientFolder;
                FileUtil.MakeFolder(sPatientFolderPath);
            }
        }

        // <summary>Make a new exam folder, named after the exam's date and time, in the patient's
        // folder. Return its path.</summary>
        public string CreatePatientExamPath()
        {
            using (FileUtilities FileUtil = new FileUtilities())
            {
                DateTime now = DateTime.Now;
                sExamDate = now.ToShortDateString();
                sExamTime = now.ToLongTimeString();
                sExamFolderName = now.ToString("yyyyMMdd_HHmmss");
                sExamFolderPath = sPatientFolderPath + @"\" + sExamFolderName;
                sPatientDataFileName = sExamFolderPath + @"\PatientData.ini";
                sPatientReportFileName = sExamFolderPath + @"\Report.html";
                FileUtil.MakeFolder(sExamFolderPath);
                return sExamFolderPath;
            }
        }

        // <summary>Add image number imageNumber (Image<n>.jpg in the exam folder) to the
        // report.</summary>
        public void AddImageToExamReport(int imageNumber)
        {
            SavedImages.Add(imageNumber);
        }

        // <summary>Write the exam's patient data file and the HTML report (patient data and the
        // report's images) into the exam folder. Return the report's path.</summary>
        public string GeneratePatientExamReport()
        {
            WritePatientData();

            StringBuilder html = new StringBuilder();
            html.Append("<html>\r\n<head><title>Exam report</title></head>\r\n<body>\r\n<h1>Exam report</h1>\r\n<table>\r\n");
            AppendReportRow(html, "Last Name", sLastNameData);
            AppendReportRow(html, "First Name", sFirstNameData);
            AppendReportRow(html, "ID", sPatientIDData);
            AppendReportRow(html, "Birth Date", sBirthDateData);
            AppendReportRow(html, "Sex", sSexData);
            AppendReportRow(html, "Facility", sFacilityData);
            AppendReportRow(html, "Clinician", sClinicianData);
            AppendReportRow(html, "Date", sExamDate);
            AppendReportRow(html, "Time", sExamTime);
            AppendReportRow(html, "Notes", sNoteData);
            html.Append("</table>\r\n");
            foreach (Int32 image in SavedImages)
            {
                html.Append("<p><img src=\"Image" + image.ToString() + ".jpg\"></p>\r\n");
            }
            html.Append("</body>\r\n</html>\r\n");
            File.WriteAllText(sPatientReportFileName, html.ToString());

            GC.KeepAlive(this);

            return sPatientReportFileName;
        }

        private static void AppendReportRow(StringBuilder html, string name, string value)
        {
            html.Append("<tr><td>" + name + "</td><td>" + WebUtility.HtmlEncode(value) + "</td></tr>\r\n");
        }
    }
}
