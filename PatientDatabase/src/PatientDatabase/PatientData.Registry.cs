/*
 * The patient registry: a text file under the patient data folder with one comma-separated record
 * per line (the order of ConvertThisPatientDataToString). The records are kept in memory in list
 * order, which is the order the screens show and index; ReadAllPatientsData can sort them by last
 * name.
 */
namespace PatientDatabase
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public partial class PatientData
    {
        protected const string sPatientsDataFileName = "Patients.txt";
        protected List<string> alPatients = new List<string>();

        private string GetPatientsDataFile()
        {
            return this.sPatientsDataPath + "\\" + sPatientsDataFileName;
        }

        private void SortPatientsByLastName()
        {
            this.alPatients = this.alPatients.OrderBy(r => r.Substring(0, r.IndexOf(',')), StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        private void WriteAllPatientsData()
        {
            Directory.CreateDirectory(this.sPatientsDataPath);
            StringWriter writer = new StringWriter();
            foreach (string record in this.alPatients)
            {
                writer.Write(record + "\r\n");
            }
            File.WriteAllText(this.GetPatientsDataFile(), writer.ToString());
        }

        /// <summary>
        /// Folder that holds the patient registry file and the patients' folders.
        /// </summary>
        public void SetPatientDataFolder(string folder)
        {
            this.sPatientsDataPath = folder;
        }

        /// <summary>
        /// Reads every record of the registry file, sorted by last name when sort is true, else in
        /// file order. Returns the number of patients, -1 when there is no file, or -2 when a line
        /// has fewer than eight fields (damaged file; the good records are still kept). The eighth
        /// field, the note, is the rest of the line, commas and all.
        /// </summary>
        public int ReadAllPatientsData(bool sort)
        {
            int result = 0;
            this.alPatients = new List<string>();
            if (!File.Exists(this.GetPatientsDataFile()))
            {
                return -1;
            }
            foreach (string line in File.ReadAllLines(this.GetPatientsDataFile()))
            {
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.Split(new char[] { ',' }, 8).Length != 8)
                {
                    result = -2;
                    continue;
                }
                this.alPatients.Add(line);
            }
            if (sort)
            {
                this.SortPatientsByLastName();
            }
            return (result < 0) ? result : this.alPatients.Count;
        }

        /// <summary>
        /// Copies the record at index into the patient fields; an index outside the list (-1: no
        /// patient selected) empties them.
        /// </summary>
        protected void GetThisPatientData(int index)
        {
            string[] fields = new string[] { "", "", "", "", "", "", "", "" };
            if ((index >= 0) && (index < this.alPatients.Count))
            {
                fields = this.alPatients[index].Split(new char[] { ',' }, 8);
            }
            this.sLastNameData = fields[0];
            this.sFirstNameData = fields[1];
            this.sPatientIDData = fields[2];
            this.sBirthDateData = fields[3];
            this.sSexData = fields[4];
            this.sClinicianData = fields[5];
            this.sFacilityData = fields[6];
            this.sNoteData = fields[7];
        }

        /// <summary>
        /// Appends the record to the registry file and to the end of the list (then sorts the list
        /// by last name if sort is true).
        /// </summary>
        protected void AppendNewPatient(string record, bool sort)
        {
            Directory.CreateDirectory(this.sPatientsDataPath);
            File.AppendAllText(this.GetPatientsDataFile(), record + "\r\n");
            this.alPatients.Add(record);
            if (sort)
            {
                this.SortPatientsByLastName();
            }
        }

        public ArrayList GetPatientsLastName()
        {
            ArrayList names = new ArrayList();
            foreach (string record in this.alPatients)
            {
                names.Add(record.Split(',')[0]);
            }
            return names;
        }

        public ArrayList GetPatientsID()
        {
            ArrayList ids = new ArrayList();
            foreach (string record in this.alPatients)
            {
                ids.Add(record.Split(',')[2]);
            }
            return ids;
        }

        /// <summary>
        /// Replaces the selected patient's record (Module1.iExamPatientIndex) with the current fields
        /// and rewrites the registry file.
        /// </summary>
        public void OverwriteThisPatient(bool sort)
        {
            int index = Module1.iExamPatientIndex;
            if ((index >= 0) && (index < this.alPatients.Count))
            {
                this.alPatients[index] = this.ConvertThisPatientDataToString();
                if (sort)
                {
                    this.SortPatientsByLastName();
                }
                this.WriteAllPatientsData();
            }
        }

        /// <summary>
        /// Removes the selected patient's record from the list and the registry file; afterwards no
        /// patient is selected. The patient's folder is kept.
        /// </summary>
        public void RemoveThisPatient()
        {
            int index = Module1.iExamPatientIndex;
            if ((index >= 0) && (index < this.alPatients.Count))
            {
                this.alPatients.RemoveAt(index);
                this.WriteAllPatientsData();
                Module1.iExamPatientIndex = -1;
            }
        }
    }
}
