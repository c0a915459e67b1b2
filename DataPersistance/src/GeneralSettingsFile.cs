/*
 * Reads the package type and language from the GENERAL section of the general settings file once,
 * at construction, and exposes them read-only. If the file cannot be opened both stay null; a
 * missing key reads as an empty string.
 */
using System;
using UtilsLibrary;

namespace DataPersistance
{
    // <remarks>
    // GENERAL SETTINGS FILE DATA INITIALIZATION
    // </remarks>
    public partial class GeneralSettingsFile : ConfigFiles
    {
        private string sPackageType;
        private string sPackageLanguage;

        public GeneralSettingsFile() : base()
        {
            // A read failure releases base resources and rethrows, since the caller never gets the
            // object to dispose.
            try
            {
                this.ReadGeneralSettingsIniFile();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        private void ReleaseResources()
        {
        }

        private void ReadGeneralSettingsIniFile()
        {
            using (CIniFile cGeneralSettingsIniFile = new CIniFile())
            {
                if (cGeneralSettingsIniFile.OpenConfigFile(GeneralSettingsIniFile, (sbyte)'r'))
                {
                    sPackageType = cGeneralSettingsIniFile.GetPrflString("GENERAL", "Package Type", "");
                    sPackageLanguage = cGeneralSettingsIniFile.GetPrflString("GENERAL", "Package Language", "");
                }
            }
            GC.KeepAlive(this);
        }

        public string PackageType
        {
            get { return sPackageType; }
        }

        public string PackageLanguage
        {
            get { return sPackageLanguage; }
        }

        protected override void Dispose(bool disposing)
        {
            // Nothing of its own needs releasing, so both paths forward to the base disposal.
            if (disposing)
                {
                try
                    {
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
