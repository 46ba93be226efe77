using CommunityToolkit.Mvvm.ComponentModel;

namespace EvdeTo.Models;

/// <summary>
/// One answer option of a poll as the poll pages show it; Index is its position in the list. The
/// selection and its image change while the user answers, so the rows follow them.
/// </summary>
public partial class PollOptionModel : ObservableObject
{
    public int Index { get; set; }
    public bool IsMultiSelect { get; set; }
    public bool IsOtherOption { get; set; }
    public string? ListItemText { get; set; }
    public string? ListItemDescription { get; set; }

    /// <summary>
    /// Whether the free text of the "other" option can be typed.
    /// </summary>
    public bool IsOtherEnabled { get; set; } = true;

    [ObservableProperty]
    public partial bool IsSelected { get; set; }

    [ObservableProperty]
    public partial string? SelectionImageName { get; set; }

    [ObservableProperty]
    public partial string? OtherValue { get; set; }
}
