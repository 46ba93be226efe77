using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Meetings;

/// <summary>
/// The page that shows the title, description, location and time of 
/// a meeting and its attendees, as well as where to accept or decline
/// the meeting.
/// </summary>
public partial class MeetingDetailsPage : BaseContentPage
{
}
