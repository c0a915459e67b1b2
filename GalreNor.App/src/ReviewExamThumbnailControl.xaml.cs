/*
 * Keeps a strip of up to nine scan images whose files are stored as Image1 to Image9 pairs of .jpg
 * and .bs, and each new capture becomes Image1. When the scan page raises its add-thumbnail event,
 * older pairs are renamed one slot up, the current frame is saved as Image1, and list index k-1
 * shows file slot k. Clicking a thumbnail opens its .bs file in the imaging control and raises the
 * depth, frequency and probe-name display events. When the patient information control raises its
 * exam-folder event, the files move from the generic folder into a patient exam folder, and
 * sImageFolder points there for every later read, write and report copy. The report and print
 * buttons then pass the chosen images to the report manager and copy their files into the exam
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using PatientDatabase;
using CustomizationLibrary;
using DataPersistance;
using UtilsLibrary;
using Microsoft.Win32;
using System.Diagnostics;
using System.Drawing.Imaging;

namespace GalreNor.App
{
    /// <summary>
    /// Interaction logic for ReviewExamThumbnailControl.xaml
    /// </summary>
    public partial class ReviewExamThumbnailControl : UserControl
    {
        #region Events
        /// <summary>
        /// Raised through UpdateAdvancedControlSettings after a cine file opens, so subscribers can
        /// refresh their control settings from the loaded file.
        /// </summary>
        public delegate void ControlsChangedHandler();
        public event ControlsChangedHandler OnChangedControlSettingsEvent;

        /// <summary>
        /// String events carry display text: the file's depth divided by 10, its frequency, and its
        /// probe name, all read from the imaging control after a file opens.
        /// </summary>
        public delegate void DisplayedSettingsChangedHandler(string value);
        public event DisplayedSettingsChangedHandler OnUpdateDisplayDepthEvent;
        public event DisplayedSettingsChangedHandler OnUpdateDisplayFrequencyEvent;
        public event DisplayedSettingsChangedHandler OnUpdateDisplayProbeNameEvent;

        /// <summary>
        /// Integer events for review settings; each has a matching raise helper near the end of the
        /// class that checks for subscribers first.
        /// </summary>
        public delegate void ControlsReviewSettingHandler(int num);
        public event ControlsReviewSettingHandler OnUpdateBrightnessEvent;
        public event ControlsReviewSettingHandler OnUpdateContrastEvent;
        public event ControlsReviewSettingHandler OnUpdateNearGainEvent;
        public event ControlsReviewSettingHandler OnUpdateMidGainEvent;
        public event ControlsReviewSettingHandler OnUpdateFarGainEvent;
        public event ControlsReviewSettingHandler OnUpdateDepthEvent;
        public event ControlsReviewSettingHandler OnUpdateFrequencyEvent;

        /// <summary>
        /// Flag events that report a loaded cine buffer, an open cine file or an open backscatter
        /// file; this class only ever passes true.
        /// </summary>
        public delegate void ImageBufferLoadedHandler(bool loaded);
        public event ImageBufferLoadedHandler OnUpdateCineBufferLoadedEvent;
        public event ImageBufferLoadedHandler OnUpdateCineFileOpenEvent;
        public event ImageBufferLoadedHandler OnUpdateBackscatterFileOpenEvent;
        #endregion

        #region Private data
        /// <summary>
        /// Number of filled slots, from 0 to iTotalThumbnails; slot k (1-based) is list index k-1
        /// and the files Image{k}.jpg and Image{k}.bs.
        /// </summary>
        private int iImagesNumber;
        /// <summary>
        /// Zero-based list index of the last selection, or -1 for none; the delete and report
        /// handlers turn it into slot number iSelectedItem+1.
        /// </summary>
        private int iSelectedItem = -1;
        /// <summary>
        /// Fixed strip size; purging, reading in, deleting temporary files and capping the image
        /// count all loop over these nine slots.
        /// </summary>
        private int iTotalThumbnails = 9;
        private int iExamImages;
        /// <summary>
        /// 1-based numbers of images that were opened by selection; the report handler copies these
        /// files again when an already generated report is regenerated.
        /// </summary>
        private List<int> liImageNumber;
        /// <summary>
        /// 1-based numbers already added to the exam report; the report button checks this list so
        /// that an image is not added twice.
        /// </summary>
        private List<int> liReportImageNumber;
        /// <summary>
        /// True while the delete handler edits the list, so that the selection changes caused by
        /// RemoveAt and Add do not reach SelectImage.
        /// </summary>
        private bool bDeletingImage;
        private bool bStripFull;
        private bool bPatientSelected; //has been selected
        private bool bReportGenerated; //report has been generated
        /// <summary>
        /// Set before a deselection made in code, so the SelectionChanged event it triggers does
        /// not open an image.
        /// </summary>
        private bool bImageCleared; //images has been unselected
        public ReportManager reportMgr;
        /// <summary>
        /// Starts as the generic temporary images folder; AddThumbnailImage and
        /// HandleGenerateExamFolder switch it to the patient exam folder, and InitializeNewExam
        /// sets it back.
        /// </summary>
        public string sImageFolder = "";
        private string sCurrentlySelectedFile = "";
        /// <summary>
        /// Path returned by the report manager each time it generates the exam report.
        /// </summary>
        private string sExamPath = "";
        DataPersistance.UserSettingsFile userSettingsFile;
        DataPersistance.ConfigFiles cfgFiles;
        UtilsLibrary.MiscUtilities miscUtils;
        #endregion

        /// <summary>
        /// Constructor for ReviewExamThumbnailControl
        /// </summary>
        public ReviewExamThumbnailControl()
        {
            InitializeComponent();
            // Registers this instance with the dispatcher so that other controls can reach the
            // strip through it.
            DataDispatcher.ReviewExamControlHandle = this;
            //instantiate objects needed
            userSettingsFile = new DataPersistance.UserSettingsFile();
            cfgFiles = new ConfigFiles();
            cfgFiles.GetDataPeristanceLibVersion();
            sImageFolder = cfgFiles.ImagesGenericFolder;
            miscUtils = new MiscUtilities();

            // Set buttons
            ReviewExamListBox.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ExamListBoxVisibiltity;
            ReviewButtonSaveChanges.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ButtonSaveChangesVisibility;
            ReviewButtonDelete.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ButtonDeleteVisibility;
            ReviewButtonPrint.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ButtonPrintVisibility;
            ReviewButtonReport.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ButtonReportVisibility;
            ReviewButtonExit.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ButtonExitVisibility;
            ReviewButtonLoadCine.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ButtonCineLoadVisibility;
            ReviewButtonLoadImage.Visibility = ImagingControl.CustomInterfaceHandle.GetReviewTabItems().ButtonLoadImageVisibility;
            // Save, delete and report stay disabled until SelectImage opens an image file
            // successfully.
            ReviewButtonSaveChanges.IsEnabled = false;
            ReviewButtonDelete.IsEnabled = false;
            ReviewButtonReport.IsEnabled = false;

            if (ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.MIDEREN)
            {
                // A MIDEREN customer in Review operation mode gets a fixed control height of 300.
                if (DataDispatcher.CustomerMIDERENHandle.MIDERENOperationMode == "Review")
                    Height = 300;
            }


            //initialize variables
            iImagesNumber = 0;
            iSelectedItem = -1;

            // Space clears the selection and passes the key to the scan page's start/stop.
            // bImageCleared is set first, so the SelectionChanged event raised by the -1
            // assignment takes the cleared branch instead of calling SelectImage.
            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    bImageCleared = true;
                    ReviewExamListBox.SelectedIndex = -1;

                    DataDispatcher.ScanPageHandle.ProbeStartStop(" ");
                }
            };
        }

        /// <summary>
        /// Purge the images currently on the thumbnail strip.
        /// </summary>
        private void PurgeThumbnails()
        {
            // Needs the two number lists that UserControl_Initialized creates, so it must not run
            // before that handler. Nine "Image" placeholder items are then inserted, so every slot
            // index exists for the RemoveAt and Insert pairs that later replace items in place.
            ReviewExamListBox.Items.Clear();
            liImageNumber.Clear();
            liReportImageNumber.Clear();
            ReviewExamListBox.HorizontalAlignment = HorizontalAlignment.Center;
            ReviewExamListBox.VerticalAlignment = VerticalAlignment.Top;
            ReviewExamListBox.HorizontalContentAlignment = HorizontalAlignment.Center;
            ReviewExamListBox.VerticalContentAlignment = VerticalAlignment.Center;

            for (int c = 0; c < iTotalThumbnails; ++c)
            {
                ReviewExamListBox.Items.Insert(c, "Image");
            }
        }

        /// <summary>
        /// Run this routine when the User Control is initialized.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // The lists and report manager are created here because PurgeThumbnails, SelectImage
            // and the report handlers use them. When the dispatcher already holds a report
            // manager, it replaces the local one, so this control works on the same exam state as
            // the rest of the application.
            liImageNumber = new List<int>();
            liReportImageNumber = new List<int>();
            reportMgr = new ReportManager();

            if (DataDispatcher.ReportManagerHandle != null)
            {
                reportMgr = DataDispatcher.ReportManagerHandle;
            }
        }

        /// <summary>
        /// Run this routine when the User Control is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataDispatcher.ScanPageHandle != null)
            {
                // Each handler is removed before it is added because Loaded can fire again when
                // the control is shown again; this keeps one subscription per handler, so one
                // capture adds one thumbnail.
                DataDispatcher.ScanPageHandle.OnAddNewThumbnailImageEvent -= HandleAddThumbnailImage;
                DataDispatcher.ScanPageHandle.OnAddNewThumbnailImageEvent += HandleAddThumbnailImage;
            }

            // Other customer types start empty by deleting any Image1 to Image9 files left in the
            // generic folder; TLFLX instead reloads the pairs already in sImageFolder onto the
            // strip.
            if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != CUSTOMERTYPE.TLFLX)
            {
                DeleteAllTmpImageFiles();
            }
            else
                ReadInImages();

            if (DataDispatcher.ScanPageHandle != null)
            {
                // One handler serves both scan and cine start/stop, so the buttons react the same
                // way to either.
                DataDispatcher.ScanPageHandle.OnStartStopScanEvent -= HandleStartStopScan;
                DataDispatcher.ScanPageHandle.OnStartStopScanEvent += HandleStartStopScan;
                DataDispatcher.ScanPageHandle.OnStartStopCineEvent -= HandleStartStopScan;
                DataDispatcher.ScanPageHandle.OnStartStopCineEvent += HandleStartStopScan;
            }

            if (DataDispatcher.PatientInformationControlHandle != null)
            {
                DataDispatcher.PatientInformationControlHandle.OnPatientExamFolder -= HandleGenerateExamFolder;
                DataDispatcher.PatientInformationControlHandle.OnPatientExamFolder += HandleGenerateExamFolder;
            }
            if (iImagesNumber == 0) PurgeThumbnails(); // the TLFLX images read in above stay on the strip
        }

        /// <summary>
        /// Initialize all the variables
        /// </summary>
        public void InitializeNewExam()
        {
            // Starts a new exam with an empty strip but deletes no files. The generic folder
            // becomes the target again, so the next capture is written there until an exam folder
            // is created.
            DataDispatcher.PatientInformationControlHandle.PatientComboBoxLastName.IsEnabled = true;
            PurgeThumbnails();
            iImagesNumber = 0;
            ImagingControl.ImagingHandle.ResetCalculationsIndices();
            bPatientSelected = false;
            bReportGenerated = false;
            sImageFolder = cfgFiles.ImagesGenericFolder;
            ReviewButtonSaveChanges.IsEnabled = false;
            ReviewButtonDelete.IsEnabled = false;
            ReviewButtonReport.IsEnabled = false;
        }

        /// <summary>
        /// Control button actions while the probe is scanning or user is reviewing an image.
        /// </summary>
        private void HandleStartStopScan(bool start)
        {
            // start is true while a scan or cine is running. The report button stays off until a
            // patient is chosen, and once a report exists, delete and save stay off.
            if (!bPatientSelected)
            {
                ReviewButtonReport.IsEnabled = false;
            }

            if (bReportGenerated)
            {
                 ReviewButtonDelete.IsEnabled = false;
                 ReviewButtonSaveChanges.IsEnabled = false;
            }
                  
            // Print and both load buttons work only while nothing is running, that is, when start
            // is false.
            ReviewButtonPrint.IsEnabled = !start;
            ReviewButtonLoadImage.IsEnabled = !start;
            ReviewButtonLoadCine.IsEnabled = !start;
        }

        ///<summary>
        /// Delegate called by event generate by ScanPage.xaml.cs
        ///</summary>
        private void HandleAddThumbnailImage()
        {
            // Only customer types other than TLFLX take thumbnails from the scan page's capture
            // event.
            if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != CUSTOMERTYPE.TLFLX)
            {
                if (iImagesNumber == iTotalThumbnails)
                {
                    bStripFull = true;
                }
                AddThumbnailImage();
            }
        }

        /// <summary>
        /// Delete all the image files created during a scanning session.
        /// </summary>
        public void DeleteAllTmpImageFiles()
        {
            // Works on the generic folder, not sImageFolder, so files already moved into an exam
            // folder are left in place; the count resets whether or not any file existed.
            string currentfile = "";
            iImagesNumber = 0;

            // Delete all image and raw data files.
            for (int i = 1; i <= iTotalThumbnails; i++)
            {
                currentfile = cfgFiles.ImagesGenericFolder + @"\Image" + i.ToString();
                
                if (File.Exists(currentfile + ".jpg"))
                {
                    File.Delete(currentfile + ".jpg");
                }

                if (File.Exists(currentfile + ".bs"))
                {
                    File.Delete(currentfile + ".bs");
                }
            }
        }

        /// <summary>
        /// Add a thumbnail image.
        /// </summary>
        private void AddThumbnailImage()
        {
            // Count the new image
            if (iImagesNumber < iTotalThumbnails)
            {
                // The count stops at nine. Once the strip is full, ShiftImages overwrites Image9
                // with Image8, so the oldest image is dropped.
                iImagesNumber++;
            }

            // If the it is the first image, create the patient folder in case it does not exist
            if (iImagesNumber == 1)
            {
                // On the first capture, if a patient is already chosen (flag set or non-empty exam
                // patient ID), the patient and exam folders are created now and sImageFolder is
                // switched. This capture and all later ones are then written straight into the
                // exam folder.
                if (bPatientSelected || DataDispatcher.PatientInformationControlHandle.sExamedPatientID.Length > 0)
                {
                    if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != DataPersistance.CUSTOMERTYPE.VIEWBLADDER)
                    { // Only allow patient findings lookup on exam setup.
                        DataDispatcher.PatientInformationControlHandle.PatientComboBoxLastName.IsEnabled = false;
                    }

                    reportMgr.CreatePatientFolderPath();       // Create the patient db folder
                    sImageFolder = reportMgr.CreatePatientExamPath();     // Create the exam folder
                }
            }

            // The shift must come before the save below; otherwise the new frame would overwrite
            // the current Image1.
            if (iImagesNumber > 1)
            {
                ShiftImages();
            }

            // Save the image thumbnail
            string newfile = sImageFolder + @"\" + "Image1";
            // The new frame is always saved as slot 1, as raw .bs data and as a .jpg; GetThisImage
            // later reads the .jpg to build the thumbnail.
            ImagingControl.ImagingHandle.SaveRawImage(newfile + ".bs");
            ImagingControl.ImagingHandle.SaveImageAsGraphicsFile(newfile + ".jpg", "jpg");
            System.Windows.Controls.Image imActual = new System.Windows.Controls.Image();

            // If the .jpg could not be read, list item 0 keeps its old content. Otherwise item 0
            // is replaced, so the list length does not change.
            if ((imActual = GetThisImage(1)) != null)
            {
                if (ReviewExamListBox.Items.Count > 0)
                {
                    ReviewExamListBox.Items.RemoveAt(0);
                }
                ReviewExamListBox.Items.Insert(0, imActual);
            }

        }

        /// <summary>
        /// Return the First Name to be used as the current Patient ID.
        /// </summary>
        /// <returns></returns>
        public string GetFirstName()
        {
            return reportMgr.PatientFirstName;
        }

        /// <summary>
        /// This routine moves all image and calculation files from the source folder to the destination folder.
        /// </summary>
        /// <param name="source">Source folder </param>
        /// <param name="destination">Destination folder</param>
        private void CopyAllExamFiles(string source, string destination)
        {
            // The files are moved with File.Move, not copied, so the source folder no longer holds
            // them once this method finishes.
            string ssource, sdest;
            string driveletter;

            // The drive is the text before the first backslash; for example, "E:\Exams\P1" gives
            // "E:". The destination must contain a backslash, or Remove gets index -1 and throws.
            driveletter = destination.Remove(destination.IndexOf(@"\"));

            if (!miscUtils.CheckDriveReady(driveletter))
            {
                MessageBox.Show("The destination drive " + driveletter + " is not connected. The file will not be copied.", "Saving file error");
                return;
            }

            // For each filled slot, an existing destination file is deleted before the move
            // because File.Move throws when the target file already exists.
            for (int i = 1; i <= iImagesNumber; i++)
            {
                // Save the jpgs
                ssource = source + @"\" + "Image" + i.ToString();
                sdest = destination + @"\" + "Image" + i.ToString();

                if (File.Exists(ssource + ".jpg") && !File.Exists(sdest + ".jpg"))
                {
                    File.Move(ssource + ".jpg", sdest + ".jpg");
                }
                else
                {
                    // If the file already exists, delete the old one and replace it
                    if (File.Exists(sdest + ".jpg"))
                    {
                        File.Delete(sdest + ".jpg");
                    }
                    if (File.Exists(ssource + ".jpg"))
                    {
                        File.Move(ssource + ".jpg", sdest + ".jpg");
                    }
                }

                if (File.Exists(ssource + ".bs") && !File.Exists(sdest + ".bs"))
                {
                    File.Move(ssource + ".bs", sdest + ".bs");
                }
                else
                {
                    // If the file already exists, delete the old one and replace it
                    if (File.Exists(sdest + ".bs"))
                    {
                        File.Delete(sdest + ".bs");
                    }
                    if (File.Exists(ssource + ".bs"))
                    {
                        File.Move(ssource + ".bs", sdest + ".bs");
                    }
                }
            }

            //Save the calculation files
            for (int i = 1;
                File.Exists(source + @"\CalcImage" + i.ToString() + ".jpg");
                i++)
            {
                ssource = "\\CalcImage" + i.ToString() + ".jpg";

                File.Move(source + ssource, destination + ssource);
            }

            if (File.Exists(source + @"\calculations.txt"))
            {
                File.Move(source + @"\calculations.txt", destination + @"\calculations.txt");
            }
        }

        /// <summary>
        /// Shift all images on the screen one place to the right.
        /// </summary>
        private void ShiftImages()
        {
            // Walks from iImagesNumber-1 down to 1. For each j it shows image j's thumbnail at
            // list index j (slot j+1) and renames the Image{j} pair to Image{j+1}. The descending
            // order frees each target before it is written; with a new count of 4 the renames are
            // 3→4, 2→3 and 1→2, which leaves slot 1 empty for the new capture.
            string destinationfile;
            string sourcefile;
            System.Windows.Controls.Image imActual = new System.Windows.Controls.Image();

            for (int j = iImagesNumber - 1; j > 0; j--)
            {
                // The thumbnail is read from the old file name before the rename below, so it
                // shows the image that is moving into slot j+1.
                imActual = GetThisImage(j);

                if (ReviewExamListBox.Items.Count > j)
                    ReviewExamListBox.Items.RemoveAt(j);
                ReviewExamListBox.Items.Insert(j, imActual);

                sourcefile = sImageFolder + @"\" + "Image" + j.ToString();
                destinationfile = sImageFolder + @"\" + "Image" + (j + 1).ToString();

                // Same delete-then-move pattern as CopyAllExamFiles. When the strip is full, this
                // is the step where the old Image9 is deleted.
                if (File.Exists(sourcefile + ".jpg") && !File.Exists(destinationfile + ".jpg"))
                {
                    File.Move(sourcefile + ".jpg", destinationfile + ".jpg");
                }
                else
                {
                    // If the file already exists, delete the old one and replace it
                    if (File.Exists(destinationfile + ".jpg"))
                    {
                        File.Delete(destinationfile + ".jpg");
                    }
                    if (File.Exists(sourcefile + ".jpg"))
                    {
                        File.Move(sourcefile + ".jpg", destinationfile + ".jpg");
                    }
                }

                if (File.Exists(sourcefile + ".bs") && !File.Exists(destinationfile + ".bs"))
                {
                    File.Move(sourcefile + ".bs", destinationfile + ".bs");
                }
                else
                {
                    // If the file already exists, delete the old one and replace it
                    if (File.Exists(destinationfile + ".bs"))
                    {
                        File.Delete(destinationfile + ".bs");
                    }
                    if (File.Exists(sourcefile + ".bs"))
                    {
                        File.Move(sourcefile + ".bs", destinationfile + ".bs");
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the slot's .jpg is missing. Otherwise it builds an Image sized to the
        /// first list item's actual size divided by the window scale.
        /// </summary>
        private System.Windows.Controls.Image GetThisImage(int imagenumber)
        {
            string newfile = sImageFolder + @"\" + "Image" + imagenumber.ToString() + ".jpg";
            if (File.Exists(newfile))
            {
                System.Windows.Controls.Image imActual = new System.Windows.Controls.Image();
                imActual.Width = Convert.ToInt32(ReviewListBoxItem1.ActualWidth / ImagingControl.WindowScale);
                imActual.Height = Convert.ToInt32(ReviewListBoxItem1.ActualHeight / ImagingControl.WindowScale);
                BitmapImage bi = new BitmapImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    // Instead of Bitmap, you can also use Image and then you don't need to import
                    // System.Drawing
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(newfile);
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bmp.Dispose();
                    ms.Position = 0;
                    bi.BeginInit();
                    bi.StreamSource = ms;
                    // OnLoad makes EndInit read the whole stream. This is required because the
                    // memory stream is disposed when the using block ends.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                    // A frozen bitmap cannot be changed and can be used from other threads.
                    bi.Freeze();
                }
                imActual.Source = bi;
                if (bi != null)
                {
                    bi.Freeze();
                    bi = null;
                }
                return imActual;
            }
            return null;
        }
        /// <summary>
        /// Writes the frame straight into the given slot without shifting anything. It replaces
        /// list index imagenumber-1 when that slot number is within the list's count, and otherwise
        /// appends.
        /// </summary>
        private void AddThumbnailImage_old(int imagenumber)
        {
            // Save the image thumbnail
            string newfile = sImageFolder + @"\" + "Image" + imagenumber.ToString();
            ImagingControl.ImagingHandle.SaveRawImage(newfile + ".bs");
            ImagingControl.ImagingHandle.SaveImageAsGraphicsFile(newfile + ".jpg", "jpg");
            System.Windows.Controls.Image imActual = new System.Windows.Controls.Image();
            imActual.Width = Convert.ToInt32(ReviewListBoxItem1.ActualWidth / ImagingControl.WindowScale);
            imActual.Height = Convert.ToInt32(ReviewListBoxItem1.ActualHeight / ImagingControl.WindowScale);
            BitmapImage bi = new BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                // Instead of Bitmap, you can also use Image and then you don't need to import
                // System.Drawing
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(newfile + ".jpg");
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                bmp.Dispose();
                ms.Position = 0;
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                bi.Freeze();
            }
            imActual.Source = bi;

            // For example, slot 3 with nine list items removes index 2 and inserts the new
            // thumbnail there; slot 12 with nine items appends it.
            if (imagenumber > 0 && imagenumber <= ReviewExamListBox.Items.Count)
            {
                if (ReviewExamListBox.Items.Count > imagenumber - 1)
                    ReviewExamListBox.Items.RemoveAt(imagenumber - 1);

                ReviewExamListBox.Items.Insert(imagenumber - 1, imActual);
            }
            else
            {
                ReviewExamListBox.Items.Add(imActual);
            }
        }

        /// <summary>
        /// Rebuilds the strip from disk only when Image1.bs exists. It inserts nine blank items,
        /// then loads slots in order until the first missing .bs and counts each one it loads; for
        /// example, Image1 to Image3 present gives a count of 3, and a lone Image5 is ignored.
        /// </summary>
        private void ReadInImages()
        {
            iImagesNumber = 0;
            if (File.Exists(sImageFolder + @"\" + "Image1" + ".bs"))
            {
                ReviewExamListBox.Items.Clear();
                for (int c = 0; c < iTotalThumbnails; ++c)
                {
                    ReviewExamListBox.Items.Insert(c, "");
                }
                for (int c = 1; c <= iTotalThumbnails; ++c)
                {
                    if (!File.Exists(sImageFolder + @"\" + "Image" + c.ToString() + ".bs"))
                    {
                        break;
                    }
                    System.Windows.Controls.Image imActual = new System.Windows.Controls.Image();
                    imActual = GetThisImage(c);
                    ReviewExamListBox.Items.RemoveAt(c - 1);
                    ReviewExamListBox.Items.Insert(c - 1, imActual);
                    iImagesNumber++;
                }
            }
        }

        /// <summary>
        /// Captures the current display as a new Image1 through AddThumbnailImage, which shifts the
        /// strip, then has the report manager copy that .jpg and .bs pair into the patient exam
        /// folder.
        /// </summary>
        private void ReviewButtonSaveChanges_Click(object sender, RoutedEventArgs e)
        {
            AddThumbnailImage();
            string filename = sImageFolder + @"\" + "Image1.jpg";
            reportMgr.CopyFileToPatientExamFolder(filename);
            filename = sImageFolder + @"\" + "Image1.bs";
            reportMgr.CopyFileToPatientExamFolder(filename);
        }

        /// <summary>
        /// Selects an image from the image strip when a mouse click is done on it.
        /// </summary>
        public void SelectImage(int index)
        {
            // While scanning, a click opens nothing and the list selection is cleared.
            if (!ImagingControl.ImagingHandle.IsScanning)
            {
                if (bPatientSelected && !ReviewButtonReport.IsEnabled)
                {
                    ReviewButtonReport.IsEnabled = true;
                }
                iSelectedItem = index;
                ReviewExamListBox.SelectedIndex = index;
                // Only slots that hold an image open a file. A placeholder beyond the count
                // becomes the selection, but nothing is loaded.
                if (iSelectedItem < iImagesNumber && iSelectedItem >= 0)
                {
                    liImageNumber.BinarySearch(iSelectedItem + 1);
                    if (liImageNumber.BinarySearch(iSelectedItem + 1) < 0)
                    {
                        liImageNumber.Add(iSelectedItem + 1);
                    }
                    // Builds the raw file path from the 1-based slot; for example, list index 2
                    // gives image3.bs in sImageFolder.
                    sCurrentlySelectedFile = sImageFolder + @"\" + "image" + (iSelectedItem+1).ToString() + ".bs";
                    bool res = ImagingControl.ImagingHandle.OpenRawImage(sCurrentlySelectedFile);
                    if (res)
                    {
                        DataDispatcher.AdvancedScanControlHandle.bScanningMode = false;
                        // The stored depth is divided by 10 before it is passed as display text.
                        UpdateDisplayDepthEvent((ImagingControl.ImagingHandle.GetImageFileDepth() / 10).ToString());
                        UpdateDisplayFrequencyEvent(ImagingControl.ImagingHandle.GetImageFileFrequency().ToString());
                        UpdateDisplayProbeNameEvent(ImagingControl.ImagingHandle.GetImageFileProbeName());
                        // For TLFLX, opening an image also restores its acquisition settings into
                        // the dispatcher's scanning values. The frequency is stored as the index
                        // that GetFrequencyIndex returns, and Convert.ToByte throws
                        // OverflowException if the voltage is outside 0 to 255.
                        if (ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.TLFLX)
                        {
                            DataDispatcher.iScanningIntensity = ImagingControl.ImagingHandle.GetImageFileIntensity();
                            DataDispatcher.iScanningContrast = ImagingControl.ImagingHandle.GetImageFileContrast();
                            DataDispatcher.iScanningNearGain = ImagingControl.ImagingHandle.GetImageFileNearFieldGain();
                            DataDispatcher.iScanningMidGain = ImagingControl.ImagingHandle.GetImageFileMidFieldGain();
                            DataDispatcher.iScanningFarGain = ImagingControl.ImagingHandle.GetImageFileFarFieldGain();
                            DataDispatcher.iScanningDepth = ImagingControl.ImagingHandle.GetImageFileDepth();
                            DataDispatcher.iScanningFreqIndex = ImagingControl.ImagingHandle.GetFrequencyIndex( 
                                                                ImagingControl.ImagingHandle.GetImageFileFrequency());
                            DataDispatcher.byScanningVoltage = Convert.ToByte(ImagingControl.ImagingHandle.GetImageFileVoltage());
                        }
                        // The backscatter event, and enabling save, delete and report, happen only
                        // after OpenRawImage reports success.
                        UpdateBackscatterFileOpenEvent(true);
                        ReviewButtonSaveChanges.IsEnabled = true;
                        ReviewButtonDelete.IsEnabled = true;
                        ReviewButtonReport.IsEnabled = true;
                    }
                }
            }
            else ReviewExamListBox.SelectedIndex = -1;
        }
        /// <summary>
        /// Clear a selected image.
        /// </summary>
        public void ClearSelectedImage()
        {
            // The -1 assignment raises SelectionChanged, and SelectImage(-1) then resets
            // iSelectedItem to -1, so delete and report find no selection afterwards.
            ReviewExamListBox.SelectedIndex = -1;
        }

        private void ReviewExamListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While a delete is in progress, every change is ignored. In the cleared branch the
            // flag is reset; if a new index has arrived, the flag is set again and the selection
            // cleared, and the nested event that this causes only resets the flag.
            if (!bDeletingImage)
            {
                if (!bImageCleared)
                {
                    SelectImage(ReviewExamListBox.SelectedIndex);
                }
                else
                {
                    bImageCleared = false;
                    if (ReviewExamListBox.SelectedIndex != -1)
                    {
                        bImageCleared = true;
                        ReviewExamListBox.SelectedIndex = -1;
                    }
                }
            }
        }

        private void ReviewButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            // Acts only on a filled slot. The selected pair is deleted, then the higher slots move
            // down by one in ascending order, so each target name is free before the move; for
            // example, deleting slot 2 of 4 renames 3→2 and 4→3.
            if (iSelectedItem >= 0 && iSelectedItem < iImagesNumber && ReviewExamListBox.Items.Count > 0)
            {
                // Delete the image
                string currentfile = sImageFolder + @"\" + "Image" + (iSelectedItem + 1).ToString();
                if (File.Exists(currentfile + ".bs"))
                {
                    File.Delete(currentfile + ".bs");
                }

                if (File.Exists(currentfile + ".jpg"))
                {
                    File.Delete(currentfile + ".jpg");
                }

                // Shift all images on the right on position of the deleted image.
                for (int i = iSelectedItem; i < iImagesNumber - 1; i++)
                {
                    string sourcefile = sImageFolder + @"\" + "Image" + (i + 2).ToString();
                    string destinationfile = sImageFolder + @"\" + "Image" + (i + 1).ToString();

                    if (File.Exists(sourcefile + ".jpg"))
                    {
                        File.Move(sourcefile + ".jpg", destinationfile + ".jpg");
                    }

                    if (File.Exists(sourcefile + ".bs"))
                    {
                        File.Move(sourcefile + ".bs", destinationfile + ".bs");
                    }
                }

                // Shift thumbnails
                bDeletingImage = true;
                if (ReviewExamListBox.Items.Count > iSelectedItem)
                    ReviewExamListBox.Items.RemoveAt(iSelectedItem);

                if (iImagesNumber > 0)
                {
                    iImagesNumber--;
                }
                // A placeholder is appended to replace the removed item, so the list keeps the
                // same number of items.
                ReviewExamListBox.Items.Add("Image Added");
                    
                bDeletingImage = false;
            }
        }

        /// <summary>
        /// Calls the report manager to create the output review report file
        /// </summary>
        public void GenerateFullExamReportFile()
        {
            // Runs only with a report manager, a selected exam patient, at least one image, and
            // either images already added to the report or no report generated yet.
            if (reportMgr != null)
            {
                if (reportMgr.GetExamPatientIndex() >= 0)
                {
                    if (liReportImageNumber.Count != 0 || !bReportGenerated)
                    {
                        if (iImagesNumber != 0)
                        {
                            // If images were already added, their files are only copied. Otherwise
                            // every filled slot is added to the report, recorded and copied.
                            if (liReportImageNumber.Count != 0)
                            {
                                for (int i = 0; i < liReportImageNumber.Count; i++)
                                {
                                    //run this only if the index is less than the number of images
                                    if (i + 1 <= iImagesNumber)
                                    {
                                        int curr = liReportImageNumber[i];
                                        //copy the jpg file
                                        string filename = sImageFolder + @"\" + "image" + curr.ToString() + ".jpg";
                                        reportMgr.CopyFileToPatientExamFolder(filename);
                                        //copy the data file
                                        filename = sImageFolder + @"\" + "image" + curr.ToString() + ".bs";
                                        reportMgr.CopyFileToPatientExamFolder(filename);
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < iImagesNumber; i++)
                                {
                                    //run this only if the index is less than the number of images
                                    if ((i + 1 <= iImagesNumber) && (!liReportImageNumber.Contains(i+1)))
                                    {
                                        reportMgr.AddImageToExamReport(i + 1);
                                        liReportImageNumber.Add(i+1);
                                        iExamImages++;
                                        //copy the jpg file
                                        string filename = sImageFolder + @"\" + "image" + (i + 1).ToString() + ".jpg";
                                        reportMgr.CopyFileToPatientExamFolder(filename);
                                        //copy the data file
                                        filename = sImageFolder + @"\" + "image" + (i + 1).ToString() + ".bs";
                                        reportMgr.CopyFileToPatientExamFolder(filename);
                                    }
                                }
                            }

                            // After generating, the report counts as done. Save, delete and report
                            // are turned off, and HandleStartStopScan keeps delete and save off
                            // from then on.
                            sExamPath = reportMgr.GeneratePatientExamReport();

                            //this will force the application to add images to previously generated exam reports.
                            bReportGenerated = true;
                            ReviewButtonSaveChanges.IsEnabled = false;
                            ReviewButtonDelete.IsEnabled = false;
                            ReviewButtonReport.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generate the exam report and open a report file
        /// </summary>
        private void ReviewButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            // The report is generated before the dialog opens, so the folder can show the current
            // report file.
            GenerateFullExamReportFile();
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Report file (*.html)|*.html||";
            fileDialog.Title = "Open report file";
            fileDialog.InitialDirectory = sImageFolder;
            // Same drive rule as CopyAllExamFiles: the text before the first backslash of
            // sImageFolder must name a ready drive, or the method shows a message and returns.
            string driveselected = sImageFolder.Remove(sImageFolder.IndexOf(@"\"));

            if (!miscUtils.CheckDriveReady(driveselected))
            {
                MessageBox.Show("The " + driveselected + " drive is not connected and the report file cannot be examined.\nAnother destination drive needs to be selected.", "Report file error");
                return;
            }

            if (fileDialog.ShowDialog() == true)
            {
                string filename = fileDialog.FileName;
                if (filename.Length > 0)
                {
                    try
                    {
                        // The chosen report file is started as a process, and any exception is
                        // shown as a message instead of being thrown on.
                        Process.Start(filename);
                    }
                    catch (Exception err)
                    {
                        System.Windows.MessageBox.Show(err.Message, "Error");
                    }
                }
                else
                {
                    MessageBox.Show("Report file for this exam does not exist. Create the report first.", "Error", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Invoke from push button to handle all steps associated with generating an exam folder.
        /// </summary>
        private void HandleGenerateExamFolder()
        {
            // The folder setup runs only once per session and only when images exist. It locks the
            // last-name box except for VIEWBLADDER, creates the patient and exam folders, points
            // calculations at the exam folder and moves the temporary files there.
            if (!bPatientSelected && iImagesNumber != 0)
            { // Do this only once per scanning session.
                if (ImagingControl.CustomInterfaceHandle.GetCustomerType() != DataPersistance.CUSTOMERTYPE.VIEWBLADDER)
                { // Only allow patient findings lookup on exam setup.
                    DataDispatcher.PatientInformationControlHandle.PatientComboBoxLastName.IsEnabled = false;
                }
                    reportMgr.CreatePatientFolderPath();           // Create the patient folder
                sImageFolder = reportMgr.CreatePatientExamPath();         // Create the exam folder and get its name
                ImagingControl.ImagingHandle.SetCalculationsDefaultFolder(sImageFolder);
                if (iImagesNumber > 0)
                {
                    CopyAllExamFiles(cfgFiles.ImagesGenericFolder, sImageFolder);    // Copy the images to the exam folder
                }
            }

            // The flag is set even when no images exist; the first capture then creates the exam
            // folder itself in AddThumbnailImage.
            bPatientSelected = true;

            // Report becomes available only if a slot was already selected.
            if (!ReviewButtonReport.IsEnabled && iSelectedItem >= 0)
            {
                ReviewButtonReport.IsEnabled = true;
            }
        }

        /// <summary>
        /// Add the selected image to the report
        /// </summary>
        private void ReviewButtonReport_Click(object sender, RoutedEventArgs e)
        {
            // If the image has already been added to the report
            if (liReportImageNumber.Contains(iSelectedItem+1))
            {
                // Returns at once when the selected slot is already in the report list.
                return;
            }

            if (reportMgr != null)
            {
                // A negative patient index means no exam patient is chosen, and the else branch
                // below reports that.
                if (reportMgr.GetExamPatientIndex() >= 0)
                {
                    if (iSelectedItem >= 0 )
                    {
                        // Only a filled slot is added. Its number goes into liReportImageNumber
                        // and its .jpg and .bs files are copied into the exam folder.
                        if (iSelectedItem + 1 <= iImagesNumber)
                        {
                            //add selected to the exam report.
                            reportMgr.AddImageToExamReport(iSelectedItem + 1);
                            liReportImageNumber.Add(iSelectedItem + 1);
                            iExamImages++;
                            //copy the jpg file
                            string filename = sImageFolder + @"\" + "image" + (iSelectedItem + 1).ToString() + ".jpg";
                            reportMgr.CopyFileToPatientExamFolder(filename);
                            //copy the data file
                            filename = sImageFolder + @"\" + "image" + (iSelectedItem + 1).ToString() + ".bs";
                            reportMgr.CopyFileToPatientExamFolder(filename);
                        }
                    }
                    else
                    {
                        MessageBox.Show("No images selected for this report.", "Error", MessageBoxButton.OK);
                        return;
                    }

                    //this will force the application to add images to previously generated exam reports.
                    if (bReportGenerated)
                    {
                        DataDispatcher.ReportManagerHandle.GetExamFolderPath();
                        sExamPath = reportMgr.GeneratePatientExamReport();

                        for (int i = 0; i < liImageNumber.Count; i++)
                        {
                            liImageNumber.ForEach(delegate(int imagenumber)
                            {
                                //copy the jpg file
                                string filename = sImageFolder + @"\" + "image" + imagenumber.ToString() + ".jpg";
                                reportMgr.CopyFileToPatientExamFolder(filename);
                                //copy the data file
                                filename = sImageFolder + @"\" + "image" + imagenumber.ToString() + ".bs";
                                reportMgr.CopyFileToPatientExamFolder(filename);
                            });
                        }
                    }
                }
                else
                {
                    MessageBox.Show("No patient has been selected for the report.", "Error", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Update the control settings on the control page.
        /// </summary>
        private void UpdateAdvancedControlSettings()
        {
            // Each raise helper calls its event only when a handler is attached, which avoids a
            // NullReferenceException when no one has subscribed.
            if (OnChangedControlSettingsEvent != null)
            {
                OnChangedControlSettingsEvent();
            }
        }

        /// <summary>
        /// Update the depth value displayed.
        /// </summary>
        private void UpdateDisplayDepthEvent(string depth)
        {
            // Called by SelectImage and both load handlers with the depth already divided by 10.
            if (OnUpdateDisplayDepthEvent != null)
            {
                OnUpdateDisplayDepthEvent(depth);
            }
        }

        /// <summary>
        /// Update the frequency value displayed.
        /// </summary>
        private void UpdateDisplayFrequencyEvent(string frequency)
        {
            if (OnUpdateDisplayFrequencyEvent != null)
            {
                OnUpdateDisplayFrequencyEvent(frequency);
            }
        }

        /// <summary>
        /// Update the probe displayed.
        /// </summary>
        private void UpdateDisplayProbeNameEvent(string probename)
        {
            if (OnUpdateDisplayProbeNameEvent != null)
            {
                OnUpdateDisplayProbeNameEvent(probename);
            }
        }

        /// <summary>
        /// Update the new value for brightness.
        /// </summary>
        private void UpdateControlBrightness(int value)
        {
            if (OnUpdateBrightnessEvent != null)
            {
                OnUpdateBrightnessEvent(value);
            }
        }

        /// <summary>
        /// Update the new value for contrast.
        /// </summary>
        private void UpdateControlContrast(int value)
        {
            if (OnUpdateContrastEvent != null)
            {
                OnUpdateContrastEvent(value);
            }
        }

        /// <summary>
        /// Update the new value for near gain.
        /// </summary>
        private void UpdateControlNearGain(int value)
        {
            if (OnUpdateNearGainEvent != null)
            {
                OnUpdateNearGainEvent(value);
            }
        }

        /// <summary>
        /// Update the new value for mid gain.
        /// </summary>
        private void UpdateControlMidGain(int value)
        {
            if (OnUpdateMidGainEvent != null)
            {
                OnUpdateMidGainEvent(value);
            }
        }

        /// <summary>
        /// Update the new value for far gain.
        /// </summary>
        private void UpdateControlFarGain(int value)
        {
            if (OnUpdateFarGainEvent != null)
            {
                OnUpdateFarGainEvent(value);
            }
        }

        /// <summary>
        /// Update the new value for depth.
        /// </summary>
        private void UpdateControlDepth(int value)
        {
            if (OnUpdateDepthEvent != null)
            {
                OnUpdateDepthEvent(value);
            }
        }

        /// <summary>
        /// Update the new selected frequency.
        /// </summary>
        private void UpdateFrequencyEvent(int value)
        {
            if (OnUpdateFrequencyEvent != null)
            {
                OnUpdateFrequencyEvent(value);
            }
        }

        /// <summary>
        /// Update that a cine has been loaded.
        /// </summary>
        private void UpdateCineBufferLoadedEvent(bool value)
        {
            // Raised by the cine load handler only when the scan page's cine button flag changes
            // from false to true.
            if (OnUpdateCineBufferLoadedEvent != null)
            {
                OnUpdateCineBufferLoadedEvent(value);
            }
        }

        /// <summary>
        /// Update that a cine file is open.
        /// </summary>
        private void UpdateCineFileOpenEvent(bool value)
        {
            if (OnUpdateCineFileOpenEvent != null)
            {
                OnUpdateCineFileOpenEvent(value);
            }
        }

        /// <summary>
        /// Update that a raw data file is open.
        /// </summary>
        private void UpdateBackscatterFileOpenEvent(bool value)
        {
            // Raised with true after a raw .bs file opens, either from the strip or from the load
            // dialog.
            if (OnUpdateBackscatterFileOpenEvent != null)
            {
                OnUpdateBackscatterFileOpenEvent(value);
            }
        }
        /// <summary>
        /// Load an existing image file for review.
        /// </summary>
        private void ReviewButtonLoadImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // The dialog offers .bs and .jpg files, and the chosen file goes to OpenRawImage
            // either way.
            fileDialog.Filter = "Raw Data (*.bs)|*.bs|JPG Files (*.jpg)|*.jpg||";
            fileDialog.Title = "Open raw data file";
            fileDialog.InitialDirectory = sImageFolder;

            // For MIDEREN the dialog starts in the session folder that a new CustomerMIDEREN
            // instance reports.
            if (ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.MIDEREN)
            {
                CustomerMIDEREN customerMIDERENHandle = new CustomerMIDEREN();
                fileDialog.InitialDirectory = customerMIDERENHandle.MIDERENSessionFolderPath;
            }

            if (fileDialog.ShowDialog() == true)
            {
                sCurrentlySelectedFile = fileDialog.FileName;
                if (ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.MIDEREN)
                {
                    // read afresh, so the distances and volume the control wrote since the start are kept
                    DataDispatcher.CustomerMIDERENHandle = new CustomerMIDEREN();
                    // The file name is written to the MIDEREN configuration before the open is
                    // attempted, so it is recorded even if opening fails.
                    DataDispatcher.CustomerMIDERENHandle.MIDERENCurrentFileName = sCurrentlySelectedFile;
                    DataDispatcher.CustomerMIDERENHandle.WriteMIDERENConfigFile();
                }
                bool res = ImagingControl.ImagingHandle.OpenRawImage(sCurrentlySelectedFile);
                // Unlike SelectImage, a file loaded here does not restore TLFLX scanning values
                // and does not enable the save, delete or report buttons.
                if (res)
                {
                    DataDispatcher.AdvancedScanControlHandle.bScanningMode = false;
                    UpdateDisplayDepthEvent((ImagingControl.ImagingHandle.GetImageFileDepth() / 10).ToString());
                    UpdateDisplayFrequencyEvent(ImagingControl.ImagingHandle.GetImageFileFrequency().ToString());
                    UpdateDisplayProbeNameEvent(ImagingControl.ImagingHandle.GetImageFileProbeName());

                    UpdateBackscatterFileOpenEvent(true);
                }
            }
        }

        /// <summary>
        /// Load an existing cine file for review.
        /// </summary>
        private void ReviewButtonLoadCine_Click(object sender, RoutedEventArgs e)
        {
            // Opens a .cine file through the imaging control, starting in the same folder as the
            // image dialog.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Cine Data (*.cine)|*.cine||";
            fileDialog.Title = "Open cine file";
            fileDialog.InitialDirectory = sImageFolder;

            if (ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.MIDEREN)
            {
                CustomerMIDEREN customerMIDERENHandle = new CustomerMIDEREN();
                fileDialog.InitialDirectory = customerMIDERENHandle.MIDERENSessionFolderPath;
            }

            if (fileDialog.ShowDialog() == true)
            {
                string filename = fileDialog.FileName;

                if (ImagingControl.ImagingHandle.OpenCine(filename))
                {
                    // Settings subscribers are notified first, then the display text, M-mode
                    // information and cine-open event follow.
                    UpdateAdvancedControlSettings();
                    DataDispatcher.AdvancedScanControlHandle.bScanningMode = false;
                    UpdateDisplayDepthEvent((ImagingControl.ImagingHandle.GetImageFileDepth() / 10).ToString());
                    UpdateDisplayFrequencyEvent(ImagingControl.ImagingHandle.GetImageFileFrequency().ToString());
                    UpdateDisplayProbeNameEvent(ImagingControl.ImagingHandle.GetImageFileProbeName());
                    DataDispatcher.ScanPageHandle.MmodeInfoDisplay(ImagingControl.ImagingHandle.GetMmode());
                    UpdateCineFileOpenEvent(true);
                    // The buffer-loaded event is raised only when bCineButtonActive changes from
                    // false to true, so repeated cine loads while it is active do not raise it
                    // again.
                    if (DataDispatcher.ScanPageHandle != null)
                        if (!DataDispatcher.ScanPageHandle.bCineButtonActive)
                        {
                            DataDispatcher.ScanPageHandle.bCineButtonActive = true;
                            UpdateCineBufferLoadedEvent(true);
                        }
                }
            }
        }
    }
}
