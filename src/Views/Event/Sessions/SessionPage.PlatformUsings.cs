using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.Shapes;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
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
