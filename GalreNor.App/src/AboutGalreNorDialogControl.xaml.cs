/*
 * Fills an About panel's text blocks when the control loads. Product and company text comes from
 * an AboutFile object, fixed version and mark strings are set in code, and library, firmware and
 * probe serial values are queried from the imaging handle. It then subscribes to the
 * probe-selection event, if a probe-selection control exists, so a later probe change rewrites
 * only the firmware and serial lines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GalreNor.App
{
    /// <summary>
    /// Interaction logic for AboutGalreNorDialogControl.xaml
    /// </summary>
    public partial class AboutGalreNorDialogControl : UserControl
    {
        #region ================== Constructors ==================
        public AboutGalreNorDialogControl()
        {
            InitializeComponent();
            Unloaded += UserControl_Unloaded;
        }
        #endregion ================== Constructors ==================

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A fresh AboutFile is built on each load, and every product and company text below
            // reads from this one instance.
            DataPersistance.AboutFile lAboutFile = new DataPersistance.AboutFile();

            AboutGalreNorHeader.Text = "About " + lAboutFile.ProductName;
            AboutGalreNorApplicationName.Text = lAboutFile.ProductName;

            // The version text depends only on this mode string: an exact, case-sensitive match
            // picks the first version, and any other value, including null, picks the second.
            if (ImagingControl.CustomInterfaceHandle.sApplicationMode == "ViewBladder11")
            {
                AboutGalreNorVersion.Text = "Version 2.0.0.2";
            }
            else
            {
                AboutGalreNorVersion.Text = "Version 1.1.7.4";
            }

            AboutGalreNorExtensionVersion.Text = "Extension ver. " + lAboutFile.AppExtensionVer;
            AboutGalreNorCopyright.Text = "Copyright 2009-2025";
            AboutGalreNorCompanyName.Text = lAboutFile.CompanyName;
            AboutGalreNorContactNumber.Text = "Tel. " + lAboutFile.CompanyPhoneNr;
            AboutGalreNorWebsite.Text = lAboutFile.CompanyWebsite;

            AboutGalreNorProductUDI.Text = "Product UDI: " + lAboutFile.ProductUDICode;

            // These three values are queried live at each load, so the text shows whatever the
            // handle reports at that moment.
            AboutGalreNorDLLVersion.Text = "DLL version " +
                                            ImagingControl.ImagingHandle.GetBaseLibraryVersion();
            AboutGalreNorFirmwareVersion.Text = "Firmware ver. " +
                                                ImagingControl.ImagingHandle.GetProbeFirmwareVersion();
            AboutGalreNorProbeSN.Text = "Probe S/N: " +
                                                ImagingControl.ImagingHandle.GetProbeSerialNumber();

            AboutGalreNorCEMark.Text = "CE 2797" + "   " + "MD";

            //? ----- Events Subscription ------
            if (DataDispatcher.ProbeSelectionControlHandle != null)
            {
                // Without a probe-selection control the dialog still loads, but its probe lines
                // stay as read at load.
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateProbeSelectionEvent +=
                    new ProbeSelectionControl.ProbeSelectionHandler(HandleNewProbeSelected);
            }
            //? --------------------------------
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataDispatcher.ProbeSelectionControlHandle != null)
            {
                DataDispatcher.ProbeSelectionControlHandle.OnUpdateProbeSelectionEvent -=
                    new ProbeSelectionControl.ProbeSelectionHandler(HandleNewProbeSelected);
            }
        }

        /// <summary>
        /// Repeats the two probe queries from load, leaving every probe-independent line unchanged.
        /// </summary>
        private void HandleNewProbeSelected()
        {
            AboutGalreNorFirmwareVersion.Text = "Firmware ver. " +
                                             ImagingControl.ImagingHandle.GetProbeFirmwareVersion();
            AboutGalreNorProbeSN.Text = "Probe S/N: " +
                                             ImagingControl.ImagingHandle.GetProbeSerialNumber();
        }
    }
}
