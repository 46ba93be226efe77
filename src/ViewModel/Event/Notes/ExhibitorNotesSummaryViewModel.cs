using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Notes;

/// <summary>
/// One of my exhibitor notes in a note list; a tap opens it for editing.
/// </summary>
public partial class ExhibitorNotesSummaryViewModel(ExhibitorNote apiExhibitorNote)
{
    public int ExhibitorNoteId { get; } = apiExhibitorNote.ExhibitorNoteId;
    public int ExhibitorId { get; } = apiExhibitorNote.ExhibitorId;
    public string? Notes { get; } = apiExhibitorNote.Notes;
    public DateTime AddedOn { get; } = apiExhibitorNote.AddedOn;

    [RelayCommand]
    private void ItemTapped() => NavigationService.GoToUpdateExhibitorNote(ExhibitorNoteId);
}

public class ExhibitorNotesSummaryViewModelGroup(string key, IEnumerable<ExhibitorNotesSummaryViewModel> items)
    : ListViewGroupingClass<string, ExhibitorNotesSummaryViewModel>(key, items);
