/*
 * Page for editing one session note: the constructor builds a view model for the given note id and
 * binds the page to it, each appearance asks that view model for data, and the save button hands
 * saving to it. Each of these steps logs exceptions instead of letting them escape.
 */
namespace EvdeTo.Views.Event.Notes;

using Microsoft.Maui.Controls;
using System;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.Views.Shared;

public partial class UpdateSessionNote : BaseContentPage
{
    private readonly UpdateSessionNoteViewModel _viewModel;
    public UpdateSessionNote(int sessionNoteId)
        : base(true)
    {
        try
        {
            this.InitializeComponent();
            this._viewModel = new UpdateSessionNoteViewModel(sessionNoteId);
            this._viewModel.ShowErrorMessageEvent += this.OnShowErrorMessage;
            this.BindingContext = this._viewModel;
            this.Title = Strings.UpdateNote;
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
            // Called on every appearance rather than once in the constructor, so the fetch repeats
            // whenever the page is shown again.
            this._viewModel.GetData();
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
            this._viewModel.SaveSessionNotes();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
