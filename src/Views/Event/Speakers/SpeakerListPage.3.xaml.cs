using CommunityToolkit.Mvvm.DependencyInjection;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.Views.Shared;

using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Event.Speakers;

[XamlFilePath("Views\\Event\\Speakers\\SpeakerListPage.xaml")]
public partial class SpeakerListPage : BaseContentPage {
	public SpeakerListPage() {
		InitializeComponent();
		// If the service is not registered, BindingContext is not the view model and back presses
		// do nothing.
		BindingContext = Ioc.Default.GetService<SpeakerListViewModel>();
	}
	/// <summary>
	/// Each press undoes one state: search bar first, then favourites filter.
	/// </summary>
	protected override bool OnBackButtonPressed() {
		bool blnSearchVisible = BindingContext is SpeakerListViewModel con
			? con.ShowSearchBar
			: false;//call viewModel to turn off
		if (blnSearchVisible) {
			((SpeakerListViewModel)BindingContext).ShowSearchBar = false; //turn off search field
		} else if (BindingContext is SpeakerListViewModel con1) {
			if (con1.IsFavoriteFilterApplied) {
				con1.IsFavoriteFilterApplied = false;
			} else {
                base.OnBackButtonPressed();
			}
		}
		// Returning true marks the press as handled, so only base.OnBackButtonPressed() can
		// navigate back; a press that closes the search bar or clears the favourites filter stays
		// on this page.
		return true;
    }
}
