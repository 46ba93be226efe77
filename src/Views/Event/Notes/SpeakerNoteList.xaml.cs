/*
 * Shows a speaker's notes. The constructor creates a view model for the given speaker id, binds it
 * and sets the title. Each appearance reloads the data, and a delete button asks the user to
 * confirm before passing the note id to the view model. Every handler logs exceptions instead of
 * letting them escape.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Notes;

namespace EvdeTo.Views.Event.Notes;

public partial class SpeakerNoteList
{
    private readonly SpeakerNoteListViewModel _listViewModel;

    public SpeakerNoteList(int speakerId, string selectedSpeakerName) : base(true)
    {
        try
        {
            InitializeComponent();
            _listViewModel = new SpeakerNoteListViewModel(speakerId);
            _listViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _listViewModel;

            // Without a speaker name, the title falls back to the event's speakers display name,
            // and it is null when no event info is set.
            Title = !string.IsNullOrEmpty(selectedSpeakerName)
                ? string.Format(Strings.NotesFor, selectedSpeakerName)
                : SelectedEventHelper.Instance.EventInfo?.GetSpeakersDisplayNameOrDefault();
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
            // This runs on each appearance, so the notes are fetched again whenever the page is
            // shown.
            _listViewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void DeleteNote_OnClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is not ImageButton imageButton)
            {
                return;
            }

            if (!await DisplayAlert(Strings.DeleteNote, Strings.DeleteNoteMessage,
                    Strings.Delete, Strings.Cancel))
            {
                return;
            }

            // A null CommandParameter converts to 0, which the check below rejects, so no delete
            // is sent.
            var speakerNoteId = Convert.ToInt32(imageButton.CommandParameter);
            if (speakerNoteId < 1)
            {
                return;
            }

            _listViewModel.DeleteSpeakerNote(speakerNoteId);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
