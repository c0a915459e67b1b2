/*
 * Keeps one user's settings in memory and moves them to and from an INI-style file through
 * CIniFile. ReadUserSettingsIniFile opens the file for reading and loads every persisted field
 * from fixed section and key pairs, using 0, "" or false when a key is absent.
 * WriteUserSettingsIniFile opens the same file for writing and stores the same pairs back.
 * Facility and clinician names live in their own sections as numbered keys, and ReadNamesList
 * rebuilds them so each name keeps its number. Between those calls, callers use the UserPref
 * properties; the two list properties hand out and take in copies.
 */
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using UtilsLibrary;
using System.IO;

namespace DataPersistance
{
    /// <summary>
    /// Both Read and Write open the file named by UserSettingsIniFile, so a round trip always reads
    /// back what the last Write stored. Dispose(bool) at the end chains into ConfigFiles.
    /// </summary>
    public class UserSettingsFile : ConfigFiles
    {
        /// <summary>
        /// Names kept as strings and indexed by slot number. The index is the key under the
        /// FACILITY section, and an empty string marks a slot that has no name.
        /// </summary>
        private ArrayList sFacility; // Facility name
        /// <summary>
        /// Stored under GENERAL/Facility. Nothing in this class checks it against sFacility.Count,
        /// so it can point past the end of the list.
        /// </summary>
        private int iFacility;
        /// <summary>
        /// Same layout as sFacility, saved under the CLINICIAN section.
        /// </summary>
        private ArrayList sClinician; // Clinician name
        /// <summary>
        /// Stored under GENERAL/Clinician and, like iFacility, not checked against the list length.
        /// </summary>
        private int iClinician;
        private Int32 iGrid;
        private string sGridLine;
        private Int32 iCineFrame;
        private Int32 iMaxCineFrames;
        private Int32 iAutoSave;
        private Int32 iImageRotation;
        /// <summary>
        /// Bool fields carry MarshalAs(U1) so that, if marshalled to unmanaged code, they travel as
        /// one byte. The attributes on the bool property accessors below match this.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] private bool bImageLeftOrientation;
        [MarshalAs(UnmanagedType.U1)] private bool bImageUpOrientation;
        [MarshalAs(UnmanagedType.U1)] private bool bBiopsyGuide;
        [MarshalAs(UnmanagedType.U1)] private bool bCenterline;
        [MarshalAs(UnmanagedType.U1)] private bool bSplashVideo;
        [MarshalAs(UnmanagedType.U1)] private bool bAudioPrompt;
        private string sMainFrameSize;
        private string sDuplicateDrive;
        private string sPatientDataFolder;
        private string sImageFolder;
        private string sNewVersion;
        private string sApplicationSetup;
        private int iMeasFontSize;
        [MarshalAs(UnmanagedType.U1)] private bool bSubjectExam;
        [MarshalAs(UnmanagedType.U1)] private bool bSortPatients;
        [MarshalAs(UnmanagedType.U1)] private bool bPatientTabAccess;
        private string sApplicationAccess;
        [MarshalAs(UnmanagedType.U1)] private bool bEnableCalculations;
        private int iSplinePoints;
        private string sACMeasurement;
        private string sHCMeasurement;
        private string sCurrentMeasurement;
        private string sCurrentCalculations;
        private float fVolumeFactor;
        private string sBrightness;
        private string sImageFilter;
        /// <summary>
        /// Reachable only through UserPrefImageMask. Neither Read nor Write touches it, so its
        /// value does not survive a save and reload.
        /// </summary>
        private int iImageMask;
        [MarshalAs(UnmanagedType.U1)] private bool bAdmin;
        [MarshalAs(UnmanagedType.U1)] private bool bImageStreaming;
        private string sImageRatio;
        [MarshalAs(UnmanagedType.U1)] private bool bAutoLaunch;
        [MarshalAs(UnmanagedType.U1)] private bool bCompounding;
        private string sSP_L01Preset;
        private string sGP_C01Preset;
        private string sSP_C01Preset;
        [MarshalAs(UnmanagedType.U1)] private bool bDisplayReference;
        private string sDefaultMedicalApplication;
        [MarshalAs(UnmanagedType.U1)] private bool bApplianceMode;
        [MarshalAs(UnmanagedType.U1)] private bool bAudioMode;
        [MarshalAs(UnmanagedType.U1)] private bool bProbeTesting;
        private string sReportTemplateFile;
        [MarshalAs(UnmanagedType.U1)] private bool bLatestReport;
        private string sStartDate;
        private string sEndDate;
        private string sPrinterName;
        private int iPaperOrientation;
        private int iPaperSize;
        private int iPaperWidth;
        private int iPaperLength;
        private int iScale;
        private int iPrintQuality;
        private int iColor;
        private int iDuplex;
        private int iYResolution;
        /// <summary>
        /// Kept as Int16. Write passes it through WritePrflInt, widening it to int, and Read
        /// narrows the int back.
        /// </summary>
        private Int16 shCineCompressionRatio;

