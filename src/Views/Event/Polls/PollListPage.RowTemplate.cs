/*
 * Builds, in code, the row template for the poll list: each row stacks a tappable grid holding a
 * poll's question and status, then a one-unit separator line. Each row binds to a
 * PollSummaryViewModel-shaped item, and a tap hands that item to OnPollTapped through the
 * gesture's command parameter. Styles, the visibility converter and the separator color are looked
 * up by key through FindStaticResource, page resources first, then application resources.
 */
using System;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;


namespace EvdeTo.Views.Event.Polls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PollListPage : BaseContentPage
    {
        private DataTemplate CreatePollItemTemplate()
        {
            // The factory runs once for each row it builds, so every row gets its own views and
            // its own tap recognizer.
            return new DataTemplate(() =>
            {
                var container = new VerticalStackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill
                };

                var tapGesture = new TapGestureRecognizer();
                // Binding "." makes the parameter the row's whole item, not one of its properties.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                tapGesture.Tapped += OnPollTapped;
                container.GestureRecognizers.Add(tapGesture);

                var grid = new Grid
                {
                    Padding = new Thickness(20, 10, 10, 0),
                    ColumnSpacing = 5,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var textStack = new VerticalStackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(textStack, 0);

                var questionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = FindStaticResource("ListItemH1TextStyle") as Style
                };
                questionLabel.SetBinding(Label.TextProperty, new Binding(nameof(PollSummaryViewModel.Question)));
                textStack.Children.Add(questionLabel);

                var statusLabel = new Label();
                // The status line shows only when the converter turns PollStatus into true; the
                // text binding below fills it.
                statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(PollSummaryViewModel.PollStatus))
                {
                    Converter = FindStaticResource("IsTextVisibleConverter") as IValueConverter
                });
                statusLabel.LineBreakMode = LineBreakMode.TailTruncation;
                statusLabel.Style = FindStaticResource("ListItemH2TextStyle") as Style;
                statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(PollSummaryViewModel.PollStatus)));
                textStack.Children.Add(statusLabel);

                grid.Children.Add(textStack);
                container.Children.Add(grid);

                // If the color key is missing or not a Color, the cast yields null and the line
                // gets no set color.
                var separator = new BoxView
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill,
                    Color = FindStaticResource("ListSeparatorColor") as Color
                };
                container.Children.Add(separator);

                return container;
            });
        }

        /// <summary>
        /// Page resources win over application ones for the same key; a key found in neither
        /// returns null rather than throwing.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
