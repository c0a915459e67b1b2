using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace UltrasoundControl
{
    /// <summary>
    /// The members that the GalreNor screens call: probe by name, probe strings, image settings,
    /// raw image / cine files and the values stored with them.
    /// </summary>
    public partial class UltrasoundArrayControl
    {
        #region UltrasoundArrayControl-GalreNor Functions

        // this function selects the attached probe that has the given name (e.g. "SP-L01")
        public void SelectProbeByName(string probename)
        {
            int count = Module1.GetProbesNumber();
            for (int index = 0; index < count; index++)
            {
                if (Module1.GetProbeName(index) == probename)
                {
                    SelectThisProbe(index);
                    break;
                }
            }

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the imaging depth in mm and lays the image out again for it (as SetMmode does);
        // a running scan restarts with it
        public void SetDepth(int depth)
        {
            bool scanning = IsScanning;
            if (scanning) StopProbe();
            Module1.SetProbeDepth(depth);
            Module1.LayoutImageView(iDisplayWidth, Module1.GetM_Mode() ? iDisplayHeight / 2 : iDisplayHeight);
            Module1.InitializeScan2D();
            if (scanning) StartProbe();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function sets the transmit frequency by its index; a running scan restarts with it
        public void SetFrequencyIndex(int index)
        {
            bool scanning = IsScanning;
            if (scanning) StopProbe();
            Module1.SetProbeFrequencyByIndex(index);
            if (scanning) StartProbe();

            // we need to keep the object from getting garbage collected so that event handling is preserved
            GC.KeepAlive(this);
        }

        // this function returns the name of the selected probe ("" when no probe is attached)
        public string GetCurrentProbeName()
        {
            string name = Module1.GetCurrentProbeName();
            GC.KeepAlive(this);
            return name;
        }

        // this function returns the name of the attached probe with the given index
        public string GetProbeName(int probeindex)
        {
            string name = Module1.GetProbeName(probeindex);
            GC.KeepAlive(this);
            return name;
        }

        // this function returns the firmware version of the probe
        public string GetProbeFirmwareVersion()
        {
            string version;
            unsafe
            {
                sbyte* pArr = (sbyte*)Module1.NewBuffer(33);
                pArr[0] = 0;
                Module1.prbGetProbeVersion(pArr);
                version = new string(pArr);
                Module1.DeleteBuffer(pArr); // free unmanage memory
            }
            GC.KeepAlive(this);
            return version;
        }

        // this function returns the serial number of the probe
        public string GetProbeSerialNumber()
        {
            string serial;
            unsafe
            {
                sbyte* pArr = (sbyte*)Module1.NewBuffer(33);
                pArr[0] = 0;
                Module1.prbGetProbeSerialNumber(pArr);
                serial = new string(pArr);
                Module1.DeleteBuffer(pArr); // free unmanage memory
            }
            GC.KeepAlive(this);
            return serial;
        }

        // this function sets the image intensity (brightness, -10..10)
        public void SetIntensity(int intensity)
        {
            Module1.SetProbeIntensity(intensity);
            GC.KeepAlive(this);
        }

        // this function sets the image contrast (-10..10)
        public void SetContrast(int contrast)
        {
            Module1.SetProbeContrast(contrast);
            GC.KeepAlive(this);
        }

        // these functions set the near, mid and far field gains of the probe
        public void SetNearFieldGain(int gain)
        {
            m_OldNearGainValue = gain;
            Module1.SetFieldGains(m_OldNearGainValue, m_OldMidGainValue, m_OldFarGainValue);
            GC.KeepAlive(this);
        }

        public void SetMidFieldGain(int gain)
        {
            m_OldMidGainValue = gain;
            Module1.SetFieldGains(m_OldNearGainValue, m_OldMidGainValue, m_OldFarGainValue);
            GC.KeepAlive(this);
        }

        public void SetFarFieldGain(int gain)
        {
            m_OldFarGainValue = gain;
            Module1.SetFieldGains(m_OldNearGainValue, m_OldMidGainValue, m_OldFarGainValue);
            GC.KeepAlive(this);
        }

        // this function sets the high voltage (transmit power) of the probe
        public void SetVoltage(byte voltage)
        {
            Module1.prbSetHighVoltage(voltage);
            GC.KeepAlive(this);
        }

        // this function sets the CFM high voltage of the probe
        public void SetCFMVoltage(int voltage)
        {
            Module1.prbSetCFMVoltage((byte)voltage);
            GC.KeepAlive(this);
        }

        // this function saves the current image as a raw image file (.bs)
        public void SaveRawImage(string filename)
        {
            Module1.SaveRawImage(filename);
            GC.KeepAlive(this);
        }

        // this function saves the displayed image as a graphics file ("jpg", "bmp", "png", ...)
        public void SaveImageAsGraphicsFile(string filename, string format)
        {
            ImageFormat imageFormat;
            switch (format.TrimStart('.').ToLowerInvariant())
            {
                case "bmp":
                    imageFormat = ImageFormat.Bmp;
                    break;
                case "png":
                    imageFormat = ImageFormat.Png;
                    break;
                case "gif":
                    imageFormat = ImageFormat.Gif;
                    break;
                case "tif":
                case "tiff":
                    imageFormat = ImageFormat.Tiff;
                    break;
                default:
                    imageFormat = ImageFormat.Jpeg;
                    break;
            }
            Module1.SaveImageAsGraphicsFile(filename, imageFormat);
            GC.KeepAlive(this);
        }

        // this function opens a raw image file (or its .jpg graphics file) and displays it (only while neither scanning nor playing cine)
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OpenRawImage(string filename)
        {
            bool opened = false;
            if (!Module1.GetScanRunning() && !Module1.GetCineRunning())
            {
                try
                {
                    if (System.IO.Path.GetExtension(filename).ToLowerInvariant() == ".jpg")
                    {
                        // the image's graphics file is shown as a reference image
                        opened = Module1.OpenReferenceImage(filename);
                    }
                    else
                    {
                        opened = Module1.OpenRawImage(filename);
                        if (opened)
                        {
                            Module1.DisplayStillImage();
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    // a missing file, or one that ends before its image: not opened
                }
            }
            GC.KeepAlive(this);
            return opened;
        }

        // this function opens a cine file and displays its first frame (only while neither scanning nor playing cine)
        [return: MarshalAs(UnmanagedType.U1)]
        public bool OpenCine(string filename)
        {
            bool opened = false;
            if (!Module1.GetScanRunning() && !Module1.GetCineRunning())
            {
                try
                {
                    opened = Module1.OpenCineFile(filename);
                }
                catch (System.IO.IOException)
                {
                    // a missing file, or one that is not a cine: not opened
                }
                if (opened)
                {
                    Module1.BufferImageForPreview();
                }
            }
            GC.KeepAlive(this);
            return opened;
        }

        // these functions return the values stored with the opened image or cine file
        public int GetImageFileDepth()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                return -1;
            }
            return Module1.GetFileDepth();
        }

        public float GetImageFileFrequency()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                return -1;
            }
            return Module1.fFileFrequency;
        }

        public string GetImageFileProbeName()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                return "";
            }
            return Module1.sFileProbeName;
        }

        public int GetImageFileNearFieldGain()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                return -1;
            }
            return Module1.iFileNearFieldGain;
        }

        public int GetImageFileMidFieldGain()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                return -1;
            }
            return Module1.iFileMidFieldGain;
        }

        public int GetImageFileFarFieldGain()
        {
            if (!Module1.GetImageFromFile() && !Module1.GetCineFromFile())
            {
                return -1;
            }
            return Module1.iFileFarFieldGain;
        }

        #endregion
    }
}
