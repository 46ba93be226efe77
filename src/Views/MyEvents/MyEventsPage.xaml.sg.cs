/*
 * Builds, in code, the cell shown for each item of the events list on MyEventsPage. Each item
 * becomes a ViewCell holding a white grid with three rows: the event name, the formatted date, and
 * a status row. Styles and converters are looked up by key, first in the page's resources and then
 * in the application's. The status row holds both an image and a label, and converters bound to
 * the whole item decide which of them is visible.
 */
using global::System.Collections.Generic;
using global::Microsoft.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Graphics;
namespace EvdeTo.Views.MyEvents {
    public partial class MyEventsPage : global::EvdeTo.Views.Shared.BaseContentPage {

        /// <summary>
        /// Keeps the owning page so that resource keys can be resolved against the page's own
        /// dictionary before the application's.
        /// </summary>
        private sealed class EventListItemTemplate {
            private readonly MyEventsPage root;

            internal EventListItemTemplate(MyEventsPage root)
            {
                this.root = root;
            }

            /// <summary>
            /// If neither dictionary has the key, this throws KeyNotFoundException, so a missing
            /// style or converter makes LoadDataTemplate fail rather than fall back to defaults.
            /// </summary>
            private object FindResource(string key)
            {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var pageValue))
                    return pageValue;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            /// <summary>
            /// Each call builds a new, separate element tree, so items never share views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Its three Auto rows hold the name, the date and the status, in that order.
                var itemGrid = new Grid
                {
                    Margin = new Thickness(10, 15, 10, 15),
                    Padding = new Thickness(20, 10, 20, 10),
                    BackgroundColor = Colors.White,
                    HorizontalOptions = LayoutOptions.Fill,
                    RowSpacing = 5,
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    }
                };

                var nameLabel = new Label();
                Grid.SetRow(nameLabel, 0);
                nameLabel.SetValue(VisualElement.StyleProperty, FindResource("ListItemH1TextStyle"));
                nameLabel.SetBinding(Label.TextProperty, new Binding("EventName"));
                itemGrid.Children.Add(nameLabel);

                var dateLabel = new Label();
                Grid.SetRow(dateLabel, 1);
                dateLabel.SetValue(VisualElement.StyleProperty, FindResource("ListItemH2TextStyle"));
                dateLabel.SetBinding(Label.TextProperty, new Binding("FormattedEventDate"));
                itemGrid.Children.Add(dateLabel);

                var statusImage = new Image
                {
                    Margin = new Thickness(0, 5),
                    HeightRequest = 23,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetRow(statusImage, 2);
                // The path "." hands the whole item, not one of its properties, to the converter.
                statusImage.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("EventStatusImageVisibleConverter")));
                statusImage.SetBinding(Image.SourceProperty, new Binding(".", converter: (IValueConverter)FindResource("EventStatusImageConverter")));
                // Sets a fixed size of 84 by 23 for the status image.
                statusImage.WidthRequest = 84;
                itemGrid.Children.Add(statusImage);

                // Shares row 2 with the status image, so its visibility converter decides whether
                // this label or the image shows.
                var statusLabel = new Label();
                Grid.SetRow(statusLabel, 2);
                statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("EventStatusStringVisibleConverter")));
                statusLabel.SetValue(VisualElement.StyleProperty, FindResource("ListItemH2TextStyle"));
                statusLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("EventStatusStringConverter")));
                statusLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)FindResource("EventStatusStringColorConverter")));
                itemGrid.Children.Add(statusLabel);

                // The outer grid lays out itemGrid's margin within the cell, which leaves space
                // around each item.
                var outerGrid = new Grid();
                outerGrid.Children.Add(itemGrid);

                var cell = new ViewCell
                {
                    View = outerGrid
                };
                return cell;
            }
        }
    }
}
