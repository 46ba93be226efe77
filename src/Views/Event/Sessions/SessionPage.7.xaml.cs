using EvdeTo.Configs;
using EvdeTo.Layers;
using EvdeTo.Modules.LatestData;
using EvdeTo.ViewModels;
using EvdeTo.Views.Events.Detail;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    
}
