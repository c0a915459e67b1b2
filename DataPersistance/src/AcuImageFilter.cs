/*
 * Keeps one image filter parameter set in memory and moves it to and from filter.ini in a
 * caller-given folder, where each named section holds keys P1 to P50 and a REVISION section holds
 * the revision string. Reading a set replaces FilterParams; writing stores the current
 * FilterParams under a name together with strFilterRevision. That field starts at the
 * constructor's value and is overwritten by GetFilterRevision, so the order of those calls decides
 * what a later write records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UtilsLibrary;

namespace DataPersistance
{
    public class AcuImageFilter : ConfigFiles
    {
        private List<float> FltrPrms;
        private string strFilterRevision;
        private string sFilterFileFolder;
        private string sAcuImageFilterIniFileName;
        private string sFilterVersion;

        // Constructors
        public AcuImageFilter(string filterfolder):base()
        {
            try
                {
                using (FileUtilities Objects = new FileUtilities())
                    {
                    /* Options: 1.1	; 1.2 ; 1.3	*/

                    strFilterRevision = "1.3";

                    sFilterFileFolder = filterfolder;
                    // The folder is joined by plain concatenation, so it must end with a path
                    // separator: a folder ending in Filters\ gives Filters\filter.ini, while one
                    // without it fuses the file name onto the folder name.
                    sAcuImageFilterIniFileName = filterfolder + @"filter.ini";
                    sFilterVersion = strFilterRevision;

                    List<float> Parameters = new List<float>();
                    // FilterParams starts as an empty list, so it holds no parameters until
                    // ReadAcuFilterParamsFile succeeds or a list is assigned.
                    FltrPrms = Parameters;
                    Parameters.Clear();
                    }
                GC.KeepAlive(this);
                }
            catch
                {
                base.Dispose(true);
                throw;
                }
        }
        void ReleaseResources()
        {
            IDisposable Dummy1 = this.FltrPrms as IDisposable;
            if (Dummy1 != null)
                {
                Dummy1.Dispose();
                }
            GC.KeepAlive(this);
        }
        public List<float> FilterParams
        {
            get { return FltrPrms; }
            set
            {
                FltrPrms = value;
            }
        }

        public string FilterVersion
        {
            get { return sFilterVersion; }
            set { sFilterVersion = value; }
        }

        public List<string> GetAllFilterNames()
        {
            ArrayList AllSections = new ArrayList();
            List<string> IiveFilterNames = new List<string>();
            using (CIniFile Objects = new CIniFile())
            {
                if (Objects.OpenConfigFile(sAcuImageFilterIniFileName, (sbyte)'r'))
                {
                    AllSections = Objects.GetSectionNames();
                }
                IiveFilterNames.Clear();

                int i = 0;
                // If the file could not be opened the section list stays empty and an empty list
                // is returned.
                if (i < AllSections.Count)
                {
                    do
                    {
                        // Every section except REVISION is taken as a filter name, compared with
                        // the culture- and case-sensitive String.CompareTo; sections REVISION,
                        // Soft and Sharp give Soft and Sharp.
                        if ((AllSections[i]).ToString().CompareTo("REVISION") != 0)
                        {
                            IiveFilterNames.Add((AllSections[i]).ToString());
                        }
                        i++;
                    }
                    while (i < AllSections.Count);
                }

                IDisposable Dummy1 = AllSections as IDisposable;
                if (Dummy1 != null)
                {
                    Dummy1.Dispose();
                }
                GC.KeepAlive(this);
            }
            return IiveFilterNames;
        }

        public string GetFilterRevision()
        {
            using (CIniFile Objects = new CIniFile())
            {
                // The field is cleared first, so a missing file or key leaves it empty and a later
                // WriteAcuFilterParamsFile writes an empty revision instead of the constructor's
                // value.
                strFilterRevision = "";
                    if (Objects.OpenConfigFile(sAcuImageFilterIniFileName, (sbyte)'r'))
                    {
                        strFilterRevision = Objects.GetPrflString("REVISION", "Filter Revision", "");
                    }
                    GC.KeepAlive(this);
                    return strFilterRevision;
            }
        }

        public bool WriteAcuFilterVersionFile(string filterversion)
        {
            using (CIniFile Objects = new CIniFile())
            {
                // Writes only the REVISION entry and updates neither strFilterRevision nor
                // FilterVersion, so a later parameter write still records the in-memory revision;
                // returns false when the file cannot be opened in mode 'a'.
                if (Objects.OpenConfigFile(sAcuImageFilterIniFileName, (sbyte)'a'))
                {
                    Objects.WritePrflString("REVISION", "Filter Revision", filterversion);
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        // <summary>Read the parameters P1..P50 of a filter set. The list is indexed by the parameter
        // number (entry 0 unused) and also becomes FilterParams. Empty when the set is not in the file.</summary>
        public List<float> ReadAcuFilterParamsFile(string filtername)
        {
            List<float> Parameters = new List<float>();
            using (CIniFile Objects = new CIniFile())
            {
                // When the file or section is missing, FilterParams keeps its previous list even
                // though the returned list is empty.
                if (Objects.OpenConfigFile(sAcuImageFilterIniFileName, (sbyte)'r') && Objects.SectionExists(filtername))
                {
                    Parameters.Add(0.0f);
                    for (int paramIndex = 1; paramIndex <= 50; paramIndex++)
                    {
                        // A missing key reads as 0.0 and each double is narrowed to float, so a
                        // successful read returns 51 entries.
                        Parameters.Add((float)Objects.GetPrflFloat(filtername, "P" + paramIndex, 0.0));
                    }
                    FltrPrms = Parameters;
                }
                GC.KeepAlive(this);
            }
            return Parameters;
        }

        public bool WriteAcuFilterParamsFile(string filtername)
        {
            using (CIniFile Objects = new CIniFile())
            {
                if (Objects.OpenConfigFile(sAcuImageFilterIniFileName, (sbyte)'a'))
                {
                    Objects.WritePrflString("REVISION", "Filter Revision", strFilterRevision);
                    for (int paramIndex = 1; paramIndex <= 50; paramIndex++)
                    {
                        // Indexes 1 to 50 need FilterParams to hold at least 51 entries, as
                        // ReadAcuFilterParamsFile builds it; a shorter list throws
                        // ArgumentOutOfRangeException partway, after the revision and the earlier
                        // parameters were already passed to the file object.
                        Objects.WritePrflFloat(filtername, "P" + paramIndex, FltrPrms[paramIndex]);
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                {
                // The base disposal sits in finally, so it runs even if ReleaseResources throws.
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
                {
                base.Dispose(false);
                }
        }
    }
}
