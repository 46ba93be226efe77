/*
 * Builds a group header cell in code: a bold label bound to the group's Key and an icon bound to
 * StateIcon sit on the first grid row, with a one-unit separator on the second. Colors are read
 * from resources once, when the cell is constructed. Tapping anywhere on the grid raises
 * CollapsibleGroupHeaderTappedEvent with the cell as sender.
 */
using EvdeTo.Helpers;
using Microsoft.Maui;

namespace EvdeTo.Controls;

public class CollapsibleGroupHeaderCell : ViewCell
{
    /// <summary>
    /// Raised on every header tap; the sender is this cell, not the gesture recognizer.
    /// </summary>
    public event CollapsibleGroupHeaderTappedEventHandler CollapsibleGroupHeaderTappedEvent;

    public delegate void CollapsibleGroupHeaderTappedEventHandler(object sender, EventArgs args);

    public CollapsibleGroupHeaderCell()
    {
        var keyLabel = new Label
        {
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            TextColor = ResourceHelper.Get<Color>(ResourceKey.GroupHeaderTextColor),
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        // Binds to the cell's BindingContext, which must expose Key and StateIcon as on
        // ListViewCollapsibleGroupingClass.
        keyLabel.SetBinding(Label.TextProperty,
                            nameof(ListViewCollapsibleGroupingClass<object, object>.Key));

        var stateImage = new Image
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Aspect = Aspect.AspectFit,
            HeightRequest = 20,
            MinimumHeightRequest = 20,
            BackgroundColor = Colors.Transparent
        };
        stateImage.SetBinding(Image.SourceProperty,
                              nameof(ListViewCollapsibleGroupingClass<object, object>.StateIcon));

        var separator = new BoxView
        {
            HeightRequest = 1,
            BackgroundColor = ResourceHelper.Get<Color>(ResourceKey.ListSeparatorColor)
        };

        // Both rows are fixed at 30 units, with 15 between them. Column 0 is star-sized and takes
        // the remaining width, so the label fills it, while column 1 stays 30 units for the icon.
        var grid = new Grid
        {
            BackgroundColor = ResourceHelper.Get<Color>(ResourceKey.ListBackgroundColor),
            Padding = new Thickness(20, 10, 20, 0),
            Margin = DeviceInfo.Platform == DevicePlatform.WinUI ? new Thickness(0) : new Thickness(0, 0, 0, 5),
            RowSpacing = 15,
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{ Height = new GridLength(30, GridUnitType.Absolute) },
                new RowDefinition{ Height = new GridLength(30, GridUnitType.Absolute) },
            },
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = new GridLength(30, GridUnitType.Star) },
                new ColumnDefinition{ Width = new GridLength(30, GridUnitType.Absolute) },
            }
        };

        grid.Add(keyLabel, 0, 0);
        grid.Add(stateImage, 1, 0);
        // The arguments are row 1, column 0, row span 1 and column span 2, so the separator runs
        // under both the label and the icon.
        grid.AddWithSpan(separator, 1, 0, 1, 2);

        var headerTapGesture = new TapGestureRecognizer();
        // The null-conditional call makes a tap with no subscribers do nothing.
        headerTapGesture.Tapped += (_, e) => CollapsibleGroupHeaderTappedEvent?.Invoke(this, e);
        grid.GestureRecognizers.Add(headerTapGesture);

        View = grid;
    }
}
