/*
 * Builds the row template for the moderator's poll list in code, using styles, colors and
 * converters looked up by key. Each row shows the bound item's Question and PollStatus on the left
 * and a post button on the right, with a thin separator below. Tapping the row and clicking the
 * button both go to page handlers, each getting the row's whole item as its command parameter.
 * Resource lookups go through GetStaticResource, which tries the page's resources before the
 * application's.
 */
using EvdeTo.LocalizedResources;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Polls;
[XamlFilePath("Views\\Event\\Polls\\ModeratorPollListPage.xaml")]
public partial class ModeratorPollListPage : Views.Shared.BaseContentPage
{
    private DataTemplate CreatePollItemTemplate()
    {
        // The factory runs once per created row, so each row gets its own views, gesture
        // recognizer and handler subscriptions.
        return new DataTemplate(() =>
        {
            var itemLayout = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.Fill
            };

            var pollTap = new TapGestureRecognizer();
            // Binding to "." makes the tap's command parameter the row's data item itself, not one
            // of its properties.
            pollTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            pollTap.Tapped += OnPollTapped;
            itemLayout.GestureRecognizers.Add(pollTap);

            var rowGrid = new Grid
            {
                Padding = new Thickness(20, 10, 10, 0),
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // The Star column takes whatever width the Auto column leaves after sizing to the
            // button, so long questions truncate rather than push the button out.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var textLayout = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(textLayout, 0);

            var questionLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)GetStaticResource("ListItemH1TextStyle")
            };
            questionLabel.SetBinding(Label.TextProperty, new Binding("Question"));
            textLayout.Children.Add(questionLabel);

            var statusLabel = new Label();
            // Visibility comes from PollStatus through the IsTextVisibleConverter resource.
            statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PollStatus", converter: (IValueConverter)GetStaticResource("IsTextVisibleConverter")));
            statusLabel.LineBreakMode = LineBreakMode.TailTruncation;
            statusLabel.Style = (Style)GetStaticResource("ListItemH2TextStyle");
            statusLabel.SetBinding(Label.TextProperty, new Binding("PollStatus"));
            textLayout.Children.Add(statusLabel);

            rowGrid.Children.Add(textLayout);

            var postButton = new Button();
            Grid.SetColumn(postButton, 1);
            postButton.BackgroundColor = (Color)GetStaticResource("HyperlinkColor");
            postButton.Clicked += AddNewPollDraftButton_Clicked;
            postButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // Visibility comes from IsPosted through the InverseBoolConverter resource.
            postButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPosted", converter: (IValueConverter)GetStaticResource("InverseBoolConverter")));
            postButton.Style = (Style)GetStaticResource("ListButtonStyle");
            // The button text comes from the converter applied to the item, with the localized
            // Strings.Post passed as its parameter.
            postButton.SetBinding(Button.TextProperty, new Binding(".", converter: (IValueConverter)GetStaticResource("StringToUpperConverter"), converterParameter: Strings.Post));
            rowGrid.Children.Add(postButton);

            itemLayout.Children.Add(rowGrid);

            var separator = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Color = (Color)GetStaticResource("ListSeparatorColor")
            };
            itemLayout.Children.Add(separator);

            return new ViewCell { View = itemLayout };
        });
    }

    private object GetStaticResource(string key)
    {
        // Page resources are checked first, so a page-level key wins over an application-level key
        // of the same name.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        // With neither dictionary holding the key, callers receive null.
        return null;
    }
}
