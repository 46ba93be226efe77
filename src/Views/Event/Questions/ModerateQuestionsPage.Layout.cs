/*
 * Builds the moderation page in code: a status picker and toggle header, a separator, and a
 * question list that gives way to a no-results message when empty, under a busy overlay spanning
 * all rows.
 */
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Questions;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Questions;

public partial class ModerateQuestionsPage : BaseContentPage
{
    private void InitializeComponent()
    {
        BindingContext = new ModerateQuestionsViewModel();

        var rootGrid = new Grid
        {
            RowSpacing = 0d,
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        };

        var headerGrid = new Grid
        {
            Margin = new Thickness(10d, 0d),
            HorizontalOptions = LayoutOptions.Fill,
            RowSpacing = 0d,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        Grid.SetRow(headerGrid, 0);

        var statusPicker = new Picker
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            Margin = DeviceInfo.Platform == DevicePlatform.WinUI
                ? new Thickness(0d, 10d, 0d, 0d)
                : new Thickness(0d)
        };
        Grid.SetColumn(statusPicker, 0);
        statusPicker.SetBinding(Picker.ItemsSourceProperty, "QuestionStatuses");
        statusPicker.SetBinding(Picker.SelectedItemProperty, "SelectedQuestionStatus", BindingMode.TwoWay);
        headerGrid.Children.Add(statusPicker);

        var toggleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            Style = (Style)FindResource("ToggleLink"),
            Margin = DeviceInfo.Platform == DevicePlatform.Android
                ? new Thickness(10d, 10d, 0d, 0d)
                : new Thickness(10d, 12d, 0d, 0d)
        };
        Grid.SetColumn(toggleLabel, 1);

        var toggleTap = new TapGestureRecognizer();
        toggleTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleIsQAndAOpenCommand");
        toggleLabel.GestureRecognizers.Add(toggleTap);

        var toggleText = new FormattedString();
        toggleText.Spans.Add(new Span { Text = Strings.AcceptQuestions });
        toggleText.Spans.Add(new Span { Text = ": " });
        var toggleLinkSpan = new Span { TextDecorations = TextDecorations.Underline };
        toggleLinkSpan.SetBinding(Span.TextProperty, "ToggleAllowQuestionsLinkText");
        toggleText.Spans.Add(toggleLinkSpan);
        toggleLabel.FormattedText = toggleText;
        headerGrid.Children.Add(toggleLabel);

        rootGrid.Children.Add(headerGrid);

        var separator = new Border
        {
            Margin = new Thickness(0d, 10d),
            Padding = new Thickness(0d),
            BackgroundColor = (Color)FindResource("ListTitleBarColor"),
            HeightRequest = 1d,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(0d) }
        };
        Grid.SetRow(separator, 1);
        rootGrid.Children.Add(separator);

        var questionsList = new ListView
        {
            Margin = new Thickness(0d),
            BackgroundColor = (Color)FindResource("ListBackgroundColor"),
            HasUnevenRows = true,
            IsPullToRefreshEnabled = true,
            SelectionMode = ListViewSelectionMode.None,
            SeparatorVisibility = SeparatorVisibility.Default,
            ItemTemplate = new DataTemplate(LoadDataTemplate)
        };
        Grid.SetRow(questionsList, 2);
        questionsList.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
        questionsList.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("FilteredQuestionsList.Count", converter: (IValueConverter)FindResource("IsNotEqualToZeroConverter")));
        questionsList.SetBinding(ListView.ItemsSourceProperty, "FilteredQuestionsList");
        questionsList.SetBinding(ListView.RefreshCommandProperty, "RefreshQuestionListCommand");
        rootGrid.Children.Add(questionsList);

        var noResultsLayout = new VerticalStackLayout
        {
            Style = (Style)FindResource("ListWithNoResultsStackLayout")
        };
        Grid.SetRow(noResultsLayout, 2);
        noResultsLayout.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("FilteredQuestionsList.Count", converter: (IValueConverter)FindResource("IsEqualToZeroConverter")));
        noResultsLayout.Children.Add(new Label
        {
            Style = (Style)FindResource("ListWithNoResultsLabel"),
            Text = Strings.NoQuestionsMatchFilter
        });
        rootGrid.Children.Add(noResultsLayout);

        var busyIndicator = new BusyIndicator();
        Grid.SetRow(busyIndicator, 0);
        Grid.SetRowSpan(busyIndicator, 3);
        busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, "IsBusy");
        busyIndicator.SetValue(BusyIndicator.ColorProperty, FindResource("TextColor"));
        rootGrid.Children.Add(busyIndicator);

        Content = rootGrid;
    }

    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var pageValue))
        {
            return pageValue;
        }

        // Page resources take precedence over application ones; a key missing from both yields
        // null.
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue)
            ? appValue
            : null;
    }
}
