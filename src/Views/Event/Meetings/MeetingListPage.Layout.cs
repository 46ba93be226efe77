/*
 * Builds the meeting list page in code. The page has a search bar, a login prompt, a grouped
 * pull-to-refresh list with an add button, and a two-tab bar for upcoming and past meetings. Every
 * binding resolves against the MeetingListViewModel set as the binding context. Styles, converters
 * and colors are looked up by key, first in the page resources and then in the application
 * resources. Tabs and indicators pass their column index as text to converters bound to
 * MeetingListFilter, which choose the icon, text color and indicator color.
 */
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using Microsoft.Maui.Layouts;

namespace EvdeTo.Views.Event.Meetings;

public partial class MeetingListPage : BaseContentPage
{
    /// <summary>
    /// Rows from top to bottom hold the search bar (auto), the login prompt (auto), the list (takes
    /// the remaining height) and the tab bar (fixed 60).
    /// </summary>
    private void InitializeComponent()
    {
        Title = Strings.Meetings;
        BindingContext = new MeetingListViewModel();

        var rootGrid = new Grid { RowSpacing = 0 };
        rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

        var searchBar = new SearchBar
        {
            Style = (Style)FindStaticResource("ListSearchBarStyle"),
            Margin = DeviceInfo.Idiom == DeviceIdiom.Desktop ? new Thickness(20) : new Thickness(0)
        };
        searchBar.SetBinding(VisualElement.IsEnabledProperty, new Binding("UnfilteredSelectedMeetingListCount", converter: (IValueConverter)FindStaticResource("IsNotEqualToZeroConverter")));
        searchBar.SetBinding(SearchBar.TextProperty, new Binding("FilterText"));
        Grid.SetRow(searchBar, 0);
        rootGrid.Children.Add(searchBar);

        var notRegisteredLayout = new VerticalStackLayout
        {
            BackgroundColor = Colors.Transparent,
            Style = (Style)FindStaticResource("ListWithNoResultsStackLayout")
        };
        notRegisteredLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("MustBeRegisteredUserMessage", converter: (IValueConverter)FindStaticResource("IsTextVisibleConverter")));
        Grid.SetRow(notRegisteredLayout, 1);

        var notRegisteredLabel = new Label { Style = (Style)FindStaticResource("ListWithNoResultsLabel") };
        notRegisteredLabel.SetBinding(Label.TextProperty, new Binding("MustBeRegisteredUserMessage"));
        notRegisteredLayout.Children.Add(notRegisteredLabel);

        var logInButton = new Button { Style = (Style)FindStaticResource("ButtonStyle") };
        logInButton.SetBinding(Button.CommandProperty, new Binding("LogOutAndGoToLogInEmailPageCommand"));
        logInButton.SetBinding(Button.TextProperty, new Binding(".", converter: (IValueConverter)FindStaticResource("StringToUpperConverter"), converterParameter: Strings.LogIn));
        notRegisteredLayout.Children.Add(logInButton);
        rootGrid.Children.Add(notRegisteredLayout);

        var listGrid = new Grid { Margin = new Thickness(10, 0) };
        Grid.SetRow(listGrid, 2);

        var refreshView = new RefreshView();
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
        refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshCommand"));

