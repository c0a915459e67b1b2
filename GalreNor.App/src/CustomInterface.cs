using System.Windows;
using DataPersistance;

namespace GalreNor.App
{
    /// <summary>
    /// The customer the program runs for, its application mode, the patient a customer program
    /// handed over, and which items the help, presets, advanced and review screens show.
    /// </summary>
    public class CustomInterface
    {
        private readonly CUSTOMERTYPE customerType;

        public string sApplicationMode = "";
        public string sCustomerPatientName = "";
        public string sCustomerPatientID = "";
        public string sCustomerPatientDOB = "";
        public string sCustomerPatientSex = "";

        public CustomInterface(CUSTOMERTYPE customertype, string applicationmode)
        {
            customerType = customertype;
            sApplicationMode = applicationmode;
        }

        public CUSTOMERTYPE GetCustomerType()
        {
            return customerType;
        }

        public HelpTabItems GetHelpTabItems()
        {
            return new HelpTabItems();
        }

        public PresetsItems GetPresetsItems()
        {
            return new PresetsItems();
        }

        public AdvControlsItems GetAdvControlsItems()
        {
            return new AdvControlsItems();
        }

        public ReviewTabItems GetReviewTabItems()
        {
            return new ReviewTabItems();
        }
    }

    /// <summary>
    /// Items of the help menu: the two buttons' enable state and the about button's label.
    /// </summary>
    public class HelpTabItems
    {
        public bool ViewHelpButton = true;
        public bool CheckUpdateButton = true;
        public object AboutGalreNorButton = "About";
    }

    /// <summary>
    /// Items of the presets tab.
    /// </summary>
    public class PresetsItems
    {
        public Visibility GainSliderVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Items of the advanced scan screen: what is shown, and what is enabled while a probe is attached.
    /// </summary>
    public class AdvControlsItems
    {
        public Visibility GainSliderVisibility = Visibility.Visible;
        public Visibility ContrastSliderVisibility = Visibility.Visible;
        public Visibility NearGainSliderVisibility = Visibility.Visible;
        public Visibility MidGainSliderVisibility = Visibility.Visible;
        public Visibility FarGainSliderVisibility = Visibility.Visible;
        public Visibility CFMGainSliderVisibility = Visibility.Visible;
        public Visibility PowerSliderVisibility = Visibility.Visible;
        public Visibility Filter1ButtonVisibility = Visibility.Visible;
        public Visibility Filter2ButtonVisibility = Visibility.Visible;
        public Visibility SavePresetButtonVisibility = Visibility.Visible;
        public Visibility ResetPresetButtonVisibility = Visibility.Visible;
        public bool CFMGainSlider = true;
        public bool PowerSlider = true;
        public bool SavePresetButton = true;
        public bool ResetPresetButton = true;
    }

    /// <summary>
    /// Items of the review screen.
    /// </summary>
    public class ReviewTabItems
    {
        public Visibility ExamListBoxVisibiltity = Visibility.Visible;
        public Visibility ButtonSaveChangesVisibility = Visibility.Visible;
        public Visibility ButtonDeleteVisibility = Visibility.Visible;
        public Visibility ButtonPrintVisibility = Visibility.Visible;
        public Visibility ButtonReportVisibility = Visibility.Visible;
        public Visibility ButtonExitVisibility = Visibility.Visible;
        public Visibility ButtonCineLoadVisibility = Visibility.Visible;
        public Visibility ButtonLoadImageVisibility = Visibility.Visible;
    }
}
