/*
 * Shows one event sponsor by binding a view model built from the sponsor id and titling the page
 * with the selected event's sponsor label.
 */
using EvdeTo.Views.Shared;
using EvdeTo.ViewModel.Event.Sponsors;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Helpers;
using EvdeTo.LocalizedResources;

namespace EvdeTo.Views.Event.Sponsors;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SponsorPage : BaseContentPage
{
	private readonly SponsorViewModel _viewModel;

	public SponsorPage(int eventSponsorId) : base(true)
	{
		try
		{
			this.InitializeComponent();
			_viewModel = new SponsorViewModel(eventSponsorId);
			// Subscribed before GetData so errors raised while loading reach the page.
			_viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
			_viewModel.GetData();
			this.BindingContext = _viewModel;
			var name = SelectedEventHelper.Instance.EventInfo?.SponsorsDisplayName;
			Title = !string.IsNullOrEmpty(name) ? name : Strings.Sponsors;
		}
		catch (Exception ex)
		{
			// Construction failures are logged and swallowed, so the page may appear unbound.
			ex.LogException();
		}
	}
}
