/*
 * Builds the notes export page: it creates a fresh view model, sends that model's error-message
 * event to the page's handler, then binds it.
 */
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.Helpers;
using EvdeTo.Controls;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Notes;

public partial class ExportNotesPage : BaseContentPage
{
	public ExportNotesPage() : base(false)
	{
		InitializeComponent();

        // Each page instance creates its own view model, so separately opened export pages share
        // no view-model state.
        ExportNotesViewModel viewModel = new ExportNotesViewModel();
        viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
        BindingContext = viewModel;
    }
}
