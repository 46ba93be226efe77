/*
 * Builds the agenda page in code and binds each control to the view model by property name, so
 * these paths must match the view model's members. Two lists share one grid cell and are switched
 * by IsListViewDisplayed. One shows a single day's sessions; the other shows all sessions grouped
 * by day and runs LoadMoreCommand when five items remain. The nested template classes receive
 * root, a reference back to this page.
 */
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.Views.Shared;
using Images = EvdeTo.Resources.Images;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionListPage : BaseContentPage
{
    /// <summary>
    /// Assigned in InitializeComponent and null before it runs. Only the one-day list is kept in a
    /// field; the all-sessions list stays local.
    /// </summary>
    private CollectionView ListViewDaySessions = null!;

    private sealed partial class SessionRowTemplate
    {
        internal SessionListPage root = null!;
        internal object[]? parentValues;

        internal sealed partial class TagTemplate
        {
            internal SessionListPage root = null!;
            internal object[]? parentValues;
        }
    }

    private sealed partial class DayHeaderTemplate
    {
        internal SessionListPage root = null!;
    }

    private sealed partial class SessionItemTemplate
    {
        internal sealed partial class TagTemplate
        {
            internal object[]? parentValues;
        }
    }

    /// <summary>
    /// Builds the agenda in code: a header to search, filter and refresh, the day and list tabs, and
    /// either one day's sessions with previous/next or all sessions grouped by day, loaded a page
    /// at a time.
    /// </summary>
    private void InitializeComponent()
    {
        var refreshView = new RefreshView();
        var refreshCommand = new Command(async () =>
        {
            await _viewModel.GetData();
            refreshView.IsRefreshing = false;
        });

        var header = new Grid
        {
            Margin = new Thickness(15, 10),
            ColumnSpacing = 10,
            ColumnDefinitions = { new(GridLength.Auto), new(GridLength.Star), new(GridLength.Auto), new(GridLength.Auto) }
        };
        var searchButton = new CircleIconButtonSvg { Source = Images.Search };
        var searchTap = new TapGestureRecognizer();
        searchTap.Tapped += OnShowSearchBarIconTapped;
        searchButton.GestureRecognizers.Add(searchTap);
        header.Add(searchButton, 0);
        var searchBar = new SearchBar { Style = GetResource<Style>("ListSearchBarStyle") };
        searchBar.SetBinding(IsVisibleProperty, new Binding("ShowSearchBar"));
        searchBar.SetBinding(SearchBar.TextProperty, new Binding("SearchText"));
        searchBar.TextChanged += ResetSearchTimer;
        header.Add(searchBar, 1);
        var filterButton = new Button { Text = Strings.FilterOptions, Style = GetResource<Style>("ListButtonStyle") };
        filterButton.SetBinding(Button.CommandProperty, new Binding("OpenFilterCommand"));
        header.Add(filterButton, 2);
        header.Add(new CircleIconButtonSvg { Source = Images.Refresh, Command = refreshCommand }, 3);

        var tabs = new Grid { ColumnDefinitions = { new(GridLength.Star), new(GridLength.Star) } };
        tabs.Add(CreateTab(Strings.Date, "ShowCalendarViewCommand", "0"), 0);
        tabs.Add(CreateTab(Strings.AllSessions, "ShowListViewCommand", "1"), 1);

        var filterSummary = new Label { Margin = new Thickness(15, 5), Style = GetResource<Style>("AccentTextStyle") };
        filterSummary.SetBinding(IsVisibleProperty, new Binding("ShowFilterSummary"));
        filterSummary.SetBinding(Label.TextProperty, new Binding("FilterSummaryText"));
        var registrationMessage = new Label { Margin = new Thickness(15, 5), Style = GetResource<Style>("AccentTextStyle") };
        registrationMessage.SetBinding(IsVisibleProperty, new Binding("ShowMustBeRegisteredUserMessage"));
        registrationMessage.SetBinding(Label.TextProperty, new Binding("MustBeRegisteredUserMessage"));

        var dayNavigation = new Grid
        {
            Margin = new Thickness(15, 5),
            ColumnDefinitions = { new(GridLength.Auto), new(GridLength.Star), new(GridLength.Auto) }
        };
        dayNavigation.SetBinding(IsVisibleProperty, new Binding("IsListViewDisplayed", converter: GetResource<IValueConverter>("InverseBoolConverter")));
        dayNavigation.Add(CreateDayButton(Strings.Back, "PreviousSessionCommand", "IsPreviousEnabled"), 0);
        var selectedDate = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        selectedDate.SetBinding(Label.TextProperty, new Binding("SelectedDateString"));
        dayNavigation.Add(selectedDate, 1);
        dayNavigation.Add(CreateDayButton(Strings.Next, "NextSessionCommand", "IsNextEnabled"), 2);

        var sessionRow = new DataTemplate(new SessionRowTemplate { root = this }.LoadDataTemplate);
        ListViewDaySessions = new CollectionView { ItemTemplate = sessionRow, EmptyView = Strings.NoResultFound };
        ListViewDaySessions.SetBinding(IsVisibleProperty, new Binding("IsListViewDisplayed", converter: GetResource<IValueConverter>("InverseBoolConverter")));
        ListViewDaySessions.SetBinding(ItemsView.ItemsSourceProperty, new Binding("SessionListForSelectedDate"));
        var allSessions = new CollectionView
        {
            IsGrouped = true,
            GroupHeaderTemplate = new DataTemplate(new DayHeaderTemplate { root = this }.LoadDataTemplate),
            ItemTemplate = sessionRow,
            RemainingItemsThreshold = 5,
            EmptyView = Strings.NoResultFound
        };
        allSessions.SetBinding(IsVisibleProperty, new Binding("IsListViewDisplayed"));
        allSessions.SetBinding(ItemsView.ItemsSourceProperty, new Binding("GroupedAllSessionsList"));
        allSessions.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("LoadMoreCommand"));
        refreshView.Command = refreshCommand;
        refreshView.Content = new Grid { ListViewDaySessions, allSessions };

        var page = new Grid { RowDefinitions = { new(GridLength.Auto), new(GridLength.Auto), new(GridLength.Auto), new(GridLength.Auto), new(GridLength.Auto), new(GridLength.Star) } };
        page.Add(header, 0, 0);
        page.Add(tabs, 0, 1);
        page.Add(filterSummary, 0, 2);
        page.Add(registrationMessage, 0, 3);
        page.Add(dayNavigation, 0, 4);
        page.Add(refreshView, 0, 5);
        Content = page;
    }

    /// <summary>
    /// A tab coloured by whether its number (0 day, 1 list) matches the list mode.
    /// </summary>
    private Label CreateTab(string text, string commandPath, string tabNumber)
    {
        var tab = new Label { Text = text, Padding = new Thickness(10), Style = GetResource<Style>("TabTextStyle") };
        tab.SetBinding(Label.TextColorProperty, new Binding("IsListViewModeSelected",
            converter: GetResource<IValueConverter>("TabTextColorConverter"), converterParameter: tabNumber));
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
        tab.GestureRecognizers.Add(tap);
        return tab;
    }

    private Button CreateDayButton(string text, string commandPath, string enabledPath)
    {
        var button = new Button { Text = text, Style = GetResource<Style>("ListSecondaryButtonStyle") };
        button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        button.SetBinding(IsEnabledProperty, new Binding(enabledPath));
        return button;
    }

    /// <summary>
    /// Looks in the page's own resources first, then falls back to the application's. A key found
    /// in neither throws from the application dictionary's indexer, and a value of another type
    /// throws on the cast.
    /// </summary>
    private T GetResource<T>(string key) =>
        (T)(Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key]);
}
