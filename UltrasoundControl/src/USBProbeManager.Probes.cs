using System;

/// <summary>
/// The probe manager's start and probe selection: it finds the attached probes through the probe
/// library, selects one (its focal points, depth and frequency) and sets the image up for it.
/// </summary>
internal partial class USBProbeManager
{
	// the start frequency (index 1: the middle of the three) and the gain range (the gain sliders run from 0 to 50)
	private const int DefaultFrequencyIndex = 1;

	private const int MinFieldGain = 0;

	private const int MaxFieldGain = 50;

	public void InitializeProbeVariables()
	{
		iProbeIndex = 0;
		iCurrentNumOfProbes = 0;
		iFrequencyIndex = -1;
		iLastProbeIndex = -1;
		iFocalIdxPrev = -1;
		ucFocalIdx = 0;
		bProbeSelected = false;
		m_bButtonAlreadyPressed = false;
		Module1.prbSetGainsRange(MinFieldGain, MaxFieldGain);
		GC.KeepAlive(this);
	}

	public int InitializeProbes()
	{
		int num = Module1.prbCheckProbesConnected();
		GC.KeepAlive(this);
		return num;
	}

	// quick presence check of the probe device before the probes are opened
	public int InitialCheckForProbeAttached()
	{
		int num = 0;
		if (Module1.prbFindIntersonDevice())
		{
			num = CheckProbeAttached();
		}
		iCurrentNumOfProbes = num;
		Module1.SetProbeConnected(num > 0);
		GC.KeepAlive(this);
		return num;
	}

	public unsafe void SelectProbe(int index)
	{
		if (index < 0 || index >= Module1.prbGetNumberAttachedProbes())
		{
			GC.KeepAlive(this);
			return;
		}
		iProbeIndex = index;
		Module1.prbFindProbe(index);
		// the (re)opened probe runs its own start focus and frequency: send the next ones whatever they are
		iFocalIdxPrev = -1;
		iFrequencyIndex = -1;
		iFocalPoints = Module1.prbGetProbeFocalPoints(index);
		m_iDepth = Module1.prbGetProbeMaxDepth(index);
		SetProbeDepth(m_iDepth);
		SetProbeFrequencyByIndex(DefaultFrequencyIndex);
		bProbeSelected = true;
		Module1.SetProbesInitialized(true);
		Module1.InitializePerProbeSelection();
		GC.KeepAlive(this);
	}

	public void SetGains(tagTGCGAINS gains)
	{
		Module1.prbSetGains(gains.iNearGain, gains.iMidGain, gains.iFarGain);
		GC.KeepAlive(this);
	}

	// width over height of the probe's image at the shown image's depth: a linear array gives its width over
	// the depth, a convex one the sector of its angle around its radius
	public float GetProbeImageAspectRatio()
	{
		USBProbe probe = Module1.GetProbeLibrary();
		float depth = Module1.GetImageDepth();
		float radius = Module1.prbGetArrayProbeRadius();
		float result;
		if (radius > 0f)
		{
			double half = probe.GetArrayProbeAngle() / 2.0;
			result = (float)(2.0 * (radius + depth) * Math.Sin(half) / (radius + depth - radius * Math.Cos(half)));
		}
		else
		{
			result = (float)probe.GetArrayProbeScanWidth() / depth;
		}
		GC.KeepAlive(this);
		return result;
	}

	// colour flow: the pulse repetition frequency of the given index for the current depth and lines
	public unsafe void SelectPRF(int index)
	{
		int* prf = Module1.prbGetPRF();
		Module1.prbUpdateCFMProfile(Module1.prbGetDepth(), prf[index], (uint)Module1.prbGetMaximumVectors());
		Module1.DeleteBuffer(prf);
		GC.KeepAlive(this);
	}
}
