/*
 * Example host of the imaging control: a window with the control in it. It initialises the hardware,
 * selects the first probe and starts scanning; closing the window stops the probe and closes the
 * control. An optional argument gives the seconds after which the window closes by itself.
 */
using System;
using System.Windows.Forms;
using UltrasoundControl;

namespace ImagingExample
{
    internal class ImagingForm : Form
    {
        private readonly UltrasoundArrayControl imaging;

        public ImagingForm(int seconds)
        {
            Text = "Imaging example";
            ClientSize = new System.Drawing.Size(732, 553);
            imaging = new UltrasoundArrayControl();
            imaging.Dock = DockStyle.Fill;
            Controls.Add(imaging);

            imaging.ProbeAttached += (s, e) => Console.WriteLine("probe attached");
            imaging.ScanOnButtonPress += (s, e) => Console.WriteLine("probe button pressed");
            imaging.ImageUpdated += (s, e) => Text = "Imaging example - " + imaging.GetFramesPerSecRate() + " fps";

            if (seconds > 0)
            {
                Timer closeTimer = new Timer();
                closeTimer.Interval = seconds * 1000;
                closeTimer.Tick += (s, e) => Close();
                closeTimer.Start();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            imaging.InitializeUltrasoundControlHardware();
            imaging.PushbuttonImageEnabled(true);
            Console.WriteLine("probes: " + imaging.GetNumberOfProbes());
            if (imaging.GetNumberOfProbes() > 0)
            {
                imaging.SelectThisProbe(0);
                Console.WriteLine("probe ID: " + imaging.GetProbeID(0) + ", depth: " + imaging.GetDepth() + " mm");
                imaging.StartProbe();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            imaging.StopProbe();
            imaging.CloseComponent();
            base.OnFormClosing(e);
        }
    }

    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            int seconds = (args.Length > 0) ? int.Parse(args[0]) : 0;
            Application.EnableVisualStyles();
            Application.Run(new ImagingForm(seconds));
        }
    }
}
