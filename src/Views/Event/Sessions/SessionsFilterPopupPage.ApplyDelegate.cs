/*
 * Declares a callback type, nested in the popup page, that takes a session type, a favorite type
 * and an optional tag id.
 */
using Mopups.Pages;
using Mopups.Services;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

using EvdeTo.ViewModel.Event.Sessions;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionsFilterPopupPage : PopupPage {
	/// <summary>
	/// Handlers must accept a null selectedTagId, since the signature allows it.
	/// </summary>
	public delegate void OnApplyDelegate(SessionTypes sessionType, FavoriteTypes favoriteType, string? selectedTagId);
}
