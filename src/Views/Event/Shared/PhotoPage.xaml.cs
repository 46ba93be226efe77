/*
 * Builds a page bound to the given PhotoViewModel, hooks its error-message event to the page, and
 * hides the navigation bar on Windows.
 */
using CommunityToolkit.Maui.Extensions;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Shared;

public partial class PhotoPage : BaseContentPage
{
    public PhotoPage(PhotoViewModel eventPhotoModel) : base(false)
    {
        try
        {
            InitializeComponent();

            if (DeviceInfo.Platform == DevicePlatform.WinUI)
                NavigationPage.SetHasNavigationBar(this, false);

            eventPhotoModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = eventPhotoModel;
        }
        catch (Exception ex)
        {
            // Construction errors are logged and swallowed, so the page is still created, possibly
            // without its binding.
            ex.LogException();
        }
    }
}
