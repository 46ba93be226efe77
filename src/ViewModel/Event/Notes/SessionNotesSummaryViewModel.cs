using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Notes;

/// <summary>
/// One of my session notes in a note list; a tap opens it for editing.
/// </summary>
public partial class SessionNotesSummaryViewModel(SessionNote apiSessionNote)
{
    public int SessionNoteId { get; } = apiSessionNote.SessionNoteId;
    public int SessionId { get; } = apiSessionNote.SessionId;
    public string? Notes { get; } = apiSessionNote.Notes;
    public DateTime AddedOn { get; } = apiSessionNote.AddedOn;

    [RelayCommand]
    private void ItemTapped() => NavigationService.GoToUpdateSessionNote(SessionNoteId);
}

public class SessionNotesSummaryViewModelGroup(string key, IEnumerable<SessionNotesSummaryViewModel> items)
    : ListViewGroupingClass<string, SessionNotesSummaryViewModel>(key, items);
