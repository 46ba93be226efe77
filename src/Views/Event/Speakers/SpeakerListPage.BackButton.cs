using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Speakers;

public partial class SpeakerListPage : BaseContentPage {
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
                return base.OnBackButtonPressed();
			}
		}
		// Returning true marks the press as handled: a press that closes the search bar or clears
		// the favourites filter stays on this page; any other press takes the base result above,
		// which lets the navigation go back.
		return true;
    }
}
