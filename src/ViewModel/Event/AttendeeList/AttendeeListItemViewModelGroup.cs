/*
 * A keyed group of attendee list rows for a grouped list view.
 */
using EvdeTo.Helpers;

namespace EvdeTo.ViewModel.Event.AttendeeList;

public class AttendeeListItemViewModelGroup(string key, IEnumerable<AttendeeListItemViewModel> items)
    : ListViewGroupingClass<string, AttendeeListItemViewModel>(key, items);
