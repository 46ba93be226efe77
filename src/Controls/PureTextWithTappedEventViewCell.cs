/*
 * Builds a tappable list cell with a title label in the theme's HyperlinkColor and an optional
 * description under it, and returns a caller-supplied value of type T when tapped. The value is
 * captured at construction and raised through ItemTappedEvent from the cell's OnTapped override.
 * Subscribers therefore get the payload directly without inspecting the cell.
 */
using EvdeTo.Helpers;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace EvdeTo.Controls;

public class PureTextWithTappedEventViewCell<T> : ViewCell
{
    /// <summary>
    /// Fixed for the life of the cell, so every tap reports this same value.
    /// </summary>
    private readonly T _objectToReturnWhileTapped;

    public PureTextWithTappedEventViewCell(string text, T objectToReturnWhileTapped,
        int textFontSize = 16, string description = "")
    {
        _objectToReturnWhileTapped = objectToReturnWhileTapped;
        var grid = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            Padding = new Thickness(left: 20, top: 10, right: 20, bottom: 10),
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
            },
            RowSpacing = 0,
            BackgroundColor = Colors.Transparent
        };

        grid.Add(new Label
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            FontSize = textFontSize,
            TextColor = ResourceHelper.Get<Color>("HyperlinkColor"),
            Text = text,
            LineBreakMode = LineBreakMode.WordWrap
        }, 0, 0);

        // A null or empty description adds no second label, so the Auto-sized second row has no
        // content and takes no height. The description font is one unit smaller than the title,
        // for example 15 when the default of 16 is used.
        if (!string.IsNullOrEmpty(description))
            grid.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = textFontSize - 1,
                TextColor = ResourceHelper.Get<Color>("TextColor"),
                Text = description,
                LineBreakMode = LineBreakMode.WordWrap
            }, 0, 1);

        View = grid;
    }

    #region Custom Events

    #region ItemTapped

    public delegate void ItemTappedEventHandler(object sender, T objectToReturnWhileTapped);

    public event ItemTappedEventHandler ItemTappedEvent;

    #endregion

    #endregion

    protected override void OnTapped()
    {
        // The base call runs first, so the cell's own Tapped event fires before ItemTappedEvent.
        base.OnTapped();
        ItemTappedEvent?.Invoke(this, _objectToReturnWhileTapped);
    }
}
