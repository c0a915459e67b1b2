/////////////////////////////////////////////////////////////////////////////
// Module1 - Internal functions to use between modules

using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
  /// <summary>
  /// Formats into pszDest with _vsnwprintf, allowing at most cchDest - 1 characters so that one
  /// slot stays free for the terminator. It returns S_OK or STRSAFE_E_INSUFFICIENT_BUFFER, and
  /// pcchNewDestLength, when not null, receives the length written without the terminator. cchDest
  /// must be at least 1, because cchDest - 1 wraps to uint.MaxValue for 0.
  /// </summary>
  internal static unsafe int SafeFormatWide(char* pszDest, uint cchDest, uint* pcchNewDestLength, char* pszFormat, sbyte* argList)
  {
    const int S_OK = 0;
    const int STRSAFE_E_INSUFFICIENT_BUFFER = unchecked((int)0x8007007A);

    uint cchMaxAllowed = cchDest - 1;

    int nLength = _vsnwprintf(pszDest, cchMaxAllowed, pszFormat, argList);

    // A negative count or a count above the limit means the text did not fit. Example with cchDest
    // 10: 7 characters give S_OK and length 7, while 12 needed characters give the error, a
    // terminator at index 9 and length 9.
    int hr = ((nLength >= 0 && (uint)nLength <= cchMaxAllowed) ? S_OK : STRSAFE_E_INSUFFICIENT_BUFFER);

    uint cchNewDestLength;

    if (hr == S_OK)
    {
      // When the text fills all cchDest - 1 slots, _vsnwprintf leaves no terminator, so it is
      // written here at the last slot.
      if (nLength == cchMaxAllowed)
      {
        pszDest[cchMaxAllowed] = '\0';

        cchNewDestLength = cchMaxAllowed;
      }
      else
      {
        cchNewDestLength = (uint)nLength;
      }
    }
    else
    {
      // On failure the truncated text is still terminated at the last slot and is reported at the
      // full allowed length.
      pszDest[cchMaxAllowed] = '\0';

      cchNewDestLength = cchMaxAllowed;
    }

    if (pcchNewDestLength != null)
    {
      *pcchNewDestLength = cchNewDestLength;
    }
    return hr;
  }

  internal static unsafe void AllocateProbeLUT()
  {
    ProbeLUT = (byte*)NewBuffer(255u);
  }

  internal static void SaveDefaultDialogWidth()
  {
    iDialogDefaultWidth = iDialogWidth;
  }

  internal static unsafe void SetImageHandle(WindowHandle* hImgWnd)
  {
    hGlobalImageWindow = hImgWnd;
  }

  // getters for handles
  internal static unsafe WindowHandle* GetImageHandle()
  {
    return hGlobalImageWindow;
  }

  // get/set frame
  internal static unsafe void SetImageFrame(CFrameWnd* frame)
  {
    pGlobalImgFrame = frame;
  }

  internal static unsafe CFrameWnd* GetImageFrame()
  {
    return pGlobalImgFrame;
  }

  // Closing the program ==> FALSE = Completely Close
  internal static void SetClosingProgram(bool set)
  {
    bClosingProgram = set;
  }

  internal static bool GetClosingProgram()
  {
    return bClosingProgram;
  }

  // TRUE if user loads image/cine from File
  internal static bool GetFileLoading()
  {
    return bFileLoading;
  }

  // Customer type
  internal static void SetCustomer(tagCUSTOMERTYPE customer)
  {
    CustomerType = customer;
  }

  internal static tagCUSTOMERTYPE GetCustomer()
  {
    return CustomerType;
  }

  // ProbeSoftware Options (packages)
  internal static void SetPackageType(tagPACKAGETYPE pkgtype)
  {
    PackageType = pkgtype;
  }

  internal static tagPACKAGETYPE GetPackageType()
  {
    return PackageType;
  }

  // Flag that indicates User changed settings. Used to refresh the display
  internal static void UserSetChanges(bool set)
  {
    // Each call restarts the countdown at 4; ReadyToDisplay uses this countdown to hold back the
    // display after a change.
    bUserSetChanges = set;
    iUserSetChangesIdx = 4;
  }

  // manage the delay ready to display
  internal static bool ReadyToDisplay()
  {
    // Counts down once per call. After UserSetChanges(true), the first three calls see 3, 2 and 1
    // and return false, and the fourth reaches 0, clears the flag and returns true. With the flag
    // false, it returns true at once, and the counter is held at 0 after reaching it.
    --iUserSetChangesIdx;

    if (iUserSetChangesIdx <= 0)
    {
      bUserSetChanges = false;
      iUserSetChangesIdx = 0;
    }
    else if (bUserSetChanges)
    {
      return false;
    }
    return true;
  }

  // get/set Finished Scan flag
  internal static void SetFinshedScanFrame(bool scan)
  {
    bFisnishedScan = scan;
  }

  internal static bool GetFinshedScanFrame()
  {
    return bFisnishedScan;
  }

  // track if we are in a Measurment Dialog
  internal static void SetInMeasurementsDialog(bool set)
  {
    bInMeasurementsDialog = set;
  }

  internal static bool GetInMeasurementsDialog()
  {
    return bInMeasurementsDialog;
  }

  // same for AutoScan (a form of measurements)
  internal static void SetInAutoScanDialog(bool set)
  {
    bInAutoScanDialog = set;
  }

  internal static bool GetInAutoScanDialog()
  {
    return bInAutoScanDialog;
  }

  // same for AutoScan VBlader (a form of measurements)
  internal static void SetInVBAutoScanDialog(bool set)
  {
    bInVBAutoScanDialog = set;
  }

  internal static bool GetInVBAutoScanDialog()
  {
    return bInVBAutoScanDialog;
  }

  // when capturing an image, if the space bar is depressed, the
  // image will be processed and saved. If not, process and display
  internal static void SetUsingSpaceBarForWriting(bool set)
  {
    bUsingSpaceBar = set;
  }

  internal static bool GetUsingSpaceBarForWriting()
  {
    return bUsingSpaceBar;
  }

  internal static void SetEnableCalculations(bool set)
  {
    bEnableCalculations = set;
  }

  internal static bool GetEnableCalculations()
  {
    return bEnableCalculations;
  }

  internal static void SetPerformingCalculations(bool set)
  {
    bPerformingCalculations = set;
  }

  internal static bool GetPerformingCalculations()
  {
    return bPerformingCalculations;
  }

  internal static void SetParamsIndices(tagPARAMSINDICES values)
  {
    ParamsIndices = values;
  }

  internal static tagPARAMSINDICES GetParamsIndices()
  {
    return ParamsIndices;
  }

  internal static void SetAdvChange(bool set)
  {
    bSetAdvChange = set;
  }

  internal static bool GetAdvChange()
  {
    return bSetAdvChange;
  }

  internal static void SetAutoChange(bool set)
  {
    bSetAutoChange = set;
  }

  internal static bool GetAutoChange()
  {
    return bSetAutoChange;
  }

  internal static void SetRunThread(bool run)
  {
    bRunThread = run;
  }

  internal static bool GetRunThread()
  {
    return bRunThread;
  }

  // Setter and getter for screen optimum scale, for DPI scaling and changes in screen resolution
  internal static void SetScreenOptimumScale(int scale)
  {
    iScreenOptimumScale = scale;
  }

  internal static int GetScreenOptimumScale()
  {
    return iScreenOptimumScale;
  }

  // dialog width and getter
  internal static void SetDialogWidth(int width)
  {
    iDialogWidth = width;
  }

  internal static int GetDialogWidth()
  {
    return iDialogWidth;
  }

  internal static int GetDialogDefaultWidth()
  {
    return iDialogDefaultWidth;
  }

  // Setters and Getters for the Display, MainFrame and RawImage
  internal static tagDISPLAYSIZE GetMainFrameSize()
  {
    return dsMainFrameSize;
  }

  internal static void SetMainFrameSize(tagDISPLAYSIZE size)
  {
    dsMainFrameSize = size;
  }

  internal static void SetRawImageSize(tagDISPLAYSIZE size)
  {
    dsRawImageSize = size;
  }

  internal static tagDISPLAYSIZE GetRawImageSize()
  {
    return dsRawImageSize;
  }

  // MainFrame Aspect Ratio
  internal static void SetMainFrameAspectRatio(float ratio)
  {
    fMainFrameAspectRatio = ratio;
  }

  internal static float GetMainFrameAspectRatio()
  {
    return fMainFrameAspectRatio;
  }

  // track 3D Ultrasound Imaging mode
  internal static void Set3DImaging(bool set)
  {
    b3DImaging = set;
  }

  internal static bool Get3DImaging()
  {
    return b3DImaging;
  }

  [DllImport("kernel32.dll", EntryPoint = "GlobalSize")]
  private static extern unsafe UIntPtr ClipboardGlobalSize(void* hMem);

  internal static unsafe int GetData(byte* data)
  {
    byte* pdata;

    // Copies exactly 230400 bytes of clipboard format 1 into data, which must have room for that
    // many bytes. It returns 0 on success, and 1 when the clipboard can't be opened or holds no
    // block of that format at least that large.
    if ( OpenClipboard(null) == 0 )
    {
      return 1;
    }

    void* hdata = (void*)GetClipboardData(1u);

    // The block is locked only when GlobalSize reports at least 230400 bytes, so the copy loop
    // stays inside it. Every path after a successful OpenClipboard closes the clipboard.
    pdata = (hdata != null && (ulong)ClipboardGlobalSize(hdata) >= 230400) ? (byte*)GlobalLock(hdata) : null;

    if ( pdata == null )
    {
      CloseClipboard();
      return 1;
    }

    for ( int i = 0; i < 230400; i++ )
    {
      *data++ = *pdata;
      pdata++;
    }

    GlobalUnlock(hdata);

    CloseClipboard();

    return 0;
  }

  internal static void InitializePerProbeSelection()
  {
    // The order matters: InitializeScan2D resizes the buffers before InitializeProbeImageVariables
    // sizes the cine buffer for them, and the scan converter is rebuilt last, after the probe's
    // image variables are set.
    InitializeScan2D();
    InitializeImageVariables();
    InitializeProbeImageVariables();
    RebuildScanConverter();
  }

  internal static void SetAudioMode(bool audiomode)
  {
    bAudioMode = audiomode;
  }

  internal static void InitializeSystem()
  {
    ManageFiles();

    // Probes start out marked uninitialized, and FreezeProbe does nothing until they are marked
    // initialized.
    SetProbesInitialized(false);

    SetInternetData();

    AllocateProbeLUT();

    // initialize probe image stuff here
    InitializeProbeImageEnhancement(0);
  }

  internal static bool GetZoom()
  {
    // Zoom counts as on only above scale 1.0; a scale of exactly 1.0 is off.
    if (GetZoomScale() > 1.0)
    {
      return(true);
    }
    return(false);
  }

  internal static void SetImageRotation(int rotation)
  {
    iImageRotation = rotation;
  }

  internal static int GetImageRotation()
  {
    return iImageRotation;
  }

  internal static void SetButtonReferenceLeft(bool @ref)
  {
    bButtonReference = @ref;
  }

  internal static bool GetButtonReferenceLeft()
  {
    return bButtonReference;
  }

  // DownloadSettings
  internal static void SetDownloadSettings(tagDOWNLOADSETTINGS settings)
  {
    DownloadSettings = settings;
  }

  internal static tagDOWNLOADSETTINGS GetDownloadSettings()
  {
    return DownloadSettings;
  }

  internal static int ConvertPosToGridScale(int pos)
  {
    // Maps positions 0 to 3 to grid scales 0, 2, 5 and 10. Any other position gives 0, the same as
    // position 0.
    switch (pos)
    {
      case 0:
        return 0;
      case 1:
        return 2;
      case 2:
        return 5;
      case 3:
        return 10;
      default:
        return 0;
    }
  }

  internal static void SetGrid(int grid)
  {
    iGrid = grid;
  }

  internal static int GetGrid()
  {
    return iGrid;
  }

  internal static void SetFileDepth(int depth)
  {
    m_iFileDepth = depth;
  }

  internal static int GetFileDepth()
  {
    return m_iFileDepth;
  }

  // the depth of the shown image: the file's when a saved image or cine is shown, else the probe's
  internal static int GetImageDepth()
  {
    return (GetImageFromFile() || GetCineFromFile()) ? GetFileDepth() : prbGetDepth();
  }

  internal static int GetRealFrequencyDepth(float sampleFrequency)
  {
    // sampleFrequency is multiplied by 1e6 before the division. The quotient is rounded to the
    // nearest integer, then halved by integer division, so odd values round down. Example: 22.528
    // gives 14, plus 0.5 is 14.5, truncated to 14, halved to 7; 45.056 gives 7.5, truncated to 7,
    // halved to 3.
    return((int)((7.0f * 45.056e6 / (sampleFrequency * 1e6f)) + .5) / 2);
  }

  internal static float GetScaledDepth()
  {
    return fScaledDepth;
  }

  internal static void SetImageIntensity(int value)
  {
    iImageIntensity = value;
  }

  // get intensity
  internal static int GetImageIntensity()
  {
    return iImageIntensity;
  }

  // get live intensity
  internal static int GetProbeIntensity()
  {
    return iProbeIntensity;
  }

  // Set the contrast
  internal static void SetImageContrast(int value)
  {
    iImageContrast = value;
  }

  // get contrast
  internal static int GetImageContrast()
  {
    return iImageContrast;
  }

  // get live contrast
  internal static int GetProbeContrast()
  {
    return iProbeContrast;
  }

  internal static void SetImageVoltage(float value)
  {
    fImageVoltage = value;
  }

  internal static float GetImageVoltage()
  {
    return fImageVoltage;
  }

  // these routines set and get the auto save image button
  internal static void SetAutoButton(bool button)
  {
    bAutoButton = button;
  }

  internal static bool GetAutoButton()
  {
    return bAutoButton;
  }

  // these routines set and get the auto save space bar
  internal static void SetAutoSpaceBar(bool spacebar)
  {
    bSpaceBar = spacebar;
  }

  internal static bool GetAutoSpaceBar()
  {
    return bSpaceBar;
  }

  internal static void SetAutoSave(int sel)
  {
    bool button = true;
    bool spacebar = true;

    // sel 0 turns both auto-save triggers off, 1 keeps only the button, 2 keeps only the space
    // bar, and any other value turns both on.
    switch (sel)
    {
      case 0:
        spacebar = false;
        button = false;
        break;

      case 1:
        spacebar = false;
        break;

      case 2:
        button = false;
        break;

      default:
        break;
    }
    SetAutoButton(button);
    SetAutoSpaceBar(spacebar);
  }

  // Freeze Probe
  internal static void SetProbeFreeze(bool freeze)
  {
    bProbeFreeze = freeze;
  }

  // Get Probe freeze
  internal static bool GetProbeFreeze()
  {
    return bProbeFreeze;
  }

  internal static void SetCineRunning(bool running)
  {
    bCineRunning = running;
  }

  internal static bool GetCineRunning()
  {
    return bCineRunning;
  }

  internal static void SetCineBufferLoaded(bool filled)
  {
    bCineBufferFilled = filled;
  }

  internal static bool GetCineBufferLoaded()
  {
    return bCineBufferFilled;
  }

  internal static void SetCineFromFile(bool set)
  {
    bCineFromFile = set;
  }

  internal static bool GetCineFromFile()
  {
    return bCineFromFile;
  }

  internal static void SetImageFromFile(bool set)
  {
    bImageFromFile = set;
  }

  internal static bool GetImageFromFile()
  {
    return bImageFromFile;
  }

  internal static void SetImageAdjusting(bool adjusting)
  {
    bImageAdjusting = adjusting;
  }

  internal static bool GetImageAdjusting()
  {
    return bImageAdjusting;
  }

  internal static void SetAutoBladderVolumeValidation(bool validate)
  {
    bAutoBladderVolumeValidation = validate;
  }

  internal static bool GetAutoBladderVolumeValidation()
  {
    return bAutoBladderVolumeValidation;
  }

  internal static void SetAutoBladderVolumeReady(bool ready)
  {
    bAutoBladderVolumeReady = ready;
  }

  internal static bool GetAutoBladderVolumeReady()
  {
    return bAutoBladderVolumeReady;
  }

  internal static void SetAutoVolumeRealTime(bool realtime)
  {
    bAutoVolumeRealTime = realtime;
  }

  internal static bool GetAutoVolumeRealTime()
  {
    return bAutoVolumeRealTime;
  }

  internal static void SetAutoVolumeCalipers(bool set)
  {
    bAutoVolumeCalipers = set;
  }

  internal static bool GetAutoVolumeCalipers()
  {
    return bAutoVolumeCalipers;
  }

  internal static void SetCineBuffers(int buffers)
  {
    //not used anym ore
  }

  internal static int GetCineBufferFrames()
  {
    return GetCineFrames();
  }

  // converts a pos to a frame size
  internal static int ConvertPosToCineFrames(int pos)
  {
    // Doubles with each position, starting from 32 frames: pos 0 gives 2^5 = 32, pos 2 gives 128
    // and pos 3 gives 256.
    return (int)Math.Pow(2.0, (float)(pos + 5));
  }

  // this function actually steps the cine buffer
  internal static void SetStepCineProgressCtrl(int step)
  {
    // A step of 0 is recorded without moving the cine buffer.
    if (step != 0)
      StepCineBuffer(step);

    ProgressCtrlStep = step;
  }

  internal static int GetStepCineProgressCtrl()
  {
    return(ProgressCtrlStep);
  }

  // set beepers off
  internal static void DisableScanningBeep(bool disable)
  {
    bScanningBeepDisabled = disable;
  }

  internal static bool GetProbeScanning()
  {
    return GetScanRunning();
  }

  /**********************************************
  * stop the probes and set the arrays to a known state
  **********************************************/
  internal static void StopRunningProbeConditions()
  {
    // Resets the same scan state as StopRunningProbe but does it unconditionally. It plays no
    // beep, leaves high voltage as it is and does not call StopImageScan; it only clears the
    // running flag.
    SetAveraging(false);
    bRunThread = false;

    SetProbeFreeze(false);

    SetCineBufferLoaded(true);

    SetScanRunning(false);
    GetImageForMeasurements();
  }

  /**********************************************
  * stop the probes and set the arrays to a known state
  **********************************************/
  internal static void StopRunningProbe()
  {
    // Does nothing unless a scan is running. High voltage is switched off and bRunThread is
    // cleared before StopImageScan, and the image is prepared for measurements once the scan has
    // stopped.
    if (GetScanRunning() == true)
    {
      // The beep sounds only when beeps are not disabled and this is not the first run. The first
      // stop also skips marking the cine buffer as loaded.
      if (!bScanningBeepDisabled)
      {
        // do not play beep for first runs...
        if (!bFirstRun)
          MessageBeep(0u);
      }

      SetAveraging(false);

      prbDisableHighVoltage();

      bRunThread = false;

      SetProbeFreeze(false);

      if (!bFirstRun)
      {
        SetCineBufferLoaded(true);
      }

      StopImageScan();

      // this sets the image state for measurements
      GetImageForMeasurements();

      // Once bFirstRun is cleared here, later stops beep and mark the cine buffer loaded, and
      // StartRunningProbe beeps from then on as well.
      bFirstRun = false;
    }
  }

  /********************************************//*
  * start probe scanning / begin cine recording
  *************************************************/
  internal static void StartRunningProbe()
  {
    // Starts only when a probe is connected and no scan is running, so calls made while scanning
    // do nothing.
    if (GetProbeConnected() == true && GetScanRunning() == false)
    {
      if (!bScanningBeepDisabled)
      {
        // do not play beep for first runs...
        if (!bFirstRun)
          MessageBeep(0u);
      }

      var averaging = GetAveraging();

      // Reapplies the current averaging and the stored doubler setting before the cine buffers are
      // cleared. The CFM cine buffer is cleared only in CFM mode.
      SetAveraging(averaging);
      SetDoubler(bCurrentDoubler);
      ClearCineBuffer();

      if (GetCFM() == true)
      {
        ClearCFMCineBuffer();
      }

      // important here
      ResetLoopCycle();

      bRunThread = true;

      // The scan counters restart: fScanRateSum at 0 and iScanPass at 1.
      fScanRateSum = 0;

      iScanPass = 1;

      SetProbeFreeze(true);

      // Switching to live scanning drops any image or cine loaded from a file and marks the cine
      // buffer as not yet loaded.
      SetImageFromFile(false);
      SetCineFromFile(false);

      SetCineBufferLoaded(false);
      SetPresetChanged(false);

      // update flag
      SetScanRunning(true);

      RemoveAllEntities();

      bSavedAudioBuffer = false;

      SetAudioRecorded(bAudioMode);

      // High voltage is enabled only after all flags are set, just before StartImageScan;
      // StopRunningProbe disables it before stopping the scan.
      prbEnableHighVoltage();

      StartImageScan();
    }
  }

  /********************************************//*
  * OBSOLETE - start probe scanning / begin cine recording
  *************************************************/
  internal static void StartRunningProbe_org()
  {
    // Unlike StartRunningProbe, this checks neither the connection nor the running state, beeps on
    // every call unless beeps are disabled, and re-runs InitializePerProbeSelection. When a cine
    // from file is shown and bCurrentCFMmode differs from GetCFM(), CFM mode is set from
    // bCurrentCFMmode, and bCurrentCFMmode then takes the value of GetCFM(). A zoomed image is
    // reset before the scan starts.
    if (!bScanningBeepDisabled)
    {
      // do a beep on real time front panel button...
      MessageBeep(0u);
    }

    var averaging = GetAveraging();

    SetAveraging(averaging);

    InitializePerProbeSelection();

    if (GetCineFromFile() == true && bCurrentCFMmode != GetCFM())
    {
      EnableCFMmode(bCurrentCFMmode);
      bCurrentCFMmode = GetCFM();
    }

    ClearCineBuffer();

    bRunThread = true;
    fScanRateSum = 0;
    iScanPass = 1;

    SetProbeFreeze(true);

    SetImageFromFile(false);
    SetCineFromFile(false);

    SetCineBufferLoaded(false);
    SetPresetChanged(false);

    // update flag
    SetScanRunning(true);

    RemoveAllEntities();

    prbEnableHighVoltage();

    if (GetZoomScale() > 1.0)
    {
      ResetZoomImage();
    }

    StartImageScan();
  }

  // put a frame on freeze
  internal static void FreezeProbe(tagFREEZETYPE type)
  {
    // no probes, bag it, do nothing
    if (prbGetNumberAttachedProbes() > 0)
    {
      // bProbeFreeze is true while live scanning, because StartRunningProbe sets it and
      // StopRunningProbe clears it. A true value here therefore stops the scan and a false value
      // starts it, and the final step stores the inverted value. Nothing happens without an
      // attached, initialized probe or while a cine is playing.
      if (GetProbesInitialized() == true)
      {
        // if user press space bar to stop frame scan, exit
        if (GetCineRunning() == false)
        {
          // get current state
          bool freeze = GetProbeFreeze();

          // if in freeze state, do in frame scan...
          if (freeze == true)
          {
            // check
            SetCineBufferLoaded(true);

            // Stop the scanning...
            StopRunningProbe();

            // assure there is an image displayed
            DisplayNotAveragedImage();

            // stop scan thread
            bRunThread = false;
          }
          else  // image is not in freeze state, make it freeze...
          {
            // These flags are set ahead of StartRunningProbe, which sets most of them again once
            // its own checks pass.
            bRunThread = true;
            fScanRateSum = 0;

            SetImageFromFile(false);
            SetCineFromFile(false);

            SetCineBufferLoaded(false);

            RemoveAllEntities();

            // clear Hyper image display
            RedrawDisplay();

            StartRunningProbe();
          }

          // set button state to play
          SetPlayerButton(true);

          // set global state
          SetProbeFreeze(!freeze);
        }
      }
    }
  }

  internal static void DisplayNotAveragedImage()
  {
  }

  internal static void DisplayStillImage()
  {
    // A live frame is drawn with DrawCurrentFrame, and an image or cine from file goes through
    // DrawImage. Either way the result is then buffered for the preview.
    if ( GetImageFromFile() == false && GetCineFromFile() == false )
    {
      DrawCurrentFrame();
    }
    else
    {
      DrawImage();
    }

    BufferImageForPreview();
  }

  internal static void DisplaySelectedImage()
  {
    DrawImage();

    BufferImageForPreview();
  }

  internal static void RefreshTheDisplay()
  {
    RefreshDisplay();
  }

  internal static void UndoRefreshTheDisplay()
  {
    UndoRefreshDisplay();
  }

  internal static void SetImageOffset(int offset)
  {
  }

  // move to frame
  internal static void SetCurrentFrame(int frame)
  {
    iCurrentFrame = frame;
  }

  internal static int GetCurrentFrame()
  {
    return iCurrentFrame;
  }

  internal static int GetScanFrameRate()
  {
    // Rounds the rate from CalculateRealTimeFPS to the nearest whole number for non-negative
    // rates: 29.6 gives 30 and 29.4 gives 29. GetRealtTimeFPS returns the same value.
    int frate = (int)(fScanRate + 0.5);
    return(frate);
  }

  internal static void SetProbeFoundStatus(tagPROBESFOUNDSTATUS found)
  {
    ProbeFoundStatus = found;
  }

  internal static tagPROBESFOUNDSTATUS GetProbeFoundStatus()
  {
    return ProbeFoundStatus;
  }

  internal static void SetProbeAutoSettingsChanged(bool found)
  {
    bProbeChangedAuto = found;
  }

  internal static void SetProbeAdvancedSettingsChanged(bool found)
  {
    bProbeChangedAdvanced = found;
  }

  internal static bool GetProbeSettingsChanged()
  {
    // A change of either kind counts; the two flags are set independently.
    return bProbeChangedAuto || bProbeChangedAdvanced;
  }

  internal static void SetProbeChanged(bool changed)
  {
    bProbeChanged = changed;
  }

  internal static bool GetProbeChanged()
  {
    return bProbeChanged;
  }

  internal static _LARGE_INTEGER GetStartScanTime()
  {
    return liStartScanTime;
  }

  internal static int GetRealtTimeFPS()
  {
    return (int)(fScanRate + 0.5);
  }

  // cine frame rate
  internal static void SetCineFrameRate(int rate)
  {
    iCineFPS = rate;
  }

  internal static int GetCineFrameRate()
  {
    return iCineFPS;
  }

  // state of application ready to run...
  internal static void SetApplicationInitialized(bool initialized)
  {
    bApplicationInitialized = initialized;
  }

  internal static bool GetApplicationInitialized()
  {
    return bApplicationInitialized;
  }

  // state of application been initialized
  internal static void SetProbesInitialized(bool initialized)
  {
    bProbesInitialized = initialized;
  }

  internal static bool GetProbesInitialized()
  {
    return bProbesInitialized;
  }

  // state of probes connected
  internal static void SetProbeConnected(bool connected)
  {
    bProbesConnected = connected;
  }

  internal static bool GetProbeConnected()
  {
    return bProbesConnected;
  }

  internal static void SetPlayerButton(bool set)
  {
    bPlayerIconSet = set;
  }

  internal static bool GetPlayerButton()
  {
    return bPlayerIconSet;
  }

  /// <summary>
  /// Builds one tagDOWNLOADSETTINGS from three sources: the delivery and write flags from the first
  /// part, the probe parameters field by field, and the last 60 bytes copied raw from the second
  /// part into offset 48. The raw copy depends on the struct layout, so moving fields before offset
  /// 48 or changing either struct's size means this offset and length must change too.
  /// </summary>
  internal static unsafe void CopySplitDownloadSettings(tagDOWNLOADSETTINGS* dwnSettings, tagDOWNLOADSETTINGS1* dnwset1, tagPROBEPARAMS* prbprms, tagDOWNLOADSETTINGS2* dnwset2)
  {
    // download settings first 3 Bytes
    dwnSettings->iDelivery = dnwset1->iDelivery;
    dwnSettings->bWaveform = dnwset1->bWaveform;
    dwnSettings->bSaveRaw = dnwset1->bSaveRaw;
    dwnSettings->bWriteCINE = dnwset1->bWriteCINE;

    // read from probe params first
    dwnSettings->iProbeTask = prbprms->iProbeTask;
    dwnSettings->iProbeTXFreqDb = prbprms->iProbeTXFreqDb;
    dwnSettings->fSampleFreq = prbprms->fSampleFreq;
    dwnSettings->iHVDoubler = prbprms->iHVDoubler;
    dwnSettings->iPulseWidth = prbprms->iPulseWidth;
    dwnSettings->iPulserDelay = prbprms->iPulserDelay;
    dwnSettings->iTriggerAdjust = prbprms->iTriggerAdjust;
    dwnSettings->iAnalogBlanking = prbprms->iAnalogBlanking;
    dwnSettings->fScanLength = prbprms->fScanLength;
    dwnSettings->bStopScan = prbprms->bStopScan;

    // download settings second bit, same layout as the tail of the download settings
    Buffer.MemoryCopy(dnwset2, (byte*)dwnSettings + 48, 60, 60);
  }

  internal static bool GetSavingRawData()
  {
    return bSavingRawDataOnly;
  }

  // used to initialize cine raw data
  internal static void SetCineCompressionRatio(short ratio)
  {
    shCineCompressionRatio = ratio;
  }

  internal static short GetCineCompressionRatio()
  {
    return shCineCompressionRatio;
  }

  // Set a Compesation Factor
  internal static void SetCompesationFactor(float factor)
  {
    fCompensationFactor = factor;
  }

  internal static float GetCompesationFactor()
  {
    return fCompensationFactor;
  }

  // Gamma Correction
  internal static unsafe void CreateLUT_GammaCompensation(byte* lut, float gamma)
  {
    // Replaces each entry v in place with (v / 255) ^ gamma * 255, truncated. Example: gamma 2
    // maps 128 to 0.502^2 * 255 = 64, and gamma 0.5 maps 64 to 0.501 * 255 = 127. For positive
    // gamma, 0 and 255 stay fixed.
    int i;
    byte val;
    int* pLUTint = (int*)NewBuffer(256 * sizeof(int));

    for (i = 0; i < 256; i++)
    {
      // Make each factor between 0 to 1.
      float curByte = (float)(lut[i] / 255.0);

      val = (byte)(uint)(Math.Pow(curByte, gamma) * 255.0);

      lut[i] = val;
      pLUTint[i] = val;
    }
    DeleteBuffer(pLUTint);
  }

  /// <summary>
  /// Replaces each entry m in place with m * white / 255 + m - (255 - m) * black / 255, adds 0.5,
  /// truncates, and clamps the result to 0-255. white raises an entry in proportion to m, and black
  /// lowers it in proportion to 255 - m. Example: m 128 with white 51 and black 0 gives 25.6 + 128
  /// + 0.5 = 154.1, so 154; m 0 with black 51 gives -50.5, truncated to -50 and clamped to 0.
  /// </summary>
  internal static unsafe void BWCompensationFunction(byte* lut, int black, int white)
  {
    int i, val1;
    byte mlut;
    int val;
    int* pLUTint = (int*)NewBuffer(256 * sizeof(int));

    for (i = 0; i < 256; i++)
    {
      mlut = lut[i];
      val1 = (int)(mlut * white / 255.0 + mlut - (255 - mlut) * (black / 255.0) + 0.5);

      if (255 < val1)
      {
        val = 255;
      }
      else
      {
        val = val1;
      }

      pLUTint[i] = val;

      int hold;
      if (0 > val)
      {
        hold = 0;
      }
      else
      {
        hold = val;
      }
      lut[i] = (byte)hold;
    }
    DeleteBuffer(pLUTint);
  }
}
