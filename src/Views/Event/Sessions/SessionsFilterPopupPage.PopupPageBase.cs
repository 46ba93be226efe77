using Mopups.Pages;
using EvdeTo.ViewModel.Event.Sessions;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionsFilterPopupPage : PopupPage
{
}
