/*
 * Probe image enhancement ("AcuImage" filtering) behind the ProbeImageEnhancement handle of Module1.ImageEnhancement.
 * It keeps the filter type of each probe, the filter set in use (its name and its parameters P1..P50,
 * read from the filter.ini that DataPersistance.AcuImageFilter keeps, or the built-in default sets) and
 * filters the raw image buffer (vectors x samples, vector-major) in place:
 *   speckle reduction (3x3 median, when the SR filter is on),
 *   uniformity P6 (lateral) and P7 (axial): blend towards the 3-point mean, weight (s - 5) / 100,
 *   edge enhancement P4 (lateral) and P5 (axial): add (s - 10) / 10 times the detail,
 * where s is the slider value the filter manager stores in a parameter (P = 101 * s).
 */
using System;
using System.Collections.Generic;
using DataPersistance;

internal unsafe class ImageEnhancement
{
    /// 
    ///  One filter set: index 0 = filter version, P1..P50 at 1..50 (as AcuImageFilter writes them)
    /// 
    private const int ACU_PARAMS = 51;
    private const float ACU_FILTER_VERSION = 1.3f;

    private Dictionary<int, tagIMAGEFILTERTYPE> ProbeFilterTypes = new Dictionary<int, tagIMAGEFILTERTYPE>();
    private float[] fAcuParams = new float[ACU_PARAMS];
    private string sAcuFilterIniFolderName = "";
    private string sAcuFilterSetName = "0";
    private int iAcuFilterVersion;
    private bool bImageFilterEnabled;
    private bool bSpeckleReductionFilter;
    private bool bSettingParamsOnTheFly;
    private bool bAcuImageInitialized;

    public ImageEnhancement()
    {
        ResetImageEnhancement();
    }

    public void ResetImageEnhancement()
    {
        bImageFilterEnabled = false;
        bSpeckleReductionFilter = false;
        bSettingParamsOnTheFly = false;
        sAcuFilterSetName = "0";
        LoadParameters(DefaultFilterSet(sAcuFilterSetName));
    }

    public void InitializeProbeImageEnhancement(int probesnumber)
    {
        ProbeFilterTypes.Clear();
        for (int i = 0; i < probesnumber; i++)
        {
            ProbeFilterTypes[i] = tagIMAGEFILTERTYPE.FILTER_ENH_IMAG;
        }
    }

    // every probe supports the enhanced imaging filter unless set otherwise
    public tagIMAGEFILTERTYPE GetImageFilterType(int index)
    {
        tagIMAGEFILTERTYPE type;
        if (ProbeFilterTypes.TryGetValue(index, out type))
            return type;
        return tagIMAGEFILTERTYPE.FILTER_ENH_IMAG;
    }

    public void SetImageFilterType(int index, tagIMAGEFILTERTYPE filtertype)
    {
        ProbeFilterTypes[index] = filtertype;
    }

    public void InitializeAcuImageFilter()
    {
        SelectAcuImageFilterSet(sAcuFilterSetName);
        bAcuImageInitialized = true;
    }

    public void SetAccuImageFilterIniFolderName(string name)
    {
        sAcuFilterIniFolderName = name;
    }

    public string GetAccuImageFilterIniFileName()
    {
        return sAcuFilterIniFolderName + "filter.ini";
    }

    public void SetImageFilterEnabled(bool set)
    {
        bImageFilterEnabled = set;
    }

    public bool GetImageFilterEnabled()
    {
        return bImageFilterEnabled;
    }

    /// 
    ///  Filters the raw image buffer in place; returns 1 when the buffer was filtered
    /// 
    public int AcuImagesImageProcessing(byte* data)
    {
        if (!bImageFilterEnabled || data == null)
            return 0;

        int vectors = Module1.GetVectorsPerImage();
        int samples = Module1.GetSamplesPerVector();
        int size = vectors * samples;
        if (size <= 0)
            return 0;

        float[] img = new float[size];
        for (int i = 0; i < size; i++)
            img[i] = data[i];

        if (bSpeckleReductionFilter)
            img = MedianFilter(img, vectors, samples);

        // uniformity: lateral (P6) then axial (P7)
        img = Blend(img, vectors, samples, true, UniformityWeight(fAcuParams[6]));
        img = Blend(img, vectors, samples, false, UniformityWeight(fAcuParams[7]));

        // edge enhancement: lateral (P4) and axial (P5) detail
        float gainLateral = EdgeGain(fAcuParams[4]);
        float gainAxial = EdgeGain(fAcuParams[5]);
        // a gain of 0 adds no detail, so its mean is not needed
        float[] meanLateral = gainLateral != 0f ? MeanFilter(img, vectors, samples, true) : img;
        float[] meanAxial = gainAxial != 0f ? MeanFilter(img, vectors, samples, false) : img;

        for (int i = 0; i < size; i++)
        {
            float v = img[i] + gainLateral * (img[i] - meanLateral[i]) + gainAxial * (img[i] - meanAxial[i]);
            data[i] = (byte)(v < 0f ? 0 : (v > 255f ? 255 : (int)(v + 0.5f)));
        }
        return 1;
    }

    /// 
    ///  The default parameters of a filter set name (empty for an unknown name)
    /// 
    public List<float> GetAccuFilterParams(string filtername)
    {
        return DefaultFilterSet(filtername);
    }

    public void SetAcuFilterParameters(int ver, float* paras)
    {
        iAcuFilterVersion = ver;
        for (int i = 0; i < ACU_PARAMS; i++)
            fAcuParams[i] = paras[i];
    }

