/*
 * Drives a session's feedback form. GetData fetches the form and its texts for the session id
 * given at construction, then raises FeedbackFormChangedEvent so the page can build its controls.
 * SubmitFeedback validates the answers first, raising ScrollToElementEvent with the failing
 * element's id, then sends the form and reports server errors under the form or in a dialog. On
 * success it shows a two-second confirmation and leaves the page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.ViewModel.Event.Feedback;

/// <summary>
/// A session's feedback form: loaded once, validated and sent like an event survey.
/// </summary>
public partial class FeedbackViewModel : BaseViewModel
{
    public delegate void FeedbackFormChangedEventHandler();

    /// <summary>
    /// Raised with no arguments, so the page reads the form from FeedbackForm when it fires.
    /// </summary>
    public event FeedbackFormChangedEventHandler? FeedbackFormChangedEvent;

    /// <summary>
    /// Carries the Guid of the element that failed validation, which may be null.
    /// </summary>
    public event EventHandler<EventArgs<Guid?>>? ScrollToElementEvent;

    [ObservableProperty] private bool _dataFetchFailed;
    [ObservableProperty] private string? _feedbackTitle;
    [ObservableProperty] private string? _feedbackInstructions;
    [ObservableProperty] private ObservableCollection<MobileFormElements>? _feedbackForm;
    [ObservableProperty] private string? _hasRespondedMessage;
    [ObservableProperty] private bool _showActionSuccessfulMessage;
    [ObservableProperty] private string? _submitFailedMessage;

    public FeedbackViewModel()
    {
    }

    /// <summary>
    /// Without a loaded event the page goes to the root, and SessionId stays 0. The session title
    /// is the page title until the form brings its own.
    /// </summary>
    public FeedbackViewModel(int sessionId, string sessionTitle)
    {
        if (!SelectedEventHelper.Instance.IsEventLoaded())
        {
            NavigationService.GoToRootPage();
            return;
        }

        SessionId = sessionId;
        FeedbackTitle = sessionTitle;
    }

    private int SessionId { get; }

    [RelayCommand]
    private async Task SubmitFeedback()
    {
        // Cleared first, so an inline message from an earlier try does not remain after a new
        // submit.
        SubmitFailedMessage = string.Empty;
        try
        {
            // Validation runs before IsBusy is set, so an invalid form never shows the busy state.
            if (!DataFormHelper.ValidateDataFormResponses(FeedbackForm, out var failedElementGuid))
            {
                ScrollToElementEvent?.Invoke(this, new EventArgs<Guid?>(failedElementGuid));
                return;
            }

            IsBusy = true;
            var apiResult = await GuideApiClient.SubmitFeedbackResponse(SessionId, FeedbackForm!);
            // Success needs Data true and the Success code, and a null result fails both checks.
            if (apiResult?.Data != true || apiResult.ResultCode != ResultCodes.Success)
            {
                // Short server messages show under the form, longer ones in a dialog.
                var errorMessage = apiResult?.ErrorMessage;
                // Example: a 41-character message goes to a dialog, while one of exactly 40 shows
                // under the form. No message at all falls back to the generic handler for the
                // result code.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                }
                else if (errorMessage.Length > 40)
                {
                    ShowErrorMessage(Strings.Alert, errorMessage);
                }
                else
                {
                    SubmitFailedMessage = errorMessage;
                }

                return;
            }

            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;
            await NavigationService.PopNavigationStack();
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
    /// FeedbackFormChangedEvent is raised only after a successful load, so the page builds the
    /// form's controls once.
    /// </summary>
    public async void GetData()
    {
        try
        {
            IsBusy = true;
            // Reset so a retry clears an earlier failure. It is set again on a failed result or an
            // exception.
            DataFetchFailed = false;

            var apiResult = await GuideApiClient.GetSessionFeedbackDetails(SessionId);
            if (apiResult?.ResultCode != ResultCodes.Success || apiResult.Data is not { } result)
            {
                DataFetchFailed = true;
                GeneralErrorApiResultHandle(apiResult?.ResultCode);
                return;
            }

            // An empty form title keeps the session title given to the constructor.
            if (!string.IsNullOrEmpty(result.FeedbackTitle))
            {
                FeedbackTitle = result.FeedbackTitle;
            }

            FeedbackInstructions = result.FeedbackInstructions;
            // Null when the user has not responded. Otherwise the response date is shown in local
            // time, formatted with the app's culture.
            HasRespondedMessage = result.HasResponded
                ? string.Format(Strings.Responded, result.ResponseDate.ToLocalTime().ToString("MMM dd, yyyy hh:mm tt", Strings.Culture))
                : null;
            FeedbackForm = result.FeedbackForm;
            FeedbackFormChangedEvent?.Invoke();
        }
        catch (Exception ex)
        {
            ex.LogException();
            DataFetchFailed = true;
        }
        finally
        {
            IsLoaded = true;
            IsBusy = false;
        }
    }
}
