using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.MyEvents;

/// <summary>
/// One event found by an event search.
/// </summary>
public class EventListItemViewModel(EventListItemModel model)
{
    public int EventId { get; } = model.EventId;
    public string? EventName { get; } = model.EventName;
}
