/*
 * Lists the notes of one session. The view model is created for the session id and asked for data
 * each time the page appears. A note is deleted only after the user confirms in an alert. The
 * title names the session, or falls back to the selected event's agenda name when no session title
 * is given.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Notes;

public partial class SessionNoteList : BaseContentPage
{
    private readonly SessionNoteListViewModel _listViewModel;

    public SessionNoteList(int sessionId, string selectedSessionTitle) : base(true)
    {
        try
        {
            InitializeComponent();
            // Replaces the parameterless view model the XAML creates with the one for sessionId.
            _listViewModel = new SessionNoteListViewModel(sessionId);
            _listViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _listViewModel;

            Title = !string.IsNullOrEmpty(selectedSessionTitle)
                ? string.Format(Strings.NotesFor, selectedSessionTitle)
                : SelectedEventHelper.Instance.EventInfo?.GetAgendaDisplayNameOrDefault();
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
            // The list is fetched again whenever the user comes back to this page, not only on
            // first display.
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
            if (sender is not ImageButton imageButton ||
                !await DisplayAlert(Strings.DeleteNote, Strings.DeleteNoteMessage, Strings.Delete, Strings.Cancel))
            {
                return;
            }

            // The note id comes from the button's CommandParameter. A null parameter converts to 0
            // and is skipped by the check below, and a non-numeric one throws and is logged.
            var sessionNoteId = Convert.ToInt32(imageButton.CommandParameter);
            if (sessionNoteId > 0)
            {
                _listViewModel.DeleteSessionNote(sessionNoteId);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
