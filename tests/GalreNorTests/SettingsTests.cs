/*
 * Tests the DataPersistance settings classes against the shipped files in the per-user
 * LocalApplicationData folder. ConfigFiles gives the folder layout, and UserSettingsFile writes
 * preferences that a new object reads back. DefaultConfigFile holds the defaults of each probe,
 * AcuImageFilter lists, reads and writes numbered filter parameter sets, and AboutFile and
 * GeneralSettingsFile expose product and package details. Each round trip reads with a new object,
 * so the values must come from the file, not from memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DataPersistance;
using Xunit;

// The special folder (LocalApplicationData = $XDG_DATA_HOME under Mono) is a fresh folder per test run.
public class SettingsTests
{
    /// <summary>
    /// All expected paths are built from this base with backslashes.
    /// </summary>
    static readonly string Special = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

    [Fact]
    public void FoldersAreResolvedUnderTheSpecialFolderWithTheShippedFiles()
    {
        new ConfigFiles().Dispose();
        var files = new ConfigFiles();   // a second object: the static settings folder is not prefixed twice
        Assert.Equal(Special + @"\GalreNor\Settings\", files.DefaultDataSettingsFolder);
        Assert.Equal(Special + @"\GalreNor", files.DefaultDataFolderPath);
        Assert.Equal(Special + @"\GalreNor\Reference", files.DefaultReferenceDataFolder);
        Assert.Equal(Special + @"\GalreNor\Images", files.ImagesGenericFolder);
        Assert.Equal(Special + @"\GalreNor\Patients", files.DefaultPatientsDataFolder);
        Assert.False(string.IsNullOrEmpty(files.GetDataPeristanceLibVersion()));
        Assert.True(File.Exists(files.DefaultDataSettingsFolder + "filter.ini"));
        Assert.True(Directory.Exists(files.ImagesGenericFolder));
        Assert.True(File.Exists(files.DefaultDataFolderPath + @"\Manuals\GalreNor User Manual.pdf"));   // View Help opens it
    }

    [Fact]
    public void PreferenceChangedIsWrittenAndReadBackByANewObject()
    {
        var settings = new UserSettingsFile();
        settings.ReadUserSettingsIniFile();
        Assert.Equal("2", settings.UserPrefImageFilter);   // shipped value
        // The shipped file leaves the patient data folder empty, so it is set here to the default
        // patients folder.
        Assert.Equal("", settings.UserPrefPatientDataFolder);
        settings.UserPrefPatientDataFolder = new ConfigFiles().DefaultPatientsDataFolder;
        settings.UserPrefVolumeFactor = 0.6f;
        settings.UserPrefSP_L01Preset = "Liver";
        settings.UserPrefFacility = new ArrayList { "North", "", "South" };
        settings.UserPrefFacilityIdx = 2;
        settings.WriteUserSettingsIniFile();

        var back = new UserSettingsFile();
        back.ReadUserSettingsIniFile();
        Assert.Equal(Special + @"\GalreNor\Patients", back.UserPrefPatientDataFolder);
        Assert.Equal(0.6f, back.UserPrefVolumeFactor);
        Assert.Equal("Liver", back.UserPrefSP_L01Preset);
        Assert.Equal("2", back.UserPrefImageFilter);       // untouched values survive the full rewrite
        // The shipped patient-sorting preference, true, is still set after the rewrite.
        Assert.True(back.UserPrefSortPatients);
        // the empty entry is skipped on writing, yet the others keep their numbers
        Assert.Equal(new ArrayList { "North", "", "South" }, back.UserPrefFacility);
        // Index 2 still finds South only because the entries keep their numbers.
        Assert.Equal("South", back.UserPrefFacility[back.UserPrefFacilityIdx]);
    }

    [Fact]
    public void ProbeDefaultsAreReadAndAMissingProbeIsReportedFalse()
    {
        var defaults = new DefaultConfigFile();
        Assert.True(defaults.ReadDefaultIniFile("GP-C01"));
        // GP-C01 defaults: depth 120, maximum depth 240, mid gain 10 and voltage 5.
        Assert.Equal(120, defaults.DefaultProbeDepth);
        Assert.Equal(240, defaults.DefaultProbeMaxDepth);
        Assert.Equal(10, defaults.DefaultProbeMidGain);
        Assert.Equal(5, defaults.DefaultProbeVoltage);
        Assert.True(defaults.DefaultProbeReferenceLeft);
        Assert.True(new DefaultConfigFile().ReadDefaultIniFile("SP-L01"));
        Assert.True(new DefaultConfigFile().ReadDefaultIniFile("SP-C01"));
        // An unknown probe name returns false instead of throwing.
        Assert.False(new DefaultConfigFile().ReadDefaultIniFile("XX-000"));
    }

    [Fact]
    public void FilterSetsAreListedWrittenAndReadBack()
    {
        string folder = new ConfigFiles().DefaultDataSettingsFolder;
        var filters = new AcuImageFilter(folder);
        // The shipped filters are revision 1.3 and hold the sets "1", "2" and "3".
        Assert.Equal("1.3", filters.GetFilterRevision());
        Assert.Equal(new List<string> { "1", "2", "3" }, filters.GetAllFilterNames());
        List<float> p = filters.ReadAcuFilterParamsFile("2");
        Assert.Equal(51, p.Count);                           // indexed by parameter number
        // FilterParams holds the set read last. Parameter 4 of set "2" is 1515.
        Assert.Equal(1515f, filters.FilterParams[4]);
        // An unknown set name gives an empty list.
        Assert.Empty(filters.ReadAcuFilterParamsFile("Nothing"));

        // Changes parameter 16, puts the list back in FilterParams, and writes it as a new set
        // named "Mine".
        p[16] = 1.25f;
        filters.FilterParams = p;
        Assert.True(filters.WriteAcuFilterParamsFile("Mine"));

        var back = new AcuImageFilter(folder);
        Assert.Contains("Mine", back.GetAllFilterNames());
        Assert.Equal("1.3", back.GetFilterRevision());
        back.ReadAcuFilterParamsFile("Mine");
        // The changed parameter and the unchanged parameter 4 both read back from "Mine".
        Assert.Equal(1.25f, back.FilterParams[16]);
        Assert.Equal(1515f, back.FilterParams[4]);
        Assert.Equal(2222f, back.ReadAcuFilterParamsFile("2")[15]);   // other sets kept
    }

    [Fact]
    public void AboutInformationIsRead()
    {
        var about = new AboutFile();
        // Both the product name and the company name read as GalreNor.
        Assert.Equal("GalreNor", about.ProductName);
        Assert.Equal("GalreNor", about.CompanyName);
        Assert.False(string.IsNullOrEmpty(about.CompanyPhoneNr));
        Assert.False(string.IsNullOrEmpty(about.AppExtensionVer));
    }

    [Fact]
    public void PackageTypeAndLanguageAreRead()
    {
        var general = new GeneralSettingsFile();
        // The shipped package is an EXE with English as its language.
        Assert.Equal("EXE", general.PackageType);
        Assert.Equal("English", general.PackageLanguage);
    }
}
