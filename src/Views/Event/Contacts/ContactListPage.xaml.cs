/*
 * Builds the contact list page in code: an instructions label, a row of action buttons with a
 * toggled search bar, a login prompt and an empty-list message that share one grid row, and a
 * grouped, pull-to-refresh contact list. InitializeComponent creates the ContactListViewModel as
 * binding context. The constructor then caches it and subscribes to its error event, and
 * OnAppearing reloads the data. Nested loader classes build the group header and contact row
 * templates.
 */
#nullable disable

namespace EvdeTo.Views.Event.Contacts;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvdeTo.Controls;
using EvdeTo.Converters;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Contacts;

public partial class ContactListPage :
global::EvdeTo.Views.Shared.BaseContentPage {

/// <summary>
/// FindResource checks the page dictionary before the application one. The two color converters are
/// added to the page dictionary, so later lookups of their keys resolve locally. The list asks
/// LoadMoreCommand for more items when five or fewer remain unseen.
/// </summary>
private void InitializeComponent() {
    object FindResource(string key) =>
        this.Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

    var resources = new ResourceDictionary();
    this.Resources = resources;

    var converter = new BoolToColorConverter();
    converter.FalseColor = (Color)FindResource("CircleButtonInactiveBackgroundColor");
    converter.TrueColor = (Color)FindResource("CircleButtonActiveBackgroundColor");
    resources.Add("CircleButtonBackgroundColorConverter", converter);

    var converter2 = new BoolToColorConverter();
    converter2.FalseColor = (Color)FindResource("CircleButtonInactiveIconTintColor");
    converter2.TrueColor = (Color)FindResource("CircleButtonActiveIconTintColor");
    resources.Add("CircleButtonIconColorConverter", converter2);

    this.Title = LocalizedResources.Strings.Contacts;
    this.SetValue(VisualElement.BackgroundColorProperty, FindResource("EventPageBackgroundColor"));
    this.BindingContext = new ContactListViewModel();

    var rootGrid = new Grid();
    rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
    rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
    rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
    rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
    rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

    var noContactsLabel = new Label();
    Grid.SetRow(noContactsLabel, 0);
    noContactsLabel.Text = LocalizedResources.Strings.ContactsInstructions;
    noContactsLabel.SetValue(VisualElement.StyleProperty, FindResource("AccentTextStyle"));
    noContactsLabel.Margin = new OnPlatform<Thickness>
    {
        Platforms =
        {
            new On { Platform = new[] { "WinUI" }, Value = new Thickness(10, 5) },
            new On { Platform = new[] { "iOS", "Android" }, Value = new Thickness(20, 20, 20, 5) },
        }
    };
    rootGrid.Children.Add(noContactsLabel);

    var actionButtonsGrid = new Grid();
    Grid.SetRow(actionButtonsGrid, 1);
    actionButtonsGrid.Margin = new Thickness(15);
    actionButtonsGrid.ColumnSpacing = 15d;
    actionButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
    actionButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
    actionButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
    actionButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

    var exchangeContactIcon = new Border();
    Grid.SetColumn(exchangeContactIcon, 0);
    exchangeContactIcon.SetValue(VisualElement.StyleProperty, FindResource("ToolbarPrimaryButtonBorderStyle"));
    exchangeContactIcon.SetBinding(VisualElement.IsEnabledProperty,
        new Binding("MustLogInMessage", converter: (IValueConverter)FindResource("IsTextNullConverter")));
    var exchangeContactGesture = new TapGestureRecognizer();
    exchangeContactGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ExchangeContactCommand"));
    exchangeContactIcon.GestureRecognizers.Add(exchangeContactGesture);
    var circleImage = new Label();
    circleImage.SetValue(Label.FontFamilyProperty, FindResource("FontAwesomeRegular"));
    circleImage.Text = "\uF029";
    circleImage.SetValue(VisualElement.StyleProperty, FindResource("ToolbarPrimaryButtonLabelStyle"));
    exchangeContactIcon.Content = circleImage;
    actionButtonsGrid.Children.Add(exchangeContactIcon);

    var showSearchBarIcon = new CircleIconButtonSvg();
    Grid.SetColumn(showSearchBarIcon, 1);
    showSearchBarIcon.SetBinding(CircleIconButtonSvg.BackgroundCircleColorProperty,
        new Binding("ShowSearchBar", converter: (IValueConverter)FindResource("CircleButtonBackgroundColorConverter")));
    showSearchBarIcon.SetBinding(CircleIconButtonSvg.IconTintColorProperty,
        new Binding("ShowSearchBar", converter: (IValueConverter)FindResource("CircleButtonIconColorConverter")));
    showSearchBarIcon.SetValue(CircleIconButtonSvg.SourceProperty, (ImageSource)Images.Search);
    showSearchBarIcon.SetBinding(VisualElement.IsVisibleProperty,
        new Binding("MustLogInMessage", converter: (IValueConverter)FindResource("IsTextNullConverter")));
    var showSearchBarGesture = new TapGestureRecognizer();
    showSearchBarGesture.Tapped += this.OnShowSearchBarIconTapped;
    showSearchBarIcon.GestureRecognizers.Add(showSearchBarGesture);
    actionButtonsGrid.Children.Add(showSearchBarIcon);

    var filterSearchBar = new SearchBar();
    Grid.SetColumn(filterSearchBar, 2);
    filterSearchBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSearchBar"));
    filterSearchBar.SetValue(VisualElement.StyleProperty, FindResource("ListSearchBarStyle"));
    filterSearchBar.SetBinding(SearchBar.TextProperty, new Binding("FilterText"));
    actionButtonsGrid.Children.Add(filterSearchBar);

    var exportContactListIcon = new Border();
    Grid.SetColumn(exportContactListIcon, 3);
    exportContactListIcon.SetValue(VisualElement.BackgroundColorProperty, FindResource("CircleButtonInactiveBackgroundColor"));
    exportContactListIcon.SetValue(VisualElement.StyleProperty, FindResource("ToolbarAccentButtonBorderStyle"));
    exportContactListIcon.SetBinding(VisualElement.IsEnabledProperty,
        new Binding("MustLogInMessage", converter: (IValueConverter)FindResource("IsTextNullConverter")));
    exportContactListIcon.SetBinding(VisualElement.IsVisibleProperty,
        new Binding("ShowSearchBar", converter: (IValueConverter)FindResource("InverseBoolConverter")));
    var exportContactListGesture = new TapGestureRecognizer();
    exportContactListGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ExportContactListCommand"));
    exportContactListIcon.GestureRecognizers.Add(exportContactListGesture);
    var circleImage2 = new Label();
    circleImage2.SetValue(Label.FontFamilyProperty, FindResource("FontAwesomeRegular"));
    circleImage2.SetValue(VisualElement.StyleProperty, FindResource("ToolbarAccentButtonLabelStyle"));
    circleImage2.Text = "\uF381";
    exportContactListIcon.Content = circleImage2;
    actionButtonsGrid.Children.Add(exportContactListIcon);
    rootGrid.Children.Add(actionButtonsGrid);

    var horizontalLine = new Border();
    Grid.SetRow(horizontalLine, 2);
    horizontalLine.SetValue(VisualElement.StyleProperty, FindResource("BorderLineStyle"));
    horizontalLine.Margin = new Thickness(10, 0);
    rootGrid.Children.Add(horizontalLine);

    var loginMessageLayout = new VerticalStackLayout();
    Grid.SetRow(loginMessageLayout, 3);
    loginMessageLayout.SetBinding(VisualElement.IsVisibleProperty,
        new Binding("MustLogInMessage", converter: (IValueConverter)FindResource("IsTextVisibleConverter")));
    loginMessageLayout.SetValue(VisualElement.StyleProperty, FindResource("ListWithNoResultsVerticalStackLayout"));
    var loginMessageLabel = new Label();
    loginMessageLabel.SetValue(VisualElement.StyleProperty, FindResource("ListWithNoResultsLabel"));
    loginMessageLabel.SetBinding(Label.TextProperty, new Binding("MustLogInMessage"));
    loginMessageLayout.Children.Add(loginMessageLabel);
    var loginButton = new Button();
    loginButton.SetBinding(Button.CommandProperty, new Binding("LogOutAndGoToLogInEmailPageCommand"));
    loginButton.SetValue(VisualElement.StyleProperty, FindResource("ButtonStyle"));
    loginButton.SetBinding(Button.TextProperty,
        new Binding(".", converter: (IValueConverter)FindResource("StringToUpperConverter"), converterParameter: LocalizedResources.Strings.LogIn));
    loginMessageLayout.Children.Add(loginButton);
    rootGrid.Children.Add(loginMessageLayout);

    var noContactsFoundLayout = new VerticalStackLayout();
    Grid.SetRow(noContactsFoundLayout, 3);
    noContactsFoundLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoaded"));
    noContactsFoundLayout.SetValue(VisualElement.StyleProperty, FindResource("ListWithNoResultsVerticalStackLayout"));
    var noContactsFoundLabel = new Label();
    noContactsFoundLabel.SetBinding(VisualElement.IsVisibleProperty,
        new Binding("GroupedAllCapturedContactList.Count", converter: (IValueConverter)FindResource("IsEqualToZeroConverter")));
    noContactsFoundLabel.SetValue(VisualElement.StyleProperty, FindResource("ListWithNoResultsLabel"));
    noContactsFoundLabel.Text = LocalizedResources.Strings.NoContactsFound;
    noContactsFoundLayout.Children.Add(noContactsFoundLabel);
    rootGrid.Children.Add(noContactsFoundLayout);

    var contactListRefreshView = new RefreshView();
    Grid.SetRow(contactListRefreshView, 4);
    contactListRefreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshCommand"));
    contactListRefreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));

    var groupedContactCollectionView = new CollectionView();
    groupedContactCollectionView.IsGrouped = true;
    groupedContactCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("GroupedAllCapturedContactList"));
    groupedContactCollectionView.SelectionMode = SelectionMode.Single;
    groupedContactCollectionView.RemainingItemsThreshold = 5;
    groupedContactCollectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("LoadMoreCommand"));

    var groupHeaderTemplateLoader = new GroupHeaderTemplateLoader { root = this };
    groupedContactCollectionView.GroupHeaderTemplate = new DataTemplate(groupHeaderTemplateLoader.LoadDataTemplate);

    var itemTemplateLoader = new ContactItemTemplateLoader { root = this };
    groupedContactCollectionView.ItemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);

    contactListRefreshView.Content = groupedContactCollectionView;
    rootGrid.Children.Add(contactListRefreshView);
    this.Content = rootGrid;
}
private readonly ContactListViewModel _viewModel;

