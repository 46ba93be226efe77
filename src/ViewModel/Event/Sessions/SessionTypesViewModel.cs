using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.LocalizedResources;

namespace EvdeTo.ViewModel.Event.Sessions;

/// <summary>
/// Which sessions the agenda lists: all of them, or only those the attendee's registration allows.
/// </summary>
public enum SessionTypes
{
    All,
    Allowed
}

/// <summary>
/// One session type choice of the agenda filter popup.
/// </summary>
public partial class SessionTypesViewModel(SessionTypes sessionType) : ObservableObject
{
    [ObservableProperty]
    private bool _isSelected;

    public SessionTypes SessionType { get; } = sessionType;

    public string Title => SessionType == SessionTypes.All ? Strings.AllSessions : Strings.MyAgenda;
}
