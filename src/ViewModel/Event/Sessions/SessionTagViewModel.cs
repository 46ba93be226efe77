using CommunityToolkit.Mvvm.ComponentModel;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Sessions;

/// <summary>
/// One tag of the event's sessions, as the agenda and its filter popup list it.
/// </summary>
public partial class SessionTagViewModel : ObservableObject
{
    [ObservableProperty]
    private bool _isSelected;

    public SessionTagViewModel() { }

    public SessionTagViewModel(SessionTagModel tag)
    {
        Name = tag.TagName;
        BackgroundColor = Color.TryParse(tag.TagColor, out var background) ? background : Colors.LightGray;
        TextColor = Color.TryParse(tag.TextColor, out var text) ? text : Colors.Black;
    }

    public string? Name { get; set; }
    public Color? BackgroundColor { get; set; }
    public Color? TextColor { get; set; }

    /// <summary>
    /// The "show all tags" entry that leads the agenda's tag list.
    /// </summary>
    public bool IsShowAllTagsPlaceholder { get; set; }
}
