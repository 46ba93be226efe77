/*
 * Lets the user type a question for one session and submit it. The AskQuestion command trims the
 * text, sends it with the signed-in user's registration id on a background thread, and reports
 * failures through the shared error handler. On success it shows a confirmation and raises
 * ClosePopup two seconds later. Close raises ClosePopup straight away. IsBusy stays true for the
 * whole submission, and IsSubmitButtonEnabled reads it together with the question text.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Sessions
{
    public partial class AskQuestionPopupViewModel(int sessionId) : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Changing the text also raises change notification for IsSubmitButtonEnabled, so the
        /// button updates as the user types.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsSubmitButtonEnabled))]
        public partial string Question { get; set; }

        [ObservableProperty]
        public partial bool ShowActionSuccessfulMessage { get; set; } = false;

        public int QuestionMaxLen => 255;

        private int SessionId { get; } = sessionId;
        /// <summary>
        /// Blank or whitespace-only text keeps the button disabled, and so does a submission still
        /// in progress.
        /// </summary>
        public bool IsSubmitButtonEnabled => !IsBusy && !string.IsNullOrWhiteSpace(Question);

        #endregion

        /// <summary>
        /// Raised after a successful submission and by the Close command. Whoever subscribes is
        /// expected to dismiss the popup.
        /// </summary>
        public event Action ClosePopup;

        #region Commands

        [RelayCommand]
        private void AskQuestion()
        {
            // The dispatch is not awaited, so the command returns at once. The submission then
            // runs as UI-thread work that the command does not track.
            App.AppDispatcher.DispatchAsync(async () =>
            {
                try
                {
                    IsBusy = true;
                    ResultCodes? dataFetchResultCode = null;

                    // The trimmed text is written back into the property. If only whitespace was
                    // typed, the field is left empty and nothing is sent.
                    Question = Question.Trim();

                    if(string.IsNullOrEmpty(Question))
                    {
                        // An early return still passes through the finally block, which clears
                        // IsBusy.
                        return;
                    }

                    var personRegistrationId = SelectedEventHelper.Instance.UserProfile.RegistrationId;

                    // The API call is synchronous, so it runs on a worker thread to keep the UI
                    // responsive.
                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.SubmitQuestion(SessionId, personRegistrationId, Question);

                        // Only a null result or ApiCommandFailed counts as failure. Any other
                        // result code leaves dataFetchResultCode null and takes the success path.
                        if (result == null || result.ResultCode == ResultCodes.ApiCommandFailed)
                        {
                            dataFetchResultCode = ResultCodes.ApiCommandFailed;
                        }
                    });

                    if (dataFetchResultCode is not null && dataFetchResultCode != ResultCodes.ApiCommandSuccessful)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                        return;
                    }

                    IsBusy = false;

                    ShowActionSuccessfulMessage = true;

                    // Keeps the confirmation message on screen for two seconds before the popup is
                    // dismissed.
                    await Task.Delay(2000);
                    ClosePopup?.Invoke();
                }
                catch(Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }


        [RelayCommand]
        private void Close()
        {
            try
            {
                ClosePopup?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// Sets SessionId to 0.
        /// </summary>
        public AskQuestionPopupViewModel() : this(0)
        {
            
        }

        #endregion
    }
}
