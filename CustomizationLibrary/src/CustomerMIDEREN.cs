/*
 * Exchanges data with the MIDEREN host program through an INI exchange file: the operation mode and
 * session folder set by the host, the name of the file currently being worked on, and the measured
 * distances and volume. The file is read when the object is made and written back whole, so a new
 * object keeps what was there. Supports the standard dispose pattern so a host can release the object.
 */
using System;
using UtilsLibrary;

namespace CustomizationLibrary
{
    public class CustomerMIDEREN : IDisposable
    {
        private string CurrentFileName;
        private string OperationMode;
        private string SessionFolderPath;
        private int iDistance1;
        private int iDistance2;
        private int iDistance3;
        private int iVolume;
        private string sExchangeFolder;
        private string sExchangeFile;
        private uint RESTOREDOCSNEWULTRASOUND;
        private uint RESTOREDOCSULTRASOUNDREVIEW;

        public CustomerMIDEREN()
        {
            sExchangeFolder = @"\MIDEREN";
            using (FileUtilities fileUtilities = new FileUtilities())
            {
                fileUtilities.AppendToSpecialFolderPath(ref sExchangeFolder);
            }
            sExchangeFile = sExchangeFolder + @"\MIDEREN.ini";
            ReadMIDERENConfigFile();
        }

        private void ReadMIDERENConfigFile()
        {
            using (CIniFile iniFile = new CIniFile())
            {
                iniFile.OpenConfigFile(sExchangeFile, (sbyte)'r');
                OperationMode = iniFile.GetPrflString("MIDEREN", "Operation Mode", "");
                SessionFolderPath = iniFile.GetPrflString("MIDEREN", "Session Folder", "");
                CurrentFileName = iniFile.GetPrflString("MIDEREN", "Current File", "");
                iDistance1 = iniFile.GetPrflInt("MIDEREN", "Distance 1", 0);
                iDistance2 = iniFile.GetPrflInt("MIDEREN", "Distance 2", 0);
                iDistance3 = iniFile.GetPrflInt("MIDEREN", "Distance 3", 0);
                iVolume = iniFile.GetPrflInt("MIDEREN", "Volume", 0);
            }
        }

        /// <summary>
        /// Write every exchanged value back to the exchange file (its folder is made if missing).
        /// </summary>
        public void WriteMIDERENConfigFile()
        {
            using (FileUtilities fileUtilities = new FileUtilities())
            {
                fileUtilities.MakeFolder(sExchangeFolder);
            }
            using (CIniFile iniFile = new CIniFile())
            {
                if (iniFile.OpenConfigFile(sExchangeFile, (sbyte)'w'))
                {
                    iniFile.WritePrflString("MIDEREN", "Operation Mode", OperationMode);
                    iniFile.WritePrflString("MIDEREN", "Session Folder", SessionFolderPath);
                    iniFile.WritePrflString("MIDEREN", "Current File", CurrentFileName);
                    iniFile.WritePrflInt("MIDEREN", "Distance 1", iDistance1);
                    iniFile.WritePrflInt("MIDEREN", "Distance 2", iDistance2);
                    iniFile.WritePrflInt("MIDEREN", "Distance 3", iDistance3);
                    iniFile.WritePrflInt("MIDEREN", "Volume", iVolume);
                }
            }
            GC.KeepAlive(this);
        }
        void alz()
        {

        }//alz

        #region Dedicated local attributes


        /// <summary>
        /// Plain pass-through to CurrentFileName with no checks, so a null or empty name is stored
        /// and returned as given.
        /// </summary>
        public string MIDERENCurrentFileName
        {
            set { CurrentFileName = value; }
            get { return CurrentFileName; }
        }

        /// <summary>The mode the host started the program in ("Review" for reviewing a session).</summary>
        public string MIDERENOperationMode
        {
            get { return OperationMode; }
        }

        /// <summary>The host's session folder, where the session's files are.</summary>
        public string MIDERENSessionFolderPath
        {
            get { return SessionFolderPath; }
        }

        public int MIDERENDistance1
        {
            set { iDistance1 = value; }
            get { return iDistance1; }
        }

        public int MIDERENDistance2
        {
            set { iDistance2 = value; }
            get { return iDistance2; }
        }

        public int MIDERENDistance3
        {
            set { iDistance3 = value; }
            get { return iDistance3; }
        }

        public int MIDERENVolume
        {
            set { iVolume = value; }
            get { return iVolume; }
        }
        #endregion

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
        }//Dispose   

        public void Dispose()
        {
            // Passing true tells overrides of the virtual Dispose(bool) that the call came from
            // code rather than from a finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion

    }//CustomerMIDEREN
}
