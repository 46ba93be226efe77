using EvdeTo.Helpers;
using EvdeTo.ViewModel.Event.Sessions;
using Microsoft.Maui.Controls.Xaml;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Sessions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionListPage : BaseContentPage
    {

    }
}