    public void CloseAcuImage()
    {
        bAcuImageInitialized = false;
    }

    public bool GetSettingParamsOnTheFly()
    {
        return bSettingParamsOnTheFly;
    }

    public void SetAcuParamsOnTheFly(int ver, float* paras)
    {
        bSettingParamsOnTheFly = true;
        SetAcuFilterParameters(ver, paras);
        bSettingParamsOnTheFly = false;
    }

    /// 
    ///  Applies a filter set given by its parameter values (the filter manager's sliders)
    /// 
    public void ApplyAcuImageFilterSet(List<float> @params)
    {
        if (@params == null || @params.Count < ACU_PARAMS)
            return;
        bSettingParamsOnTheFly = true;
        LoadParameters(@params);
        bSettingParamsOnTheFly = false;
    }

    /// 
    ///  Selects a filter set by name: its parameters from filter.ini, else the default set of that name
    /// 
    public void SelectAcuImageFilterSet(string filtername)
    {
        List<float> parameters = null;
        if (!string.IsNullOrEmpty(sAcuFilterIniFolderName) && System.IO.File.Exists(GetAccuImageFilterIniFileName()))
        {
            using (AcuImageFilter filterFile = new AcuImageFilter(sAcuFilterIniFolderName))
            {
                parameters = filterFile.ReadAcuFilterParamsFile(filtername);
            }
        }
        if (parameters == null || parameters.Count < ACU_PARAMS)
        {
            parameters = GetAccuFilterParams(filtername);
        }
        sAcuFilterSetName = filtername;
        if (parameters.Count >= ACU_PARAMS)
        {
            LoadParameters(parameters);
        }
    }

    public List<string> GetFilterDefaultNames()
    {
        return new List<string> { "0", "1", "2", "3", "4", "5" };
    }

    public string GetAcuFilterSetName()
    {
        return sAcuFilterSetName;
    }

    public void SetSpeckleReductionFilter(bool SRfilter)
    {
        bSpeckleReductionFilter = SRfilter;
    }

    void LoadParameters(IList<float> parameters)
    {
        float* paras = stackalloc float[ACU_PARAMS];
        for (int i = 0; i < ACU_PARAMS; i++)
            paras[i] = parameters[i];
        SetAcuFilterParameters((int)(parameters[0] * 10f + 0.5f), paras);
    }

    /// 
    ///  Built-in filter sets: "0" no filtering, "2" soft tissue (uniformity), "4" edge enhancement
    /// 
    static List<float> DefaultFilterSet(string filtername)
    {
        int edge, uniformity;
        switch (filtername)
        {
            case "0": edge = 10; uniformity = 5; break;
            case "1": edge = 10; uniformity = 20; break;
            case "2": edge = 10; uniformity = 50; break;
            case "3": edge = 15; uniformity = 30; break;
            case "4": edge = 20; uniformity = 15; break;
            case "5": edge = 30; uniformity = 20; break;
            default: return new List<float>();
        }
        List<float> set = new List<float>(new float[ACU_PARAMS]);
        set[0] = ACU_FILTER_VERSION;
        set[4] = set[5] = 101 * edge;
        set[6] = set[7] = 101 * uniformity;
        set[13] = 0f;
        set[15] = 2211f;
        set[16] = 1.0f;
        set[19] = 0f;
        return set;
    }

    // slider value stored in a parameter as 101 * s (the filter manager's encoding)
    static int SliderValue(float parameter)
    {
        return 10 + ((int)parameter - 1010) % 100;
    }

    static float UniformityWeight(float parameter)
    {
        float w = (SliderValue(parameter) - 5) / 100f;
        return w < 0f ? 0f : (w > 1f ? 1f : w);
    }

    static float EdgeGain(float parameter)
    {
        return (SliderValue(parameter) - 10) / 10f;
    }

    static float[] Blend(float[] img, int vectors, int samples, bool lateral, float weight)
    {
        if (weight <= 0f)
            return img;
        float[] smooth = MeanFilter(img, vectors, samples, lateral);
        for (int i = 0; i < img.Length; i++)
            img[i] = (1f - weight) * img[i] + weight * smooth[i];
        return img;
    }

    static float[] MeanFilter(float[] img, int vectors, int samples, bool lateral)
    {
        float[] mean = new float[img.Length];
        for (int v = 0; v < vectors; v++)
        {
            for (int s = 0; s < samples; s++)
            {
                int i = v * samples + s;
                int prev, next;
                if (lateral)
                {
                    prev = (v > 0 ? v - 1 : v) * samples + s;
                    next = (v < vectors - 1 ? v + 1 : v) * samples + s;
                }
                else
                {
                    prev = v * samples + (s > 0 ? s - 1 : s);
                    next = v * samples + (s < samples - 1 ? s + 1 : s);
                }
                mean[i] = (img[prev] + img[i] + img[next]) / 3f;
            }
        }
        return mean;
    }

    static float[] MedianFilter(float[] img, int vectors, int samples)
    {
        float[] result = new float[img.Length];
        float[] window = new float[9];
        for (int v = 0; v < vectors; v++)
        {
            for (int s = 0; s < samples; s++)
            {
                int n = 0;
                for (int dv = -1; dv <= 1; dv++)
                {
                    int vv = Math.Min(Math.Max(v + dv, 0), vectors - 1);
                    for (int ds = -1; ds <= 1; ds++)
                    {
                        int ss = Math.Min(Math.Max(s + ds, 0), samples - 1);
                        window[n++] = img[vv * samples + ss];
                    }
                }
                Array.Sort(window);
                result[v * samples + s] = window[4];
            }
        }
        return result;
    }
}
