/*
 * Profile page code-behind that builds a ProfileViewModel, binds it, and sends user actions to it:
 * picking, capturing or removing a profile photo, turning profile sharing on or off with a
 * confirmation before hiding, saving when a field loses focus, and animating a saved indicator.
 * IsPageVisible becomes true only after OnAppearing has loaded data, so the toggle and indicator
 * handlers ignore changes raised before then.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Profile;
using EvdeTo.Views.Shared;
using System.ComponentModel;

namespace EvdeTo.Views.Event.Profile;

public partial class Profile : BaseContentPage
{
    private readonly ProfileViewModel _viewModel;
    public Profile()
        : base(false)
    {
        try
        {
            InitializeComponent();

            _viewModel = new ProfileViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    bool IsPageVisible { get; set; }

    private void ChangeProfilePic(object sender, EventArgs args)
    {
        try
        {
            Dispatcher.DispatchAsync(async () =>
            {
                var action = await DisplayActionSheet(Strings.ChangeProfilePic, Strings.Cancel, null,
                    [Strings.ChooseFromLibrary, Strings.TakePhoto, Strings.RemovePhoto]);
                // The chosen label is matched against the same localized strings passed to the
                // sheet; cancel or dismissal matches no branch and does nothing.
                if (action == Strings.ChooseFromLibrary)
                {
                    // Library and camera photos are both requested at 480 by 480.
                    var photo = await MediaPickerHelper.PickPhotoAsync(480, 480);
                    if (photo == null) return;
                    _viewModel.UpdateProfileImage(photo);
                }
                else if (action == Strings.TakePhoto)
                {
                    // Devices without a camera get an alert instead of a capture attempt.
                    if (!MediaPicker.Default.IsCaptureSupported)
                    {
                        await DisplayAlert(Strings.NoCamera, Strings.NoCameraAvailable, Strings.Ok.ToUpper());
                        return;
                    }
                    var photo = await MediaPickerHelper.CapturePhotoAsync(480, 480);
                    if (string.IsNullOrEmpty(photo)) return;
                    _viewModel.UpdateProfileImage(photo);
                }
                else if (action == Strings.RemovePhoto)
                    _viewModel.UpdateProfileImage(null);
            });
            
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Data loads before IsPageVisible is set, so toggle changes made by that load don't
            // trigger a save.
            _viewModel.GetData();
            IsPageVisible = true;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private async void ShareInfo_OnToggled(object sender, ToggledEventArgs e)
    {
        try
        {
            if (!IsPageVisible) return;
            // Only switching sharing off asks for confirmation; cancelling sets ShareProfile back
            // to true, and the save below runs either way.
            if (!e.Value)
            {
                var result = await DisplayAlert(Strings.HideProfile, Strings.HideProfileDesc,
                    Strings.Continue, Strings.Cancel);
                if (!result)
                    _viewModel.ShareProfile = true;
            }

            _viewModel.SaveProfile();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Runs when an input loses focus, so each edited field is saved as the user leaves it.
    /// </summary>
    private void SaveProfile(object sender, FocusEventArgs e)
    {
        try
        {
            _viewModel.SaveProfile();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private async void SavedIndicator_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        try
        {
            if (!IsPageVisible || SavedIndicator == null) return;
            // Fades in over 200 ms, holds 1000 ms and fades out over 200 ms, about 1.4 s in all,
            // then clears ShowSavedIndicator.
            if (e.PropertyName == nameof(SavedIndicator.IsVisible) && SavedIndicator.IsVisible)
            {
                await SavedIndicator.FadeTo(1, 200);
                await Task.Delay(1000);
                await SavedIndicator.FadeTo(0, 200);
                _viewModel.ShowSavedIndicator = false;
            }
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
