/*
 * Lets the user pick a speaker, write a note and save it through the guide API. The int
 * constructor builds the picker list from the selected event's speakers and preselects the given
 * speaker; the parameterless constructor leaves the list null. SaveSpeakerNotes checks the choice,
 * trims the note and checks its length before anything is sent, and each failed check shows an
 * alert and stops. After a successful save it shows a confirmation for two seconds and then leaves
 * the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notes;

public partial class AddSpeakerNoteViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _note;

    [ObservableProperty]
    private bool _showActionSuccessfulMessage;

    [ObservableProperty]
    private string? _submitFailedMessage;

    public List<EventSpeakerSummaryViewModel>? SpeakerList { get; set; }

    public EventSpeakerSummaryViewModel? SelectedSpeaker { get; set; }

    public AddSpeakerNoteViewModel() { }

    /// <summary>
    /// A "Select" placeholder with speaker id 0 heads the picker and cannot be saved.
    /// </summary>
    public AddSpeakerNoteViewModel(int speakerId)
    {
        try
        {
            SpeakerList = [new EventSpeakerSummaryViewModel { Name = Strings.Select }, .. SelectedEventHelper.Instance.SpeakerList];
            // An id that matches no entry leaves SelectedSpeaker null, and SaveSpeakerNotes
            // refuses that just as it refuses the placeholder.
            SelectedSpeaker = SpeakerList.FirstOrDefault(x => x.EventSpeakerId == speakerId);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// async void, so the caller cannot await it; every exception is caught here.
    /// </summary>
    public async void SaveSpeakerNotes()
    {
        try
        {
            IsBusy = true;
            // Both a null selection and the placeholder fail this pattern.
            if (SelectedSpeaker is not { EventSpeakerId: > 0 } speaker)
            {
                var speakersDisplayName = SelectedEventHelper.Instance.EventInfo.GetSpeakersDisplayNameOrDefault();
                ShowErrorMessage(speakersDisplayName, string.Format(Strings.SelectFromList, speakersDisplayName));
                return;
            }

            // The trimmed text is written back to the bound property. For example, "  hi  "
            // becomes "hi", and text made only of spaces becomes empty and is refused below.
            Note = Note?.Trim();
            if (string.IsNullOrEmpty(Note))
            {
                ShowErrorMessage(Strings.Note, Strings.NoteCannotBeNullMessage);
                return;
            }

            // The length limit is checked after trimming, so surrounding spaces do not count.
            if (Note.Length > CommonHelper.MaxLengthForNotes)
            {
                ShowErrorMessage(Strings.Note, string.Format(Strings.FieldTooLong, Strings.Notes, CommonHelper.MaxLengthForNotes));
                return;
            }

            // Copied to a local so the background call sends the checked text even if the bound
            // property changes in the meantime.
            var note = Note;
            var result = await Task.Run(() => GuideApiClient.SaveSpeakerNote(speaker.EventSpeakerId, note));
            // A null result also fails here; having no message, it goes to the general handler.
            if (result?.ResultCode != ResultCodes.Success)
            {
                // A short server message shows under the button, a long one as an alert.
                if (string.IsNullOrEmpty(result?.ErrorMessage))
                    GeneralErrorApiResultHandle(result?.ResultCode);
                else if (result.ErrorMessage.Length > 40)
                    ShowErrorMessage(Strings.Alert, result.ErrorMessage);
                else
                    SubmitFailedMessage = result.ErrorMessage;
                return;
            }

            // Busy is cleared before the two-second confirmation, so the page is not shown as busy
            // while the message is visible.
            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;
            // The page closes only after the confirmation hides.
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
}
