/*
 * Builds a list cell that shows one word-wrapped label in the theme's TextColor. The label sits in
 * a transparent grid with 20-unit side padding and 10-unit vertical padding, and its font size
 * defaults to 16.
 */
using EvdeTo.Helpers;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace EvdeTo.Controls;

public class PureTextViewCell : ViewCell
{
    public PureTextViewCell(string text, int textFontSize = 16)
    {
        var grid = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            Padding = new Thickness(left: 20, top: 10, right: 20, bottom: 10),
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
            },
            RowSpacing = 0,
            BackgroundColor = Colors.Transparent
        };

        // The label fills the only row and column, and WordWrap lets long text run onto extra
        // lines instead of being cut off.
        grid.Add(new Label
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            FontSize = textFontSize,
            TextColor = ResourceHelper.Get<Color>("TextColor"),
            Text = text,
            LineBreakMode = LineBreakMode.WordWrap
        }, 0, 0);

        View = grid;
    }
}
