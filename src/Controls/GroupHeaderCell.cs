/*
 * Builds a grouped list's header row in code: a bold label bound to the group's Key inside a
 * padded grid, with colours read from app resources once, when the cell is built.
 */
using EvdeTo.Helpers;

namespace EvdeTo.Controls;

/// <summary>
/// Header row of a grouped list; shows the group's Key (see ListViewGroupingClass).
/// </summary>
public class GroupHeaderCell : ViewCell
{
    public GroupHeaderCell()
    {
        var keyLabel = new Label
        {
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            TextColor = ResourceHelper.Get<Color>(ResourceKey.GroupHeaderTextColor),
            VerticalOptions = LayoutOptions.Center
        };
        // Path-only binding, so a group without a Key property leaves the label empty.
        keyLabel.SetBinding(Label.TextProperty, "Key");

        View = new Grid
        {
            BackgroundColor = ResourceHelper.Get<Color>(ResourceKey.ListBackgroundColor),
            Padding = new Thickness(20, 10),
            Children = { keyLabel }
        };
    }
}
