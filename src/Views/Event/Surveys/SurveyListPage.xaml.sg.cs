/*
 * Builds the survey list page in code. It makes a SurveyListViewModel the binding context, then
 * lays out a three-row grid: a message area, a pull-to-refresh list and a two-tab bar at the
 * bottom. Each tab helper binds to SelectedSurveyStatus through a converter, passing a string
 * status parameter. "0" is paired with the open-surveys command and "1" with the submitted one, so
 * each tab's icon, text colour and indicator follow the view model's status. Every resource lookup
 * goes through GetStaticResource.
 */
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Surveys;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Surveys;

public partial class SurveyListPage : global::EvdeTo.Views.Shared.BaseContentPage
{
    /// <summary>
    /// Row 0 holds two layouts bound to the same flag, one of them through InverseBoolConverter, so
    /// the registration prompt and the no-surveys message share that row in turn. The last row is
    /// fixed at 60, which matches the tab bar's HeightRequest.
    /// </summary>
    private void InitializeComponent()
    {
        Title = Strings.Surveys;
        SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("EventPageBackgroundColor"));
        BindingContext = new SurveyListViewModel();

        var rootGrid = new Grid { RowSpacing = 0 };
        rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(60)));

        var mustBeRegisteredLayout = new VerticalStackLayout();
        Grid.SetRow(mustBeRegisteredLayout, 0);
        mustBeRegisteredLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowMustBeRegisteredUserMessage");
        mustBeRegisteredLayout.SetValue(VisualElement.StyleProperty, GetStaticResource("ListWithNoResultsStackLayout"));

        var mustBeRegisteredLabel = new Label();
        mustBeRegisteredLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("ListWithNoResultsLabel"));
        mustBeRegisteredLabel.SetBinding(Label.TextProperty, "MustBeRegisteredUserMessage");
        mustBeRegisteredLayout.Children.Add(mustBeRegisteredLabel);

        var logInButton = new Button();
        logInButton.SetBinding(Button.CommandProperty, "LogOutAndGoToLogInEmailPageCommand");
        logInButton.SetValue(VisualElement.StyleProperty, GetStaticResource("ButtonStyle"));
        logInButton.SetBinding(Button.TextProperty, new Binding(".",
            converter: (IValueConverter)GetStaticResource("StringToUpperConverter"),
            converterParameter: Strings.LogIn));
        mustBeRegisteredLayout.Children.Add(logInButton);
        rootGrid.Children.Add(mustBeRegisteredLayout);

        var noSurveysLayout = new VerticalStackLayout();
        Grid.SetRow(noSurveysLayout, 0);
        noSurveysLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMustBeRegisteredUserMessage",
            converter: (IValueConverter)GetStaticResource("InverseBoolConverter")));
        noSurveysLayout.SetValue(VisualElement.StyleProperty, GetStaticResource("ListWithNoResultsStackLayout"));

        var noSurveysLabel = new Label();
        noSurveysLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoSurveysAvailableMessage",
            converter: (IValueConverter)GetStaticResource("IsTextVisibleConverter")));
        noSurveysLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("ListWithNoResultsLabel"));
        noSurveysLabel.SetBinding(Label.TextProperty, "NoSurveysAvailableMessage");
        noSurveysLayout.Children.Add(noSurveysLabel);
        rootGrid.Children.Add(noSurveysLayout);

        var surveyListView = new ListView
        {
            HasUnevenRows = true,
            IsPullToRefreshEnabled = true,
            SeparatorVisibility = SeparatorVisibility.None
        };
        Grid.SetRow(surveyListView, 1);
        surveyListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy");
        surveyListView.SetBinding(VisualElement.IsVisibleProperty, "EnableUi");
        surveyListView.ItemTapped += OnItemTapped;
        surveyListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "SelectedSurveyList");
        surveyListView.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
        surveyListView.ItemTemplate = new DataTemplate(new SurveyRowTemplate { root = this }.LoadDataTemplate);
        rootGrid.Children.Add(surveyListView);

        var tabBar = new Grid
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            ColumnSpacing = 1,
            HeightRequest = 60,
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(tabBar, 2);
        tabBar.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("TabBorderColor"));
        tabBar.SetBinding(VisualElement.IsEnabledProperty, "EnableUi");
        tabBar.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        tabBar.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        tabBar.RowDefinitions.Add(new RowDefinition(new GridLength(1)));
        tabBar.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        tabBar.RowDefinitions.Add(new RowDefinition(new GridLength(4)));

        var tabBorder = new Grid { HeightRequest = 1 };
        Grid.SetRow(tabBorder, 0);
        Grid.SetColumn(tabBorder, 0);
        Grid.SetColumnSpan(tabBorder, 2);
        tabBorder.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("TabBorderColor"));
        tabBar.Children.Add(tabBorder);

        tabBar.Children.Add(CreateTab(0, "ShowOpenSurveysCommand", "0", "ic_circle_blue.png", "ic_circle_gray.png",
            "OpenSurveys.Count", Strings.OpenTab));
        tabBar.Children.Add(CreateTab(1, "ShowSubmittedSurveysCommand", "1", "ic_watch_later_blue.png", "ic_watch_later_gray.png",
            "SubmittedSurveys.Count", Strings.CompletedTab));

        tabBar.Children.Add(CreateTabIndicator(0, "0"));
        tabBar.Children.Add(CreateTabIndicator(1, "1"));

        rootGrid.Children.Add(tabBar);

        Content = rootGrid;
    }

    /// <summary>
    /// Builds one tab for the middle row of the tab bar; tapping it runs the command at
    /// commandPath. The count label uses countFormat as the binding's string format, so for example
    /// an OpenSurveys.Count of 3 is inserted wherever that text has a {0} placeholder.
    /// </summary>
    private Grid CreateTab(int column, string commandPath, string statusParameter, string activeIcon,
        string inactiveIcon, string countPath, string countFormat)
    {
        var tab = new Grid();
        Grid.SetRow(tab, 1);
        Grid.SetColumn(tab, column);
        tab.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("TabBackgroundColor"));

        var tapGesture = new TapGestureRecognizer();
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
        tab.GestureRecognizers.Add(tapGesture);

        var tabContent = new Grid { HorizontalOptions = LayoutOptions.Center };
        tabContent.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        tabContent.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        // Both icons sit in column 0 with the same parameter but opposite-named converters, so
        // which one is visible depends on how SelectedSurveyStatus compares with this tab's value.
        tabContent.Children.Add(CreateTabIcon(activeIcon, "IntIsEqualConverter", statusParameter));
        tabContent.Children.Add(CreateTabIcon(inactiveIcon, "IntIsNotEqualConverter", statusParameter));

        var countLabel = new Label { VerticalOptions = LayoutOptions.Center };
        Grid.SetRow(countLabel, 0);
        Grid.SetColumn(countLabel, 1);
        countLabel.SetBinding(Label.TextProperty, new Binding(countPath, stringFormat: countFormat));
        countLabel.SetBinding(Label.TextColorProperty, new Binding("SelectedSurveyStatus",
            converter: (IValueConverter)GetStaticResource("TabTextColorConverter"),
            converterParameter: statusParameter));
        tabContent.Children.Add(countLabel);

        tab.Children.Add(tabContent);
        return tab;
    }

    /// <summary>
    /// The icon is fixed at 30 by 30, and the converter found under converterKey decides whether it
    /// is visible.
    /// </summary>
    private Image CreateTabIcon(string file, string converterKey, string statusParameter)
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
        Grid.SetRow(icon, 0);
        Grid.SetColumn(icon, 0);
        icon.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedSurveyStatus",
            converter: (IValueConverter)GetStaticResource(converterKey),
            converterParameter: statusParameter));
        return icon;
    }

    /// <summary>
    /// The bar is 4 high, which matches the fixed 4-unit third row of the tab bar;
    /// TabColorConverter picks its colour from SelectedSurveyStatus and this tab's parameter.
    /// </summary>
    private BoxView CreateTabIndicator(int column, string statusParameter)
    {
        var indicator = new BoxView { HeightRequest = 4 };
        Grid.SetRow(indicator, 2);
        Grid.SetColumn(indicator, column);
        indicator.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedSurveyStatus",
            converter: (IValueConverter)GetStaticResource("TabColorConverter"),
            converterParameter: statusParameter));
        return indicator;
    }

    /// <summary>
    /// The group icon goes on the left, with the bound Name above a row showing Type. The type
    /// icon's image comes from SurveyTypeIconConverter applied to that same Type value.
    /// </summary>
    private object CreateSurveyCell()
    {
        var grid = new Grid { Padding = new Thickness(10, 10) };
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        var groupIcon = new Image { Source = ImageSource.FromFile("UserGroupIcon.png") };
        Grid.SetColumn(groupIcon, 0);
        grid.Children.Add(groupIcon);

        var details = new StackLayout();
        Grid.SetColumn(details, 1);

        var nameLabel = new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            TextColor = Colors.Black
        };
        nameLabel.SetBinding(Label.TextProperty, "Name");
        details.Children.Add(nameLabel);

        var typeRow = new StackLayout { Orientation = StackOrientation.Horizontal };

        var typeIcon = new Image { HeightRequest = 14, WidthRequest = 14 };
        typeIcon.SetBinding(Image.SourceProperty, new Binding("Type",
            converter: (IValueConverter)GetStaticResource("SurveyTypeIconConverter")));
        typeRow.Children.Add(typeIcon);

        var typeLabel = new Label
        {
            FontAttributes = FontAttributes.Italic,
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            TextColor = Colors.Black,
            VerticalTextAlignment = TextAlignment.Center
        };
        typeLabel.SetBinding(Label.TextProperty, "Type");
        typeRow.Children.Add(typeLabel);

        details.Children.Add(typeRow);
        grid.Children.Add(details);

        return new ViewCell { View = grid };
    }

    /// <summary>
    /// Checks the page's own Resources first, then the application's, and returns null if neither
    /// has the key. In that case the callers' converter casts give null and their style values are
    /// null.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
