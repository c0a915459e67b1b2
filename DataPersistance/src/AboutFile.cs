/*
 * Loads company and product details from the about settings file once, during construction, and
 * exposes them through read-only properties. The base constructor runs first and resolves
 * AboutFilePath, so the read here uses the finished path. Nothing rereads the file afterwards, so
 * edits on disk show up only in a newly created instance.
 */
using System;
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
            // If reading throws, base resources are released before the exception is rethrown,
            // because the caller never receives the half-built object and so cannot dispose it.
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

        private void ReadAboutIniFile()
        {
            using (CIniFile cAboutIniFile = new CIniFile())
            {
                // When the file cannot be opened every field stays null; when it opens, a missing
                // key reads as the empty string, so callers can tell the two cases apart.
                if (cAboutIniFile.OpenConfigFile(AboutFilePath, (sbyte)'r'))
                {
                    // The first four values come from the COMPANY section and the remaining five
                    // from the PRODUCT section.
                    sCompanyName = cAboutIniFile.GetPrflString("COMPANY", "Company Name", "");
                    sCompanyPhoneNr = cAboutIniFile.GetPrflString("COMPANY", "Phone Number", "");
                    sCompanyWebsite = cAboutIniFile.GetPrflString("COMPANY", "Website", "");
                    sCompanyLogoFile = cAboutIniFile.GetPrflString("COMPANY", "Logo File", "");
                    sProductName = cAboutIniFile.GetPrflString("PRODUCT", "Product Name", "");
                    sApplicationVer = cAboutIniFile.GetPrflString("PRODUCT", "Application Version", "");
                    sAppExtensionVer = cAboutIniFile.GetPrflString("PRODUCT", "Extension Version", "");
                    sAppShortcut = cAboutIniFile.GetPrflString("PRODUCT", "Shortcut", "");
                    sProductUDICode = cAboutIniFile.GetPrflString("PRODUCT", "UDI Code", "");
                }
            }
            GC.KeepAlive(this);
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
            // No state of its own needs releasing, so both paths only forward to the base class;
            // the finally block makes the base call run whatever the try block does.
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
