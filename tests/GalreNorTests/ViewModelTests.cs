/*
 * Tests ApplicationViewModel commands through their visible properties and the PropertyChanged
 * events they raise. A shared overlay is shown while any menu, dialog or popup is open. It stays
 * on until the last of them closes.
 */
using System.Collections.Generic;
using GalreNor.App.Core;
using Xunit;

public class ViewModelTests
{
    /// <summary>
    /// Must be attached before any command runs. The handler stays attached for the life of the
    /// view model and records property names in the order they are raised.
    /// </summary>
    static List<string> Record(ApplicationViewModel vm)
    {
        var names = new List<string>();
        vm.PropertyChanged += (s, e) => names.Add(e.PropertyName);
        return names;
    }

    [Fact]
    public void ReviewCommandTogglesTheMenuAndTheOverlay()
    {
        var vm = new ApplicationViewModel();
        var names = Record(vm);
        vm.ReviewButtonCommand.Execute(null);
        Assert.True(vm.ReviewMenuVisible);
        Assert.True(vm.OverlayOpacity);
        // One press raises the menu, then the checked state, then the overlay, in that order.
        Assert.Equal(new[] { "ReviewMenuVisible", "IsCheckedReview", "OverlayOpacity" }, names);
        vm.ReviewButtonCommand.Execute(null);
        Assert.False(vm.ReviewMenuVisible);
        Assert.False(vm.OverlayOpacity);
        // A second press hides the menu and the overlay, but IsCheckedReview stays true.
        Assert.True(vm.IsCheckedReview);
    }

    [Fact]
    public void OverlayStaysWhileAnotherDialogIsOpen()
    {
        var vm = new ApplicationViewModel();
        vm.NewExamButtonCommand.Execute(null);
        // Opening and then closing the patient menu while the new-exam dialog is open leaves the
        // overlay on. It only goes off when that dialog is cancelled.
        vm.PatientButtonCommand.Execute(null);
        vm.PatientButtonCommand.Execute(null);
        Assert.False(vm.PatientMenuVisible);
        Assert.True(vm.NewExamDialogBoxVisible);
        Assert.True(vm.OverlayOpacity);
        vm.NewExamCancelCommand.Execute(null);
        Assert.False(vm.OverlayOpacity);
    }

    [Fact]
    public void HelpPopupAnnouncesAnyPopupFirst()
    {
        var vm = new ApplicationViewModel();
        var names = Record(vm);
        vm.ShowHelpPopupCommand.Execute(null);
        Assert.True(vm.AnyPopupVisible);
        // AnyPopupVisible is raised before HelpPopupVisible. A click away then hides the help
        // popup.
        Assert.Equal(new[] { "AnyPopupVisible", "HelpPopupVisible" }, names);
        vm.PopupClickawayCommand.Execute(null);
        Assert.False(vm.HelpPopupVisible);
    }
}
