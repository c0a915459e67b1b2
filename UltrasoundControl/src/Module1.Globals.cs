/*
 * Module1's global state: the five cells that hold the GCHandles of the program's global objects, and
 * the state that the getters and setters of Module1.ProgramState and Module1.Display keep.
 */
using ATL;

internal partial class Module1
{
	// GCHandle cell of the image (USImage)
	internal static unsafe USProbeImage* usbProbeImage;

	// GCHandle cell of the measurement graphics (USImageGraphics)
	internal static unsafe MeasurementsGraphics* measGraphics;

	// GCHandle cell of the image enhancement
	internal static unsafe ProbeImageEnhancement* prbImgEnhancement;

	// GCHandle cell of the probe manager (USBProbeManager)
	internal static unsafe USBProbeControlManager* usbProbeCntrlMgr;

	// GCHandle cell of the automatic bladder volume
	internal static unsafe AutoBladderVolIntf* autoBladderVolume;

	/// <summary>
	/// ApplicationUpdate and AudioDevMode, like every static field here, hold their type's default
	/// value until something assigns them.
	/// </summary>
	internal static tagAPPLICATIONUPDATE ApplicationUpdate;

	internal static tagAUDIODEVICEMODE AudioDevMode;

	/// <summary>
	/// Each bool flag from b3DImaging through bVBCorrected starts false. Code that reads a flag
	/// before anything sets it therefore sees false.
	/// </summary>
	internal static bool b3DImaging;

	internal static bool bApplicationInitialized;

	internal static bool bAudioMode;

	internal static bool bAudioOpened;

	internal static bool bAutoBladderVolumeReady;

	internal static bool bAutoBladderVolumeValidation;

	internal static bool bAutoButton;

	internal static bool bAutoVolumeCalipers;

	internal static bool bAutoVolumeRealTime;

	internal static bool bBiopsyGuide;

	internal static bool bButtonReference;

	internal static bool bCenterline;

	internal static bool bCineAdjustEnabled;

	internal static bool bCineBufferFilled;

	internal static bool bCineFromFile;

	internal static bool bCineRunning;

	internal static bool bCineSliderUsed;

	internal static bool bClosingProgram;

	internal static bool bCurrentCFMmode;

	internal static bool bCurrentDoubler;

	internal static bool bDisplayJPG;

	internal static bool bDoublerSettingInitialized;

	internal static bool bEnableCalculations;

	internal static bool bFileLoading;

	internal static bool bFirstRun;

	internal static bool bFisnishedScan;

	internal static bool bImageAdjusting;

	internal static bool bImageCompensation;

	internal static bool bImageFromFile;

	internal static bool bImageOnHold;

	internal static bool bInAutoScanDialog;

	internal static bool bInDrawingProcess;

	internal static bool bInImageEnhancementSettingDlg;

	internal static bool bInMeasurementsDialog;

	internal static bool bInMeasurementsMode;

	internal static bool bInVBAutoScanDialog;

	internal static bool bM_Mode;

	internal static bool bPausePlayingCine;

	internal static bool bPerformingCalculations;

	internal static bool bPlayerIconSet;

	internal static bool bPresetChanged;

	internal static bool bProbeChanged;

	internal static bool bProbeChangedAdvanced;

	internal static bool bProbeChangedAuto;

	internal static bool bProbeFreeze;

	internal static bool bProbesConnected;

	internal static bool bProbesInitialized;

	internal static bool bPushbuttonImageEnabled;

	internal static bool bReferenceJPGImageOpened;

	internal static bool bRemovedMeasurement;

	internal static bool bResizingView;

	internal static bool bRunningStreaming;

	internal static bool bRunThread;

	internal static bool bSavedAudioBuffer;

	internal static bool bSavingImageFile;

	internal static bool bSavingRawDataOnly;

	internal static bool bScanningBeepDisabled;

	internal static bool bSetAdvChange;

	internal static bool bSetAutoChange;

	internal static bool bSetImageStreaming;

	internal static bool bSkipCreate;

	internal static bool bSmoothingEnabled;

	internal static bool bSpaceBar;

	internal static bool bUserSetChanges;

	internal static bool bUsingSpaceBar;

	internal static bool bVBCorrected;

