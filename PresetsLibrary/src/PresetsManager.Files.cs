/*
 * The preset members that take a probe or preset name: listing a probe's presets (which also
 * selects that probe's preset file), applying, adding and deleting a preset, and writing one
 * preset section into the probe's INI file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UtilsLibrary;
using ProbeLibrary;

namespace PresetsLibrary
{
	public partial class PresetsManager
	{
		/// <summary>
		/// Selects the probe (its folder and preset file) and returns the names of the presets in
		/// that file, in file order; an empty list if there is no file. "Application &lt;probe&gt;"
		/// names the probe's application presets.
		/// </summary>
		public List<string> GetAllPresetNames(string probeName)
		{
			this.SetProbeName(probeName);
			presetNamesList = new List<string>();
			using (CIniFile iniFile = new CIniFile())
			{
				if (iniFile.OpenConfigFile(this.sPresetFile, (System.SByte)'r'))
				{
					foreach (string section in iniFile.GetSectionNames())
					{
						presetNamesList.Add(section);
					}
				}
			}
			System.GC.KeepAlive(this);
			return presetNamesList;
		}

		/// <summary>
		/// Loads the preset into the shared block and the filter name (with ReadPresetFile's fallback
		/// values when it is missing). A preset that is not in the probe's file is looked up in the
		/// probe's application presets file, if there is one. Returns false when neither has it.
		/// </summary>
		public unsafe bool GetPresetSettings(string presetName)
		{
			if (this.ReadPresetFile(this.sPresetFile, presetName, Module1.prbParams, ref this.sFilterName))
			{
				return true;
			}
			string applicationProbe = "Application " + this.sProbeName;
			string applicationFile = this.sReferenceDataPath + "\\" + applicationProbe + "\\" + applicationProbe + ".ini";
			using (FileUtilities fileUtilities = new FileUtilities())
			{
				return fileUtilities.FindThisFile(applicationFile)
					&& this.ReadPresetFile(applicationFile, presetName, Module1.prbParams, ref this.sFilterName);
			}
		}

		/// <summary>
		/// Saves the current block and filter name as presetName and adds the name to the list.
		/// </summary>
		public void AddPreset(string presetName)
		{
			this.SavePreset(presetName);
			if (presetNamesList.IndexOf(presetName) == -1)
			{
				presetNamesList.Add(presetName);
			}
		}

		/// <summary>
		/// Removes the preset's section from the probe's file (the other sections are written back
		/// after the file is cleared) and deletes its reference images.
		/// </summary>
		public void DeletePreset(string presetName)
		{
			List<KeyValuePair<string, List<KeyValuePair<string, string>>>> kept = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
			using (CIniFile iniFile = new CIniFile())
			{
				if (!iniFile.OpenConfigFile(this.sPresetFile, (System.SByte)'r'))
				{
					return;
				}
				foreach (string section in iniFile.GetSectionNames())
				{
					if (section == presetName)
					{
						continue;
					}
					List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();
					foreach (string key in iniFile.GetKeyNames(section))
					{
						keys.Add(new KeyValuePair<string, string>(key, iniFile.GetPrflString(section, key, "")));
					}
					kept.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(section, keys));
				}
			}
			this.ClearPresetFile(this.sPresetFile);
			using (CIniFile iniFile = new CIniFile())
			{
				iniFile.OpenConfigFile(this.sPresetFile, (System.SByte)'a');
				foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> section in kept)
				{
					foreach (KeyValuePair<string, string> key in section.Value)
					{
						iniFile.WritePrflString(section.Key, key.Key, key.Value);
					}
				}
			}
			presetNamesList.Remove(presetName);
			File.Delete(this.sPresetFileFolder + presetName + ".bs");
			File.Delete(this.sPresetFileFolder + presetName + ".jpg");
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes one preset section with the keys that ReadPresetFile reads; the file's other
		/// sections are kept.
		/// </summary>
		private void WritePresetFile(string filePath, string section, tagPROBEPARAMS prbSetting, string filtername)
		{
			using (CIniFile iniFile = new CIniFile())
			{
				if (iniFile.OpenConfigFile(filePath, (System.SByte)'a'))
				{
					iniFile.WritePrflInt(section, "Near Gain", prbSetting.Near);
					iniFile.WritePrflInt(section, "Mid Gain", prbSetting.Middle);
					iniFile.WritePrflInt(section, "Far Gain", prbSetting.Far);
					iniFile.WritePrflInt(section, "Contrast", prbSetting.Dynamic);
					iniFile.WritePrflInt(section, "Intensity", prbSetting.Brightness);
					iniFile.WritePrflInt(section, "Depth", prbSetting.Depth0);
					iniFile.WritePrflInt(section, "Frequency", prbSetting.Freq);
					iniFile.WritePrflFloat(section, "Pulse Voltage", prbSetting.Voltage);
					iniFile.WritePrflInt(section, "CFM Gain", prbSetting.CFM);
					iniFile.WritePrflString(section, "Filter Set", filtername);
				}
			}
			System.GC.KeepAlive(this);
		}
	}
}
