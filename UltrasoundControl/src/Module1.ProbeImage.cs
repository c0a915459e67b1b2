/////////////////////////////////////////////////////////////////////////////
// Module1 - image functions used by USImage and the imaging control

using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
  // text offsets of the probe depth / frequency labels on the image (set by USImage.LayoutImageView)
  internal static int iXImageXOffset;
  internal static int iYImageOffset;

  // size of one streamed image (640 x 480 at the bitmap's pixel depth)
  internal static int lBufferSize;

  private static Stopwatch swScanRate;

  // live near/mid/far field gains, and the values stored with an image or cine file
  internal static int iNearFieldGain, iMidFieldGain, iFarFieldGain;
  internal static int iFileNearFieldGain, iFileMidFieldGain, iFileFarFieldGain;
  internal static string sFileProbeName = "";
  internal static float fFileFrequency;

  // operator new / operator delete of the image buffers
  internal static unsafe void* NewBuffer(uint size)
  {
    return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
  }

  internal static unsafe void DeleteBuffer(void* pointer)
  {
    Marshal.FreeHGlobal((IntPtr)pointer);
  }

  // set up the image variables of the selected probe: probe ID, brightness/contrast LUT and cine buffer
  internal static unsafe void InitializeProbeImageVariables()
  {
    SetImageProbeID(prbGetProbeID(GetProbeIndex()));

    CreateProbeImageLUT(GetProbeIntensity(), GetProbeContrast());

    // the buffers were resized by InitializeScan2D, so size the cine buffer again (128 frames at first)
    int frames = GetCineFrames();
    if (frames == 0)
    {
      frames = ConvertPosToCineFrames(2);
    }
    SetCineBuffer(frames);
  }

  // live intensity (brightness) and contrast of the probe image
  internal static void SetProbeIntensity(int value)
  {
    iProbeIntensity = value;
    CreateProbeImageLUT(iProbeIntensity, iProbeContrast);
  }

  internal static void SetProbeContrast(int value)
  {
    iProbeContrast = value;
    CreateProbeImageLUT(iProbeIntensity, iProbeContrast);
  }

  // the levels go from -10 to 10 (tenths of the full range, as in CreateBrightnessLUT)
  internal static unsafe void CreateProbeImageLUT(int intensity, int contrast)
  {
    byte* lut = (byte*)NewBuffer(256u);
    BrightnessContrastControl(lut, (float)(intensity / 10.0), (float)(contrast / 10.0));
    CreateImagePrecompLUT(lut);
    DeleteBuffer(lut);
  }

  // frames per second since the scan started
  internal static void CalculateRealTimeFPS(int totalscans)
  {
    if (swScanRate == null || totalscans <= 1)
    {
      swScanRate = Stopwatch.StartNew();
      return;
    }

    double seconds = swScanRate.Elapsed.TotalSeconds;
    if (seconds > 0.0)
    {
      fScanRate = (float)((totalscans - 1) / seconds);
    }
  }

  internal static void DelayMilliseconds(int milliseconds)
  {
    Thread.Sleep(milliseconds);
  }

  internal static unsafe void CreateOurMutex()
  {
    if (hMutex == null)
    {
      hMutex = CreateMutexW(null, 0, null);
    }
  }

  internal static void SetFieldGains(int near, int mid, int far)
  {
    iNearFieldGain = near;
    iMidFieldGain = mid;
    iFarFieldGain = far;
    prbSetGains(near, mid, far);
  }

  // probe strings written by the probe library into a narrow buffer
  internal static string GetCurrentProbeName()
  {
    return prbGetNumberAttachedProbes() <= 0 ? "" : GetProbeName(GetProbeIndex());
  }

  internal static unsafe string GetProbeName(int index)
  {
    sbyte* buffer = (sbyte*)NewBuffer(64u);
    buffer[0] = 0;
    prbGetProbeName(index, buffer);
    string name = new string(buffer);
    DeleteBuffer(buffer);
    return name;
  }

  // raw image and cine files
  internal static void SaveRawImage(string filename)
  {
    GetManagedImage((ImageHandle*)usbProbeImage).SaveRawImageFile(filename);
  }

  internal static bool OpenRawImage(string filename)
  {
    return GetManagedImage((ImageHandle*)usbProbeImage).OpenRawImageFile(filename);
  }

  internal static bool OpenReferenceImage(string filename)
  {
    return GetManagedImage((ImageHandle*)usbProbeImage).OpenReferenceImageFile(filename);
  }

  internal static void SaveCineFile(string filename)
  {
    GetManagedImage((ImageHandle*)usbProbeImage).SaveCineFile(filename);
  }

  internal static bool OpenCineFile(string filename)
  {
    return GetManagedImage((ImageHandle*)usbProbeImage).OpenCineFile(filename);
  }

  internal static void SaveImageAsGraphicsFile(string filename, System.Drawing.Imaging.ImageFormat format)
  {
    GetManagedImage((ImageHandle*)usbProbeImage).SaveImageAsGraphicsFile(filename, format);
  }
}
