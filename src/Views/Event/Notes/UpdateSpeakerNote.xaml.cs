/*
 * Page for editing one speaker note: it creates a view model for the given note id, binds the page
 * to it, reloads the note each time the page appears, and passes save clicks to the view model,
 * sending any exception to LogException instead of letting it propagate.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Notes;

public partial class UpdateSpeakerNote : BaseContentPage
{
    private readonly UpdateSpeakerNoteViewModel _viewModel;
    public UpdateSpeakerNote(int speakerNoteId) : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new UpdateSpeakerNoteViewModel(speakerNoteId);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = _viewModel;

            Title = LocalizedResources.Strings.UpdateNote;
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
            // Runs on every appearance, not only the first, so returning to this page fetches the
            // note again.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void SaveButton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            _viewModel.SaveSpeakerNotes();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
