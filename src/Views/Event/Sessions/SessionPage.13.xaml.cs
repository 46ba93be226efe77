using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Mopups.Services;
using Jolly.Eventleaf.Api.Models;
using Eventleaf.Blazor.Common.DependencyInjection;
using Eventleaf.Blazor.Common.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using EvdeTo.Messages;
using EvdeTo.Messages.NotificationHubMessages;
using EvdeTo.Services.Utilities;
using EvdeTo.Views.Content;
using EvdeTo.Views.Event.Sessions;
using EvdeTo.Views.Event.Venue;
using EvdeTo.Views.Popups;
using EvdeTo.Views.Shared;
using EvdeTo.Views.Tipsio;
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Maui.Alerts;


namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{ 
}
