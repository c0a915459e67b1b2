/*
 * Wraps the native probe calls in Module1 behind an instance that caches probe state: focal index,
 * frequency index, probe index and doubler flag. InitializeHardware runs the setup, counts the
 * probes and either selects probe 0 or marks no probe connected. Depth changes go through
 * SetFocalDepth, which maps the depth to focal index 0–2 using the two iFocalPoints thresholds and
 * sends the depth; the frequency setters then pass that focal index along with the frequency.
 * Sector, compound angle and steering angle are only stored and returned. The static settings
 * pointers and the ini path are shared by all instances.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows;
using UtilsLibrary;

internal partial class USBProbeManager : IDisposable
{
	public int iProbeIndex;

	private static string DefaultIniFile;

	private ManagementEventWatcher _deviceRemovedWatcher;

	private ManagementEventWatcher _deviceArrivedWatcher;

	private static unsafe tagPROBESETTINGS* ProbeSettings;

	private static unsafe tagPREFERENCES* UserProbeSettings;

	private static unsafe tagPROBESETTINGS* ProbeDefaultSettings;

	private float fProbeFrequency;

	private float fOverallGainScaleFactor;

	private float fGainsScaleFactor;

	private int iCurrentNumOfProbes;

	private int m_iDepth;

	private int iImageSector;

	private unsafe int* iFocalPoints;

	private int iFrequencyIndex;

	private int iFocalIdxPrev;

	private int iImageCompoundAngle;

	private int iSteeringAngle;

	private int iLastProbeIndex;

	private byte ucVoltageLevel;

	private byte ucFocalIdx;

	private static byte byDynamicFilter;

	private bool m_bButtonAlreadyPressed;

	private bool bProbeSelected;

	private bool bCurrentDoubler;

	static USBProbeManager()
	{
		DefaultIniFile = "\\Settings\\seemore.ini";
	}

	public USBProbeManager()
	{
	}

	private void ReleaseManagedResources()
	{
	}

	public void InitializeHardware()
	{
		InitializeProbeVariables();
		int num = InitializeProbes();
		iCurrentNumOfProbes = num;
		// A zero or negative count reports no probe; otherwise the first probe is selected before
		// the probe is marked connected.
		if (num <= 0)
		{
			Module1.SetProbeConnected(false);
		}
		else
		{
			SelectProbe(0);
			Module1.SetProbeConnected(true);
		}
		GC.KeepAlive(this);
	}

	public int CheckProbeAttached()
	{
		int num = Module1.prbCheckProbesConnected();
		iCurrentNumOfProbes = num;
		iProbeIndex = 0;
		// Picks the last probe when several are attached, so a count of 3 gives index 2, while 0
		// or 1 gives index 0.
		if (num <= 1)
		{
			iProbeIndex = 0;
		}
		else
		{
			iProbeIndex = num - 1;
		}
		return num;
	}

	public int GetProbesNumber()
	{
		return iCurrentNumOfProbes;
	}

	public void SetDigitalGain(sbyte gain)
	{
		Module1.prbSetDigitalGain(gain);
		GC.KeepAlive(this);
	}

	public int GetDepthResolution(int index)
	{
		int num;
		// Takes the last digit of the probe's max depth, or of the current depth when no probe is
		// attached: 24 gives 4, and 20 gives 0, which becomes 10.
		int num1 = 10;
		if (Module1.prbGetNumberAttachedProbes() <= 0)
		{
			num = Module1.prbGetDepth() % 10;
		}
		else
		{
			num = Module1.prbGetProbeMaxDepth(index) % 10;
		}
		if (num == 0)
		{
			num = num1;
		}
		num1 = num;
		GC.KeepAlive(this);
		return num1;
	}

	public void SetProbeSector(int sector)
	{
		iImageSector = sector;
	}

	public int GetProbeSector()
	{
		return iImageSector;
	}

	public void SetProbeDepth(int depth)
	{
		byte num = (byte)SetFocalDepth(depth);
		ucFocalIdx = num;
		// The frequency is resent only when the focal index changes, so repeated depth steps
		// within one focal zone skip that call.
		if (iFocalIdxPrev != num)
		{
			Module1.prbSetProbeFrequencyByIndex(iFrequencyIndex, num);
			iFocalIdxPrev = ucFocalIdx;
		}
		Module1.prbSetDepth(depth);
		GC.KeepAlive(this);
	}

	public bool SetProbeFrequency(float freq)
	{
		fProbeFrequency = freq;
		bool flag = Module1.prbSetProbeFrequency(freq, ucFocalIdx);
		GC.KeepAlive(this);
		return flag;
	}

	public bool SetProbeFrequencyByIndex(int index)
	{
		Module1.GetProbeDoubler();
		// Skips the native call and returns true when the frequency index, the probe and the
		// doubler state all match the last call.
		if (iFrequencyIndex == index && iLastProbeIndex == iProbeIndex && bCurrentDoubler == Module1.GetProbeDoubler())
		{
			GC.KeepAlive(this);
			return true;
		}
		iLastProbeIndex = iProbeIndex;
		iFrequencyIndex = index;
		bCurrentDoubler = Module1.GetProbeDoubler();
		bool flag = Module1.prbSetProbeFrequencyByIndex(iFrequencyIndex, ucFocalIdx);
		GC.KeepAlive(this);
		return flag;
	}

	public int GetProbeFrequencyIndex()
	{
		return iFrequencyIndex;
	}

	public bool SetProbeDepthAndFrequency(int depth, float freq)
	{
		byte num = (byte)SetFocalDepth(depth);
		ucFocalIdx = num;
		fProbeFrequency = freq;
		bool flag = Module1.prbSetProbeFrequency(freq, num);
		GC.KeepAlive(this);
		return flag;
	}

	public bool SetProbeDepthAndFrequencyByIndex(int depth, int index)
	{
		byte num = (byte)SetFocalDepth(depth);
		ucFocalIdx = num;
		iFrequencyIndex = index;
		bool flag = Module1.prbSetProbeFrequencyByIndex(index, num);
		GC.KeepAlive(this);
		return flag;
	}

	public unsafe float GetProbeFrequency(int index)
	{
		float num = 0f;
		// Out-of-range indexes fall back to 0, and the same index then picks the entry in the
		// returned array.
		if (index < 0 || index > 2)
		{
			index = 0;
		}
		if (Module1.prbGetNumberAttachedProbes() > 0)
		{
			float* singlePtr = Module1.prbGetProbeFrequencies(index);
			num = Module1.prbRoundProbeFrequencyValue(singlePtr[index]);
		}
		GC.KeepAlive(this);
		return num;
	}

	public void SetImageCompoundAngle(int angle)
	{
		iImageCompoundAngle = angle;
	}

	public int GetImageCompoundAngle()
	{
		return iImageCompoundAngle;
	}

	public void SetSteeringAngle(int steering)
	{
		iSteeringAngle = steering;
	}

	public int GetSteeringAngle()
	{
		return iSteeringAngle;
	}

	/// <summary>
	/// Needs iFocalPoints to hold at least two thresholds. With {40, 80}, a depth of 30 gives 0, 60
	/// gives 1 and 100 gives 2. Also sends the depth to the probe.
	/// </summary>
	private unsafe int SetFocalDepth(int depth)
	{
		int* numPointer = iFocalPoints;
		if (depth <= numPointer[0])
		{
			ucFocalIdx = 0;
		}
		else if (depth > numPointer[1])
		{
			ucFocalIdx = 2;
		}
		else
		{
			ucFocalIdx = 1;
		}
		Module1.prbSetDepth(depth);
		GC.KeepAlive(this);
		return ucFocalIdx;
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			ReleaseManagedResources();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
