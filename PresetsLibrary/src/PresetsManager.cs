/*
 * Holds per-probe imaging settings in a native parameter block shared through Module1.prbParams
 * and stores them as named sections in that probe's INI file. The constructor allocates the block,
 * and SetProbeName derives the folder and file paths from the reference data path. The Presets
 * properties read and write the block's fields directly. SavePreset writes the block and filter
 * name to the file, ReadPresetFile fills the block from a section or from fixed defaults, and
 * ClearPresetFile empties the file. SetProbeName must run before SavePreset, because saving is
 * skipped while the probe name is empty.
 */
using UtilsLibrary;
using ProbeLibrary;

namespace PresetsLibrary
{
	public partial class PresetsManager : System.IDisposable
	{
		/// <summary>
		/// The block pointer is the static Module1.prbParams, so all instances share one block, and
		/// each new instance points it at a freshly requested 40-byte block. The path and name
		/// strings stay empty until SetProbeName fills them.
		/// </summary>
		public unsafe PresetsManager(string referencedatapath)
		{
		    sReferenceDataPath = referencedatapath;
			this.sPresetFileFolder="";
			this.sProbeName="";
			this.sPresetFile="";
			this.sFilterName="";
			presetNamesList = new System.Collections.Generic.List<string>();
			this.probeAllFilterSets = new System.Collections.Generic.List<string>();
			Module1.prbParams = (tagPROBEPARAMS*)Module1.@new(40u);

			System.GC.KeepAlive(this);
			return;
		}

		public string GetPresetFileFolder()
		{
			return sPresetFileFolder;
		}

		/// <summary>
		/// Does nothing while the probe name is empty. If the INI file is not found, its folder is
		/// made first so the write has somewhere to go. The whole current block is then passed to
		/// WritePresetFile under presetName.
		/// </summary>
		public unsafe void SavePreset(string presetName)
		{
			if (this.sProbeName.Length > 0) 
			{
				using (UtilsLibrary.FileUtilities fileUtilities = new UtilsLibrary.FileUtilities())
				{
					if (!fileUtilities.FindThisFile(sPresetFile))
					{
						fileUtilities.MakeFolder(sPresetFileFolder);
					}

					this.WritePresetFile(this.sPresetFile, presetName, *Module1.prbParams, this.sFilterName); 
				}
			}

			return;
		}
        public unsafe int PresetsProbeFrequencyIndex
        {
            get { return Module1.prbParams->Freq; }
            set { (Module1.prbParams)->Freq = value; }
        }
        public unsafe int PresetsProbeDepth
        {
            get { return Module1.prbParams->Depth0; }
            set { (Module1.prbParams)->Depth0 = value; }
        }
        public unsafe int PresetsProbeNearGain
        {
            get { return (Module1.prbParams)->Near; }
            set { (Module1.prbParams)->Near = value; }
        }
        public unsafe int PresetsProbeMidGain
        {
            get { return (Module1.prbParams)->Middle; }
            set { (Module1.prbParams)->Middle = value; }
        }
        public unsafe int PresetsProbeFarGain
        {
            get { return (Module1.prbParams)->Far; }
            set { (Module1.prbParams)->Far = value; }
        }
        public unsafe int PresetsProbeIntensity
        {
            get { return (Module1.prbParams)->Brightness; }
            set { (Module1.prbParams)->Brightness = value; }
        }
        public unsafe int PresetsProbeContrast
        {
            get { return (Module1.prbParams)->Dynamic; }
            set { (Module1.prbParams)->Dynamic = value; }
        }      
        /// <summary>
        /// Voltage is stored as a float but exposed as a byte, so the cast drops the fraction: 5.7
        /// reads back as 5.
        /// </summary>
        public unsafe System.Byte PresetsProbeVoltage
        {
            get { return unchecked((System.Byte)((float)(Module1.prbParams)->Voltage)); }
            set { (Module1.prbParams)->Voltage = value; }
        }
        public string PresetsFilterName
        {
	        get { return this.sFilterName; }
	        set { this.sFilterName = value; }
        }
	    
