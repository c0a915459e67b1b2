/*
 * Tests PresetsManager, which keeps named presets for each probe in a probe-named folder and ini
 * file under a reference folder. In each test, the preset names for a probe are listed first,
 * before presets are added, saved or applied. The tests then confirm that new managers reading the
 * same folder see the saved presets, load their values into the Presets* properties, and see
 * overwrites and deletions. Application presets are listed under "Application " plus the probe
 * name, separately from the user presets. The last test checks the shipped "Standard" application
 * preset of each probe against that probe's defaults from DefaultConfigFile.
 */
using System;
using System.IO;
using DataPersistance;
using PresetsLibrary;
using Xunit;

public class PresetsTests
{
    /// <summary>
    /// Fills every preset setter the tests use. Near gain, depth and filter name change per call
    /// and the rest stay fixed, so presets can be told apart.
    /// </summary>
    static void Set(PresetsManager pm, int near, int depth, string filter)
    {
        pm.PresetsProbeNearGain = near;
        pm.PresetsProbeMidGain = 20;
        pm.PresetsProbeFarGain = 30;
        pm.PresetsProbeContrast = 200;
        pm.PresetsProbeIntensity = 60;
        pm.PresetsProbeDepth = depth;
        pm.PresetsProbeFrequencyIndex = 2;
        pm.PresetsProbeVoltage = 7;
        pm.PresetsFilterName = filter;
    }

    [Fact]
    public void PresetIsSavedListedAppliedLinkedAndDeleted()
    {
        string refFolder = PatientTests.NewFolder();
        var pm = new PresetsManager(refFolder);
        Assert.Empty(pm.GetAllPresetNames("SP-L01"));
        Set(pm, 5, 80, "3");
        pm.AddPreset("Liver");
        Set(pm, 9, 120, "4");
        pm.AddPreset("Kidney");
        Assert.True(File.Exists(Path.Combine(refFolder, "SP-L01", "SP-L01.ini")));
        // CFM Gain has no setter among those used here, and is still written out with the value 0.
        Assert.Contains("CFM Gain=0", File.ReadAllLines(Path.Combine(refFolder, "SP-L01", "SP-L01.ini")));   // no setter fills it

        var screen = new PresetsManager(refFolder);
        // Names come back in the order they were added, not sorted.
        Assert.Equal(new[] { "Liver", "Kidney" }, screen.GetAllPresetNames("SP-L01"));
        Assert.True(screen.GetPresetSettings("Liver"));
        Assert.Equal(5, screen.PresetsProbeNearGain);
        Assert.Equal(80, screen.PresetsProbeDepth);
        Assert.Equal(200, screen.PresetsProbeContrast);
        Assert.Equal(7, screen.PresetsProbeVoltage);
        Assert.Equal("3", screen.PresetsFilterName);

        screen.PresetsFilterName = "6";
        // Saving under an existing name overwrites that preset, and Kidney is deleted. A third
        // manager checks both from the file.
        screen.SavePreset("Liver");
        screen.DeletePreset("Kidney");

        var again = new PresetsManager(refFolder);
        Assert.Equal(new[] { "Liver" }, again.GetAllPresetNames("SP-L01"));
        Assert.True(again.GetPresetSettings("Liver"));
        Assert.Equal("6", again.PresetsFilterName);
        Assert.Equal(80, again.PresetsProbeDepth);
    }

    [Fact]
    public void ApplicationPresetIsAppliedAfterListingTheUserPresets()
    {
        string refFolder = PatientTests.NewFolder();
        var pm = new PresetsManager(refFolder);
        pm.GetAllPresetNames("Application GP-C01");
        Set(pm, 11, 150, "2");
        pm.AddPreset("Bladder");

        var screen = new PresetsManager(refFolder);
        Assert.Equal(new[] { "Bladder" }, screen.GetAllPresetNames("Application GP-C01"));
        // A preset added under "Application GP-C01" is not listed under the plain probe name.
        Assert.Empty(screen.GetAllPresetNames("GP-C01"));
        Assert.True(screen.GetPresetSettings("Bladder"));
        Assert.Equal(150, screen.PresetsProbeDepth);
    }

    [Fact]
    public void MissingPresetReturnsFalseWithFallbackValues()
    {
        string refFolder = PatientTests.NewFolder();
        var pm = new PresetsManager(refFolder);
        pm.GetAllPresetNames("SP-C01");
        // A missing preset returns false and loads fallback values. With no presets yet for the
        // probe, intensity is 128 and the filter is "2".
        Assert.False(pm.GetPresetSettings("Liver"));
        Assert.Equal(128, pm.PresetsProbeIntensity);
        Assert.Equal("2", pm.PresetsFilterName);

        Set(pm, 5, 80, "3");
        pm.SavePreset("Liver");
        // Once the probe has a saved preset, a missing name gives different fallbacks: intensity
        // 50, depth 5 and contrast 256.
        Assert.False(pm.GetPresetSettings("Nothing"));
        Assert.Equal(50, pm.PresetsProbeIntensity);
        Assert.Equal(5, pm.PresetsProbeDepth);
        Assert.Equal(256, pm.PresetsProbeContrast);
    }

    [Fact]
    public void ShippedApplicationPresetIsEachProbesDefaultsWithItsReferenceImage()
    {
        // Uses the real per-user reference folder, not a temporary one.
        string refFolder = new ConfigFiles().DefaultReferenceDataFolder;   // put there on first use
        foreach (string probe in new[] { "SP-L01", "GP-C01", "SP-C01" })
        {
            var defaults = new DefaultConfigFile();
            Assert.True(defaults.ReadDefaultIniFile(probe));
            var pm = new PresetsManager(refFolder);
            Assert.Equal(new[] { "Standard" }, pm.GetAllPresetNames("Application " + probe));
            Assert.True(pm.GetPresetSettings("Standard"));
            Assert.Equal(defaults.DefaultProbeDepth, pm.PresetsProbeDepth);
            Assert.Equal(defaults.DefaultProbeFarGain, pm.PresetsProbeFarGain);
            Assert.Equal(defaults.DefaultProbeFrequencyIndex, pm.PresetsProbeFrequencyIndex);
            // GetPresetFileFolder is joined directly with the file name, so it ends with a
            // separator. Each Standard preset has a Standard.bs file beside it.
            Assert.True(File.Exists(pm.GetPresetFileFolder() + "Standard.bs"));
        }
    }
}
