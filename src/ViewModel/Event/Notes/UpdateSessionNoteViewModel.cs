/*
 * Edits one session note: the sessionNoteId constructor takes the cached SessionList from
 * SelectedEventHelper, GetData pulls the note text and session id from GuideApiClient, and
 * SaveSessionNotes validates and uploads the edit. Server calls run inside Task.Run and write
 * their outcome into locals or DataFetchResultCode, which the caller inspects after the await. On
 * success the page shows a timed confirmation and then leaves through NavigationService; on
 * failure the message is routed by whether it exists and how long it is.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notes
{
    public partial class UpdateSessionNoteViewModel : BaseViewModel
    {
        /// <summary>
        /// Keeps SelectedSessionNoteId at 0 and SessionList null.
        /// </summary>
        public UpdateSessionNoteViewModel()
        {
        }

        public UpdateSessionNoteViewModel(int sessionNoteId)
        {
            SessionList = SelectedEventHelper.Instance.SessionList;
            SelectedSessionNoteId = sessionNoteId;
        }

        [ObservableProperty]
        private string note;

        [ObservableProperty]
        private SessionListItemViewModel selectedSession;

        public List<SessionListItemViewModel> SessionList { get; set; }

        private int SelectedSessionNoteId { get; }

        [ObservableProperty]
        private bool showActionSuccessfulMessage;

        [ObservableProperty]
        private string submitFailedMessage;

        private ResultCodes DataFetchResultCode { get; set; }

        private int SelectedSessionId { get; set; }

        public void GetData()
        {
            // The work is queued on the app dispatcher and not awaited, so GetData returns before
            // the note has loaded; IsLoaded marks completion.
            App.AppDispatcher.DispatchAsync(async () =>
            {
                try
                {
                    IsBusy = true;

                    // When signed out the page switches to the notes summary, and the finally
                    // block still marks the view loaded and not busy.
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        NavigationService.GoToNotesSummaryPage();
                        return;
                    }

                    ResultCodes? dataFetchResultCode = null;
                    await Task.Run(() =>
                    {
                        var results = GuideApiClient.GetSessionNote(SelectedSessionNoteId);
                        if (results == null || results.ResultCode == ResultCodes.SignInRequired)
                        {
                            return;
                        }

                        dataFetchResultCode = results.ResultCode;
                        if (dataFetchResultCode != ResultCodes.Success || results.Data == null)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }

                        Note = results.Data.Notes;
                        SelectedSessionId = results.Data.SessionId;
                    });

                    // Matching uses EventSessionId; when the fetch failed SelectedSessionId keeps
                    // its previous value (0 on a fresh instance), so usually no session ends up
                    // selected.
                    SelectedSession = SessionList?.FirstOrDefault(x => x.EventSessionId == SelectedSessionId);

                    if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    GeneralErrorApiResultHandle(ResultCodes.GeneralError);
                }
                finally
                {
                    IsLoaded = true;
                    IsBusy = false;
                }
            });
        }

        public async void SaveSessionNotes()
        {
            try
            {
                IsBusy = true;

                // Checks run in order (missing session, then empty trimmed note, then a note
                // longer than CommonHelper.MaxLengthForNotes), and only the first problem found is
                // shown.
                if (SelectedSession == null)
                {
                    var agendaDisplayName = SelectedEventHelper.Instance.EventInfo?.GetAgendaDisplayNameOrDefault();

                    await Task.Run(() =>
                    {
                        ShowErrorMessage(agendaDisplayName, string.Format(Strings.SelectItemFromAgenda, agendaDisplayName));
                    });

                    return;
                }

                Note = Note?.Trim();

                if (string.IsNullOrEmpty(Note))
                {
                    await Task.Run(() => { ShowErrorMessage(Strings.Note, Strings.NoteCannotBeNullMessage); });
                    return;
                }

                if (Note.Length > CommonHelper.MaxLengthForNotes)
                {
                    await Task.Run(() => { ShowErrorMessage(Strings.Note, string.Format(Strings.FieldTooLong, Strings.Notes, CommonHelper.MaxLengthForNotes)); });
                    return;
                }

                string errorMessage = null;
                await Task.Run(() =>
                {
                    var results = GuideApiClient.UpdateSessionNote(SelectedSessionNoteId, SelectedSession.EventSessionId, Note);
                    // A null response is recorded as SignInRequired and, since no error text is
                    // captured, reaches GeneralErrorApiResultHandle below.
                    if (results == null || results.ResultCode == ResultCodes.SignInRequired)
                    {
                        DataFetchResultCode = ResultCodes.SignInRequired;
                        return;
                    }

                    var res = results.Data;
                    DataFetchResultCode = results.ResultCode;

                    if (res)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(results.ErrorMessage))
                    {
                        errorMessage = results.ErrorMessage;
                    }
                });

                // No server text goes to GeneralErrorApiResultHandle with the code, text over 40
                // characters to an alert, and anything shorter into SubmitFailedMessage for inline
                // display.
                if (DataFetchResultCode != ResultCodes.Success)
                {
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

                IsBusy = false;

                ShowActionSuccessfulMessage = true;
                // The continuation clears the flag after two seconds, and awaiting it holds back
                // navigation until then.
                await Task.Delay(2000).ContinueWith(_ =>
                {
                    ShowActionSuccessfulMessage = false;
                });

                await NavigationService.PopNavigationStack();
            }
            catch (Exception ex)
            {
                // Only logged; the finally block still resets IsBusy.
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
