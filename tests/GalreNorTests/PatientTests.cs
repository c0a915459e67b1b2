/*
 * Tests how ReportManager stores patients and builds exam folders, with a fresh temporary folder
 * for each test. One ReportManager adds patients, and separate ReportManager objects pointed at
 * the same folder reread what was saved. This shows that the stored registry comes back sorted by
 * last name, that overwrite and remove reach the file, and that a malformed registry line is
 * reported as -2. The last test creates the patient and exam folders, copies an image in, and
 * checks the HTML report and PatientData.ini that are written there.
 */
using System;
using System.IO;
using PatientDatabase;
using Xunit;

public class PatientTests
{
    /// <summary>
    /// Gives each test its own folder named with a GUID in "N" format (32 hex digits, no hyphens),
    /// so tests never see each other's files. PresetsTests reuses it. Nothing deletes these folders
    /// afterwards.
    /// </summary>
    internal static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "patients-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Sets every patient field before SaveNewPatient. Only the names and ID change, so the tests
    /// can tell patients apart by them.
    /// </summary>
    static void Add(ReportManager rm, string last, string first, string id)
    {
        rm.PatientLastName = last;
        rm.PatientFirstName = first;
        rm.PatientID = id;
        rm.PatientBirthDate = "01/02/1970";
        rm.PatientSex = "F";
        rm.PatientClinician = "Dr Who";
        rm.PatientFacility = "Clinic";
        rm.PatientNote = "";
        rm.SaveNewPatient();
    }

    [Fact]
    public void RegistryKeepsPatientsSortedAndSurvivesOverwriteAndRemove()
    {
        string folder = NewFolder();
        var rm = new ReportManager();
        rm.SetPatientDataFolder(folder);
        // A folder with no saved patients reads as -1, not as 0.
        Assert.Equal(-1, rm.ReadAllPatientsData(true));
        Add(rm, "Smith", "Ann", "3");
        Add(rm, "Brown", "Bob", "1");
        Add(rm, "Jones", "Cid", "2");
        // The object that added the patients still lists them in the order they were added.
        // Sorting only shows once another object rereads the file.
        Assert.Equal(new object[] { "Smith", "Brown", "Jones" }, rm.GetPatientsLastName().ToArray());

        var screen = new ReportManager();
        screen.SetPatientDataFolder(folder);
        Assert.Equal(3, screen.ReadAllPatientsData(true));
        Assert.Equal(new object[] { "Brown", "Jones", "Smith" }, screen.GetPatientsLastName().ToArray());
        // IDs follow the sorted names: Brown is 1, Jones is 2 and Smith is 3.
        Assert.Equal(new object[] { "1", "2", "3" }, screen.GetPatientsID().ToArray());

        // Index 1 of the sorted list is Jones, so the selected first name is Cid.
        screen.SetExamPatientIndex(1);
        Assert.Equal("Cid", screen.PatientFirstName);
        screen.PatientNote = "follow up, in May";
        screen.OverwriteThisPatient(false);
        screen.SetExamPatientIndex(0);
        // Removing the selected patient, Brown, also clears the selection to -1.
        screen.RemoveThisPatient();
        Assert.Equal(-1, screen.GetExamPatientIndex());

        var reread = new ReportManager();
        reread.SetPatientDataFolder(folder);
        Assert.Equal(2, reread.ReadAllPatientsData(false));
        Assert.Equal(new object[] { "Jones", "Smith" }, reread.GetPatientsLastName().ToArray());
        // Brown is gone, so index 0 is now Jones, the patient whose note was overwritten.
        reread.SetExamPatientIndex(0);
        Assert.Equal("follow up, in May", reread.PatientNote);
        Assert.Equal("Dr Who", reread.PatientClinician);
        // Selecting -1 clears the patient fields to empty strings.
        reread.SetExamPatientIndex(-1);
        Assert.Equal("", reread.PatientLastName);
    }

    [Fact]
    public void DamagedRegistryFileIsReportedAsMinusTwo()
    {
        string folder = NewFolder();
        // The second line has six fields where the first has eight. Reading returns -2 but keeps
        // Brown, who was read before the bad line.
        File.WriteAllText(Path.Combine(folder, "Patients.txt"),
            "Brown,Bob,1,01/02/1970,M,Dr,Clinic,\r\nJones,Cid,2,01/02/1970,F,Dr\r\n");
        var rm = new ReportManager();
        rm.SetPatientDataFolder(folder);
        Assert.Equal(-2, rm.ReadAllPatientsData(true));
        Assert.Equal(new object[] { "Brown" }, rm.GetPatientsLastName().ToArray());
    }

    [Fact]
    public void ExamFolderGetsImagesPatientDataAndReport()
    {
        string folder = NewFolder();
        string images = NewFolder();
        File.WriteAllText(Path.Combine(images, "Image1.jpg"), "jpeg");
        var rm = new ReportManager();
        rm.SetPatientDataFolder(folder);
        Add(rm, "Smith", "Ann", "3");
        rm.ReadAllPatientsData(false);
        rm.SetExamPatientIndex(0);

        // The patient folder is made first, and the exam folder is created inside it, joined with
        // a backslash (checked at 93).
        rm.CreatePatientFolderPath();
        string exam = rm.CreatePatientExamPath();
        Assert.Equal(exam, rm.GetExamFolderPath());
        Assert.StartsWith(rm.GetPatientFolderPath() + "\\", exam);
        Assert.True(Directory.Exists(exam));

        Assert.True(rm.CopyFileToPatientExamFolder(images + "\\Image1.jpg"));
        Assert.True(File.Exists(exam + "\\Image1.jpg"));
        // Copying a file onto itself still returns true and leaves its content unchanged.
        Assert.True(rm.CopyFileToPatientExamFolder(exam + "\\Image1.jpg"));   // onto itself: kept
        Assert.Equal("jpeg", File.ReadAllText(exam + "\\Image1.jpg"));
        // After image 1 is added, the report refers to Image1.jpg by its bare file name, so the
        // link is relative to the exam folder.
        rm.AddImageToExamReport(1);
        string report = rm.GeneratePatientExamReport();
        Assert.EndsWith(".html", report);
        string html = File.ReadAllText(report);
        Assert.Contains("Smith", html);
        Assert.Contains("src=\"Image1.jpg\"", html);
        // Generating the report also writes PatientData.ini, stamped with today's date in the
        // current culture's short date format.
        string data = File.ReadAllText(exam + "\\PatientData.ini");
        Assert.Contains("[PATIENT DATA]", data);
        Assert.Contains("Date=" + DateTime.Now.ToShortDateString(), data);

        // Clearing the last exam folders empties the exam path again.
        rm.ClearLastExamFolders();
        Assert.Equal("", rm.GetExamFolderPath());
    }
}
