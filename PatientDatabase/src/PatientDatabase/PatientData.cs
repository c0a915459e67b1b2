/*
 * Keeps one patient's fields as strings behind plain get/set properties and turns them into a
 * single comma-separated record, ordered last name, first name, ID, birth date, sex, clinician,
 * facility, note. SaveNewPatient passes that record to AppendNewPatient, and
 * ExtractPatientDataOnly cuts a record down to its first five fields. The selected exam patient's
 * index lives in the static Module1.iExamPatientIndex, so every instance shares it.
 * SetExamPatientIndex stores that index before calling GetThisPatientData with it.
 */
namespace PatientDatabase
{
    using System;

    public partial class PatientData : IDisposable
    {
        public string sLibraryVersion = "1.0.1";
        protected string sFirstNameData;
        protected string sLastNameData;
        protected string sFacilityData;
        protected string sClinicianData;
        protected string sPatientIDData;
        protected string sBirthDateData;
        protected string sSexData;
        protected string sExamDate;
        protected string sExamTime;
        protected string sNoteData;
        protected string sPatientsDataPath;
        protected string sPatientFolder;

        /// <summary>
        /// Every field starts as an empty string, so the getters return "" rather than null for any
        /// field that was never set.
        /// </summary>
        public PatientData()
        {
            this.sFirstNameData = "";
            this.sLastNameData = "";
            this.sFacilityData = "";
            this.sClinicianData = "";
            this.sPatientIDData = "";
            this.sBirthDateData = "";
            this.sSexData = "";
            this.sNoteData = "";
            this.sExamTime = "";
            this.sExamDate = "";
            this.sPatientsDataPath = "";
            this.sPatientFolder = "";
        }

        /// <summary>
        /// Returns the first length characters of str; String.CopyTo throws if length exceeds
        /// str.Length.
        /// </summary>
        private string CopyLeft(string str, int length)
        {
            char[] chars = new char[length];
            str.CopyTo(0, chars, 0, length);
            return new string(chars);
        }

        /// <summary>
        /// Returns the text before the fifth comma, which is last name, first name, ID, birth date
        /// and sex; an empty string comes back unchanged.
        /// </summary>
        private string ExtractPatientDataOnly(string str)
        {
            uint num;
            int index = -1;
            if (str.Length > 0)
            {
                // Trace for "A,B,C,D,E,F": searches starting at 0, 2, 4, 6 and 8 find commas at 1,
                // 3, 5, 7 and 9, and Substring(0, 9) gives "A,B,C,D,E".
                num = 5;
                do
                {
                    // Each search starts one past the previous comma, so the record must hold at
                    // least five commas for index to land on the fifth.
                    index = str.IndexOf(',', index + 1);
                    num--;
                }
                while (num > 0);
                str = str.Substring(0, index);
            }
            return str;
        }

        /// <summary>
        /// Exam date and exam time are not written into the record.
        /// </summary>
        private string ConvertThisPatientDataToString()
        {
            return this.sLastNameData + "," + this.sFirstNameData + "," + this.sPatientIDData + "," + this.sBirthDateData + "," + this.sSexData + "," + this.sClinicianData + "," + this.sFacilityData + "," + this.sNoteData;
        }

        private void aps()
        {
        }

        /// <summary>
        /// The index is stored before GetThisPatientData runs, so the shared value already matches
        /// the patient being loaded.
        /// </summary>
        public void SetExamPatientIndex(int patientIndex)
        {
            Module1.iExamPatientIndex = patientIndex;
            this.GetThisPatientData(patientIndex);
        }

        /// <summary>
        /// Reads the static value, so it reflects the last SetExamPatientIndex call made through
        /// any instance.
        /// </summary>
        public int GetExamPatientIndex()
        {
            return Module1.iExamPatientIndex;
        }

        public void SaveNewPatient()
        {
            // The record is built from the current property values, so set them all before
            // calling.
            this.AppendNewPatient(this.ConvertThisPatientDataToString(), false);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Dispose(bool) holds no cleanup, and SuppressFinalize skips finalization for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string PatientBirthDate
        {
            get
            {
                return this.sBirthDateData;
            }
            set
            {
                this.sBirthDateData = value;
            }
        }

        public string PatientClinician
        {
            get
            {
                return this.sClinicianData;
            }
            set
            {
                this.sClinicianData = value;
            }
        }

        public string PatientExamDate
        {
            get
            {
                return this.sExamDate;
            }
            set
            {
                this.sExamDate = value;
            }
        }

        public string PatientExamTime
        {
            get
            {
                return this.sExamTime;
            }
            set
            {
                this.sExamTime = value;
            }
        }

        public string PatientFacility
        {
            get
            {
                return this.sFacilityData;
            }
            set
            {
                this.sFacilityData = value;
            }
        }

        public string PatientFirstName
        {
            get
            {
                return this.sFirstNameData;
            }
            set
            {
                this.sFirstNameData = value;
            }
        }

        public string PatientID
        {
            get
            {
                return this.sPatientIDData;
            }
            set
            {
                this.sPatientIDData = value;
            }
        }

        public string PatientLastName
        {
            get
            {
                return this.sLastNameData;
            }
            set
            {
                this.sLastNameData = value;
            }
        }

        public string PatientNote
        {
            get
            {
                return this.sNoteData;
            }
            set
            {
                this.sNoteData = value;
            }
        }

        /// <summary>
        /// Sex is the last field kept by ExtractPatientDataOnly.
        /// </summary>
        public string PatientSex
        {
            get
            {
                return this.sSexData;
            }
            set
            {
                this.sSexData = value;
            }
        }
    }
}
