/*
 * Constructs the page by passing the view model to the base page, storing it, and subscribing to
 * its error-message event.
 */
using EvdeTo.Services.Events;
using EvdeTo.ViewModel.MyEvents;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.MyEvents;

public partial class MyEventsPage : BaseContentPage
{
	public MyEventsPage(MyEventsViewModel viewModel) 
		: base(viewModel)
	{
		InitializeComponent();
		_viewModel = viewModel;
		_viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
	}
}
