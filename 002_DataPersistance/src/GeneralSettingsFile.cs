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
