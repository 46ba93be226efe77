using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Mopups.Services;
using Jolly.Eventleaf.Api.Models;
using CommunityToolkit.Mvvm.Messaging;
using EvdeTo.Views.Event.Sessions;
using EvdeTo.Views.Shared;
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Maui.Alerts;


namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{ 
}
