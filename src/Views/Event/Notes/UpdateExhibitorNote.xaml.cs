/*
 * Lets the user edit one exhibitor note, with all the work done by a view model built from the
 * note's id. The constructor creates that view model, subscribes to its error event and binds it
 * to the page. The page asks it to load data on each appearance and to save when the button is
 * clicked, and each step logs any exception instead of throwing it.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Notes;

namespace EvdeTo.Views.Event.Notes;

public partial class UpdateExhibitorNote
{
    private readonly UpdateExhibitorNoteViewModel _viewModel;

    public UpdateExhibitorNote(int exhibitorNoteId) : base(true)
	{
         try
         {
             InitializeComponent();

             _viewModel = new UpdateExhibitorNoteViewModel(exhibitorNoteId);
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
            // This runs on every appearance, so the note is reloaded each time the page comes back
            // into view.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void SaveButton_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            // An exception thrown while saving is only logged here.
            _viewModel.SaveExhibitorNotes();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
