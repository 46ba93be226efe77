/*
 * Shows a modal popup for asking a question in one session: it builds a view model for the given
 * session id, binds to it, shows the view model's error alerts on the UI thread, and pops itself
 * when the view model raises its close signal. The close handler is attached only while the popup
 * is visible.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.Helpers;
using Mopups.Pages;
using EvdeTo.ViewModel.Event.Sessions;

namespace EvdeTo.Views.Event.Sessions;

public partial class AskQuestionPopupPage : PopupPage
{
    private readonly AskQuestionPopupViewModel _popupViewModel;

    public AskQuestionPopupPage(int sessionId)
    {
        try
        {
            InitializeComponent();
            Title = LocalizedResources.Strings.AskQuestion;
            _popupViewModel = new AskQuestionPopupViewModel(sessionId);
            _popupViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _popupViewModel;

            // Black with 0.5 alpha dims the page behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.5f);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Paired with the removal in OnDisappearing, so the view model holds this handler only
            // while the popup is shown.
            _popupViewModel.ClosePopup += ViewModelClosePopup;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();
            _popupViewModel.ClosePopup -= ViewModelClosePopup;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Being async void, a failing PopAsync has no caller to reach, so it is logged here.
    /// </summary>
    private async void ViewModelClosePopup()
    {
        try
        {
            await NavigationService.PopupNavigation.PopAsync(true);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void OnShowErrorMessage(object? sender, AlertEventArgs e)
    {
        // Runs the alert on the page's dispatcher, whichever thread raised the event.
        Dispatcher.Dispatch(() =>
        {
            try
            {
                DisplayAlert(e.Title, e.Message, LocalizedResources.Strings.Ok);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        });
    }

    /// <summary>
    /// Returning false keeps taps on the dimmed backdrop from dismissing the popup.
    /// </summary>
    protected override bool OnBackgroundClicked()
    {
        return false;
    }
}
