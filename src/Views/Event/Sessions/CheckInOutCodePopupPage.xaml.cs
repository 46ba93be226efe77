/*
 * Runs one session's check-in or check-out in a modal popup, with an optional code entry. The
 * constructor creates the view model, routes its error event to an alert and dims the backdrop.
 * While the page is shown, it listens for the view model's close and reload events, and both pop
 * the popup. On reload, the OnReloadSession callback runs before the pop. Completing the code
 * field runs the check-in/out command, and taps on the backdrop do not dismiss the popup.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.Helpers;
using EvdeTo.ViewModel.Event.Sessions;
using Mopups.Animations;
using Mopups.Enums;
using Mopups.Pages;
using EvdeTo.LocalizedResources;

namespace EvdeTo.Views.Event.Sessions;

public partial class CheckInOutCodePopupPage : PopupPage
{

    private readonly CheckInOutPopupViewModel _checkInOutPopupViewModel;
    /// <summary>
    /// The caller sets this, and it is invoked before the popup closes so the caller can refresh
    /// the session.
    /// </summary>
    public Action OnReloadSession;

    public CheckInOutCodePopupPage(int sessionId, bool isCheckIn, bool isCodeRequired)

    {
      try
      {
        InitializeComponent();


        Title = Strings.AskQuestion;
        _checkInOutPopupViewModel = new CheckInOutPopupViewModel(sessionId, isCheckIn, isCodeRequired);
        _checkInOutPopupViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
        BindingContext = _checkInOutPopupViewModel;
        BackgroundColor = new Color(0, 0, 0, 0.5f);


      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    private async void ViewModelOnReloadSession()
    {
      try
      {
        OnReloadSession?.Invoke();
        await NavigationService.PopupNavigation.PopAsync(true);
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    protected override void OnAppearing()
    {
      try
      {
        base.OnAppearing();
        // These handlers are removed again in OnDisappearing, so they are attached only while the
        // page is visible and repeated appearances do not stack them.
        _checkInOutPopupViewModel.ClosePopup += ViewModelOnClosePopup;
        _checkInOutPopupViewModel.ReloadSession += ViewModelOnReloadSession;
        // Focus is given to the code field only when a code must be typed.
        if (_checkInOutPopupViewModel.IsCodeRequired)
        {
          Code.Focus();
        }
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    protected override bool OnBackgroundClicked()
    {
      //override and return false to prevent auto close on background taps
      return false;
    }

    protected override void OnDisappearing()
    {
      try
      {
        base.OnDisappearing();
        _checkInOutPopupViewModel.ClosePopup -= ViewModelOnClosePopup;
        _checkInOutPopupViewModel.ReloadSession -= ViewModelOnReloadSession;

      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    private void Code_OnCompleted(object sender, EventArgs e)
    {
      try
      {
        // The page itself is passed as the command parameter.
        _checkInOutPopupViewModel.CheckInOutCommand.Execute(this);
      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    private async void ViewModelOnClosePopup()
    {
      try
      {
        await NavigationService.PopupNavigation.PopAsync(true);

      }
      catch (Exception ex)
      {
        ex.LogException();
      }
    }

    private void OnShowErrorMessage(object sender, AlertEventArgs e)
    {
      // The dispatcher runs the alert on the UI thread, whichever thread raised the event.
      Dispatcher.Dispatch(() =>
      {
        try
        {
          DisplayAlert(e.Title, e.Message, Strings.Ok);
        }
        catch (Exception ex)
        {
          ex.LogException();
        }
      });
    }
  }
