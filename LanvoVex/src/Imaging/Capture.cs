/*
 * Streams image frames from a USB device through a ring of four receive buffers and copies each
 * frame that passes its checks into caller-supplied arrays. It works in one of three modes chosen
 * by bRFData and bCFMData: 8-bit lines, 16-bit RF lines, or 8-bit lines followed by a colour-flow
 * block. InitCapture sizes the buffers, and a StartXxxReadScan call stores the destination arrays
 * and arms two asynchronous bulk reads. GetReceivedData runs as each read completes: it checks the
 * frame's marker bytes, re-arms the next read and calls Build to copy the frame out and raise
 * NewImageTick. Ring indices and flags are shared under objGet, and repeated bad frames or a
 * failed Build reset the device and restart the ring.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Threading;
using LanvoVex.UsbAccess;
using LanvoVex.Controls;

namespace LanvoVex.Imaging
{
    public partial class Capture
    {
        #region Declarations
        /// <summary>
        /// Run through BeginInvoke; the index and success values are read back through EndInvoke in
        /// GetReceivedData.
        /// </summary>
        private delegate void ReadFromDeviceDelegate(uint bufferLength, ref int index, ref bool success);

        /// <summary>
        /// Number of receive buffers in the ring; transfer and slide indices wrap modulo this
        /// value.
        /// </summary>
        private const int MAX_IMAGES = 4;

        /// <summary>
        /// Frame-buffer count used by InitBuffers, while the frame arrays themselves are sized by
        /// MAX_IMAGES, so the two counts have to stay equal.
        /// </summary>
        private const int MAX_FRAMES = 4;

        /// <summary>
        /// Lines per frame, including the extra line added when bOemSpiData is set.
        /// </summary>
        private uint uiMaxWidth;

        /// <summary>
        /// Colour-block width: 352 in CFM mode, otherwise 0, so it adds nothing to read sizes in
        /// the other modes.
        /// </summary>
        private uint uiMaxWidthCFM;

        /// <summary>
        /// Bytes per line in a receive buffer: 1024 in B and CFM modes, and twice the RF sample
        /// count in RF mode because each RF sample arrives as two bytes.
        /// </summary>
        private uint uiMaxSamples;

        private uint uiMaxSamplesCFM;

        /// <summary>
        /// Output bytes per colour line written by FormatCFM: the iCfmSamples argument plus one, so
        /// 684 with the constructor's 683.
        /// </summary>
        private int uiMaxSamplesCFMPerLine;

        private uint uiRfSamples;

        private bool bCaptCompound;

        private byte[,] bytFrameAvgData;

        private byte[,] bytFrameAvgDataOdd;

        internal bool bRFData;

        private bool bScanOn;

        private int iInitXfer;

        /// <summary>
        /// Receive buffer that the next read fills; it is advanced in GetReceivedData after a
        /// failed read or a frame that passes its checks.
        /// </summary>
        private int iXferNumber;

        private int iInitSlide;

        /// <summary>
        /// Frame slot that Build fills next; it advances only after a build attempt.
        /// </summary>
        private int iSlideNumber;

        /// <summary>
        /// Receive buffer holding the latest frame that passed its marker checks; Build reads from
        /// it.
        /// </summary>
        private int iGetXfer;

        private int iImageNumber;

        private byte[,] ReadBuffer;

        private ushort[,] aushRFReadBuffer;

        internal bool bCFMData;

        internal bool bCFMAlloc;

        private bool bCFMRaw;

        private int iIsHighFreq;

        private byte[] abytCFMReadBuffer;

        private ushort[] aushCFMReadBuffer;

        /// <summary>
        /// Per-slot frame buffers: 8-bit lines for B and CFM modes, 16-bit lines for RF, and a flat
        /// 16-bit colour block for CFM.
        /// </summary>
        private byte[][,] abytJaggedTest = new byte[MAX_IMAGES][,];

        private ushort[][,] aushJaggedTest = new ushort[MAX_IMAGES][,];

        private ushort[][] aushJaggedTestCfm = new ushort[MAX_IMAGES][];

        /// <summary>
        /// Raw receive buffers, one per transfer index; in CFM mode each holds the 8-bit lines
        /// followed by the colour block, which GetReceivedData splits off into abytCFMDataToRead.
        /// </summary>
        private byte[][] abytDataToRead = new byte[MAX_IMAGES][];

        private byte[][] abytCFMDataToRead = new byte[MAX_IMAGES][];

        private EventArgs eventImage;

        private bool bTimeToBuild;

        private bool bOemSpiData;

        /// <summary>
        /// Consecutive frames that failed the marker check; once it exceeds 5 a restart is
        /// requested.
        /// </summary>
        private int iErrorCounter;

        internal bool bFrameAvg = true;

        internal byte bytFrameAvgCoef = 4;

        private byte bytSumCoef = (byte)(1 << 3);

        /// <summary>
        /// Indexed by slide number and set when a frame is ready to build, while abBusyXfer is
        /// indexed by transfer number and set while a re-armed read is outstanding.
        /// </summary>
        private bool[] abValidXfer = new bool[MAX_IMAGES];

        private bool[] abBusyXfer = new bool[MAX_IMAGES];

        private object objBuild = new object();

        private object objCFMFormat = new object();

        private object objGet = new object();

        public delegate void NewImageHandler(Capture Scan2D, EventArgs e);

        public event NewImageHandler NewImageTick;

        private bool success;

        private ReadFromDeviceDelegate MyReadFromDeviceDelegate;

        private IAsyncResult ar;

        private AsyncCallback Callback;

        private uint bytesToRead;

        private const int CFM_PRF = 0x80;

        private const int MASK_DATA_CFM = 0x7F;

        private const int MASK_VALID_CFM = 0x80;

        private const int SHIFT_VALID_CFM = 7;

        /// <summary>
        /// Leading colour lines that FormatCFM blanks; it is static, so all instances see the last
        /// value written.
        /// </summary>
        internal static int linesCFM = 3;

        private const int linesCFMCVX = 3;

        private const int linesCFMLIN = 0;

        /// <summary>
        /// Set by GetReceivedData after too many bad frames and consumed in its finally block.
        /// </summary>
        private bool bRestart;
        #endregion Declarations

        public Capture()
        {
            InitCapture(1, false, 683, 0);
        }

        /// <summary>
        /// Sizes depend on bRFData and bCFMData, so the mode flags must be set before this runs.
        /// For example, InitCapture(128, false, 683, 0) in B mode without the OEM flag gives 128
        /// lines of 1024 bytes, 684 colour bytes per line, and iIsHighFreq 1 because 0 is below 1.
        /// </summary>
        internal void InitCapture(uint uiLines, bool bCompound, int iCfmSamples, int iRxFreq)
        {
            if (iRxFreq >= 1)
            {
                iIsHighFreq = 0;
            }
            else
            {
                iIsHighFreq = 1;
            }
            uiMaxWidth = uiLines;
            // Uses the current bCFMData, so the extra line is only added outside CFM mode.
            bOemSpiData = ((!bCFMData) && (LanvoVex.Controls.HWControls.bOemSpiData == true));
            if (bOemSpiData == true)
          { 
            uiMaxWidth = uiMaxWidth + 1;
            }
            uiMaxWidthCFM = 0;
            uiMaxSamples = 0;
            uiMaxSamplesCFM = 0;
            uiMaxSamplesCFMPerLine = iCfmSamples + 1;
            if (bRFData == true)
            {
                uiMaxSamples = (uint)(2 * ScanConverter.MaxRFSamples);
                uiRfSamples = (uint)ScanConverter.MaxRFSamples;
            }
            else if (bCFMData == true)
            {
                uiMaxSamples = 1024;
                uiMaxSamplesCFM = 4096;
                uiMaxWidthCFM = 352;
            }
            else
            {
                uiMaxSamples = 1024;
            }
            bCaptCompound = bCompound;
            InitBuffers();
        }

        /// <summary>
        /// Allocates buffers from the sizes set by InitCapture. In CFM mode with 128 lines, each
        /// receive buffer is 128*1024 + 352*4096 = 131072 + 1441792 = 1572864 bytes, and each
        /// colour frame holds 352*2048 = 720896 values.
        /// </summary>
        private void InitBuffers()
        {
            for (int index = (int)MAX_FRAMES - 1; index >= 0; index--)
            {
                if (bRFData == true)
                {
                    aushJaggedTest[index] = new ushort[uiMaxWidth, uiRfSamples];
                }
                else if (bCFMData == true)
                {
                    aushJaggedTestCfm[index] = new ushort[uiMaxWidthCFM * 2048];
                    abytJaggedTest[index] = new byte[uiMaxWidth, uiMaxSamples];
                }
                else
                {
                     abytJaggedTest[index] = new byte[uiMaxWidth, uiMaxSamples];
                }
            }
            for (int index = (int)MAX_IMAGES - 1; index >= 0; index--)
            {
                if (bCFMData == true)
                {
                    abytCFMDataToRead[index] = new byte[uiMaxWidthCFM * uiMaxSamplesCFM];
                }
                // Sized for the whole transfer in every mode; the colour term is zero outside CFM.
                abytDataToRead[index] = new byte[(uiMaxWidth * uiMaxSamples) + (uiMaxWidthCFM * uiMaxSamplesCFM)];
            }
            if (bRFData == false)
            {
                bytFrameAvgData = new byte[uiMaxWidth, 1024];
                bytFrameAvgDataOdd = new byte[uiMaxWidth, 1024];
            }
        }

        public bool FrameAvg
        {
            get
            {
                return (bFrameAvg);
            }
            set
            {
                bFrameAvg = value;
            }
        }

       public byte FrameAvgCoef
        {
          get
            {
                return (bytFrameAvgCoef);
            }
            set
            {
                bytFrameAvgCoef = value;
            }
       }

        public bool ScanOn
        {
            get
            {
                return (bScanOn);
            }
        }

        internal int ImageNumber
        {
            get
            {
                return (iImageNumber);
            }
        }

        public bool RFData
        {
            get
            {
                // When the hardware flag is off, the getter also writes false into the field, so a
                // read clears any stale RF setting.
                if (true == LanvoVex.Controls.HWControls.bRF_CFM_Support)
                    return bRFData;
                else
                {
                    bRFData = false;
                    return false;

                }
            }
            set
            {
                // Setters pause 200 ms first; buffer sizes follow the new mode only after
                // InitCapture runs again.
                System.Threading.Thread.Sleep(200);
                if (true == LanvoVex.Controls.HWControls.bRF_CFM_Support)
                    bRFData = value;
                else
                    bRFData = false;
            }
        }

        public bool CFMData
        {
            get
            {
                if (true == LanvoVex.Controls.HWControls.bRF_CFM_Support)
                {
                    // CFM is forced off while ScanConverter.bHalfnHalf is set, in both the getter
                    // and the setter.
                    if (ScanConverter.bHalfnHalf == true)
                    {
                        bCFMData = false;
                        return false;
                    }
                    else
                        return bCFMData;
                }
                else
                {
                    bCFMData = false;
                    return false;

                }
            }
            set
            {
                System.Threading.Thread.Sleep(200);
                if (true == LanvoVex.Controls.HWControls.bRF_CFM_Support)
                {
                    if (ScanConverter.bHalfnHalf == true)
                    {
                        bCFMData = false;
                    }
                    else
                        bCFMData = value;
                }
                else
                    bCFMData = false;
            }
        }

        /// <summary>
        /// Does nothing while a scan runs. Otherwise it reallocates buffers, clears both ring flag
        /// arrays and resets the indices before setting bScanOn, because ReceiveData skips reading
        /// while bScanOn is false.
        /// </summary>
        private void StartReadScan()
        {
            if (bScanOn == true)
            {
                return;
            }
            InitBuffers();
            abValidXfer = new bool[MAX_IMAGES];
            abBusyXfer = new bool[MAX_IMAGES];
            iSlideNumber = iInitSlide;
            iXferNumber = iInitXfer;
            bScanOn = true;
            ScanShow();
        }

        public void StartReadScan(ref byte[,] Buffer)
        {
            // B-mode and RF starts release native colour memory left over from a formatted CFM
            // scan, waiting 500 ms before the free.
            if (bCFMAlloc == true)
            {
                System.Threading.Thread.Sleep(500);
                NativeMethods.FreeCfmMemory();
                bCFMAlloc = false;
            }
            ReadBuffer = Buffer;
            StartReadScan();
        }

        public void StartRFReadScan(ref ushort[,] Buffer)
        {
            if (bCFMAlloc == true)
            {
                System.Threading.Thread.Sleep(500);
                NativeMethods.FreeCfmMemory();
                bCFMAlloc = false;
            }
            aushRFReadBuffer = Buffer;
            StartReadScan();
        }

        /// <summary>
        /// The raw overload leaves native colour memory alone; Build copies 4096*uiMaxWidthCFM
        /// bytes into CFMBuffer, so with 352 lines it must hold at least 720896 values.
        /// </summary>
        public void StartCFMReadScan(ref byte[,] Buffer, ref ushort[] CFMBuffer)
        {
            ReadBuffer = Buffer;
            aushCFMReadBuffer = CFMBuffer;
            bCFMRaw = true;
            StartReadScan();
        }

        public void StartCFMReadScan(ref byte[,] Buffer, ref byte[] CFMBuffer)
        {

            // Native memory is allocated once with the current HWControls.stCFMparams; changed
            // parameters only apply after a stop or non-CFM start frees it.
            if (bCFMAlloc == false)
            {
                NativeMethods.AllocCfmMemory(
                                        this.iIsHighFreq,
                                        HWControls.stCFMparams.inILASet,
                                        HWControls.stCFMparams.inoneSideMedianLengthSet,
                                        HWControls.stCFMparams.inWall_FilterSelectionSet,
                                        HWControls.stCFMparams.inBP_FilterSelectionSet,
                                        HWControls.stCFMparams.inBPGainSet,
                                        HWControls.stCFMparams.inSensSet,
                                        HWControls.stCFMparams.inGainSet,
                                        HWControls.stCFMparams.inrangeGainCompensationSet,
                                        HWControls.stCFMparams.invertOffsetSet);

                System.Threading.Thread.Sleep(500);
                bCFMAlloc = true;
            }

            ReadBuffer = Buffer;
            abytCFMReadBuffer = CFMBuffer;
            bCFMRaw = false;
            StartReadScan();
        }

        /// <summary>
        /// Clearing bScanOn first makes ReceiveData return without reading and GetReceivedData skip
        /// re-arming and building, so outstanding reads drain without new ones.
        /// </summary>
        public void StopReadScan()
        {
            if (bScanOn == true)
            {
                bScanOn = false; 
             if (bCFMAlloc == true)
               {
                System.Threading.Thread.Sleep(500);
                NativeMethods.FreeCfmMemory();
                bCFMAlloc = false;
              }
                ControlsClass.DoUsbAndFifoReset();
            }
        }

        /// <summary>
        /// Computes the transfer size for the current mode, for example 128*1024 = 131072 bytes in
        /// B mode, then starts two reads on consecutive ring slots so one is always in flight while
        /// the other completes.
        /// </summary>
        private void ArmThePump()
        {
            if (bRFData == true)
            { 
            bytesToRead = uiMaxWidth * uiMaxSamples;
            }
        else if (bCFMData == true)
            {
                bytesToRead = (uiMaxSamples* uiMaxWidth) + (uiMaxWidthCFM * uiMaxSamplesCFM);
            }
        else{
                bytesToRead = uiMaxWidth * uiMaxSamples;
            }
            // Clears error and restart state so a restart begins with a fresh failure count.
            iErrorCounter = 0;
            bRestart = false;
            bTimeToBuild = false;
            success = false;
            ar = MyReadFromDeviceDelegate.BeginInvoke(bytesToRead, ref iXferNumber, ref success, Callback, MyReadFromDeviceDelegate);
            success = false;
            iXferNumber = (MAX_IMAGES + iXferNumber + 1) % MAX_IMAGES;
            ar = MyReadFromDeviceDelegate.BeginInvoke(bytesToRead, ref iXferNumber, ref success, Callback, MyReadFromDeviceDelegate);
        }

        private void ScanShow()
        {
            // Both delegates are recreated on each start; GetReceivedData re-arms reads through
            // the delegate carried in AsyncState.
            MyReadFromDeviceDelegate = new ReadFromDeviceDelegate(ReceiveData);
            Callback = new AsyncCallback(GetReceivedData);
            if (bScanOn == true)
            {
                ControlsClass.DoUsbAndFifoReset();
                ArmThePump();
            }
        }

        /// <summary>
        /// Stops the hardware, resets USB and FIFO, and clears ring state as StartReadScan does. It
        /// then arms the reads, waits 100 ms and restarts the hardware in the mode given by the
        /// current flags.
        /// </summary>
        private void RestartAcquisition()
        {
            if (bScanOn == false)
            {
                return;
            }
            HWControls.StopAcquisition();
            ControlsClass.DoUsbAndFifoReset();
            abValidXfer = new bool[MAX_IMAGES];
            abBusyXfer = new bool[MAX_IMAGES];
            iSlideNumber = iInitSlide;
            iXferNumber = iInitXfer;
            ArmThePump();
            System.Threading.Thread.Sleep(100);
            if (bRFData == true)
            {
                HWControls.StartRFmode();
            }
            else if (bCFMData == true)
            {
                HWControls.StartCFMmode();
            }
            else
            {
                HWControls.StartBmode();
            }
        }

        /// <summary>
        /// Runs under objBuild from GetReceivedData while objGet is held, so NewImageTick handlers
        /// run on the completion thread with both locks taken. A false return makes the caller
        /// restart acquisition.
        /// </summary>
        private bool Build(int iSlide, int iXfer)
        {
            lock (objBuild)
            {

       
           if (bRFData == true)
            {
                if (OrganizeRFData(iSlide, iXfer) == false) return false;
                Buffer.BlockCopy(aushJaggedTest[iSlide], 0, aushRFReadBuffer, 0, 2 * (int)uiRfSamples * (int)uiMaxWidth);
            }
            else
            {
                    if (OrganizeData(iSlide, iXfer) == false) return false;
                    // In low-CPU CFM mode, a frame whose first byte has bit 0 clear is dropped:
                    // the slot is freed and true is returned, so there is no restart and no event.
                    if (HWControls.bLowCpu == true && bCFMData == true && ((abytJaggedTest[iSlide])[0,0] & 0x1) == 0) 
                    {
                        abValidXfer[iSlide] = false;
                        return true;
                    }
                    // Copies every line, including any extra OEM line, so ReadBuffer must hold at
                    // least uiMaxSamples*uiMaxWidth bytes (131072 for 128 lines).
                    Buffer.BlockCopy(abytJaggedTest[iSlide], 0, ReadBuffer, 0, (int)(uiMaxSamples * uiMaxWidth));
                    if (bCFMData == true)
                    {
                        if (OrganizeCFMData(iSlide, iXfer) == false) return false;
                        if (bCFMRaw == true)
                        {
                            Buffer.BlockCopy(aushJaggedTestCfm[iSlide], 0, aushCFMReadBuffer, 0, 4096 * (int)uiMaxWidthCFM);
                        }
                        else
                        {
                            FormatCFM(aushJaggedTestCfm[iSlide]);
                        }
                    }
            }

                // The event fires only while scanning, so frames completing after StopReadScan are
                // not reported.
                if (bScanOn)
                {
                    if (NewImageTick != null)
                    {
                        NewImageTick(this, eventImage);
                    }
                }
                abValidXfer[iSlide] = false;
            }
            return true;
        }

        /// <summary>
        /// Combines byte pairs little-endian into 16-bit samples per line; bytes 0x34 then 0x12
        /// give 0x1234. It walks uiMaxSamples bytes per line, filling uiRfSamples values, and
        /// always returns true.
        /// </summary>
        private bool OrganizeRFData(int Frame, int Image)
        {
            int i, j;

            for (i = 0; i < uiMaxWidth; i++)
            {
                j = 0;
                for (int k = 0; j < uiMaxSamples; k++)
                {                    
                    aushJaggedTest[Frame][i, k] = (ushort)((abytDataToRead[Image][((i * uiMaxSamples) + j)] & 0x00FF)
											| (abytDataToRead[Image][((i * uiMaxSamples)+ j + 1)] << 8));
                    j = j + 2;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns early unless CFM is on, native memory is allocated and a scan is running.
        /// Otherwise it passes the raw colour block to NativeMethods.CFMData and writes 63 lines of
        /// uiMaxSamplesCFMPerLine bytes into abytCFMReadBuffer.
        /// </summary>
        private  void FormatCFM(ushort[] aushRawCFM)
        {
            if ((bCFMData == false) || (bCFMAlloc == false) || (bScanOn == false))
            {
                return;
            }
            int iLenData;

            lock (objCFMFormat)
            {
                // 720896 is uiMaxWidthCFM*2048 with width 352, the length of each colour frame
                // buffer.
                short[] asRawCFM = new short[720896];
                int iLenRawCFM = 720896;
                int i;
                IntPtr pShortBuffer;
                IntPtr pCFMPreFilter;
                unsafe
                {
                    fixed (ushort* p = aushRawCFM)
                    {
                        fixed (short* pu = asRawCFM)
                        {
                            ushort* ptr = p;
                            short* ptru = pu;
                            for (i = 0; i < iLenRawCFM; i++)
                            {
                                *ptru++ = (short)(*ptr++);
                            }
                        }
                    }
                }
                // Input goes to unmanaged memory and is freed right after the native call. The
                // output area is uiMaxSamplesCFMPerLine*63 bytes, 684*63 = 43092 with the default
                // sample count.
                pShortBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2 * asRawCFM.Length);
                System.Runtime.InteropServices.Marshal.Copy(asRawCFM, 0, pShortBuffer, asRawCFM.Length);
                pCFMPreFilter = System.Runtime.InteropServices.Marshal.AllocHGlobal(((int)uiMaxSamplesCFMPerLine * 63));
                NativeMethods.CFMData(pShortBuffer, pCFMPreFilter);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pShortBuffer);
                int CFMIndex = 0;
                // With iIsHighFreq 1, the first 3 output lines are blanked; otherwise none are.
                if (iIsHighFreq == 1)
                {
                    linesCFM = linesCFMCVX;
                }
                else
                {
                    linesCFM = linesCFMLIN;
                }
                unsafe
                {
                    byte* bCFMDataPtr = (byte *)pCFMPreFilter;


                fixed (byte *pu = abytCFMReadBuffer)
                {
                    byte* bCFMBufferPtr = pu;
                    for (int lin = 0; lin < linesCFM; lin++)
                    {   
                        for (int col = 0; col < uiMaxSamplesCFMPerLine; col++)
                        {
                            *bCFMBufferPtr++ = 0;
                            // The source pointer still advances over blanked lines, so later rows
                            // stay aligned with their source rows.
                            bCFMDataPtr++;
                            CFMIndex++;
                        }
                    }
                    for (int lin = linesCFM; lin < 63; lin++)
                    {  
                        for (int col = 0; col < uiMaxSamplesCFMPerLine; col++)
                        {
                            *bCFMBufferPtr++ = *bCFMDataPtr++;
                            CFMIndex++;
                        }
                    }
                }
                }
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pCFMPreFilter);
            }

            // Runs outside objCFMFormat and clears every output byte from 186 to 197 inclusive
            // across the 63 lines.
            iLenData = uiMaxSamplesCFMPerLine * 63;
            for (int i = 0; i < iLenData; i++)
            {
                if ((abytCFMReadBuffer[i] > 185) && (abytCFMReadBuffer[i] < 198))
                {
                    abytCFMReadBuffer[i] = 0;
                }
            }

        }

        /// <summary>
        /// Fails when the block's markers disagree. Byte 1396736 must match byte 0. With
        /// bDetect2_Support, the 16-bit values at 4094/4095 (end of the first 4096-byte line) and
        /// at 1441790/1441791 (end of the block) must both be 0x8000. Otherwise it then packs
        /// 352*4096 = 1441792 bytes little-endian into 720896 values.
        /// </summary>
        internal unsafe bool OrganizeCFMData(int Frame, int Image)
        {
            int i, j;
            uint lSamples = uiMaxSamplesCFM;
            uint lWidth = uiMaxWidthCFM;
            byte uFlgH = abytCFMDataToRead[Image][1396736];
            byte uFlg = abytCFMDataToRead[Image][0];
            uint uiReg;
            uint uiFlgH;
            uint _S = 0x8000;
            const uint MSK = 0xFF;
            uint uiS1 = 0;
            if (LanvoVex.Controls.HWControls.bDetect2_Support == true)
            {
                uint uiRegLow = abytCFMDataToRead[Image][4094];
                uint uiRegHigh = abytCFMDataToRead[Image][4095];
                uint uiFlgHLow = abytCFMDataToRead[Image][1441790];
                uint uiFlgHhigh = abytCFMDataToRead[Image][1441791];
                uiReg = uiRegHigh << 8 | uiRegLow;
                uiFlgH = (uint)uiFlgHhigh << 8 | uiFlgHLow;
                uiS1 = _S;
            }
            else
            {
                uiReg = MSK;
                uiFlgH = MSK;
                uiS1 = MSK;
            }
            if (uFlgH != uFlg || uiReg != uiS1 || uiFlgH != uiS1)
            {
                 return false;
            }
            fixed (byte* p = abytCFMDataToRead[Image])
            {
                fixed (ushort* pu = aushJaggedTestCfm[Frame])
                {
                    byte* ptr = p;
                    ushort* ptru = pu;
                    int iLen = (int)(lWidth * lSamples);
                    for (i = 0, j = 0; j < iLen; i++, j += 2)
                    {
                        ptru[i] = (ushort)((ptr[j] & 0x00FF) | (ptr[j + 1] << 8));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on a thread-pool thread via BeginInvoke; when scanning has stopped, it returns
        /// without reading and success keeps the value it was passed.
        /// </summary>
        private void ReceiveData(uint bytesToRead, ref int index, ref bool success)
        {
            if (bScanOn == false)
            {
                return;
            }
            UsbAccessApi.ReceiveBulk(ref abytDataToRead[index], bytesToRead, ref success);
            bTimeToBuild = true;
        }
               
        private void GetReceivedData(IAsyncResult ar)
        {
            bool success = false;
            bool success2 = false;
            // Placeholder only; EndInvoke overwrites it with the buffer index the read used.
            int index = 20 ;

                        if (ar == null)
                throw new ArgumentNullException("ar");
            // Retrieve the delegate.
            ReadFromDeviceDelegate PtrPosControl =
                (ReadFromDeviceDelegate)ar.AsyncState;
            PtrPosControl.EndInvoke(ref index, ref success, ar);


            if (bScanOn == true)
            {
                try
                {
                    lock (objGet)
                    {
                        if (success)
                        {
                            success = false;
                            if (bCFMData == true)
                            {
                                 // The colour block starts right after the uiMaxWidth*uiMaxSamples
                                 // line bytes.
                                 Buffer.BlockCopy(abytDataToRead[index], (int)(uiMaxWidth * uiMaxSamples), abytCFMDataToRead[index], 0, (int)(uiMaxWidthCFM * uiMaxSamplesCFM));
                            }
                            uint uiWidth = uiMaxWidth;
                            // The extra OEM line is left out, so the markers are taken from the
                            // last image line.
                            if (bOemSpiData == true)
                           {
                               uiWidth--;
                            }
                            
                            byte uFlg = abytDataToRead[index][0];
                                // The first byte of the last line must equal the first byte of the
                                // frame; with 128 lines of 1024 bytes, that byte sits at offset
                                // 127*1024 = 130048.
                                byte uFlgH = abytDataToRead[index][(int)(( uiWidth-1)*uiMaxSamples)];

                            byte uiRegLow = 0;
                            byte uiRegHigh = 0;
                            byte uiFlgHLow = 0;
                            byte uiFlgHhigh = 0;
                            uint _S = 0x8000;
                            const uint MSK = 0xFF;
                            uint uiReg;
                            uint uiFlgH2;
                            uint uiS1;
 
                                     if (LanvoVex.Controls.HWControls.bDetect2_Support == true)
                           {
                                 
                                    // In RF mode, the last two bytes of the first and last lines
                                    // form 16-bit values that must be 0x8000; in other modes, the
                                    // last byte of each must be 0xFF.
                                    if (bRFData == true)
                                    {

                                        uiRegLow = abytDataToRead[index][(uiMaxSamples - 2)];
                                        uiRegHigh = abytDataToRead[index][(uiMaxSamples - 1)];
                                        uiFlgHLow = abytDataToRead[index][(uiWidth*uiMaxSamples - 2)];
                                        uiFlgHhigh = abytDataToRead[index][(uiWidth*uiMaxSamples - 1)];
                                        uiReg = ((uint)uiRegHigh) << 8 | uiRegLow;
                                        uiFlgH2 =  ((uint)uiFlgHhigh) << 8 | uiFlgHLow;
                                        uiS1 = _S;
                                    }
                                    else
                                    {


                                        uiRegLow = abytDataToRead[index][(uiMaxSamples - 1)];
                                        uiRegHigh = 0;
                                        uiFlgHLow = abytDataToRead[index][(uiWidth*uiMaxSamples - 1)];
                                        uiFlgHhigh = 0;
                                        uiReg = ((uint)uiRegHigh) << 8 | uiRegLow;
                                        uiFlgH2 = ((uint)uiFlgHhigh) << 8 | uiFlgHLow;
                                        uiS1 = MSK;
                                    }
                            }
                                   else
                                    {
                                        // Setting all three to the same value leaves only the
                                        // first-byte comparison in effect.
                                        uiReg = MSK;
                                        uiFlgH2 = MSK;
                                        uiS1 = MSK;
                                    }  

                            if (uFlgH != uFlg || uiFlgH2 != uiS1 || uiReg != uiS1)
                            {
                                // A failing frame leaves iXferNumber unchanged, so the next read
                                // reuses that buffer; on the sixth consecutive failure (counter
                                // above 5), a restart is requested.
                                iErrorCounter++;
                                if (iErrorCounter > 5)
                                {
                                    bRestart = true;
                                    iErrorCounter = 0;
                                }
                            }
                            else
                            {
                                iErrorCounter = 0;
                                // A good frame records its buffer for Build, moves the read target
                                // on, and marks the current slide ready.
                                iGetXfer = index;
                                iXferNumber = (MAX_IMAGES + iXferNumber + 1) % MAX_IMAGES;
                                abValidXfer[iSlideNumber] = true;
                            }
                        }
                        else
                        {
                            // A failed read only moves the read target on; nothing is marked for
                            // building.
                            iXferNumber = (MAX_IMAGES + iXferNumber + 1) % MAX_IMAGES;
                        }
                        // The buffer whose read just completed may be read into again.
                        abBusyXfer[index] = false;
                    }
                }
                finally
                {
                    lock (objGet)
                    {
                        if (bRestart)
                        {
                            bRestart = false;
                            // A restart replaces the normal re-arm and build for this completion
                            // and re-arms the ring itself.
                            RestartAcquisition();
                        }
                        else
                        {
                            // Re-arms only when no read is outstanding on the target buffer;
                            // success2 starts false, so a read that is skipped after stopping
                            // counts as failed.
                            if (abBusyXfer[iXferNumber] == false)
                            {
                                abBusyXfer[iXferNumber] = true;
                                ar = PtrPosControl.BeginInvoke(bytesToRead, ref iXferNumber, ref success2, Callback, PtrPosControl);
                            }
                            if (abValidXfer[iSlideNumber])
                            {
                                // Builds the ready slide from the last good buffer; a failed build
                                // restarts acquisition, and the slide index advances either way.
                                if (!Build(iSlideNumber, iGetXfer))
                                {
                                    RestartAcquisition();
                                }
                                iSlideNumber = (MAX_IMAGES + iSlideNumber + 1) % MAX_IMAGES;
                            }
                        }
                    }
                }
            }
        }
    }
}
