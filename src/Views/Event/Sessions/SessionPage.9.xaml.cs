using EvdeTo.Utilities;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.Shapes;
using EvdeTo.Views.Modals;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using Jolly.Eventleaf.Api.Models.Exhibitor;
using EvdeTo.Services.Guide.Firebase;
using EvdeTo.Services.Partner;
using EvdeTo.Services.Story;
using EvdeTo.Services.Event;
using Jolly.Eventleaf.Api.Models.Partner.VirtualLibrary;
using EvdeTo.StateMachine;
using Jolly.Eventleaf.Api.Models.Partner;
using EvdeTo.ViewModels.Event.Sessions;
#if IOS || MACCATALYST
using FFImageLoading.Helpers.Exif;
using Foundation;
using UIKit;
using GameController;
#endif

namespace EvdeTo.Views.Event.Sessions
{
    public partial class SessionPage : BaseContentPage
    {
    }
}
