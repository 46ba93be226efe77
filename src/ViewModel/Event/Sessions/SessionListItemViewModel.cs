/*
 * Wraps one API session summary for binding. It copies the summary's fields and keeps IsFavorite
 * and the two flags as observable properties. Live state, registration and the time strings are
 * computed on each read from the shared SelectedEventHelper. ShowSessionDetails navigates by
 * EventSessionId, and SessionListItemViewModelGroup groups rows under a string key.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Converters;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Sessions;

/// <summary>
/// View model for one session row of the agenda; times are in the event's time zone.
/// </summary>
public partial class SessionListItemViewModel : ObservableObject
{
    [ObservableProperty]
    private bool _isFavorite;

    [ObservableProperty]
    private bool _showAttendeeNotAllowed;

    [ObservableProperty]
    private bool _showRegistrationRequired;

    public SessionListItemViewModel() { }

    public SessionListItemViewModel(EventSessionSummaryModel apiSession)
    {
        EventSessionId = apiSession.EventSessionId;
        Title = apiSession.Title;
        ShortDescription = apiSession.ShortDescription;
        StartDateInEventTimeZone = apiSession.StartDateInEventTimeZone;
        EndDateInEventTimeZone = apiSession.EndDateInEventTimeZone;
        IsFavorite = apiSession.IsFavorite;
        IsVisible = apiSession.IsVisible;
        // Null tags become an empty list, and null ticket names give an empty RequiredTicketsList.
        // For example, tickets "VIP" and "Day 1" give "VIP, Day 1".
        Tags = apiSession.Tags ?? [];
        RequiredTicketsList = string.Join(", ", apiSession.TicketNamesForSession ?? []);
    }

    public int EventSessionId { get; set; }
    public string? Title { get; set; }
    public string? ShortDescription { get; set; }
    public DateTime StartDateInEventTimeZone { get; set; }
    public DateTime EndDateInEventTimeZone { get; set; }
    public bool IsVisible { get; set; }
    public List<SessionTagModel> Tags { get; set; } = [];

    /// <summary>
    /// The tickets that admit to the session, comma separated; empty when it needs none.
    /// </summary>
    public string? RequiredTicketsList { get; set; }

    /// <summary>
    /// A new converter is created on each read and given this item. Only a boxed true counts as
    /// live; any other result means not live.
    /// </summary>
    public bool IsLive => new IsSessionLiveConverter().Convert(this, typeof(bool), null, CultureInfo.CurrentCulture) is true;

    public bool IsUserRegisteredForEvent => SelectedEventHelper.Instance.IsUserRegisteredForEvent();

    /// <summary>
    /// Recomputed on each read. When EventInfo is null, a null time zone is passed to the
    /// formatter.
    /// </summary>
    public string EventSessionTimeString => DateTimeHelper.FormatSessionTimeForListDisplay(StartDateInEventTimeZone,
        EndDateInEventTimeZone, SelectedEventHelper.Instance.EventInfo?.EventTimeZone);

    public string EventSessionDateTimeString => DateTimeHelper.FormatSessionDateTimeForListDisplay(StartDateInEventTimeZone,
        EndDateInEventTimeZone, SelectedEventHelper.Instance.EventInfo?.EventTimeZone);

    [RelayCommand]
    private void ShowSessionDetails() => NavigationService.GoToEventSessionDetailPage(EventSessionId);
}

public class SessionListItemViewModelGroup(string key, IEnumerable<SessionListItemViewModel> items)
    : ListViewGroupingClass<string, SessionListItemViewModel>(key, items);
