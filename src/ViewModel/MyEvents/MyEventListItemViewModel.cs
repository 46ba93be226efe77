using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.MyEvents;

/// <summary>
/// One of my events for the list; its status is fixed at construction from the UTC dates.
/// </summary>
public class MyEventListItemViewModel
{
    public enum EventStatus
    {
        Unknown,
        Upcoming,
        Active,
        Over
    }

    public MyEventListItemViewModel(MyEventListItemModel model)
    {
        try
        {
            EventId = model.EventId;
            EventName = model.EventName;
            EventStartDateInUtc = model.EventStartDateInUtc;
            EventEndDateInUtc = model.EventEndDateInUtc;
            EventTimeZone = model.EventTimeZone;
            var now = DateTime.UtcNow;
            Status = EventStartDateInUtc > now ? EventStatus.Upcoming
                : EventEndDateInUtc < now ? EventStatus.Over
                : EventStartDateInUtc.HasValue ? EventStatus.Active : EventStatus.Unknown;
            // Items are grouped by the month the event starts in, in the event's time zone where it converts.
            if (EventStartDateInUtc is { } start)
                GroupLabel = (DateTimeHelper.ConvertToRegionalDateTime(start, EventTimeZone!) ?? start).ToString("MMMM yyyy", LocalizedResources.Strings.Culture);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public int EventId { get; }
    public string? EventName { get; }
    public DateTime? EventStartDateInUtc { get; }
    public DateTime? EventEndDateInUtc { get; }
    public string? EventTimeZone { get; }
    public EventStatus Status { get; }
    public string GroupLabel { get; } = string.Empty;
    public string? FormattedEventDate => StringHelper.GetEventDateTimeString(EventStartDateInUtc, EventEndDateInUtc, EventTimeZone, dateOnly: true);
}
