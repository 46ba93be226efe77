/*
 * Loads one event survey from the guide API, exposes its form and response state as bindable
 * properties, and submits the user's answers. The view calls GetData after building the model with
 * a survey id; the fetch runs on a background thread, and the view is told to redraw through
 * SurveyFormChangedEvent only when the fetch succeeds. The generated SubmitSurveyCommand validates
 * the form, checks event registration, posts the responses, and on success shows a brief
 * confirmation before popping the page. Both paths record the latest API outcome in
 * DataFetchResultCode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using Jolly.Eventleaf.Api.Models.Guide;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace EvdeTo.ViewModel.Event.Surveys
{
    public partial class SurveyDetailViewModel : BaseViewModel
    {
        public delegate void SurveyFormChangedEventHandler();

        /// <summary>
        /// Raised with the element id reported by form validation, so the view can scroll to the
        /// field that failed.
        /// </summary>
        public event EventHandler<Helpers.EventArgs<Guid?>>? ScrollToElementEvent;

        [ObservableProperty]
        public partial bool DataFetchFailed { get; set; }

        [ObservableProperty]
        public partial ResultCodes DataFetchResultCode { get; set; }

        [ObservableProperty]
        public partial bool HasResponded { get; set; }

        [ObservableProperty]
        public partial string HasRespondedMessage { get; set; }

        [ObservableProperty]
        public partial string SessionTitle { get; set; }

        [ObservableProperty]
        public partial bool ShowActionSuccessfulMessage { get; set; }

        [ObservableProperty]
        public partial bool ShowSessionTitle { get; set; }

        [ObservableProperty]
        public partial bool SubmitButtonEnabled { get; set; }

        [ObservableProperty]
        public partial string SubmitFailedMessage { get; set; }

        [ObservableProperty]
        public partial ObservableCollection<MobileFormElements> SurveyForm { get; set; }

        [ObservableProperty]
        public partial string SurveyName { get; set; }

        /// <summary>
        /// Remains 0 when the parameterless constructor is used or when the constructor returns
        /// early.
        /// </summary>
        private int SurveyId { get; }

        public SurveyDetailViewModel()
        {
        }

        public SurveyDetailViewModel(int surveyId)
        {
            // With no event loaded, the page sends the user back to the root and leaves SurveyId
            // unset.
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            SurveyId = surveyId;
        }

        [CommunityToolkit.Mvvm.Input.RelayCommand]
        private async Task SubmitSurvey()
        {
            SubmitFailedMessage = string.Empty;
            try
            {
                // A validation failure sends nothing to the server and only asks the view to
                // scroll to the failing element.
                if (!DataFormHelper.ValidateDataFormResponses(SurveyForm, out var failedElementGuid))
                {
                    ScrollToElementEvent?.Invoke(this, new Helpers.EventArgs<Guid?>(failedElementGuid));
                    return;
                }

                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ShowErrorMessage(Strings.RegistrationRequired, Strings.RegistrationRequiredToAccessSurveysMessage);
                    return;
                }

                IsBusy = true;

                var errorMessage = "";

                var apiResult = await GuideApiClient.SubmitEventSurveyResponse(SurveyId, SurveyForm);
                // A null result is treated the same as a client exception; the early return still
                // clears IsBusy through the finally block.
                if (apiResult == null || apiResult.ResultCode == ResultCodes.ClientException)
                {
                    DataFetchResultCode = ResultCodes.ClientException;
                    return;
                }

                IsBusy = false;

                var result = apiResult.Data;

                DataFetchResultCode = apiResult.ResultCode;

                if (!string.IsNullOrEmpty(apiResult.ErrorMessage))
                {
                    errorMessage = apiResult.ErrorMessage;
                }

                // Failure cases are checked in order. A forbidden result shows a fixed dialog, and
                // a failure with no message goes to the general handler. A message over 40
                // characters opens an alert dialog, while a shorter one appears inline through
                // SubmitFailedMessage. For example, a 25-character message is shown inline and a
                // 60-character one in a dialog.
                if (!result || DataFetchResultCode != ResultCodes.Ok)
                {
                    if (DataFetchResultCode == ResultCodes.AccessForbidden)
                    {
                        ShowErrorMessage(Strings.NotAllowed, Strings.SurveyNotAllowedDesc);
                        return;
                    }

                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        GeneralErrorApiResultHandle(DataFetchResultCode);
                        return;
                    }

                    if (errorMessage.Length > 40)
                    {
                        ShowErrorMessage(Strings.Alert, errorMessage);
                        return;
                    }

                    SubmitFailedMessage = errorMessage;
                    return;
                }

                // Drops the survey list held by the selected-event helper once a submission
                // succeeds.
                SelectedEventHelper.Instance.SurveyList = null;

                ShowActionSuccessfulMessage = true;
                // Keeps the success message visible for 2000 ms before the page is popped.
                await Task.Delay(2000).ContinueWith(_ => ShowActionSuccessfulMessage = false);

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

        private void RefreshSubmitButton()
        {
            try
            {
                SubmitButtonEnabled = false;

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public event SurveyFormChangedEventHandler? SurveyFormChangedEvent;

        /// <summary>
        /// The method is async void, so callers get control back at the first await and cannot wait
        /// for it to finish. All exceptions are caught inside, and SurveyFormChangedEvent marks a
        /// successful load.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                DataFetchFailed = false;

                await Task.Run(() =>
                {
                    // The detail call is synchronous, so it runs inside Task.Run, and the
                    // properties below are assigned from that background thread.
                    var apiResult = GuideApiClient.GetEventSurveyDetail(SurveyId);
                    if (apiResult == null || apiResult.ResultCode == ResultCodes.ClientException)
                    {
                        DataFetchResultCode = ResultCodes.ClientException;
                        return;
                    }

                    var result = apiResult.Data;

                    DataFetchResultCode = apiResult.ResultCode;

                    // A non-Ok code or missing data returns early and leaves the survey properties
                    // as they were.
                    if (DataFetchResultCode != ResultCodes.Ok || result == null)
                        return;

                    ShowSessionTitle = !string.IsNullOrEmpty(result.SessionTitle);
                    SessionTitle = result.SessionTitle;

                    HasResponded = result.HasResponded;
                    // The response time is converted to local time and formatted with an
                    // abbreviated month and a 12-hour clock in the Strings culture. The message is
                    // null when the user has not responded.
                    HasRespondedMessage = HasResponded ? string.Format(Strings.Responded, result.ResponseDate.ToLocalTime().ToString("MMM dd, yyyy hh:mm tt", Strings.Culture)) : null;

                    SurveyName = result.SurveyName;

                    SurveyForm = result.SurveyForm;
                });

                // Runs after every fetch, whether or not it succeeded.
                RefreshSubmitButton();

                if (DataFetchResultCode != ResultCodes.Ok)
                {
                    DataFetchFailed = true;
                    GeneralErrorApiResultHandle(DataFetchResultCode);
                    return;
                }

                SurveyFormChangedEvent?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
                DataFetchFailed = true;
            }
            finally
            {
                // IsLoaded is set on both success and failure, so the view always leaves its
                // initial loading state.
                IsLoaded = true;
                IsBusy = false;
            }
        }
    }
}