		private void SetReferenceDataFolder(string fileName)
		{
			this.sReferenceDataPath = fileName;
		}

		/// <summary>
		/// With reference path "Ref" and probe "P1", the folder becomes "Ref\P1\" and the file
		/// "Ref\P1\P1.ini".
		/// </summary>
		private void SetProbeName(string probeName)
		{
			sProbeName = probeName;
			string sFolderNameDelimiter = "\\";
			string presetFileFolder = sReferenceDataPath + sFolderNameDelimiter + probeName + sFolderNameDelimiter;
			this.sPresetFileFolder = presetFileFolder;
			this.sPresetFile = presetFileFolder + probeName + ".ini";
			System.GC.KeepAlive(this);
			return;
		}

		private string GetPresetFilePath()
		{
			return this.sPresetFile;
		}

		/// <summary>
		/// Returns true only when the file opens and already contains the section. If the section
		/// is absent, the fields are still read, using the fallback value passed with each key. If
		/// the file cannot be opened, fixed defaults are set instead, the filter name becomes "2",
		/// and the result is false.
		/// </summary>
		private unsafe bool ReadPresetFile(string filePath, string section, tagPROBEPARAMS* prbSetting, ref string filtername)
		{
			using (CIniFile iniFile = new CIniFile())
			{
				bool presetExists = false;
				if (iniFile.OpenConfigFile(filePath,(System.SByte)'r'))
				{
					presetExists = presetExists || iniFile.SectionExists(section);

					prbSetting->Near=iniFile.GetPrflInt(section, "Near Gain", 0);
					prbSetting->Middle=iniFile.GetPrflInt(section, "Mid Gain", 25);
					prbSetting->Far=iniFile.GetPrflInt(section, "Far Gain", 50);
					prbSetting->Dynamic=iniFile.GetPrflInt(section, "Contrast", 256);
					prbSetting->Brightness=iniFile.GetPrflInt(section, "Intensity", 50);
					prbSetting->Depth0=iniFile.GetPrflInt(section, "Depth", 50);
					prbSetting->Freq=iniFile.GetPrflInt(section, "Frequency", 1);
					prbSetting->Voltage = (float)iniFile.GetPrflFloat(section, "Pulse Voltage", 5);
					prbSetting->CFM=(sbyte)iniFile.GetPrflInt(section, "CFM Gain", 5);
					prbSetting->Depth0=iniFile.GetPrflInt(section, "Depth", 5);	
					filtername = iniFile.GetPrflString(section, "Filter Set", "2");
				}
				else
				{
					prbSetting->Near=0;
					prbSetting->Middle=25;
					prbSetting->Far=50;
					prbSetting->Dynamic=256;
					prbSetting->Brightness=128;
					prbSetting->Depth0=5;
					prbSetting->Freq=1;
					prbSetting->Voltage = 5;
					filtername = "2";
				}
				System.GC.KeepAlive(this);
				return presetExists;
			}
		}

		/// <summary>
		/// Opening in 'w' mode and disposing at once is the whole clear step; nothing is written
		/// back.
		/// </summary>
		private void ClearPresetFile(string filePath)
		{
			using (CIniFile iniFile = new CIniFile())
			{
				iniFile.OpenConfigFile(filePath,(System.SByte)'w');
			}
			System.GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Nothing is released here; it follows the standard dispose pattern so derived classes can
		/// add cleanup.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			return;
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);

			System.GC.KeepAlive(this);
			return;
		}

		private string sReferenceDataPath;
		private string sPresetFileFolder;
		private string sProbeName;
		private string sPresetFile;
		private string sFilterName;
		System.Collections.Generic.List<string> presetNamesList;
		System.Collections.Generic.List<string> probeAllFilterSets;


	}
}