        var meetingsCollectionView = new CollectionView
        {
            IsGrouped = true,
            SelectionMode = SelectionMode.None,
            GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate),
            ItemTemplate = new DataTemplate(CreateMeetingListItemView),
            Footer = new VerticalStackLayout { HeightRequest = 60 }
        };
        meetingsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("SelectedMeetingList"));
        refreshView.Content = meetingsCollectionView;
        listGrid.Children.Add(refreshView);

        var addMeetingImage = CreateAddMeetingImage();
        addMeetingImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddMeetingButton"));
        var addMeetingTap = new TapGestureRecognizer();
        addMeetingTap.Tapped += OnAddMeetingIconTapped;
        addMeetingImage.GestureRecognizers.Add(addMeetingTap);
        listGrid.Children.Add(addMeetingImage);

        var disabledAddMeetingImage = CreateAddMeetingImage();
        disabledAddMeetingImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDisabledAddMeetingIcon"));
        disabledAddMeetingImage.Transformations.Add(new GrayscaleTransformation());
        var disabledAddMeetingTap = new TapGestureRecognizer();
        disabledAddMeetingTap.Tapped += OnDisabledAddMeetingIconTapped;
        disabledAddMeetingImage.GestureRecognizers.Add(disabledAddMeetingTap);
        listGrid.Children.Add(disabledAddMeetingImage);
        rootGrid.Children.Add(listGrid);

        var tabBar = new Grid
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            BackgroundColor = (Color)FindStaticResource("TabBorderColor"),
            ColumnSpacing = 1,
            HeightRequest = 60,
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(tabBar, 3);
        tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        tabBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
        tabBar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        tabBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });

        var topBorder = new Grid
        {
            BackgroundColor = (Color)FindStaticResource("TabBorderColor"),
            HeightRequest = 1
        };
        Grid.SetRow(topBorder, 0);
        Grid.SetColumn(topBorder, 0);
        Grid.SetColumnSpan(topBorder, 2);
        tabBar.Children.Add(topBorder);

        tabBar.Children.Add(CreateTab(0, "ShowUpcomingMeetingsCommand", "ic_circle_blue.png", "ic_circle_gray.png", "UpcomingMeetingList.Count", Strings.UpcomingMeetingCountDisplayMessage));
        tabBar.Children.Add(CreateTab(1, "ShowPastMeetingsCommand", "ic_watch_later_blue.png", "ic_watch_later_gray.png", "PastMeetingList.Count", Strings.PastMeetingCountDisplayMessage));
        tabBar.Children.Add(CreateTabIndicator(0));
        tabBar.Children.Add(CreateTabIndicator(1));
        rootGrid.Children.Add(tabBar);

        Content = rootGrid;
    }

    /// <summary>
    /// Called twice, once for the enabled add icon and once for the grayscale disabled one. Both
    /// sit in the same list grid cell, aligned bottom-right over the list, and separate view-model
    /// flags decide which one shows.
    /// </summary>
    private CachedImage CreateAddMeetingImage()
    {
        var image = new CachedImage
        {
            Margin = new Thickness(15),
            Aspect = Aspect.AspectFit,
            CacheDuration = (TimeSpan?)FindStaticResource("ImageCacheDurationInDays"),
            HeightRequest = 60,
            HorizontalOptions = LayoutOptions.End,
            Source = ImageSource.FromFile("ic_circle_plus.png"),
            VerticalOptions = LayoutOptions.End,
            WidthRequest = 60
        };
        AbsoluteLayout.SetLayoutBounds(image, new Rect(1, 1, -1, -1));
        AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.PositionProportional);
        return image;
    }

    /// <summary>
    /// Column doubles as the filter parameter, so column 1 passes "1" to every converter. Tapping
    /// the tab runs the command at commandPath, and EnableUi disables the tab.
    /// </summary>
    private Grid CreateTab(int column, string commandPath, string selectedIcon, string notSelectedIcon, string countPath, string countFormat)
    {
        var filterParameter = column.ToString();

        var tab = new Grid { BackgroundColor = (Color)FindStaticResource("TabBackgroundColor") };
        Grid.SetRow(tab, 1);
        Grid.SetColumn(tab, column);
        tab.SetBinding(VisualElement.IsEnabledProperty, new Binding("EnableUi"));
        var tabTap = new TapGestureRecognizer();
        tabTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
        tab.GestureRecognizers.Add(tabTap);

        var content = new Grid { HorizontalOptions = LayoutOptions.Center };
        content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        // Both icons occupy cell 0, and the opposing converters show exactly one of them for the
        // current filter.
        content.Children.Add(CreateTabIcon(selectedIcon, "MyListTabIsSelectedConverter", filterParameter));
        content.Children.Add(CreateTabIcon(notSelectedIcon, "MyListTabIsNotSelectedConverter", filterParameter));

        var countLabel = new Label
        {
            Style = (Style)FindStaticResource("NormalTextStyle"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(countLabel, 0);
        Grid.SetColumn(countLabel, 1);
        // countFormat formats the bound count, such as UpcomingMeetingList.Count for tab 0.
        countLabel.SetBinding(Label.TextProperty, new Binding(countPath, stringFormat: countFormat));
        countLabel.SetBinding(Label.TextColorProperty, new Binding("MeetingListFilter", converter: (IValueConverter)FindStaticResource("MyListTabTextColorConverter"), converterParameter: filterParameter));
        content.Children.Add(countLabel);

        tab.Children.Add(content);
        return tab;
    }

    private Image CreateTabIcon(string icon, string visibilityConverterKey, string filterParameter)
    {
        var image = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 30,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile(icon),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 30
        };
        Grid.SetRow(image, 0);
        Grid.SetColumn(image, 0);
        image.SetBinding(VisualElement.IsVisibleProperty, new Binding("MeetingListFilter", converter: (IValueConverter)FindStaticResource(visibilityConverterKey), converterParameter: filterParameter));
        return image;
    }

    /// <summary>
    /// A 4-high strip in the tab bar's bottom row, whose color depends on whether its column
    /// matches the filter.
    /// </summary>
    private BoxView CreateTabIndicator(int column)
    {
        var indicator = new BoxView { HeightRequest = 4 };
        Grid.SetRow(indicator, 2);
        Grid.SetColumn(indicator, column);
        indicator.SetBinding(VisualElement.BackgroundColorProperty, new Binding("MeetingListFilter", converter: (IValueConverter)FindStaticResource("MyListTabColorConverter"), converterParameter: column.ToString()));
        return indicator;
    }

    /// <summary>
    /// Page resources win over application resources, and a key found in neither makes the
    /// application dictionary indexer throw.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current!.Resources[key];
    }

    /// <summary>
    /// Invoked by the DataTemplate for each group header, where it shows the group's Key.
    /// </summary>
    private object LoadGroupHeaderTemplate()
    {
        var label = new Label { Style = (Style)FindStaticResource("CollectionViewGroupHeaderLabel") };
        label.SetBinding(Label.TextProperty, "Key");
        return new Border { Style = (Style)FindStaticResource("CollectionViewGroupHeaderBorder"), Content = label };
    }
}
