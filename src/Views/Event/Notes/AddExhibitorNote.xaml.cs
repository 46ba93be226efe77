/*
 * Page for adding an exhibitor note: it builds a view model for the given exhibitor, binds the
 * page to it and listens for its error event, while the save button forwards to it. Exceptions in
 * either step are logged, not rethrown.
 */
using System;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Notes;

public partial class AddExhibitorNote : BaseContentPage
{
    private readonly AddExhibitorNoteViewModel _viewModel;

    /// <summary>
    /// An omitted exhibitorId defaults to 0 and is passed on unchanged.
    /// </summary>
    public AddExhibitorNote(int exhibitorId = 0)
        : base(true)
    {
        try
        {
            InitializeComponent();
            _viewModel = new AddExhibitorNoteViewModel(exhibitorId);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = _viewModel;
            Title = LocalizedResources.Strings.AddNote;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void SaveButton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            // Saving is left entirely to the view model.
            _viewModel.SaveExhibitorNotes();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
