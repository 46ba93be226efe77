/*
 * Lays out one poll option in two columns. An auto-width column holds the 20-unit check image, and
 * a star column gives the text and its description the remaining width. All bindings are paths on
 * the inherited BindingContext.
 */
using EvdeTo.Helpers;

namespace EvdeTo.Controls;

/// <summary>
/// Row of one poll answer: its check image, text and optional description. Expects a
/// PollOptionModel as BindingContext.
/// </summary>
public class PollOptionGrid : Grid
{
    public PollOptionGrid()
    {
        Margin = new Thickness(5, 0, 0, 5);
        ColumnDefinitions = new ColumnDefinitionCollection
        {
            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
        };

        // Top alignment keeps the check mark level with the first line when the text wraps.
        var checkImage = new Image { Aspect = Aspect.AspectFit, HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(5, 3, 5, 0) };
        checkImage.SetBinding(Image.SourceProperty, "SelectionImageName");

        // Colours are looked up once when the row is built, so, unlike dynamic resources, they do
        // not follow later resource changes.
        var text = new Label { FontSize = 18, TextColor = ResourceHelper.Get<Color>("CellTitleColor") };
        text.SetBinding(Label.TextProperty, "ListItemText");

        var description = new Label { FontSize = 14, TextColor = ResourceHelper.Get<Color>("AccentTextColor") };
        description.SetBinding(Label.TextProperty, "ListItemDescription");
        description.SetBinding(IsVisibleProperty, new Binding("ListItemDescription", converter: new Converters.IsTextVisibleConverter()));

        this.Add(checkImage, 0, 0);
        this.Add(new VerticalStackLayout { Children = { text, description } }, 1, 0);
    }
}
