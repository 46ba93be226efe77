/*
 * Loads one exhibitor note for editing, lets the user change its text and linked exhibitor, and
 * saves it back through GuideApiClient. The int constructor captures the note id and the cached
 * exhibitor list; GetData then fills Note and SelectedExhibitor from the server.
 * SaveExhibitorNotes validates the edited state, sends the update on a background thread, then
 * either reports the failure or shows a brief success flag and pops the page. IsBusy brackets both
 * operations and is reset in their finally blocks, so early returns do not leave it set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Notes
{
    public partial class UpdateExhibitorNoteViewModel : BaseViewModel
    {
        /// <summary>
        /// Leaves ExhibitorList null and the note id at 0; GetData copes with the null list through
        /// the null-conditional lookup.
        /// </summary>
        public UpdateExhibitorNoteViewModel()
        {
        }

        public UpdateExhibitorNoteViewModel(int exhibitorNoteId)
        {
            ExhibitorList = SelectedEventHelper.Instance.ExhibitorList;
            SelectedExhibitorNoteId = exhibitorNoteId;
        }

        [ObservableProperty]
        private string note;

        [ObservableProperty]
        private EventExhibitorSummaryViewModel selectedExhibitor;

        public List<EventExhibitorSummaryViewModel> ExhibitorList { get; set; }

        private int SelectedExhibitorNoteId { get; }

        [ObservableProperty]
        private bool showActionSuccessfulMessage;

        [ObservableProperty]
        private string submitFailedMessage;

        private ResultCodes DataFetchResultCode { get; set; }

        /// <summary>
        /// Set only by a successful fetch, so on a fresh instance whose fetch failed it stays 0 and
        /// the lookup below matches only an exhibitor whose id is 0.
        /// </summary>
        private int SelectedExhibitorId { get; set; }

        public void GetData()
        {
            App.AppDispatcher.DispatchAsync(async () =>
            {
                try
                {
                    IsBusy = true;

                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        NavigationService.GoToNotesSummaryPage();
                        return;
                    }

                    // Stays null when the server asks for sign-in or returns nothing, and that
                    // case shows no error; any other non-success, or success without data, is
                    // collapsed to GeneralError.
                    ResultCodes? dataFetchResultCode = null;
                    await Task.Run(() =>
                    {
                        var results = GuideApiClient.GetExhibitorNote(SelectedExhibitorNoteId);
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
                        SelectedExhibitorId = results.Data.ExhibitorId;
                    });

                    // Runs after the background fetch, back in the dispatched code; an exhibitor
                    // id missing from the list leaves SelectedExhibitor null, which blocks saving
                    // until the user picks one.
                    SelectedExhibitor = ExhibitorList?.FirstOrDefault(x => x.ExhibitorId == SelectedExhibitorId);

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

        public async void SaveExhibitorNotes()
        {
            try
            {
                IsBusy = true;

                if (SelectedExhibitor == null)
                {
                    var exhibitorsDisplayName = SelectedEventHelper.Instance.EventInfo?.GetExhibitorsDisplayNameOrDefault();

                    await Task.Run(() =>
                    {
                        ShowErrorMessage(exhibitorsDisplayName, string.Format(Strings.SelectFromList, exhibitorsDisplayName));
                    });

                    return;
                }

                // Trimming writes back to the bound Note, so the length check and the upload both
                // use the trimmed text: "  hi  " is sent as "hi".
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
                    var results = GuideApiClient.UpdateExhibitorNote(SelectedExhibitorNoteId, SelectedExhibitor.ExhibitorId, Note);
                    if (results == null || results.ResultCode == ResultCodes.SignInRequired)
                    {
                        DataFetchResultCode = ResultCodes.SignInRequired;
                        return;
                    }

                    var res = results.Data;
                    DataFetchResultCode = results.ResultCode;

                    // A true Data only ends the task early; DataFetchResultCode still holds the
                    // server code, so a true result with a non-Success code is still handled as a
                    // failure below.
                    if (res)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(results.ErrorMessage))
                    {
                        errorMessage = results.ErrorMessage;
                    }
                });

                if (DataFetchResultCode != ResultCodes.Success)
                {
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        GeneralErrorApiResultHandle(DataFetchResultCode);
                        return;
                    }

                    // Long server messages go to a dialog and short ones to the inline
                    // SubmitFailedMessage: a 40-character message shows inline, a 41-character one
                    // as an alert.
                    if (errorMessage.Length > 40)
                    {
                        ShowErrorMessage(Strings.Alert, errorMessage);
                        return;
                    }

                    SubmitFailedMessage = errorMessage;
                    return;
                }

                // Cleared before the two-second success flag so the busy state does not cover the
                // confirmation; the page is popped only after the flag is hidden again.
                IsBusy = false;

                ShowActionSuccessfulMessage = true;
                await Task.Delay(2000).ContinueWith(_ =>
                {
                    ShowActionSuccessfulMessage = false;
                });

                await NavigationService.PopNavigationStack();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here; unlike GetData, no error message reaches the
                // user.
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