	/// <summary>
	/// CineSettings has the tagPROBEPARAMS type, and ProbeSettings further down points at a
	/// tagPROBESETTINGS. The two are separate types, so one can't be assigned to the other
	/// directly.
	/// </summary>
	internal static tagPROBEPARAMS CineSettings;

	internal static tagCUSTOMERTYPE CustomerType;

	internal static tagDOWNLOADSETTINGS DownloadSettings;

	/// <summary>
	/// dsMainFrameSize and dsRawImageSize share the tagDISPLAYSIZE type with the value that
	/// Module1.SetViewSize forwards to the image object.
	/// </summary>
	internal static tagDISPLAYSIZE dsMainFrameSize;

	internal static tagDISPLAYSIZE dsRawImageSize;

	/// <summary>
	/// dwReturn is unsigned. It can't hold the negative int status codes that
	/// Module1.StringCchCopyW and its helpers return without reinterpretation.
	/// </summary>
	internal static uint dwReturn;

	internal static float fCompensationFactor;

	internal static float fImageVoltage;

	internal static float fMainFrameAspectRatio;

	internal static float fScaledDepth;

	internal static float fScanRate;

	internal static float fScanRateSum;

	/// <summary>
	/// hdcHandle and the other pointer fields below start null and stay null until assigned.
	/// </summary>
	internal static unsafe HDC__* hdcHandle;

	internal static unsafe WindowHandle* hGlobalImageWindow;

	internal static unsafe WindowHandle* hImageWindow;

	/// <summary>
	/// Module1.GetMutexHandle hands this value out unchanged, so its callers get null until hMutex
	/// is assigned.
	/// </summary>
	internal static unsafe void* hMutex;

	internal static unsafe WindowHandle* hViewHandle;

	/// <summary>
	/// The int fields such as iCineFPS and iCurrentFrame start at 0 until assigned.
	/// </summary>
	internal static int iCineFPS;

	internal static int iCurrentFrame;

	internal static int iDialogDefaultWidth;

	internal static int iDialogWidth;

	internal static int iGrid;

	internal static int iImageContrast;

	internal static int iImageIntensity;

	internal static int iImageRotation;

	internal static int iIndependantIndex;

	internal static int iProbeContrast;

	internal static int iProbeIntensity;

	internal static int iScanPass;

	internal static int iScreenOptimumScale;

	internal static int iSmoothingWindowSize;

	internal static int iTabIndex;

	internal static int iUserSetChangesIdx;

	internal static _LARGE_INTEGER liStartScanTime;

	internal static int m_iFileDepth;

	internal static unsafe HBITMAP__* overlayBitmap;

	internal static unsafe HDC__* overlayDCDisplay;

	internal static tagPACKAGETYPE PackageType;

	internal static tagPARAMSINDICES ParamsIndices;

	internal static unsafe CFrameWnd* pGlobalImgFrame;

	internal static tagPROBESFOUNDSTATUS ProbeFoundStatus;

	/// <summary>
	/// ProbeLUT and ptCurrentPointer are bare byte pointers with no stored length. The size of the
	/// memory they address is not recorded alongside them.
	/// </summary>
	internal static unsafe byte* ProbeLUT;

	/// <summary>
	/// ProbeSettings points at a tagPROBESETTINGS rather than holding one. Writes through it change
	/// the pointed-to storage, and the field itself stays the same.
	/// </summary>
	internal static unsafe tagPROBESETTINGS* ProbeSettings;

	internal static int ProgressCtrlStep;

	internal static tagPOINT ptAbsoluteFramePosition;

	internal static unsafe byte* ptCurrentPointer;

	internal static tagPOINT ptCurrPos;

	internal static tagPOINT ptCursorPoint;

	/// <summary>
	/// shCineCompressionRatio is a short, which limits it to -32768..32767.
	/// </summary>
	internal static short shCineCompressionRatio;

	internal static tagTGCGAINS TGCGains;

	internal static uint wDeviceID;

	internal static CRect WindowRectangle;

	// exit callbacks registered by the ATL statics
	internal static unsafe delegate*<void> ReleaseFactoriesExitCallback;

	/// <summary>
	/// These three, like ReleaseFactoriesExitCallback above, are parameterless managed function
	/// pointers with no result. Each is null until assigned.
	/// </summary>
	internal static unsafe delegate*<void> AutoBladderExitCallback;

	internal static unsafe delegate*<void> TimeExitCallback;

	internal static unsafe delegate*<void> FileStatusExitCallback;
}
