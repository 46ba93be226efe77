using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Notes;

namespace EvdeTo.Views.Event.Notes;

public partial class AddSpeakerNote
{
    private readonly AddSpeakerNoteViewModel _viewModel;

    /// <summary>
    /// A speaker id of 0 is the default when the page opens with no speaker given.
    /// </summary>
    public AddSpeakerNote(int speakerId = 0) : base(true)
    {
        try
        {
            InitializeComponent();

            // Setup viewmodel events, binding context for xaml and page title
            _viewModel = new AddSpeakerNoteViewModel(speakerId);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            // Replaces the view model created in the XAML BindingContext element, which has no
            // speaker id and no error handler. Assigning after InitializeComponent keeps this
            // instance the one the bindings use.
            BindingContext = _viewModel;
            Title = LocalizedResources.Strings.AddNote;
        }
        catch (Exception e)
        {
            // Log any exceptions
            e.LogException();
        }
    }

    /// <summary>
    /// Handles the Save button clicked event
    /// Calls the view model SaveSpeakerNotes method to save the note
    /// </summary>
    private void SaveButton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            // The call is not awaited, so only exceptions thrown synchronously reach this catch.
            _viewModel.SaveSpeakerNotes();
        }
        catch (Exception exception)
        {
            // Log any exceptions
            exception.LogException();
        }
    }
}
