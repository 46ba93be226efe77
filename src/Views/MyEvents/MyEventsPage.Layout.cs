/*
 * Builds the My Events page in code: it registers converters, sets a MyEventsViewModel as binding
 * context, and lays out a three-row grid. That grid holds an empty-state message, two grouped
 * event lists stacked in the middle row, a two-tab bar and a busy overlay spanning all rows. Which
 * list, icon and indicator shows is decided by bindings to ShowUpcomingEventList and
 * MyEventListFilter, so the view keeps no tab state of its own.
 */
using EvdeTo.Controls;
using EvdeTo.Converters;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.MyEvents;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.MyEvents;

public partial class MyEventsPage : BaseContentPage
{
    /// <summary>
    /// Returning true consumes the hardware back press, so the page is not popped by it.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    /// <summary>
    /// Page resources are assigned before anything else because later lookups, such as
    /// LoadingMessageConverter, resolve through GetResource and would otherwise throw.
    /// </summary>
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "EventStatusImageConverter", new EventStatusImageConverter() },
            { "EventStatusStringConverter", new EventStatusStringConverter() },
            { "EventStatusStringColorConverter", new EventStatusStringColorConverter() },
            { "EventStatusImageVisibleConverter", new EventStatusImageVisibleConverter() },
            { "EventStatusStringVisibleConverter", new EventStatusStringVisibleConverter() },
            { "LoadingMessageConverter", new BoolToStringConverter { FalseValue = Strings.LoadingMessage, TrueValue = Strings.NoEventsFound } }
        };

        Title = Strings.MyEvents;
        BackgroundColor = GetResource<Color>("EventPageBackgroundColor");
        BindingContext = new MyEventsViewModel();

        var rootGrid = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(60))
            }
        };

        var noEventsLayout = new VerticalStackLayout
        {
            BackgroundColor = Colors.Transparent,
            Style = GetResource<Style>("ListWithNoResultsStackLayout")
        };
        noEventsLayout.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("SelectedEventList.Count", converter: GetResource<IValueConverter>("IsEqualToZeroConverter")));

        var noEventsLabel = new Label { Style = GetResource<Style>("ListWithNoResultsLabel") };
        noEventsLabel.SetBinding(Label.TextProperty,
            new Binding("IsLoaded", converter: GetResource<IValueConverter>("LoadingMessageConverter")));
        noEventsLayout.Children.Add(noEventsLabel);
        rootGrid.Add(noEventsLayout, 0, 0);

        var upcomingList = CreateEventList(
            new Binding("ShowUpcomingEventList"),
            "GroupedUpcomingEventList",
            CreateGroupHeaderTemplate(),
            new DataTemplate(new EventListItemTemplate(this).LoadDataTemplate));
        rootGrid.Add(upcomingList, 0, 1);

        var pastList = CreateEventList(
            new Binding("ShowUpcomingEventList", converter: GetResource<IValueConverter>("InverseBoolConverter")),
            "GroupedPastEventList",
            CreateGroupHeaderTemplate(),
            new DataTemplate(new EventListItemTemplate(this).LoadDataTemplate));
        rootGrid.Add(pastList, 0, 1);

        var tabBar = new Grid
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            BackgroundColor = GetResource<Color>("TabBorderColor"),
            ColumnSpacing = 1,
            HeightRequest = 60,
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.End,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(new GridLength(1)),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(4))
            }
        };

        var tabBorder = new Grid
        {
            BackgroundColor = GetResource<Color>("TabBorderColor"),
            HeightRequest = 1
        };
        tabBar.Add(tabBorder, 0, 0);
        Grid.SetColumnSpan(tabBorder, 2);

        tabBar.Add(CreateTab("ShowUpcomingEventsCommand", "0", "ic_circle_blue.png", "ic_circle_gray.png",
            "UpcomingEventList.Count", Strings.UpcomingEventCountDisplayMessage), 0, 1);
        tabBar.Add(CreateTab("ShowPastEventsCommand", "1", "ic_watch_later_blue.png", "ic_watch_later_gray.png",
            "PastEventList.Count", Strings.PastEventsCountDisplayMessage), 1, 1);

        tabBar.Add(CreateTabIndicator("0"), 0, 2);
        tabBar.Add(CreateTabIndicator("1"), 1, 2);

        rootGrid.Add(tabBar, 0, 2);

        var busyIndicator = new BusyIndicator();
        busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsBusy"));
        rootGrid.Add(busyIndicator, 0, 0);
        Grid.SetRowSpan(busyIndicator, 3);

        Content = rootGrid;
    }

    /// <summary>
    /// Builds one grouped list whose section headers bind to each group's Key. Refresh state and
    /// command come from the view model, and the visibility binding passed in decides whether this
    /// list or its sibling shows.
    /// </summary>
    private ListView CreateEventList(Binding visibilityBinding, string itemsSourcePath, DataTemplate groupHeaderTemplate, DataTemplate itemTemplate)
    {
        var list = new ListView
        {
            Margin = new Thickness(0),
            BackgroundColor = GetResource<Color>("ListBackgroundColor"),
            GroupDisplayBinding = new Binding("Key"),
            HasUnevenRows = true,
            IsGroupingEnabled = true,
            IsPullToRefreshEnabled = true,
            SeparatorVisibility = SeparatorVisibility.None,
            GroupHeaderTemplate = groupHeaderTemplate,
            ItemTemplate = itemTemplate
        };
        list.SetBinding(ListView.IsRefreshingProperty, new Binding("IsRefreshing"));
        list.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding);
        list.ItemTapped += OnItemTapped;
        list.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding(itemsSourcePath));
        list.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshCommand"));
        return list;
    }

    /// <summary>
    /// Each tab stacks a selected and an unselected icon in the same cell. Converters given
    /// MyEventListFilter and this tab's parameter ("0" or "1") pick the visible icon and the text
    /// colour.
    /// </summary>
    private Grid CreateTab(string commandPath, string filterParameter, string selectedIcon, string unselectedIcon, string countPath, string countFormat)
    {
        var tab = new Grid { BackgroundColor = GetResource<Color>("TabBackgroundColor") };

        var tapGesture = new TapGestureRecognizer();
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
        tab.GestureRecognizers.Add(tapGesture);

        var content = new Grid
        {
            HorizontalOptions = LayoutOptions.Center,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            }
        };

        content.Add(CreateTabIcon(selectedIcon, FilterBinding("MyListTabIsSelectedConverter", filterParameter)), 0, 0);
        content.Add(CreateTabIcon(unselectedIcon, FilterBinding("MyListTabIsNotSelectedConverter", filterParameter)), 0, 0);

        var countLabel = new Label
        {
            Style = GetResource<Style>("TabTextStyle"),
            VerticalOptions = LayoutOptions.Center
        };
        // countFormat is used as the binding's string format, so the count is inserted into that
        // localized message.
        countLabel.SetBinding(Label.TextProperty, new Binding(countPath, stringFormat: countFormat));
        countLabel.SetBinding(Label.TextColorProperty, FilterBinding("MyListTabTextColorConverter", filterParameter));
        content.Add(countLabel, 1, 0);

        tab.Children.Add(content);
        return tab;
    }

    private static Image CreateTabIcon(string file, Binding visibilityBinding)
    {
        var icon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 30,
            WidthRequest = 30,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile(file)
        };
        icon.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding);
        return icon;
    }

    private BoxView CreateTabIndicator(string filterParameter)
    {
        var indicator = new BoxView { HeightRequest = 4 };
        indicator.SetBinding(VisualElement.BackgroundColorProperty, FilterBinding("MyListTabColorConverter", filterParameter));
        return indicator;
    }

    /// <summary>
    /// Pairs the shared MyEventListFilter value with a tab's parameter so one converter can serve
    /// both tabs.
    /// </summary>
    private Binding FilterBinding(string converterKey, string filterParameter)
    {
        return new Binding("MyEventListFilter", converter: GetResource<IValueConverter>(converterKey), converterParameter: filterParameter);
    }

    /// <summary>
    /// Looks in the page resources first, then the application's. A missing key throws
    /// KeyNotFoundException, and a value of another type fails at the cast.
    /// </summary>
    private T GetResource<T>(string key)
    {
        if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
            return (T)value;

        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
