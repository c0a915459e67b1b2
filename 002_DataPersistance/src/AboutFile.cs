using UtilsLibrary;

namespace DataPersistance
{
    public partial class AboutFile : ConfigFiles
    {
        private string sCompanyName;
        private string sCompanyPhoneNr;
        private string sCompanyWebsite;
        private string sCompanyLogoFile;
        private string sProductName;
        private string sApplicationVer;
        private string sAppExtensionVer;
        private string sAppShortcut;
        private string sProductUDICode;

        // Constructors

        public AboutFile() : base()
        {
            try
            {
                this.ReadAboutIniFile();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        void ReleaseResources()
        {
        }

        public string CompanyName
        {
            get { return sCompanyName; }
        }

        public string CompanyPhoneNr
        {
            get { return sCompanyPhoneNr; }
        }

        public string CompanyWebsite
        {
            get { return sCompanyWebsite; }
        }

        public string CompanyLogoFile
        {
            get { return sCompanyLogoFile; }
        }

        public string ProductName
        {
            get { return sProductName; }
        }

        public string ApplicationVer
        {
            get { return sApplicationVer; }
        }

        public string AppExtensionVer
        {
            get { return sAppExtensionVer; }
        }

        public string AppShortcut
        {
            get { return sAppShortcut; }
        }

        public string ProductUDICode
        {
            get { return sProductUDICode; }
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
