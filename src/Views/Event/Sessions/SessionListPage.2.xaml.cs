using EvdeTo.Helpers;
using EvdeTo.Helpers.Ioc;
using EvdeTo.ViewModel.Event.Maps;
using EvdeTo.ViewModel.Event.Sessions;
using Jolly.Fentevik.Api.Models.EventComponents.Results.Sessions;
using Microsoft.Maui.Controls.Xaml;
using EvdeTo.Views.Shared;
using EvdeTo.Views.Shared.DateControl;

namespace EvdeTo.Views.Event.Sessions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionListPage : BaseContentPage
    {

    }
}
