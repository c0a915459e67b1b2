using System.Windows.Controls;

namespace GalreNor.App
{
    /// <summary>
    /// Shows the probe that is attached and the depth its settings were applied with. When a probe
    /// is attached or removed it tells the presets list to show that probe's presets.
    /// </summary>
    public partial class ProbeFactoryDefaults : UserControl
    {
        public delegate void ProbeNameHandler(int probeindex);
        public event ProbeNameHandler OnUpdateProbeName;

        public ProbeFactoryDefaults()
        {
            InitializeComponent();
            DataDispatcher.ProbeFactoryDefaultsHandle = this;

            ImagingControl.ImagingHandle.ProbeAttached += (sender, e) => UpdateProbeName();
            ImagingControl.ImagingHandle.ProbeDetached += (sender, e) => UpdateProbeName();
        }

        /// <summary>
        /// Shows the depth (mm) the probe's settings were applied with.
        /// </summary>
        public void SetDepthEvent(int depth)
        {
            ProbeFactoryDefaultsProbeName.Text = "Probe: " + ImagingControl.ImagingHandle.GetCurrentProbeName();
            ProbeFactoryDefaultsDepth.Text = "Depth: " + (depth / 10.0).ToString() + " cm";
        }

        private void UpdateProbeName()
        {
            ProbeFactoryDefaultsProbeName.Text = "Probe: " + ImagingControl.ImagingHandle.GetCurrentProbeName();
            if (OnUpdateProbeName != null)
            {
                OnUpdateProbeName(ImagingControl.ImagingHandle.GetCurrentProbeIndex());
            }
        }
    }
}
