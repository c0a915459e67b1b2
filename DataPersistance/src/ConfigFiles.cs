/*
 * Base class for the settings file classes: each constructor assigns default locations for the
 * data folder, settings files, images, patients and reference data, then ManageFiles passes each
 * path by reference to FileUtilities.AppendToSpecialFolderPath to resolve it in place. On the
 * first start, detected by a missing settings folder, it fills the data folder from folders
 * shipped beside the application. Subclasses read their own files through the protected paths
 * after this constructor returns, and override Dispose(bool) while chaining to it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using UtilsLibrary;

namespace DataPersistance
{
    public class ConfigFiles: IDisposable
    {
        /// <summary>
        /// The settings folder path is static and set once, before the first instance, while every
        /// other path is an instance field reset by each constructor.
        /// </summary>
        static ConfigFiles()
        {
            DataSettingsPath = @"\GalreNor\Settings\";
        }

        public ConfigFiles()
        {
            sLibraryVersion = "1.0.0";
            DataFolder = @"\GalreNor";
            DefaultIniFile = @"\GalreNor\Settings\defaults.ini";
            AboutFilePath = @"\GalreNor\Settings\about.ini";
            UserSettingsIniFile = @"\GalreNor\Settings\usersettings.ini";
            GeneralSettingsIniFile = @"\GalreNor\Settings\general.ini";
            AcuImageFilterIniFile = @"\GalreNor\Settings\filter.ini";
            JPGImagesPath = @"\GalreNor\Images";
            DefaultPatientsDataPath = @"\GalreNor\Patients";
            ReferenceDataPath = @"\GalreNor\Reference";
            // Must run after the assignments above, since it rewrites those fields in place.
            ManageFiles();
        }

        void ReleaseResources()
        {
        }

        // <remarks>
        // DATA FILES
        // </remarks>
        protected string sLibraryVersion;
        protected string DefaultIniFile;
        protected string AboutFilePath;
        protected string UserSettingsIniFile;
        protected string sDefaultPatientsDataPath;
        protected string CalculationsListIniFile;
        protected string GeneralSettingsIniFile;
        private string DataFolder;
        private string GraphicsFolder;
        private string AcuImageFilterIniFile;
        private string IntersonImageFilterIniFile;
        private string AllCalculationsListIniFile;
        private string ApplicationSettingsPath;
        private static string DataSettingsPath;
        private string GammaSettingsIniFile;
        private string PresetTempPath;
        private string PresetFilePath;
        private string JPGImagesPath;
        private string DefaultPatientsDataPath;
        private string PatientsDataFile;
        private string ReferenceDataPath;

        // PERSISTANCE CONFIGURATION
        private string sPatientsDataPath;
        private string sPatientFolderPath;
        private string sPatientFolderName;
        private string sCurrentPrometheusFileName;
        private string sCurrentFileName;
        private string sUpdateVersion;
        private string sApplicationSetup;
        private string sMedicalApplicationPath;

        public string GetDataPeristanceLibVersion()
        {
            return sLibraryVersion;
        }

        public string DefaultDataFolderPath
        {
            get { return DataFolder; }
        }

        public string DefaultReferenceDataFolder
        {
            get { return ReferenceDataPath; }
        }

        public string ImagesGenericFolder
        {
            get { return JPGImagesPath; }
        }

        public string DefaultPatientsDataFolder
        {
            get { return DefaultPatientsDataPath; }
        }

        public string DefaultAppSettingsFolder
        {
            get { return ApplicationSettingsPath; }
        }

        public string DefaultDataSettingsFolder
        {
            get { return DataSettingsPath; }
        }

        private void ManageFiles()
        {
            using (FileUtilities Objects = new FileUtilities())
            {
                // data folder section path
                Objects.AppendToSpecialFolderPath(ref DataFolder);
                // data file paths
                Objects.AppendToSpecialFolderPath(ref AboutFilePath);
                Objects.AppendToSpecialFolderPath(ref UserSettingsIniFile);
                Objects.AppendToSpecialFolderPath(ref AcuImageFilterIniFile);
                Objects.AppendToSpecialFolderPath(ref IntersonImageFilterIniFile);
                Objects.AppendToSpecialFolderPath(ref CalculationsListIniFile);
                Objects.AppendToSpecialFolderPath(ref AllCalculationsListIniFile);
                Objects.AppendToSpecialFolderPath(ref GammaSettingsIniFile);
                Objects.AppendToSpecialFolderPath(ref PresetTempPath);
                Objects.AppendToSpecialFolderPath(ref PresetFilePath);
                Objects.AppendToSpecialFolderPath(ref JPGImagesPath);
                Objects.AppendToSpecialFolderPath(ref DefaultPatientsDataPath);
                Objects.AppendToSpecialFolderPath(ref ReferenceDataPath);
                // The static settings path is shared by all instances, so each new instance passes
                // the same already processed value to this call again, unlike the instance paths
                // that start from the constructor's literals.
                Objects.AppendToSpecialFolderPath(ref DataSettingsPath);
                Objects.AppendToSpecialFolderPath(ref DefaultIniFile);
                Objects.AppendToSpecialFolderPath(ref GeneralSettingsIniFile);
                sDefaultPatientsDataPath = "";
                // first start: the settings files shipped beside the application are the defaults
                // (copied after the user manual and each probe's application presets, Reference\Application <probe>\)
                if (!Directory.Exists(DataSettingsPath))
                {
                    Objects.CopyThisFolder(Objects.GetApplicationFolder() + @"\Manuals", DataFolder + @"\Manuals");
                    // Each subfolder of the application's Reference folder is copied under the
                    // reference data path with the same name, so Reference\ProbeA becomes
                    // ReferenceDataPath\ProbeA; Directory.GetDirectories throws
                    // DirectoryNotFoundException if the shipped Reference folder is absent.
                    foreach (string folder in Directory.GetDirectories(Objects.GetApplicationFolder() + @"\Reference"))
                    {
                        Objects.CopyThisFolder(folder, ReferenceDataPath + @"\" + Path.GetFileName(folder));
                    }
                    // Settings is copied after the other folders, so the check above keeps finding
                    // it missing, and the copy is retried, until this step is reached.
                    Objects.CopyThisFolder(Objects.GetApplicationFolder() + @"\Settings", DataSettingsPath);
                    Objects.MakeFolder(JPGImagesPath);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }

        /// <summary>
        /// Calls the virtual Dispose(true), so the most derived override releases its state and
        /// chains down to this class, then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
