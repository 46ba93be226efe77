/*
 * Loads one speaker note by id so the user can edit its text and speaker, then saves it back.
 * GetData runs on the app dispatcher, checks sign-in, fetches the note on a background task and
 * matches the returned speaker id against SpeakerList. SpeakerList is taken from
 * SelectedEventHelper at construction. SaveSpeakerNotes validates the selection and text, sends
 * the update on a background task, then reports an error or shows a success flag for two seconds
 * and pops the page. The parameterless constructor leaves SpeakerList null and the note id zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Notes
{
    /// <summary>
    /// ViewModel for speaker note modification
    /// </summary>
    public partial class UpdateSpeakerNoteViewModel : BaseViewModel
    {
        [ObservableProperty]
        private string _note;

        [ObservableProperty]
        private EventSpeakerSummaryViewModel _selectedSpeaker;

        [ObservableProperty]
        private bool _showActionSuccessfulMessage;

        [ObservableProperty]
        private string _submitFailedMessage;

        public List<EventSpeakerSummaryViewModel> SpeakerList { get; set; }
        /// <summary>
        /// Set only in the id constructor and used as the key for both the fetch and the update
        /// call.
        /// </summary>
        private int SelectedSpeakerNoteId { get; }
        /// <summary>
        /// Written inside the background task and read afterwards on the calling side, which is how
        /// SaveSpeakerNotes carries the update result out of Task.Run.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }
        /// <summary>
        /// Filled only by a successful fetch; otherwise it keeps its earlier value, zero at first,
        /// and the speaker lookup then finds nothing unless a speaker has that id.
        /// </summary>
        private int SelectedSpeakerId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateSpeakerNoteViewModel"/> class.
        /// </summary>
        public UpdateSpeakerNoteViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateSpeakerNoteViewModel"/> class.
        /// </summary>
        /// <param name="speakerNoteId">id of selected speaker note.</param>
        public UpdateSpeakerNoteViewModel(int speakerNoteId)
        {
            // Assigns the helper's list reference, so SelectedSpeaker ends up as one of the same
            // objects held there.
            this.SpeakerList = SelectedEventHelper.Instance.SpeakerList;
            this.SelectedSpeakerNoteId = speakerNoteId;
        }
        
        /// <summary>
        /// Get speaker note data from the server.
        /// </summary>
        public void GetData()
        {
            App.AppDispatcher.DispatchAsync(async () =>
            {
                try
                {
                    this.IsBusy = true;
                    // Stays null when the call returns null or AlreadyInProgress, so those cases
                    // show no error.
                    ResultCodes? dataFetchResultCode = null;

                    // User auth check
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        // The finally block still runs on this return, clearing IsBusy and setting
                        // IsLoaded.
                        NavigationService.GoToNotesSummaryPage();
                        return;
                    }

                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.GetSpeakerNote(this.SelectedSpeakerNoteId);
                        if (result is null || result.ResultCode == ResultCodes.AlreadyInProgress)
                        {
                            // operation already in progress..
                            return;
                        }

                        dataFetchResultCode = result.ResultCode;
                        // Any failing code or missing data is collapsed to ErrorOccurred; for
                        // example Success with null Data is reported as ErrorOccurred.
                        if (dataFetchResultCode != ResultCodes.Success || result.Data is null)
                        {
                            dataFetchResultCode = ResultCodes.ErrorOccurred;
                            return;
                        }

                        this.Note = result.Data.Notes;
                        this.SelectedSpeakerId = result.Data.SpeakerId;
                    });

                    // Runs even after a failed fetch; FirstOrDefault gives null when the list is
                    // null or no speaker matches.
                    this.SelectedSpeaker = this.SpeakerList?.FirstOrDefault(x => x.EventSpeakerId == this.SelectedSpeakerId);
                    
                    // HasValue skips the null and in-progress cases left unset above.
                    if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    GeneralErrorApiResultHandle(ResultCodes.ErrorOccurred);
                }
                finally
                {
                    // IsLoaded is set whether the fetch succeeded or not.
                    this.IsLoaded = true;
                    this.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Method for save speaker note
        /// </summary>
        public async void SaveSpeakerNotes()
        {
            // Because the method is async void, callers cannot observe failures, so every
            // exception must be handled here.
            try
            {
                this.IsBusy = true;
                if (this.SelectedSpeaker is null)
                {
                    // If EventInfo is null this is null, and string.Format puts an empty text into
                    // the message.
                    string speakersDisplayName = SelectedEventHelper.Instance.EventInfo?.GetSpeakersDisplayNameOrDefault();
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(speakersDisplayName, string.Format(Strings.SelectFromList, speakersDisplayName));
                    });
                    return;
                }

                // Trim
                this.Note = this.Note?.Trim();

                // Check inputs
                if (string.IsNullOrEmpty(this.Note))
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(Strings.Note, Strings.NoteCannotBeNullMessage);
                    });
                    return;
                }

                // The limit is checked after trimming, so surrounding whitespace does not count
                // toward MaxLengthForNotes.
                if (this.Note.Length > CommonHelper.MaxLengthForNotes)
                {
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(Strings.Note, string.Format(Strings.FieldTooLong, Strings.Notes, CommonHelper.MaxLengthForNotes));
                    });
                    return;
                }

                // Save data
                string errorMessage = null;
                await Task.Run(() =>
                {
                    // The speaker id comes from the current selection, so choosing another speaker
                    // moves the note to that speaker.
                    var result = GuideApiClient.UpdateSpeakerNote(this.SelectedSpeakerNoteId, this.SelectedSpeaker.EventSpeakerId, this.Note);
                    // Unlike GetData, the in-progress case is recorded here, so the check below
                    // passes it to GeneralErrorApiResultHandle.
                    if (result is null || result.ResultCode == ResultCodes.AlreadyInProgress)
                    {
                        // operation already in progress..
                        this.DataFetchResultCode = ResultCodes.AlreadyInProgress;
                        return;
                    }

                    // Data only decides whether ErrorMessage is read; success or failure below is
                    // decided by ResultCode alone.
                    bool isSuccess = result.Data;
                    this.DataFetchResultCode = result.ResultCode;
                    if (isSuccess)
                    {
                        return;
                    }
                    
                    // errormessage can be shown on certain errors
                    if (!string.IsNullOrEmpty(result.ErrorMessage))
                    {
                        errorMessage = result.ErrorMessage;
                    }
                });

                if (this.DataFetchResultCode != ResultCodes.Success)
                {
                    // if error message is empty, can be shown general popup
                    if (String.IsNullOrEmpty(errorMessage))
                    {
                        GeneralErrorApiResultHandle(this.DataFetchResultCode);
                    }
                    else
                    {
                        // some errors can be shown in popup, but some (like: internet check timeout) can be displayed as label
                        if (errorMessage.Length > 40)
                        {
                            ShowErrorMessage(Strings.Alert, errorMessage);
                        }
                        else
                        {
                            this.SubmitFailedMessage = errorMessage;
                        }
                    }

                    // The page stays open on failure, and the finally block clears IsBusy.
                    return;
                }

                //become not busy because timer
                this.IsBusy = false;

                // label display
                this.ShowActionSuccessfulMessage = true;
                // The flag is reset after 2000 ms, and the page is only popped once that reset has
                // run.
                await Task.Delay(2000).ContinueWith((_) => this.ShowActionSuccessfulMessage = false);

                // step back to the previous page
                await NavigationService.PopNavigationStack();
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged, and the user gets no error message.
                ex.LogException();
            }
            finally
            {
                // Runs on every exit, including the validation returns above.
                this.IsBusy = false;
            }
        }
    }    
}
