/*
 * Builds the speaker list page in code: header buttons and a search bar, a no-results message, and
 * a pull-to-refresh list that loads more near its end, all bound to a new SpeakerListViewModel.
 */
using EvdeTo.Controls;
using EvdeTo.Converters;
using EvdeTo.Helpers;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.Views.Shared;
using Images = EvdeTo.Resources.Images;
using LocalizedResources = EvdeTo.LocalizedResources;

namespace EvdeTo.Views.Event.Speakers;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SpeakerListPage : BaseContentPage
{
    private void InitializeComponent()
    {
        var circleButtonBackgroundColorConverter = new BoolToColorConverter
        {
            FalseColor = GetStaticResource<Color>("CircleButtonInactiveBackgroundColor"),
            TrueColor = GetStaticResource<Color>("CircleButtonActiveBackgroundColor")
        };

        var circleButtonIconColorConverter = new BoolToColorConverter
        {
            FalseColor = GetStaticResource<Color>("CircleButtonInactiveIconTintColor"),
            TrueColor = GetStaticResource<Color>("CircleButtonActiveIconTintColor")
        };

        Resources = new ResourceDictionary
        {
            { "IsSpeakerRatingAllowedConverter", new IsSpeakerRatingAllowedConverter() },
            { "CircleButtonBackgroundColorConverter", circleButtonBackgroundColorConverter },
            { "CircleButtonIconColorConverter", circleButtonIconColorConverter }
        };

        BackgroundColor = GetStaticResource<Color>("EventPageBackgroundColor");
        BindingContext = new SpeakerListViewModel();

        var mainGrid = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        };

        var headerGrid = new Grid
        {
            Margin = new Thickness(15),
            ColumnSpacing = 15,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        Grid.SetRow(headerGrid, 0);

        var favoriteFilterButton = new CircleIconButtonSvg();
        Grid.SetColumn(favoriteFilterButton, 0);
        favoriteFilterButton.SetBinding(CircleIconButtonSvg.BackgroundCircleColorProperty,
            new Binding("IsFavoriteFilterApplied", converter: circleButtonBackgroundColorConverter));
        favoriteFilterButton.SetBinding(CircleIconButtonSvg.IconTintColorProperty,
            new Binding("IsFavoriteFilterApplied", converter: circleButtonIconColorConverter));
        favoriteFilterButton.SetBinding(IsVisibleProperty, new Binding("IsUserRegisteredForEvent"));
        favoriteFilterButton.SetValue(CircleIconButtonSvg.SourceProperty, (ImageSource)Images.Favorite);
        var favoriteFilterTap = new TapGestureRecognizer();
        favoriteFilterTap.Tapped += OnFavoriteFilterIconTapped;
        favoriteFilterButton.GestureRecognizers.Add(favoriteFilterTap);
        headerGrid.Children.Add(favoriteFilterButton);

        var showSearchBarButton = new CircleIconButtonSvg();
        Grid.SetColumn(showSearchBarButton, 1);
        showSearchBarButton.SetBinding(CircleIconButtonSvg.BackgroundCircleColorProperty,
            new Binding("ShowSearchBar", converter: circleButtonBackgroundColorConverter));
        showSearchBarButton.SetBinding(CircleIconButtonSvg.IconTintColorProperty,
            new Binding("ShowSearchBar", converter: circleButtonIconColorConverter));
        showSearchBarButton.SetValue(CircleIconButtonSvg.SourceProperty, (ImageSource)Images.Search);
        var showSearchBarTap = new TapGestureRecognizer();
        showSearchBarTap.Tapped += OnShowSearchBarIconTapped;
        showSearchBarButton.GestureRecognizers.Add(showSearchBarTap);
        headerGrid.Children.Add(showSearchBarButton);

        var searchBar = new SearchBar();
        Grid.SetColumn(searchBar, 2);
        searchBar.SetBinding(IsVisibleProperty, new Binding("ShowSearchBar"));
        searchBar.Style = GetStaticResource<Style>("ListSearchBarStyle");
        searchBar.SetBinding(SearchBar.TextProperty, new Binding("FilterText"));
        headerGrid.Children.Add(searchBar);

        var refreshButton = new CircleIconButtonSvg();
        Grid.SetColumn(refreshButton, 3);
        refreshButton.SetValue(CircleIconButtonSvg.BackgroundCircleColorProperty, Colors.White);
        refreshButton.SetBinding(CircleIconButtonSvg.CommandProperty, new Binding("RefreshCommand"));
        refreshButton.SetValue(CircleIconButtonSvg.IconTintColorProperty,
            GetStaticResource<Color>("CircleButtonInactiveIconTintColor"));
        refreshButton.SetBinding(IsVisibleProperty,
            new Binding("ShowSearchBar", converter: GetStaticResource<IValueConverter>("InverseBoolConverter")));
        refreshButton.SetValue(CircleIconButtonSvg.SourceProperty, (ImageSource)Images.Refresh);
        headerGrid.Children.Add(refreshButton);

        mainGrid.Children.Add(headerGrid);

        var noResultsLayout = new VerticalStackLayout();
        Grid.SetRow(noResultsLayout, 1);
        noResultsLayout.SetBinding(IsVisibleProperty, new Binding("IsLoaded"));
        noResultsLayout.Style = GetStaticResource<Style>("ListWithNoResultsStackLayout");

        var noResultsLabel = new Label();
        noResultsLabel.SetBinding(IsVisibleProperty,
            new Binding("FilteredSpeakerList.Count", converter: GetStaticResource<IValueConverter>("IsEqualToZeroConverter")));
        noResultsLabel.Style = GetStaticResource<Style>("ListWithNoResultsLabel");
        noResultsLabel.Text = LocalizedResources.Strings.NoResultFound;
        noResultsLayout.Children.Add(noResultsLabel);

        mainGrid.Children.Add(noResultsLayout);

        var refreshView = new RefreshView();
        Grid.SetRow(refreshView, 2);
        refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshCommand"));
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));

        var speakerCollectionView = new CollectionView
        {
            Margin = new Thickness(0),
            RemainingItemsThreshold = 5,
            ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
            SelectionMode = SelectionMode.None,
            ItemTemplate = CreateSpeakerItemTemplate()
        };
        speakerCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("FilteredSpeakerList"));
        speakerCollectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("LoadMoreCommand"));

        refreshView.Content = speakerCollectionView;
        mainGrid.Children.Add(refreshView);

        Content = mainGrid;
    }

    private T GetStaticResource<T>(string key)
    {
        // Page resources win over application resources; with no current Application, the lookup
        // falls through.
        if (Resources.TryGetValue(key, out var value)
            || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
        {
            return (T)value;
        }

        // A missing key yields default, such as null for a Style.
        return default;
    }
}
