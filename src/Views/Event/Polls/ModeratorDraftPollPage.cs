/*
 * Builds the view for one answer-option row: a grid whose stretching first column shows the option
 * text and whose two auto-sized columns hold tappable icon labels wired to the owning page's edit
 * and delete handlers. Each row binds to its item, so the icons pass that item on when tapped.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorDraftPollPage : global::EvdeTo.Views.Shared.BaseContentPage
{
    private sealed partial class AnswerOptionRowTemplate
    {
        /// <summary>
        /// Must be assigned before LoadDataTemplate runs; it supplies the tap handlers and the
        /// first resource dictionary searched.
        /// </summary>
        internal ModeratorDraftPollPage root = null!;

        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                ColumnSpacing = DeviceInfo.Platform == DevicePlatform.WinUI ? 20d : 10d,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                },
            };

            var textLabel = new Label
            {
                Margin = new Thickness(0, 5),
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Fill,
            };
            Grid.SetColumn(textLabel, 0);
            // "." binds to the whole binding context, the item itself, rather than one of its
            // properties.
            textLabel.SetBinding(Label.TextProperty, ".");
            textLabel.SetValue(Label.TextColorProperty, FindResource("TitleColor"));
            grid.Children.Add(textLabel);

            grid.Children.Add(CreateIconLabel(1, "\uF044", root.EditOption_Tapped));
            grid.Children.Add(CreateIconLabel(2, "\uF1F8", root.DeleteOption_Tapped));

            return grid;
        }

        private Label CreateIconLabel(int column, string icon, System.EventHandler<TappedEventArgs> tapped)
        {
            var label = new Label
            {
                Margin = new Thickness(0),
                FontSize = 16,
                Text = icon,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(label, column);
            label.SetValue(Label.FontFamilyProperty, FindResource("FontAwesomeSolid"));
            label.SetValue(Label.TextColorProperty, FindResource("HyperlinkColor"));

            var tap = new TapGestureRecognizer();
            // Binding the parameter to the same item lets the handler read it from
            // TappedEventArgs.Parameter and know which row was tapped.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);

            return label;
        }

        /// <summary>
        /// Searches page resources before application resources; a key found in neither yields
        /// null, which the callers then set as the value.
        /// </summary>
        private object FindResource(string key)
        {
            if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
