/*
 * Holds the factory defaults of one probe, read from the probe's section of the defaults file, and
 * exposes them as read-only properties. Nothing is loaded at construction: until
 * ReadDefaultIniFile succeeds, the properties return the fields' initial values, zero or false. A
 * second read for another probe overwrites every field it reads, and a failed read leaves the
 * previous values in place.
 */
using System;
using UtilsLibrary;

namespace DataPersistance
{
    public class DefaultConfigFile : ConfigFiles
    {
        private string sProbeName;
        private string sProbeMI;
        private int iProbeID;
        private bool bRFProbe;
        private bool bAScanProbe = false;
        private bool b360Probe = false;
        private bool bBIDIR;
        private bool bAVERAGE = false;
        private bool bProbeReferenceLeft;
        private int iImageSector = 0;
        private float fScanRadius;
        private int iCompoundAngle;
        private bool bCompoundEnabled = false;
        private bool bDoublerEnabled = false;
        private int iSteeringAngle;
        private int iProbeDepth = 0;
        private int iProbeFrequencyIdx = 0;
        private float fProbeFrequency = 0.0f;
        private int iProbeNearGain;
        private int iProbeMidGain;
        private int iProbeFarGain;
        private int iProbeContrast;
        private int iProbeIntensity;
        private float fProbeVoltage;
        private byte ucProbeCFMGain;
        private int iProbeMaxDepth;        

        // Constructors

        public DefaultConfigFile() : base()
        {
        }

        void ReleaseResources()
        {
        }

        // <summary>Read the factory defaults of a probe (its section of the defaults file).
        // Return false when the file or the probe's section is missing.</summary>
        public bool ReadDefaultIniFile(string probename)
        {
            using (CIniFile cDefaultIniFile = new CIniFile())
            {
                // The using block disposes the file object on this early return as well.
                if (!cDefaultIniFile.OpenConfigFile(DefaultIniFile, (sbyte)'r') || !cDefaultIniFile.SectionExists(probename))
                {
                    return false;
                }
                sProbeName = probename;
                // Each missing key takes the fallback in the third argument, so a sparse section
                // still yields a full set; for example, with no Far Gain key the value is 25, and
                // with no Reference Left key it is true.
                iImageSector = cDefaultIniFile.GetPrflInt(probename, "Image Sector", 0);
                bProbeReferenceLeft = cDefaultIniFile.GetPrflBool(probename, "Reference Left", true);
                iProbeIntensity = cDefaultIniFile.GetPrflInt(probename, "Intensity", 0);
                iProbeContrast = cDefaultIniFile.GetPrflInt(probename, "Contrast", 0);
                iProbeNearGain = cDefaultIniFile.GetPrflInt(probename, "Near Gain", 1);
                iProbeMidGain = cDefaultIniFile.GetPrflInt(probename, "Mid Gain", 10);
                iProbeFarGain = cDefaultIniFile.GetPrflInt(probename, "Far Gain", 25);
                iProbeDepth = cDefaultIniFile.GetPrflInt(probename, "Depth", 60);
                iProbeFrequencyIdx = cDefaultIniFile.GetPrflInt(probename, "Frequency", 1);
                // GetPrflFloat returns a double, which is narrowed to float here and narrowed
                // again to a byte by DefaultProbeVoltage.
                fProbeVoltage = (float)cDefaultIniFile.GetPrflFloat(probename, "Pulse Voltage", 5);
                iProbeMaxDepth = cDefaultIniFile.GetPrflInt(probename, "Max Depth", 60);
            }
            GC.KeepAlive(this);
            return true;
        }

        public bool DefaultProbeReferenceLeft
        {
            get { return bProbeReferenceLeft; }
        }

        // probe data
        public int DefaultProbeImageSector
        {
            get { return iImageSector; }
        }

        /// <summary>
        /// Returns the integer read from the Frequency key.
        /// </summary>
        public int DefaultProbeFrequencyIndex
        {
            get { return iProbeFrequencyIdx; }
        }

        public int DefaultProbeDepth
        {
            get { return iProbeDepth; }
        }

        public int DefaultProbeNearGain
        {
            get { return iProbeNearGain; }
        }

        public int DefaultProbeMidGain
        {
            get { return iProbeMidGain; }
        }

        public int DefaultProbeFarGain
        {
            get { return iProbeFarGain; }
        }

        public int DefaultProbeIntensity
        {
            get { return iProbeIntensity; }
        }

        public int DefaultProbeContrast
        {
            get { return iProbeContrast; }
        }

        public byte DefaultProbeVoltage
        {
            // Truncates the voltage toward zero and keeps only the low eight bits: 5.7 gives 5,
            // and 300.0 gives 300 & 0xff = 44.
            get { return (byte)((uint)fProbeVoltage & 0xff); }
        }

        public int DefaultProbeMaxDepth
        {
            get { return iProbeMaxDepth; }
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
