/*
 * Checks the exchange ini file read and written by CustomerMIDEREN. Values a host writes must be
 * read, values set and written must be kept, and a later write from a fresh object must not erase
 * them. The class sits in the simulated-probe collection, which xUnit runs one test at a time, so
 * writes to the same file do not overlap.
 */
using System;
using System.IO;
using CustomizationLibrary;
using UtilsLibrary;
using Xunit;

[Collection("SimulatedProbe")]
public class CustomerTests
{
    static readonly string Folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\MIDEREN";

    // What the host program puts into the exchange file before starting this program.
    static void HostWrites(string mode, string session)
    {
        // The host's ini is opened with 'w', and both keys are written into one section. The using
        // block disposes it before the object under test reads the file.
        Directory.CreateDirectory(Folder);
        using (var ini = new CIniFile())
        {
            ini.OpenConfigFile(Folder + @"\MIDEREN.ini", (sbyte)'w');
            ini.WritePrflString("MIDEREN", "Operation Mode", mode);
            ini.WritePrflString("MIDEREN", "Session Folder", session);
        }
    }

    [Fact]
    public void ValuesAreWrittenAndReadBackAndClosingKeepsThem()
    {
        HostWrites("Review", @"C:\Sessions\42");
        using (var m = new CustomerMIDEREN())
        {
            Assert.Equal("Review", m.MIDERENOperationMode);
            Assert.Equal(@"C:\Sessions\42", m.MIDERENSessionFolderPath);
            m.MIDERENCurrentFileName = "Image1.jpg";
            m.MIDERENDistance1 = 31;
            m.MIDERENDistance2 = 42;
            m.MIDERENDistance3 = 0;
            m.MIDERENVolume = 250;
            m.WriteMIDERENConfigFile();
        }

        // at program close a fresh object with nothing set writes the file
        using (var closing = new CustomerMIDEREN())
        {
            // A fresh object that sets nothing must still leave every earlier value in the file,
            // as the read-back below requires.
            closing.WriteMIDERENConfigFile();
        }

        var back = new CustomerMIDEREN();
        Assert.Equal("Review", back.MIDERENOperationMode);
        Assert.Equal(@"C:\Sessions\42", back.MIDERENSessionFolderPath);
        Assert.Equal("Image1.jpg", back.MIDERENCurrentFileName);
        Assert.Equal(31, back.MIDERENDistance1);
        Assert.Equal(42, back.MIDERENDistance2);
        Assert.Equal(0, back.MIDERENDistance3);
        Assert.Equal(250, back.MIDERENVolume);
    }
}
