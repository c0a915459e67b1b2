/*
 * Checks image filtering, speckle reduction, colour flow, cine export to video and voice recording
 * through the imaging control on the simulated probe. Each test runs through WithControl, which
 * stores the control in a field for the helpers. Most tests scan briefly to fill the cine, redraw
 * one stored frame under different settings, and compare bitmap copies by roughness or pixel by
 * pixel. The colour-flow box is read by reflection from the control's internal image objects, and
 * saved videos are inspected by running ffprobe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DataPersistance;
using UltrasoundControl;
using Xunit;

namespace GalreNorTests
{
    // Image filters, colour flow, cine to video and voice recording through the imaging control on the simulated probe.
    [Collection("SimulatedProbe")]
    public class FilterCfmCineVoiceTests
    {
        /// <summary>
        /// WithControl sets this for the length of one test, and the helpers read it, so they work
        /// only inside a WithControl body.
        /// </summary>
        private UltrasoundArrayControl control;

        // each test on its own control (ControlProbeTests.WithControl: made, hardware initialised, closed)
        private void WithControl(Action job)
        {
            ControlProbeTests.WithControl(c => { control = c; job(); });
        }

        private Bitmap DrawFrame(int frame)
        {
            // Redraws one stored frame and returns a copy, so the result keeps this frame even
            // after later draws change the control's bitmap.
            control.DrawCineFrameImage(frame);
            return new Bitmap(control.GetImageBitmap());
        }

        // mean absolute difference between neighbouring pixels (grey level): the image's roughness
        private static double Roughness(Bitmap bmp)
        {
            byte[] g = ControlImageTests.Pixels(bmp);
            // Averages |g[i] - g[i-1]| over every pixel except the first of each row, so no
            // difference crosses a row boundary; with a width of 4, for example, indices 0, 4, 8
            // and so on are skipped.
            return System.Linq.Enumerable.Average(System.Linq.Enumerable.Where(System.Linq.Enumerable.Range(0, g.Length), i => i % bmp.Width != 0), i => (double)Math.Abs(g[i] - g[i - 1]));
        }

        private static bool SamePixels(Bitmap a, Bitmap b)
        {
            // Compares every second row and column within a's size; b must be at least as large,
            // or GetPixel throws.
            for (int y = 0; y < a.Height; y += 2)
                for (int x = 0; x < a.Width; x += 2)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }

        [Fact]
        public void FilterSetChangesTheImageAsItsParametersSay()
        {
            WithControl(() =>
            {
                ControlProbeTests.Scan(control, 800);
                // The frame index left after the scan picks the one frame that is redrawn under
                // each setting.
                int frame = control.GetCineFrameIndex();

                control.SetImageFilterEnable(false);
                double plain = Roughness(DrawFrame(frame));

                control.SetImageFilterEnable(true);
                control.SetImageFilter("2");                      // soft tissue: uniformity P6/P7 = 5050
                Assert.Equal("2", control.GetImageFilterName());
                double soft = Roughness(DrawFrame(frame));
                control.SetImageFilter("4");                      // edge enhancement: P4/P5 = 2020
                double edge = Roughness(DrawFrame(frame));

                // Starts from filter 2's default parameters, raises entries 6 and 7 to 9090, and
                // applies the list as the current set.
                List<float> strongerSmoothing = control.GetDefaultImageFilterParams("2");
                strongerSmoothing[6] = strongerSmoothing[7] = 9090;
                control.ApplyImageFilterSet(strongerSmoothing);
                double smoother = Roughness(DrawFrame(frame));

                // The soft filter must be at least 10 percent smoother than the unfiltered frame,
                // the edge filter at least 10 percent rougher, and the stronger smoothing smoother
                // still than the soft filter.
                Assert.True(soft < plain * 0.9, $"soft {soft} plain {plain}");
                Assert.True(edge > plain * 1.1, $"edge {edge} plain {plain}");
                Assert.True(smoother < soft, $"P6/P7 9090 {smoother}, 5050 {soft}");
                control.SetImageFilterEnable(false);
            });
        }

        [Fact]
        public void FilterSetIsReadFromFilterIniAndFilteringCanBeDisabled()
        {
            WithControl(() =>
            {
                // The folder gets a trailing separator before it is passed to AcuImageFilter and
                // to SetImageFilterFolderName.
                string folder = PatientTests.NewFolder() + Path.DirectorySeparatorChar;
                using (AcuImageFilter file = new AcuImageFilter(folder))
                {
                    // Filter 5's defaults are written under the name "mine", so loading "mine"
                    // from the folder must give the same pixels as the built-in filter 5.
                    file.FilterParams = control.GetDefaultImageFilterParams("5");
                    file.WriteAcuFilterParamsFile("mine");
                }
                ControlProbeTests.Scan(control, 500);
                int frame = control.GetCineFrameIndex();
                control.SetImageFilterEnable(false);
                Bitmap plain = DrawFrame(frame);

                control.SetImageFilterEnable(true);
                control.SetImageFilter("5");
                Bitmap builtIn = DrawFrame(frame);
                control.SetImageFilterFolderName(folder);
                control.SetImageFilter("mine");
                Bitmap fromFile = DrawFrame(frame);
                control.SetImageFilterEnable(false);
                Bitmap disabled = DrawFrame(frame);
                // The filter folder is reset to an empty name before the control is closed.
                control.SetImageFilterFolderName("");

                Assert.False(SamePixels(plain, builtIn));
                Assert.True(SamePixels(builtIn, fromFile));
                Assert.True(SamePixels(plain, disabled));
            });
        }

        [Fact]
        public void FiltersSetAsAtTheStartApplyAndZeroLeavesTheImage()
        {
            WithControl(() =>
            {
                ControlProbeTests.Scan(control, 500);
                int frame = control.GetCineFrameIndex();
                Bitmap plain = DrawFrame(frame);
                // as the program's start (MainWindow_Loaded) sets them
                control.SetImageFilterFolderName(new ConfigFiles().DefaultDataSettingsFolder);
                control.SetImageFilterEnable(true);
                control.SetImageFilter("0");
                // Filter 0 must leave the drawn frame unchanged, and filter 4 must change it.
                Assert.True(SamePixels(plain, DrawFrame(frame)));
                control.SetImageFilter("4");
                Assert.False(SamePixels(plain, DrawFrame(frame)));
                control.SetImageFilterEnable(false);
                control.SetImageFilterFolderName("");
            });
        }

        [Fact]
        public void DefaultFilterNamesAndParameters()
        {
            WithControl(() =>
            {
                List<string> names = control.GetDefaultImageFilterNames();
                Assert.Contains("0", names);
                Assert.Contains("2", names);
                Assert.Contains("4", names);
                // Filter 4 has 51 parameters with 2020 at index 4, and an unknown name gives an
                // empty list.
                Assert.Equal(51, control.GetDefaultImageFilterParams("4").Count);
                Assert.Equal(2020f, control.GetDefaultImageFilterParams("4")[4]);
                Assert.Empty(control.GetDefaultImageFilterParams("no such filter"));
            });
        }

        [Fact]
        public void SpeckleReductionSmoothsTheImage()
        {
            WithControl(() =>
            {
                ControlProbeTests.Scan(control, 500);
                int frame = control.GetCineFrameIndex();
                control.SetImageFilterEnable(true);
                control.SetImageFilter("0");                      // no filtering of its own
                double plain = Roughness(DrawFrame(frame));
                // Speckle reduction on top of filter 0 must lower the roughness by more than 10
                // percent.
                control.SetSRFilter(true);
                double reduced = Roughness(DrawFrame(frame));
                control.SetSRFilter(false);
                control.SetImageFilterEnable(false);

                Assert.True(reduced < plain * 0.9, $"SR {reduced} plain {plain}");
            });
        }

        // the CFM box of the scan converter (pixels of the bitmap that have a colour-flow table entry)
        private unsafe Rectangle CfmBox()
        {
            // Follows the current image handle to its managed image, then through its
            // scanConverter and stArrayConverterCFM fields, and builds the rectangle from
            // ptFirstPixel and SizeImage. The values are read at the time of the call.
            object image = Module1.GetManagedImage((ImageHandle*)Module1.usbProbeImage);
            object conv = Field(Field(image, "scanConverter"), "stArrayConverterCFM");
            Point first = (Point)Field(conv, "ptFirstPixel");
            Size size = (Size)Field(conv, "SizeImage");
            return new Rectangle(first, size);
        }

        internal static object Field(object o, string name)
        {
            // Reads an instance field, public or private, by name. GetField returns null for a
            // missing name, so GetValue then throws a NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        private static List<Point> ColouredPixels(Bitmap bmp)
        {
            var list = new List<Point>();
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    // A pixel counts as coloured when its red, green and blue are not all equal;
                    // grey pixels have all three equal.
                    if (c.R != c.G || c.G != c.B)
                        list.Add(new Point(x, y));
                }
            return list;
        }

        [Fact]
        public void ColourFlowGivesColouredPixelsInsideTheBoxOnly()
        {
            WithControl(() =>
            {
                control.TurnCFMmode(true);
                Assert.True(control.GetCFMmode());
                Assert.Equal(control.GetDefaultCFMGain(), control.GetCFMGain());   // set before use
                ControlProbeTests.Scan(control, 1000);
                Bitmap cfm = new Bitmap(control.GetImageBitmap());
                // The box is read right after the colour-flow scan, before CFM is turned off.
                Rectangle box = CfmBox();

                control.TurnCFMmode(false);
                ControlProbeTests.Scan(control, 500);
                Bitmap bmode = new Bitmap(control.GetImageBitmap());

                List<Point> coloured = ColouredPixels(cfm);
                Assert.NotEmpty(coloured);
                // Every coloured pixel of the CFM image must lie inside the box, and the B-mode
                // image must have no coloured pixels.
                Assert.All(coloured, p => Assert.True(box.Contains(p), $"{p} outside {box}"));
                Assert.Empty(ColouredPixels(bmode));
            });
        }

        private static string FFprobe(string entries, string file)
        {
            // -count_frames makes ffprobe decode the stream to count its frames, and csv=p=0
            // prints the values without the section name. The text is returned as printed.
            var info = new ProcessStartInfo("ffprobe", "-v error -count_frames " + entries + " -of csv=p=0 \"" + file + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process p = Process.Start(info))
            {
                // The output is read to the end before WaitForExit, so a full stdout pipe cannot
                // block ffprobe while this method waits.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void CineIsSavedAsAVideoWithItsFrames()
        {
            WithControl(() =>
            {
                ControlProbeTests.Scan(control, 1000);
                // The expected frame count is the last frame index plus 1, and ffprobe's count,
                // with its trailing comma trimmed, must match it.
                int frames = control.GetCineFrameIndex() + 1;
                // A unique temp name keeps runs apart, and the file is deleted at the end.
                string file = Path.Combine(Path.GetTempPath(), "cine" + Guid.NewGuid().ToString("N") + ".avi");

                control.SaveCineMPEG(file);

                Assert.True(File.Exists(file));
                Assert.Equal(frames.ToString(), FFprobe("-select_streams v:0 -show_entries stream=nb_read_frames", file).Trim().TrimEnd(','));
                Assert.True(control.GetMPEGConversionTime() > 0);
                File.Delete(file);
            });
        }

        [Fact]
        public void OnlyInAudioModeTheVideoCarriesTheVoiceRecordingOfItsCine()
        {
            WithControl(() =>
            {
                control.SetAudio(true);
                ControlProbeTests.Scan(control, 800);
                control.StartVoiceRecording(500);
                ControlProbeTests.Wait(700);
                control.StopVoiceRecording();
                string file = Path.Combine(Path.GetTempPath(), "voice" + Guid.NewGuid().ToString("N") + ".avi");

                control.SaveCineMPEG(file);
                // In audio mode, a recording made after the scan gives the video an audio stream.
                Assert.Contains("audio", FFprobe("-show_entries stream=codec_type", file));

                // a new cine without a recording of its own, then audio mode off: no sound track
                ControlProbeTests.Scan(control, 500);
                control.SaveCineMPEG(file);
                Assert.DoesNotContain("audio", FFprobe("-show_entries stream=codec_type", file));
                // A recording made before audio mode is switched off still gives no audio stream.
                control.StartVoiceRecording(300);
                ControlProbeTests.Wait(400);
                control.StopVoiceRecording();
                control.SetAudio(false);
                control.SaveCineMPEG(file);
                Assert.DoesNotContain("audio", FFprobe("-show_entries stream=codec_type", file));
                File.Delete(file);
            });
        }

        private static double WavMilliseconds(string file)
        {
            byte[] wav = File.ReadAllBytes(file);
            // Reads the canonical 44-byte WAV header: the byte rate is at offset 28 and the data
            // chunk length at offset 40. For example, 13230 data bytes at 22050 bytes per second
            // give 600 ms.
            int byteRate = BitConverter.ToInt32(wav, 28);
            int dataLength = BitConverter.ToInt32(wav, 40);
            return dataLength * 1000.0 / byteRate;
        }

        [Fact]
        public void VoiceRecordingPlaysBackWithItsRecordedLength()
        {
            WithControl(() =>
            {
                string speaker = Path.Combine(Path.GetTempPath(), "speaker" + Guid.NewGuid().ToString("N") + ".wav");
                // The environment variable names the file the played sound is written to, and it
                // is set before anything is recorded or played.
                Environment.SetEnvironmentVariable("WINMM_STUB_OUTPUT", speaker);

                // Both start and stop return the 600 ms asked for, although 900 ms pass between
                // them.
                Assert.Equal(600, control.StartVoiceRecording(600));
                ControlProbeTests.Wait(900);
                Assert.Equal(600, control.StopVoiceRecording());

                Assert.Equal(1, control.OpenPlayingVoiceRecording());
                Assert.Equal(600, control.PlayVoiceRecording());
                ControlProbeTests.Wait(150);
                control.PauseVoiceRecording();
                ControlProbeTests.Wait(700);                                 // paused: the recording has not played out yet
                // After 150 ms of playing and 700 ms paused, less than 500 ms of sound may have
                // been written.
                Assert.True(WavLengthSoFar(speaker) < 500);
                control.ResumeVoiceRecording();
                ControlProbeTests.Wait(800);

                // After resuming, the whole 600 ms must be in the file, within 10 ms.
                Assert.InRange(WavMilliseconds(speaker), 590, 610);
            });
        }

        // the loudspeaker file while it is still being written: its length from the file size
        private static double WavLengthSoFar(string file)
        {
            byte[] wav = File.ReadAllBytes(file);
            // Estimates the length from the file size: the bytes after the 44-byte header, at
            // 11025 bytes per second. For example, 3352 bytes give about 300 ms.
            return (wav.Length - 44) * 1000.0 / 11025;
        }

        [Fact]
        public void StoppingARecordingThatWasNotStartedGivesNoTime()
        {
            WithControl(() =>
            {
                // Stopping when no recording was started returns 0 ms.
                Assert.Equal(0, control.StopVoiceRecording());
            });
        }
    }
}
