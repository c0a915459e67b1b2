/*
 * Configures the help menu's buttons and opens the user manual. The constructor gives the three
 * buttons the same padding with no left inset. It then takes each button's enabled state or label
 * from the help-tab settings returned by ImagingControl.CustomInterfaceHandle. The view-help click
 * opens a PDF under the default data folder and shows any failure in a message box.
 */
using DataPersistance;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace GalreNor.App
{
    /// <summary>
    /// Interaction logic for HelpMenuControl.xaml
    /// </summary>
    public partial class HelpMenuControl : UserControl
    {
        public HelpMenuControl()
        {
            this.InitializeComponent();
            HelpManuStackPanel.Margin = new Thickness(4, 4, 4, 4);

            double LeftThickness = 0;

            double rightThickness = HelpMenuCheckUpdateButton.Padding.Right;

            double TopThickness = HelpMenuCheckUpdateButton.Padding.Top;

            double BottomThickness = HelpMenuCheckUpdateButton.Padding.Bottom;

            HelpMenuViewHelpButton.Padding = new Thickness(LeftThickness, TopThickness, rightThickness, BottomThickness);
            HelpMenuCheckUpdateButton.Padding = new Thickness(LeftThickness, TopThickness, rightThickness, BottomThickness);
            HelpMenuAboutGalreNorButton.Padding = new Thickness(LeftThickness, TopThickness, rightThickness, BottomThickness);

            HelpMenuViewHelpButton.IsEnabled = ImagingControl.CustomInterfaceHandle.GetHelpTabItems().ViewHelpButton;
            HelpMenuCheckUpdateButton.IsEnabled = ImagingControl.CustomInterfaceHandle.GetHelpTabItems().CheckUpdateButton;
            // This sets Content rather than IsEnabled, so this setting supplies what the about
            // button shows.
            HelpMenuAboutGalreNorButton.Content = ImagingControl.CustomInterfaceHandle.GetHelpTabItems().AboutGalreNorButton;
        }

        private void HelpMenuViewHelpButton_Click(object sender, RoutedEventArgs e)
        {
            string LocalAppData = new ConfigFiles().DefaultDataFolderPath;

            try
            {
                // Any exception from Process.Start, such as a missing manual, is caught and its
                // message shown.
                Process.Start(LocalAppData + @"\Manuals\GalreNor User Manual.pdf");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
        }
    }
}
