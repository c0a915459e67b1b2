using System.Windows;
using System.Windows.Controls;

namespace GalreNor.App
{
    /// <summary>
    /// "Delete preset?" confirmation: DELETE asks the presets list to delete its selected preset.
    /// </summary>
    public partial class DeletePresetControl : UserControl
    {
        public delegate void DeletePresetHandler();
        public event DeletePresetHandler OnDeletePresetEvent;

        public DeletePresetControl()
        {
            InitializeComponent();
            DataDispatcher.DeletePresetControlHandle = this;
        }

        private void DeletePresetDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnDeletePresetEvent != null)
            {
                OnDeletePresetEvent();
            }
        }
    }
}
