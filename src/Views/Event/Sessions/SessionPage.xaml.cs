/*
 * Code-behind for a session detail page. It builds a SessionViewModel for one session id, binds
 * it, and routes taps on documents, check-in/out, speakers, sponsors, attendees and questions
 * either to popups or to the view model's navigation methods. The view model reloads its data each
 * time the page appears. The ask-question event is subscribed only while the page is visible. Each
 * lifecycle override and event handler catches and logs its own exceptions instead of rethrowing,
 * and the three document handlers apply the same availability checks before doing any work.
 */
using System.Linq;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    /// <summary>
    /// Assigned once in the constructor and also used as the BindingContext, so the XAML bindings
    /// and these handlers read the same state, such as IsCheckedIn.
    /// </summary>
    private readonly SessionViewModel _viewModel;

    /// <summary>
    /// Exceptions here are logged and swallowed, so the page is still created even if setup fails
    /// partway through.
    /// </summary>
    public SessionPage(int sessionId) : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new SessionViewModel(sessionId);
            // This subscription is made once for the page's lifetime, unlike OpenAskQuestionPopup,
            // which is attached and detached as the page appears and disappears.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;

            // Set the title to "Agenda" if no event name given
            var eventName = SelectedEventHelper.Instance.EventInfo?.AgendaDisplayName;
            // Falls back when the selected event is missing or its agenda name is null or empty;
            // for example, an AgendaDisplayName of "" gives the title Strings.Agenda.
            Title = !string.IsNullOrEmpty(eventName) ? eventName : Strings.Agenda;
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

            // Paired with the removal in OnDisappearing, so repeated appearances keep one
            // subscription rather than stacking handlers.
            _viewModel.OpenAskQuestionPopup += OpenAskQuestionPopup;

            // Runs on every appearance, so the session is refreshed after returning from a popup
            // or another page.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();

            _viewModel.OpenAskQuestionPopup -= OpenAskQuestionPopup;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void OpenRequiredOptionsForSessionPopup(object sender, EventArgs e)
    {
        try
        {
            // ToList gives the popup its own list of the current options rather than the view
            // model's live sequence.
            var page = new RequiredOptionsForSessionPopupPage(_viewModel.RequiredOptions.ToList());
            await NavigationService.PopupNavigation.PushAsync(page);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Raised by the view model with a session id. It asks the API whether this registration may
    /// ask a question, shows an error or a reason if not, and only then opens the question popup.
    /// </summary>
    private async void OpenAskQuestionPopup(int sessionId)
    {
        try
        {
            // Load the registration's status for asking a question
            ResultCodes? dataFetchResultCode = null;
            // This not-allowed value is replaced only when the API returns a non-error result.
            var canAttendeeAskQuestionResultCode = CanAttendeeAskQuestionResultCode.SessionQuestionsNotOpen;

            var registrationId = SelectedEventHelper.Instance.UserProfile.RegistrationId;
            // The API client call is synchronous, so it runs on a worker thread to keep the UI
            // responsive. The locals it writes are read after the await.
            await Task.Run(() =>
            {
                // Call the API to see if they can ask a question
                var apiResult = GuideApiClient.CanAttendeeAskQuestionForSession(sessionId, registrationId);
                if (apiResult == null || apiResult.ResultCode == ResultCodes.Error)
                {
                    // dataFetchResultCode is only ever left null or set to Error, so a null value
                    // after the call means the lookup succeeded.
                    dataFetchResultCode = ResultCodes.Error;
                    return;
                }

                // Load the result from the API call
                canAttendeeAskQuestionResultCode = apiResult.Data;
            });

            // Check for missing data
            if (dataFetchResultCode != null && dataFetchResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(dataFetchResultCode, "");
                return;
            }

            // Check for error messages to show instead of displaying the popup
            if (canAttendeeAskQuestionResultCode != CanAttendeeAskQuestionResultCode.Allowed)
            {
                // For example, MaxQuestionForAttendeeReached shows CannotAskQuestionTitle with the
                // QAndAQuestionLimitReached text.
                ShowErrorMessage(
                    Strings.CannotAskQuestionTitle,
                    GetMessageForCanAttendeeAskQuestionResultCode(canAttendeeAskQuestionResultCode));
                return;
            }

            // Show the popup to allow a new question to be asked
            var page = new AskQuestionPopupPage(sessionId);
            await NavigationService.PopupNavigation.PushAsync(page);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// The tapped view's parameter must be a DocumentModel. The checks run in a fixed order, so a
    /// document flagged both until-session-start and until-check-in shows only the session-start
    /// message.
    /// </summary>
    private async void ViewDocument_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // Get the document that was tapped on
            var documentModel = (eventArgs as TappedEventArgs)?.Parameter as DocumentModel;
            if (documentModel == null)
            {
                return;
            }

            // Check if can view this document
            if (documentModel.NotAvailableToUnregistered)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableToUnregistered, Strings.Close);
                return;
            }
            if (documentModel.NotAvailableUntilSessionStarts)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableUntilSessionStarts, Strings.Close);
                return;
            }
            // The check-in restriction applies only while the view model reports the user is not
            // checked in; the other two flags block regardless.
            if (documentModel.NotAvailableUntilCheckedIn && !_viewModel.IsCheckedIn)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableUntilCheckInForSession, Strings.Close);
                return;
            }

            // Open the file in an embedded PDF viewer or an app that can open it
            IsBusy = true;
            if (!await CommonHelper.OpenFileInPdfViewerOrNativeApplication(documentModel))
            {
                await DisplayAlert(Strings.NoApplicationFoundTitle, Strings.NoApplicationFoundMessage, Strings.Close);
            }
            IsBusy = false;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Uses the same gate as viewing, then saves the document; a false result from DownloadDocument
    /// is reported with the general error message.
    /// </summary>
    private async void DownloadDocument_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // Get the document that was tapped on
            var documentModel = (eventArgs as TappedEventArgs)?.Parameter as DocumentModel;
            if (documentModel == null)
            {
                return;
            }

            // Check if can view this document
            if (documentModel.NotAvailableToUnregistered)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableToUnregistered, Strings.Close);
                return;
            }
            if (documentModel.NotAvailableUntilSessionStarts)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableUntilSessionStarts, Strings.Close);
                return;
            }
            if (documentModel.NotAvailableUntilCheckedIn && !_viewModel.IsCheckedIn)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableUntilCheckInForSession, Strings.Close);
                return;
            }

            // Start the file downloading
            IsBusy = true;
            var fileSaved = await CommonHelper.DownloadDocument(documentModel);
            // Cleared before any alert, so the busy indicator is not left showing behind the
            // dialog.
            IsBusy = false;
            if (!fileSaved)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.GeneralErrorMessage, Strings.Close);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Uses the same gate as viewing, then fetches the file to a local path and hands it to the
    /// platform share sheet.
    /// </summary>
    private async void ShareDocument_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // Get the document that was tapped on
            var documentModel = (eventArgs as TappedEventArgs)?.Parameter as DocumentModel;
            if (documentModel == null)
            {
                return;
            }

            // Check if can view this document
            if (documentModel.NotAvailableToUnregistered)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableToUnregistered, Strings.Close);
                return;
            }
            if (documentModel.NotAvailableUntilSessionStarts)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableUntilSessionStarts, Strings.Close);
                return;
            }
            if (documentModel.NotAvailableUntilCheckedIn && !_viewModel.IsCheckedIn)
            {
                await DisplayAlert(Strings.DocumentNotAvailable, Strings.DocumentNotAvailableUntilCheckInForSession, Strings.Close);
                return;
            }

            // Fetch the document so it can be shared
            IsBusy = true;
            var filePath = await CommonHelper.FetchFileAsync(documentModel.DocumentUri, documentModel.FileName, false);
            var request = new ShareFileRequest
            {
                File = new ShareFile(filePath),
                PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                    ? sender.GetBoundingRectangle()
                    : Rect.Zero
            };
            await Share.RequestAsync(request);
            IsBusy = false;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Three gates must pass in order: the user is signed in, registered for the event, and the
    /// session is part of their registration. Only then does the code popup open.
    /// </summary>
    private async void CheckInOutButton_OnClick(object sender, EventArgs e)
    {
        try
        {
            // Check if the user is registered
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(Strings.LogInRequired, Strings.LogInRequiredToSelfCheckIn);
                return;
            }
            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(
                    Strings.RegistrationRequiredTitle,
                    $"{Strings.RegistrationRequiredForSelfCheckIn}{Environment.NewLine}{Environment.NewLine}{Strings.LogInAsDifferentUserMessage}");
                return;
            }

            // Check if can view this page
            if (!_viewModel.CanAttendeeAttendSession)
            {
                ShowErrorMessage(Strings.NotAvailableTitle, Strings.SessionNotIncludedInRegistrationMessage);
                return;
            }

            // Show the check in/out pin popup
            var isCheckIn = !_viewModel.IsCheckedIn;
            var requiresCode = isCheckIn ? _viewModel.IsCheckInCodeRequired : _viewModel.IsCheckOutCodeRequired;
            var page = new CheckInOutCodePopupPage(_viewModel.SessionId, isCheckIn, requiresCode)
            {
                OnReloadSession = _viewModel.GetData
            };
            await NavigationService.PopupNavigation.PushAsync(page);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void ProfileStatusLinkTapped(object sender, EventArgs e)
    {
        try
        {
            NavigationService.GoToProfile();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void SpeakerListItem_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // A missing parameter or one of another type gives null, and the tap is ignored.
            var eventSpeakerSummaryModel = (eventArgs as TappedEventArgs)?.Parameter as EventSpeakerSummaryModel;
            if (eventSpeakerSummaryModel == null)
            {
                return;
            }

            _viewModel.GoToSelectedSpeaker(eventSpeakerSummaryModel.EventSpeakerId);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void SponsorListItem_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // Same pattern as the speaker tap, but passes the sponsor's SponsorId to the view
            // model.
            var eventSponsorModel = (eventArgs as TappedEventArgs)?.Parameter as EventSponsorSummaryModel;
            if (eventSponsorModel == null)
            {
                return;
            }

            _viewModel.GoToSelectedSponsor(eventSponsorModel.SponsorId);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void AttendeeListItem_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // Get the attendee that was tapped on
            var item = (eventArgs as TappedEventArgs)?.Parameter as AttendeeListItemViewModel;
            if (item == null)
            {
                return;
            }

            // Navigate to the attendee page
            _viewModel.GoToSelectedAttendee(item);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Used only after the caller has ruled out Allowed, so the empty string for Allowed is never
    /// shown. Any code not listed falls back to the general error message.
    /// </summary>
    private static string GetMessageForCanAttendeeAskQuestionResultCode(CanAttendeeAskQuestionResultCode resultCode)
    {
        switch (resultCode)
        {
            case CanAttendeeAskQuestionResultCode.Allowed:
                return string.Empty;
            case CanAttendeeAskQuestionResultCode.SessionQuestionsNotOpen:
                return Strings.QAndANotOpen;
            case CanAttendeeAskQuestionResultCode.MaxQuestionForAttendeeReached:
                return Strings.QAndAQuestionLimitReached;
            default:
                return Strings.GeneralErrorMessage;
        }
    }
}
