/*
 * Holds the preset name field used to save a preset. Clicking the button raises
 * OnAddNewPresetEvent with the field's text if it is not empty. The field follows the probe
 * selection control: it is filled from sCurrentPresetName on Initialized and Loaded, and it is
 * updated through that control's OnUpdatePresetNameEvent. The first instance built becomes
 * DataDispatcher.SaveChangesPresetControlHandle.
 */
using System.Windows;
using DataPersistance;
using System.Windows.Controls;

namespace GalreNor.App
{
    /// <summary>
    /// Interaction logic for SaveChangesPresetControl.xaml
    /// </summary>
    public partial class SaveChangesPresetControl : UserControl
    {
        public delegate void PresetEditHandler(string input);

        public event PresetEditHandler OnAddNewPresetEvent;

        public SaveChangesPresetControl()
        {
            this.InitializeComponent();
            // Only the first instance is registered; later ones leave the shared handle unchanged.
            if (DataDispatcher.SaveChangesPresetControlHandle == null)
            {
                DataDispatcher.SaveChangesPresetControlHandle = this;
            }
            if (DataDispatcher.ProbeSelectionControlHandle != null)   
            {
                // Subscribes only if the probe selection control already exists; Loaded subscribes
                // again later.
                DataDispatcher.ProbeSelectionControlHandle.OnUpdatePresetNameEvent += HandlePresetNameSelected;
            }
        }

        protected void UpdateAddPresetEvent(string presetname)

        {
            // The check avoids invoking the event when no handler is attached.
            if (OnAddNewPresetEvent != null)
            {
                OnAddNewPresetEvent(presetname);
            }
        }

        private void NewPresetButton_Click(object sender, RoutedEventArgs e)
        {
            if (NewPresetTextbox.Text.Length > 0)
            {
                UpdateAddPresetEvent(NewPresetTextbox.Text);
            }
        }

        public void HandlePresetNameSelected(string presetname)
        {
            // Example: for MIDEREN, "ᴬAbdomen" becomes "Abdomen"; other customer types keep the
            // name unchanged.
            if((ImagingControl.CustomInterfaceHandle.GetCustomerType() == CUSTOMERTYPE.MIDEREN) 
                && presetname.Contains("ᴬ"))
            {
                // drop the leading marker character for MIDEREN
                presetname = presetname.Substring(1);   
            }
            NewPresetTextbox.Text = presetname;
        }

        private void SavePresetChangesControl_Initialized(object sender, System.EventArgs e)
        {
            // Initialized runs before Loaded, so the field gets the current preset name early, and
            // Loaded sets it again.
            if(DataDispatcher.ProbeSelectionControlHandle != null)
            {
                NewPresetTextbox.Text = DataDispatcher.ProbeSelectionControlHandle.sCurrentPresetName;
            }
        }

        private void SavePresetChangesControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataDispatcher.ProbeSelectionControlHandle != null)
            {
                NewPresetTextbox.Text = DataDispatcher.ProbeSelectionControlHandle.sCurrentPresetName;
            }

            if (DataDispatcher.ProbeSelectionControlHandle != null) 
            { 
                // Removing before adding leaves one subscription from this instance, even after
                // the constructor subscribed or Loaded fires again.
                DataDispatcher.ProbeSelectionControlHandle.OnUpdatePresetNameEvent -= this.HandlePresetNameSelected;
                DataDispatcher.ProbeSelectionControlHandle.OnUpdatePresetNameEvent += this.HandlePresetNameSelected; 
            }        
        }
    }
}