public ContactListPage() : base(true)
{
    try
    {
        InitializeComponent();
        // Must follow InitializeComponent, which sets the BindingContext this cast expects.
        _viewModel = (ContactListViewModel)BindingContext;
        _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
    }
    catch (Exception ex)
    {
        ex.LogException();
    }
}

protected override async void OnAppearing()
{
    try
    {
        base.OnAppearing();
        // Runs on every appearance, so a contact saved or deleted on another page shows here.
        await _viewModel.GetData();
    }
    catch (Exception ex)
    {
        ex.LogException();
    }
}

private void OnShowSearchBarIconTapped(object sender, TappedEventArgs e)
{
    try
    {
        // Flipping the flag shows the search bar, hides the export button and recolors the search
        // icon through their bindings.
        _viewModel.ShowSearchBar = !_viewModel.ShowSearchBar;
    }
    catch (Exception ex)
    {
        ex.LogException();
    }
}

/// <summary>
/// Reads only the application dictionary, never the page's own resources.
/// </summary>
private static object AppResource(string key) => Application.Current.Resources[key];

private sealed class GroupHeaderTemplateLoader
{
    internal ContactListPage root;

    internal object LoadDataTemplate()
    {
        var label = new Label { Style = (Style)AppResource("CollectionViewGroupHeaderLabel") };
        // Each group header shows its group's Key.
        label.SetBinding(Label.TextProperty, nameof(ContactListItemViewModelGroup.Key));
        return new Border { Style = (Style)AppResource("CollectionViewGroupHeaderBorder"), Content = label };
    }
}

