using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Notes;

/// <summary>
/// One of my speaker notes in a note list; a tap opens it for editing.
/// </summary>
public partial class SpeakerNotesSummaryViewModel(SpeakerNote apiSpeakerNote)
{
    public int SpeakerNoteId { get; } = apiSpeakerNote.SpeakerNoteId;
    public int SpeakerId { get; } = apiSpeakerNote.SpeakerId;
    public string? Notes { get; } = apiSpeakerNote.Notes;
    public DateTime AddedOn { get; } = apiSpeakerNote.AddedOn;

    [RelayCommand]
    private void ItemTapped() => NavigationService.GoToUpdateSpeakerNote(SpeakerNoteId);
}

public class SpeakerNotesSummaryViewModelGroup(string key, IEnumerable<SpeakerNotesSummaryViewModel> items)
    : ListViewGroupingClass<string, SpeakerNotesSummaryViewModel>(key, items);