        /// <summary>
        /// Both lists are created here because Write, ReadNamesList and the list properties
        /// dereference them without null checks. Until ReadUserSettingsIniFile or a setter runs,
        /// string fields stay null, numbers stay 0 and bools stay false.
        /// </summary>
        public UserSettingsFile()
        {
            sFacility = new ArrayList();
            sClinician = new ArrayList();
        }

        /// <summary>
        /// Saves every persisted field, then the non-empty facility and clinician names, into
        /// UserSettingsIniFile. It uses the same section and key text that ReadUserSettingsIniFile
        /// uses, so a key renamed here must be renamed there too, or the value reads back as its
        /// default. The CIniFile is disposed when the using block ends.
        /// </summary>
        public void WriteUserSettingsIniFile()
        {
#pragma warning disable 168
            int i;
#pragma warning restore 168
            string sEntry;
            CIniFile cUserSettingsIniFile = null;

            using (CIniFile cUserSettingsIniFile2 = new CIniFile())
            {
                cUserSettingsIniFile = cUserSettingsIniFile2;
                // The mode is passed as a character cast to sbyte; 'w' here pairs with 'r' in
                // ReadUserSettingsIniFile.
                cUserSettingsIniFile.OpenConfigFile(UserSettingsIniFile, (sbyte)'w');

                // GENERAL section. Each key string must match its
                // GetPrflInt/GetPrflBool/GetPrflString counterpart in ReadUserSettingsIniFile
                // exactly.
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Facility", iFacility);
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Clinician", iClinician);
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Grid", iGrid);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Grid Line", sGridLine);
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Cine Frame", iCineFrame);
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Max Cine Frames", iMaxCineFrames);
                // The Int16 field is widened to int for WritePrflInt, so any short value is
                // written unchanged.
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Cine Compression Ratio", shCineCompressionRatio);
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Auto Save", iAutoSave);
                cUserSettingsIniFile.WritePrflInt("GENERAL", "Image Rotation", iImageRotation);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Image Left Orientation", bImageLeftOrientation);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Image Up Orientation", bImageUpOrientation);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Biopsy Guide", bBiopsyGuide);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Centerline", bCenterline);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Splash Video", bSplashVideo);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Audio Prompt", bAudioPrompt);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Main Frame Size", sMainFrameSize);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Duplicate Drive", sDuplicateDrive);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Patient Data Folder", sPatientDataFolder);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Image Folder", sImageFolder);
                cUserSettingsIniFile.WritePrflString("GENERAL", "New Version", sNewVersion);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Application Setup", sApplicationSetup);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Subject Exam", bSubjectExam);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Sort Patients", bSortPatients);
                // The key "Patient Tab" is shorter than the field name; files already on disk use
                // this key, so it must stay as is.
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Patient Tab", bPatientTabAccess);
                // sApplicationAccess is stored under the key "UID", not under a name derived from
                // the field.
                cUserSettingsIniFile.WritePrflString("GENERAL", "UID", sApplicationAccess);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Admin", bAdmin);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Image Streaming", bImageStreaming);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Image Ratio", sImageRatio);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Brightness", sBrightness);
                cUserSettingsIniFile.WritePrflString("GENERAL", "Image Filter", sImageFilter);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Auto Launch", bAutoLaunch);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Compounding", bCompounding);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Display Reference", bDisplayReference);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Appliance Mode", bApplianceMode);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Audio Mode", bAudioMode);
                cUserSettingsIniFile.WritePrflBool("GENERAL", "Probe Testing", bProbeTesting);
                // MEASUREMENTS section. The volume factor is the one float the class stores,
                // written with WritePrflFloat.
                cUserSettingsIniFile.WritePrflInt("MEASUREMENTS", "Measurement Font Size", iMeasFontSize);
                cUserSettingsIniFile.WritePrflBool("MEASUREMENTS", "Enable Calculations", bEnableCalculations);
                cUserSettingsIniFile.WritePrflInt("MEASUREMENTS", "Spline points", iSplinePoints);
                cUserSettingsIniFile.WritePrflString("MEASUREMENTS", "AC Measurement", sACMeasurement);
                cUserSettingsIniFile.WritePrflString("MEASUREMENTS", "HC Measurement", sHCMeasurement);
                cUserSettingsIniFile.WritePrflString("MEASUREMENTS", "Measurement", sCurrentMeasurement);
                cUserSettingsIniFile.WritePrflString("MEASUREMENTS", "Calculations", sCurrentCalculations);
                cUserSettingsIniFile.WritePrflFloat("MEASUREMENTS", "Volume factor", fVolumeFactor);
                // REPORT section. The dates are kept as plain strings and are not parsed here.
                cUserSettingsIniFile.WritePrflString("REPORT", "Report File", sReportTemplateFile);
                cUserSettingsIniFile.WritePrflBool("REPORT", "Latest Report", bLatestReport);
                cUserSettingsIniFile.WritePrflString("REPORT", "Start Date", sStartDate);
                cUserSettingsIniFile.WritePrflString("REPORT", "End Date", sEndDate);

                // PRINTER section, all integers except the printer name.
                cUserSettingsIniFile.WritePrflString("PRINTER", "Printer Name", sPrinterName);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Paper Orientation", iPaperOrientation);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Paper Size", iPaperSize);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Paper Width", iPaperWidth);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Paper Length", iPaperLength);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Scale", iScale);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Print Quality", iPrintQuality);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Color", iColor);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "Duplex", iDuplex);
                cUserSettingsIniFile.WritePrflInt("PRINTER", "YResolution", iYResolution);

                // Each preset gets its own section named after the preset, and all three reuse the
                // key "Preset Name". The section name is therefore what tells them apart.
                cUserSettingsIniFile.WritePrflString("SP-L01", "Preset Name", sSP_L01Preset);
                cUserSettingsIniFile.WritePrflString("GP-C01", "Preset Name", sGP_C01Preset);
                cUserSettingsIniFile.WritePrflString("SP-C01", "Preset Name", sSP_C01Preset);

                // Empty names are skipped, but the loop index still becomes the key. Example:
                // sFacility = ["North", "", "South"] writes keys "0" = North and "2" = South, and
                // no key "1".
                for (i = 0; i < sFacility.Count; i++)
                {
                    if (sFacility[i].ToString().Length > 0)
                    {
                        // Format "{0,1:d}" sets a minimum width of 1 and decimal digits, so index
                        // 3 gives "3" and index 12 gives "12". There is no padding, and
                        // ReadNamesList parses this back with Int32.TryParse.
                        sEntry = String.Format("{0,1:d}", i);
                        sFacility[i].ToString();
                        cUserSettingsIniFile.WritePrflString("FACILITY", sEntry, sFacility[i].ToString());
                    }
                }

                // Same scheme as the facility loop, into the CLINICIAN section. The same
                // index-preserving gaps appear, and ReadNamesList refills them on load.
                for (i = 0; i < sClinician.Count; i++)
                {
                    if (sClinician[i].ToString().Length > 0)
                    {
                        sEntry = String.Format("{0,1:d}", i);
                        cUserSettingsIniFile.WritePrflString("CLINICIAN", sEntry, sClinician[i].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Loads every field that Write stores, each one overwritten from the file. A missing key
        /// yields 0, "" or false, so a missing or empty file resets those fields to defaults rather
        /// than leaving earlier values. iImageMask is not loaded. The facility and clinician lists
        /// are rebuilt last.
        /// </summary>
        public void ReadUserSettingsIniFile()
        {
            using (CIniFile cUserSettingsIniFile = new CIniFile())
            {
                // Opened in 'r' mode; the same path as Write, so the sections and keys line up.
                cUserSettingsIniFile.OpenConfigFile(UserSettingsIniFile, (sbyte)'r');

                // Integer keys default to 0, strings to "" and bools to false throughout this
                // method.
                iFacility = cUserSettingsIniFile.GetPrflInt("GENERAL", "Facility", 0);
                iClinician = cUserSettingsIniFile.GetPrflInt("GENERAL", "Clinician", 0);
                iGrid = cUserSettingsIniFile.GetPrflInt("GENERAL", "Grid", 0);
                sGridLine = cUserSettingsIniFile.GetPrflString("GENERAL", "Grid Line", "");
                iCineFrame = cUserSettingsIniFile.GetPrflInt("GENERAL", "Cine Frame", 0);
                iMaxCineFrames = cUserSettingsIniFile.GetPrflInt("GENERAL", "Max Cine Frames", 0);
                // GetPrflInt returns an int, and the cast narrows it to the Int16 field. Write
                // only ever stores a short value here, so a file it wrote round-trips unchanged.
                shCineCompressionRatio = (Int16)cUserSettingsIniFile.GetPrflInt("GENERAL", "Cine Compression Ratio", 0);
                iAutoSave = cUserSettingsIniFile.GetPrflInt("GENERAL", "Auto Save", 0);
                iImageRotation = cUserSettingsIniFile.GetPrflInt("GENERAL", "Image Rotation", 0);
                bImageLeftOrientation = cUserSettingsIniFile.GetPrflBool("GENERAL", "Image Left Orientation", false);
                bImageUpOrientation = cUserSettingsIniFile.GetPrflBool("GENERAL", "Image Up Orientation", false);
                bBiopsyGuide = cUserSettingsIniFile.GetPrflBool("GENERAL", "Biopsy Guide", false);
                bCenterline = cUserSettingsIniFile.GetPrflBool("GENERAL", "Centerline", false);
                bSplashVideo = cUserSettingsIniFile.GetPrflBool("GENERAL", "Splash Video", false);
                bAudioPrompt = cUserSettingsIniFile.GetPrflBool("GENERAL", "Audio Prompt", false);
                sMainFrameSize = cUserSettingsIniFile.GetPrflString("GENERAL", "Main Frame Size", "");
                sDuplicateDrive = cUserSettingsIniFile.GetPrflString("GENERAL", "Duplicate Drive", "");
                sPatientDataFolder = cUserSettingsIniFile.GetPrflString("GENERAL", "Patient Data Folder", "");
                sImageFolder = cUserSettingsIniFile.GetPrflString("GENERAL", "Image Folder", "");
                sNewVersion = cUserSettingsIniFile.GetPrflString("GENERAL", "New Version", "");
                sApplicationSetup = cUserSettingsIniFile.GetPrflString("GENERAL", "Application Setup", "");
                bSubjectExam = cUserSettingsIniFile.GetPrflBool("GENERAL", "Subject Exam", false);
                bSortPatients = cUserSettingsIniFile.GetPrflBool("GENERAL", "Sort Patients", false);
                bPatientTabAccess = cUserSettingsIniFile.GetPrflBool("GENERAL", "Patient Tab", false);
                sApplicationAccess = cUserSettingsIniFile.GetPrflString("GENERAL", "UID", "");
                bAdmin = cUserSettingsIniFile.GetPrflBool("GENERAL", "Admin", false);
                bImageStreaming = cUserSettingsIniFile.GetPrflBool("GENERAL", "Image Streaming", false);
                sImageRatio = cUserSettingsIniFile.GetPrflString("GENERAL", "Image Ratio", "");
                sBrightness = cUserSettingsIniFile.GetPrflString("GENERAL", "Brightness", "");
                sImageFilter = cUserSettingsIniFile.GetPrflString("GENERAL", "Image Filter", "");
                bAutoLaunch = cUserSettingsIniFile.GetPrflBool("GENERAL", "Auto Launch", false);
                bCompounding = cUserSettingsIniFile.GetPrflBool("GENERAL", "Compounding", false);
                bDisplayReference = cUserSettingsIniFile.GetPrflBool("GENERAL", "Display Reference", false);
                bApplianceMode = cUserSettingsIniFile.GetPrflBool("GENERAL", "Appliance Mode", false);
                bAudioMode = cUserSettingsIniFile.GetPrflBool("GENERAL", "Audio Mode", false);
                bProbeTesting = cUserSettingsIniFile.GetPrflBool("GENERAL", "Probe Testing", false);
                iMeasFontSize = cUserSettingsIniFile.GetPrflInt("MEASUREMENTS", "Measurement Font Size", 0);
                bEnableCalculations = cUserSettingsIniFile.GetPrflBool("MEASUREMENTS", "Enable Calculations", false);
                iSplinePoints = cUserSettingsIniFile.GetPrflInt("MEASUREMENTS", "Spline points", 0);
                sACMeasurement = cUserSettingsIniFile.GetPrflString("MEASUREMENTS", "AC Measurement", "");
                sHCMeasurement = cUserSettingsIniFile.GetPrflString("MEASUREMENTS", "HC Measurement", "");
                sCurrentMeasurement = cUserSettingsIniFile.GetPrflString("MEASUREMENTS", "Measurement", "");
                sCurrentCalculations = cUserSettingsIniFile.GetPrflString("MEASUREMENTS", "Calculations", "");
                // The result of GetPrflFloat is cast to float to fit fVolumeFactor; a missing key
                // gives 0.
                fVolumeFactor = (float)cUserSettingsIniFile.GetPrflFloat("MEASUREMENTS", "Volume factor", 0);
                sReportTemplateFile = cUserSettingsIniFile.GetPrflString("REPORT", "Report File", "");
                bLatestReport = cUserSettingsIniFile.GetPrflBool("REPORT", "Latest Report", false);
                sStartDate = cUserSettingsIniFile.GetPrflString("REPORT", "Start Date", "");
                sEndDate = cUserSettingsIniFile.GetPrflString("REPORT", "End Date", "");

                sPrinterName = cUserSettingsIniFile.GetPrflString("PRINTER", "Printer Name", "");
                iPaperOrientation = cUserSettingsIniFile.GetPrflInt("PRINTER", "Paper Orientation", 0);
                iPaperSize = cUserSettingsIniFile.GetPrflInt("PRINTER", "Paper Size", 0);
                iPaperWidth = cUserSettingsIniFile.GetPrflInt("PRINTER", "Paper Width", 0);
                iPaperLength = cUserSettingsIniFile.GetPrflInt("PRINTER", "Paper Length", 0);
                iScale = cUserSettingsIniFile.GetPrflInt("PRINTER", "Scale", 0);
                iPrintQuality = cUserSettingsIniFile.GetPrflInt("PRINTER", "Print Quality", 0);
                iColor = cUserSettingsIniFile.GetPrflInt("PRINTER", "Color", 0);
                iDuplex = cUserSettingsIniFile.GetPrflInt("PRINTER", "Duplex", 0);
                iYResolution = cUserSettingsIniFile.GetPrflInt("PRINTER", "YResolution", 0);

                // Read back from the three per-preset sections under the shared "Preset Name" key,
                // mirroring Write.
                sSP_L01Preset = cUserSettingsIniFile.GetPrflString("SP-L01", "Preset Name", "");
                sGP_C01Preset = cUserSettingsIniFile.GetPrflString("GP-C01", "Preset Name", "");
                sSP_C01Preset = cUserSettingsIniFile.GetPrflString("SP-C01", "Preset Name", "");

                // The entries keep the numbers they were written under; a skipped (empty) entry stays empty.
                ReadNamesList(cUserSettingsIniFile, "FACILITY", sFacility);
                // Afterwards each list has one slot per index up to the highest numeric key found,
                // with "" in any gap.
                ReadNamesList(cUserSettingsIniFile, "CLINICIAN", sClinician);
            }
        }

        /// <summary>
        /// Rebuilds names from the key/value pairs of one section, placing each value at the
        /// position given by its numeric key. Example: keys "0" = A and "2" = C give ["A", "",
        /// "C"]. Keys that do not parse as a non-negative int are ignored, and the order in which
        /// GetKeyNames returns keys does not change the result.
        /// </summary>
        private static void ReadNamesList(CIniFile iniFile, string section, ArrayList names)
        {
            int index;
            // Cleared first so names loaded earlier, or set through the properties, do not mix
            // with the file's contents. A section with no keys leaves the list empty.
            names.Clear();
            // Only key names come from GetKeyNames; each value is fetched separately by
            // GetPrflString below.
            foreach (object entry in iniFile.GetKeyNames(section))
            {
                // Skips keys such as "abc" or "-1". TryParse also accepts forms like "01" or " 1",
                // which land in the same slot as "1".
                if (Int32.TryParse(entry.ToString(), out index) && index >= 0)
                {
                    // Pads with "" until the index exists. For key "2" on an empty list, this adds
                    // three entries (0, 1, 2). A large index grows the list to that size.
                    while (names.Count <= index)
                    {
                        names.Add("");
                    }
                    // A later key that maps to an already filled index overwrites it, so for "1"
                    // and "01" the one returned last wins.
                    names[index] = iniFile.GetPrflString(section, entry.ToString(), "");
                }
            }
        }

        /// <summary>
        /// The scalar properties below read and write their fields directly, with no range checks.
        /// Changes reach the file only when WriteUserSettingsIniFile is called.
        /// </summary>
        public Int32 UserPrefClinicianIdx
        {
            get { return iClinician; }
            set { iClinician = value; }
        }
        /// <summary>
        /// Holds whatever was last read or set; callers that index UserPrefFacility with it must
        /// check the bounds themselves.
        /// </summary>
        public Int32 UserPrefFacilityIdx
        {
            get { return iFacility; }
            set { iFacility = value; }
        }
        public Int32 UserPrefGrid
        {
            get { return iGrid; }
            set { iGrid = value; }
        }
        public string UserPrefGridLine
        {
            get { return sGridLine; }
            set { sGridLine = value; }
        }
        public Int32 UserPrefCineFrame
        {
            get { return iCineFrame; }
            set { iCineFrame = value; }
        }
        public Int32 UserPrefMaxCineFrames
        {
            get { return iMaxCineFrames; }
            set { iMaxCineFrames = value; }
        }
        /// <summary>
        /// Exposed as Int16 to match the field. The file stores it as an int key, and Read narrows
        /// it back.
        /// </summary>
        public Int16 UserPrefCineCompressionRatio
        {
            get { return shCineCompressionRatio; }
            set { shCineCompressionRatio = value; }
        }
        public Int32 UserPrefAutoSave
        {
            get { return iAutoSave; }
            set { iAutoSave = value; }
        }
        public Int32 UserPrefImageRotation
        {
            get { return iImageRotation; }
            set { iImageRotation = value; }
        }
        /// <summary>
        /// The MarshalAs(U1) on the getter's return and the setter's parameter keep these bools one
        /// byte wide at any unmanaged boundary, matching the fields.
        /// </summary>
        public bool UserPrefImageLeftOrientation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bImageLeftOrientation; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bImageLeftOrientation = value; }
        }
        public bool UserPrefImageUpOrientation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bImageUpOrientation; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bImageUpOrientation = value; }
        }
        public bool UserPrefBiopsyGuide
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bBiopsyGuide; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bBiopsyGuide = value; }
        }
        public bool UserPrefCenterline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bCenterline; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bCenterline = value; }
        }
        public bool UserPrefSplashVideo
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bSplashVideo; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bSplashVideo = value; }
        }
        public bool UserPrefAudioPrompt
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bAudioPrompt; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bAudioPrompt = value; }
        }
        public string UserPrefMainFrameSize
        {
            get { return sMainFrameSize; }
            set { sMainFrameSize = value; }
        }
        public string UserPrefDuplicateDrive
        {
            get { return sDuplicateDrive; }
            set { sDuplicateDrive = value; }
        }
        public string UserPrefNewVersion
        {
            get { return sNewVersion; }
            set { sNewVersion = value; }
        }
        public string UserPrefApplicationSetup
        {
            get { return sApplicationSetup; }
            set { sApplicationSetup = value; }
        }
        public bool UserPrefSubjectExam
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bSubjectExam; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bSubjectExam = value; }
        }
        public bool UserPrefSortPatients
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bSortPatients; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bSortPatients = value; }
        }
        public bool UserPrefPatientTabAccess
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bPatientTabAccess; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bPatientTabAccess = value; }
        }
        public bool UserPrefAdmin
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bAdmin; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bAdmin = value; }
        }
        public bool UserPrefImageStreaming
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bImageStreaming; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bImageStreaming = value; }
        }
        /// <summary>
        /// Unlike the other settings, this value is not written to or read from the file.
        /// </summary>
        public Int32 UserPrefImageMask
        {
            get { return iImageMask; }
            set { iImageMask = value; }
        }
        public string UserPrefPatientDataFolder
        {
            get { return sPatientDataFolder; }
            set { sPatientDataFolder = value; }
        }
        public string UserPrefImageFolder
        {
            get { return sImageFolder; }
            set { sImageFolder = value; }
        }
        /// <summary>
        /// Persisted under the GENERAL key "UID".
        /// </summary>
        public string UserPrefApplicationAccess
        {
            get { return sApplicationAccess; }
            set { sApplicationAccess = value; }
        }
        public string UserPrefImageRatio
        {
            get { return sImageRatio; }
            set { sImageRatio = value; }
        }
        public string UserPrefBrightness
        {
            get { return sBrightness; }
            set { sBrightness = value; }
        }
        public string UserPrefImageFilter
        {
            get { return sImageFilter; }
            set { sImageFilter = value; }
        }
        public bool UserPrefAutoLaunch
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bAutoLaunch; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bAutoLaunch = value; }
        }
        public bool UserPrefCompounding
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bCompounding; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bCompounding = value; }
        }
        public string UserPrefSP_L01Preset
        {
            get { return sSP_L01Preset; }
            set { sSP_L01Preset = value; }
        }
        public string UserPrefGP_C01Preset
        {
            get { return sGP_C01Preset; }
            set { sGP_C01Preset = value; }
        }
        public string UserPrefSP_C01Preset
        {
            get { return sSP_C01Preset; }
            set { sSP_C01Preset = value; }
        }
        public bool UserPrefDisplayReference
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bDisplayReference; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bDisplayReference = value; }
        }
        public bool UserPrefApplianceMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bApplianceMode; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bApplianceMode = value; }
        }
        public bool UserPrefAudioMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bAudioMode; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bAudioMode = value; }
        }
        public bool UserPrefProbeTesting
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bProbeTesting; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bProbeTesting = value; }
        }
        public Int32 UserPrefMeasFontSize
        {
            get { return iMeasFontSize; }
            set { iMeasFontSize = value; }
        }
        public bool UserPrefEnableCalculations
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bEnableCalculations; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bEnableCalculations = value; }
        }
        public Int32 UserPrefSplinePoints
        {
            get { return iSplinePoints; }
            set { iSplinePoints = value; }
        }
        public string UserPrefACMeasurement
        {
            get { return sACMeasurement; }
            set { sACMeasurement = value; }
        }
        public string UserPrefHCMeasurement
        {
            get { return sHCMeasurement; }
            set { sHCMeasurement = value; }
        }
        public string UserPrefCurrentMeasurement
        {
            get { return sCurrentMeasurement; }
            set { sCurrentMeasurement = value; }
        }
        public string UserPrefCurrentCalculations
        {
            get { return sCurrentCalculations; }
            set { sCurrentCalculations = value; }
        }
        /// <summary>
        /// Stored with WritePrflFloat and read back through a cast to float.
        /// </summary>
        public float UserPrefVolumeFactor
        {
            get { return fVolumeFactor; }
            set { fVolumeFactor = value; }
        }
        public string UserPrefReportTemplateFile
        {
            get { return sReportTemplateFile; }
            set { sReportTemplateFile = value; }
        }
        public bool UserPrefLatestReport
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return bLatestReport; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { bLatestReport = value; }
        }
        public string UserPrefStartDate
        {
            get { return sStartDate; }
            set { sStartDate = value; }
        }
        public string UserPrefEndDate
        {
            get { return sEndDate; }
            set { sEndDate = value; }
        }
        public string UserPrefPrinterName
        {
            get { return sPrinterName; }
            set { sPrinterName = value; }
        }
        public Int32 UserPrefPaperOrientation
        {
            get { return iPaperOrientation; }
            set { iPaperOrientation = value; }
        }
        public Int32 UserPrefPaperSize
        {
            get { return iPaperSize; }
            set { iPaperSize = value; }
        }
        public Int32 UserPrefPaperWidth
        {
            get { return iPaperWidth; }
            set { iPaperWidth = value; }
        }
        public Int32 UserPrefPaperLength
        {
            get { return iPaperLength; }
            set { iPaperLength = value; }
        }
        public Int32 UserPrefScale
        {
            get { return iScale; }
            set { iScale = value; }
        }
        public Int32 UserPrefPrintQuality
        {
            get { return iPrintQuality; }
            set { iPrintQuality = value; }
        }
        public Int32 UserPrefColor
        {
            get { return iColor; }
            set { iColor = value; }
        }
        public Int32 UserPrefDuplex
        {
            get { return iDuplex; }
            set { iDuplex = value; }
        }
        public Int32 UserPrefYResolution
        {
            get { return iYResolution; }
            set { iYResolution = value; }
        }
        /// <summary>
        /// Returns a new ArrayList holding the ToString() of each slot, so changing the returned
        /// list does not change the stored names. Assign through the setter to change them. Empty
        /// slots come back as "".
        /// </summary>
        public System.Collections.ArrayList UserPrefFacility
        {
            get
            {
                int i;

                ArrayList arrayList = new ArrayList();
                for (i = 0; i < sFacility.Count; i++)
                {
                    string entry = sFacility[i].ToString();
                    arrayList.Add(entry);
                }
                return arrayList;
            }
            // Clears the stored list, then copies the ToString() of each element. A null list
            // throws at value.Count, and a null element throws at ToString(). Because Clear runs
            // first, a throw midway leaves only the elements copied before it.
            set
            {
                int j;

                sFacility.Clear();
                for (j = 0; j < value.Count; j++)
                {
                    sFacility.Add(value[j].ToString());
                }
            }
        }
        /// <summary>
        /// Same copy-out behaviour as UserPrefFacility, for the clinician list.
        /// </summary>
        public System.Collections.ArrayList UserPrefClinician
        {
            get
            {
                int j;
                ArrayList arrayList = new ArrayList();

                for (j = 0; j < sClinician.Count; j++)
                {
                    string entry = sClinician[j].ToString();
                    arrayList.Add(entry);
                }
                return arrayList;
            }
            // Same clear-then-copy behaviour and the same failure cases as the UserPrefFacility
            // setter.
            set
            {
                int j;

                sClinician.Clear();
                for (j = 0; j < value.Count; j++)
                {
                    sClinician.Add(value[j].ToString());
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: disposing is true from an explicit Dispose call and false from
        /// finalization. In the finalization case only the base class is told to clean up, and the
        /// lists are not touched.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                try
                {
                    IDisposable dispFacilities = sFacility as IDisposable;
                    if (dispFacilities != null) dispFacilities.Dispose();
                    IDisposable dispClinicians = sClinician as IDisposable;
                    if (dispClinicians != null) dispClinicians.Dispose();
                }
                finally
                {
                    // Ensure that the base class object is properly disposed of,
                    // including the managed parts if we are explicitly disposing.
                    base.Dispose(true);
                }
            }
            else
            {
                // When not disposing, only ConfigFiles' own cleanup runs, with false passed
                // through so the base knows it was reached from finalization.
                base.Dispose(false);
            }

        }
    }
}