/// <summary>
/// A contact row: photo, name and organisation; a tap opens the contact.
/// </summary>
private sealed class ContactItemTemplateLoader
{
    /// <summary>
    /// InitializeComponent sets this to the page, so the row tap below can reach the page's view
    /// model.
    /// </summary>
    internal ContactListPage root;

    internal object LoadDataTemplate()
    {
        var photo = new Image { Style = (Style)AppResource("AvatarPhotoImageStyle") };
        photo.SetBinding(Image.SourceProperty, new Binding("PhotoUri", converter: (IValueConverter)AppResource("PhotoImageUriOrDefaultConverter")));
        var name = new Label { Style = (Style)AppResource("ListItemH1TextStyle") };
        name.SetBinding(Label.TextProperty, "FullNameString");
        var organization = new Label { Style = (Style)AppResource("ListItemH2TextStyle") };
        organization.SetBinding(Label.TextProperty, "Organization");
        organization.SetBinding(VisualElement.IsVisibleProperty, new Binding("Organization", converter: (IValueConverter)AppResource("IsTextVisibleConverter")));
        var tap = new TapGestureRecognizer();
        // A row's BindingContext is its contact, so the command is taken from the page's
        // BindingContext instead, and "." passes the tapped contact as the parameter.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ContactSelectedCommand", source: root));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        var item = new VerticalStackLayout
        {
            new HorizontalStackLayout
            {
                Padding = new Thickness(20, 10),
                Children =
                {
                    new Border { Margin = new Thickness(0, 8, 10, 0), Style = (Style)AppResource("AvatarPhotoBorderStyle"), Content = photo },
                    new VerticalStackLayout { Spacing = 2, Children = { name, organization } },
                },
            },
            new Border { Margin = new Thickness(20, 0), Style = (Style)AppResource("BorderLineStyle") },
        };
        item.GestureRecognizers.Add(tap);
        return item;
    }
}
}
