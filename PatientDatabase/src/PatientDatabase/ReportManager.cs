using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;


using UtilsLibrary;
using System.Runtime.ExceptionServices;


namespace PatientDatabase
{
    // <summary>Reporting functions for database.</summary>
    public partial class ReportManager : PatientData
    {
        #region Private Fields

        private Int32 iSavedImagesIdx;
        private String sExamFolderPath;
        private String sExamFolderName;
        private String sPatientFolderPath;
        private String sOperaBrowserFolder;
        private String sPatientDataFileName;
        private String sPatientReportFileName;

        // <summary>paitent data saved in exam folder records.</summary>
        private String sPatientExamDate;
        private String sPatientExamTime;
        private String sPatientExamLastName;
        private String sPatientExamFirstName;
        private String sPatientExamBirthDate;
        private String sPatientExamSex;
        private String sPatientExamID;
        // <summary>saved images in the database.</summary>
        private List<Int32> SavedImages = new List<Int32>();

        #endregion

        #region Private Methods

        private String GetOperaFolder()
        {
            return sOperaBrowserFolder;
        }

        #region RAII

        private void ReleaseResources()
        {
        }

        #endregion

        #endregion

        #region Functions

        // <summary>Save the current patient information as an exam record for the
        // completed exam.</summary>
        public void SavePatientExamRecord()
        {
            sPatientExamDate = sExamDate;
            sPatientExamTime = sExamTime;
            sPatientExamLastName = PatientLastName;
            sPatientExamFirstName = PatientFirstName;
            sPatientExamBirthDate = PatientBirthDate;
            sPatientExamSex = PatientSex;
            sPatientExamID = PatientID;
        }

        // <summary>Write the patient data file under the current selected
        // Opera browser folder. This patient data file will contain the current patient
        // exam data.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool WritePatientData()
        {
            using (CIniFile patient_data_file = new CIniFile())
            {
                const string sSection = "PATIENT DATA";

                if (!patient_data_file.OpenConfigFile(sPatientDataFileName, (SByte)'w'))
                    return false;

                patient_data_file.WritePrflString(sSection, "First Name", sFirstNameData);
                patient_data_file.WritePrflString(sSection, "Last Name", sLastNameData);
                patient_data_file.WritePrflString(sSection, "Facility", sFacilityData);
                patient_data_file.WritePrflString(sSection, "Clinician", sClinicianData);
                patient_data_file.WritePrflString(sSection, "ID", sPatientIDData);
                patient_data_file.WritePrflString(sSection, "Birth Date", sBirthDateData);
                patient_data_file.WritePrflString(sSection, "Sex", sSexData);
                patient_data_file.WritePrflString(sSection, "Date", sExamDate);
                patient_data_file.WritePrflString(sSection, "Time", sExamTime);
                patient_data_file.WritePrflString(sSection, "Notes", sNoteData);

                GC.KeepAlive(this);

                return true;
            }
        }

        // <summary>Get the current exam folder path.</summary>
        public string GetExamFolderPath()
        {
            return sExamFolderPath;
        }

        // <summary>Get the current exam folder name.</summary>
        public string GetExamFolderName()
        {
            return sExamFolderName;
        }

        // <summary>Get the current patient folder path.</summary>
        public string GetPatientFolderPath()
        {
            return sPatientFolderPath;
        }

        // <summary>Copy all files from the source folder to the destination folder.
        // Return the number of files copied. Sub-folders are ignored.</summary>
        public int CopyFolders(string source, string dest)
        {
            using (FileUtilities FileUtil = new FileUtilities())
            {
                Int32 result = FileUtil.CopyThisFolder(source, dest);

                GC.KeepAlive(this);

                return result;
            }
        }

        // <summary>Copy a filename to the currently selected exam folder.
        // Return true if success else false.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CopyFileToPatientExamFolder(string filename)
        {
            using (FileUtilities FileUtil = new FileUtilities())
            {
                Int32 iLastSlashIndex = filename.LastIndexOf("\\");

                if (iLastSlashIndex < 0)
                {
                    GC.KeepAlive(this);

                    return false;
                }

                Int32 iNameIndex = iLastSlashIndex + 1;

                // <remarks>Note: could use FileUtil.ChangePathTo here.</remarks>
                bool result = FileUtil.CopyThisFile(filename, sExamFolderPath + @"\"
                    + filename.Substring(iNameIndex));

                GC.KeepAlive(this);

                return result;
            }
        }


        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool check)
        {
            if (check)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        #endregion

    }

}
