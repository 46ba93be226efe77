/*
 * Builds the moderator poll list page in code as a two-row grid. Row 0 stacks an empty-state
 * message, a pull-to-refresh poll list and a floating add button, and row 1 holds the draft and
 * posted tabs. A success overlay spans both rows and, added last, draws over everything. Elements
 * bind by path to the ModeratorPollListViewModel set as binding context, and the tab visuals read
 * SelectedModeratorPollStatus through converters given the tab index "0" or "1".
 */
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorPollListPage : BaseContentPage
{
	public ModeratorPollListPage()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		SetBinding(TitleProperty, new Binding("SelectedSessionTitle"));
		SetValue(BackgroundColorProperty, FindStaticResource("EventPageBackgroundColor"));
		BindingContext = new ModeratorPollListViewModel();

		var rootGrid = new Grid
		{
			RowSpacing = 0,
			RowDefinitions =
			{
				new RowDefinition { Height = GridLength.Star },
				new RowDefinition { Height = new GridLength(60) }
			}
		};

		// Empty list message
		var emptyStateLayout = new VerticalStackLayout();
		Grid.SetRow(emptyStateLayout, 0);
		emptyStateLayout.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: FindStaticResource("InverseBoolConverter") as IValueConverter));
		emptyStateLayout.SetValue(StyleProperty, FindStaticResource("ListWithNoResultsStackLayout"));

		var emptyStateLabel = new Label();
		emptyStateLabel.SetBinding(IsVisibleProperty, new Binding("DisplayMessage", converter: FindStaticResource("IsTextVisibleConverter") as IValueConverter));
		emptyStateLabel.SetValue(StyleProperty, FindStaticResource("ListWithNoResultsLabel"));
		emptyStateLabel.SetBinding(Label.TextProperty, new Binding("DisplayMessage"));
		emptyStateLayout.Children.Add(emptyStateLabel);
		rootGrid.Children.Add(emptyStateLayout);

		// Poll list
		var pollScrollView = new ScrollView
		{
			Padding = new Thickness(0),
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};
		Grid.SetRow(pollScrollView, 0);

		var pollListView = new ListView
		{
			BackgroundColor = Colors.Transparent,
			HasUnevenRows = true,
			IsPullToRefreshEnabled = true
		};
		pollListView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy"));
		pollListView.SetBinding(IsVisibleProperty, new Binding("SelectedPollList.Count", converter: FindStaticResource("IsNotEqualToZeroConverter") as IValueConverter));
		pollListView.SetBinding(ListView.ItemsSourceProperty, new Binding("SelectedPollList"));
		pollListView.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshCommand"));
		pollListView.SelectionMode = ListViewSelectionMode.None;
		pollListView.SeparatorVisibility = SeparatorVisibility.None;
		pollListView.ItemTemplate = CreatePollItemTemplate();
		pollScrollView.Content = pollListView;
		rootGrid.Children.Add(pollScrollView);

		// Add poll button
		var addPollLayout = new FlexLayout
		{
			VerticalOptions = LayoutOptions.End,
			HorizontalOptions = LayoutOptions.End,
			AlignContent = Microsoft.Maui.Layouts.FlexAlignContent.Start,
			AlignItems = Microsoft.Maui.Layouts.FlexAlignItems.Start,
			MaximumWidthRequest = 90,
			MaximumHeightRequest = 80
		};
		Grid.SetRow(addPollLayout, 0);

		var addPollButton = new Button();
		AbsoluteLayout.SetLayoutBounds(addPollButton, new Rect(1, 1, 60, 60));
		AbsoluteLayout.SetLayoutFlags(addPollButton, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
		addPollButton.SetBinding(Button.CommandProperty, new Binding("AddNewPollCommand"));
		addPollButton.SetBinding(IsVisibleProperty, new Binding("ShowAddPollIcon"));
		addPollButton.SetValue(StyleProperty, FindStaticResource("CircleActionButtonStyle"));
		addPollButton.Text = FontAwesomeGlyphs.Plus;
		addPollLayout.Children.Add(addPollButton);
		rootGrid.Children.Add(addPollLayout);

		// Draft / posted tabs
		var tabGrid = new Grid
		{
			Margin = new Thickness(0),
			Padding = new Thickness(0)
		};
		Grid.SetRow(tabGrid, 1);
		tabGrid.SetValue(BackgroundColorProperty, FindStaticResource("TabBorderColor"));
		tabGrid.ColumnSpacing = 1;
		tabGrid.HeightRequest = 60;
		tabGrid.RowSpacing = 0;
		tabGrid.VerticalOptions = LayoutOptions.End;
		tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		tabGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
		tabGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		tabGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });

		var tabBorder = new Grid();
		Grid.SetRow(tabBorder, 0);
		Grid.SetColumn(tabBorder, 0);
		Grid.SetColumnSpan(tabBorder, 2);
		tabBorder.SetValue(BackgroundColorProperty, FindStaticResource("TabBorderColor"));
		tabBorder.HeightRequest = 1;
		tabGrid.Children.Add(tabBorder);

		tabGrid.Children.Add(CreateTab(0, "0", "ShowDraftPollsCommand", "ic_circle_blue.png", "ic_circle_gray.png", "DraftPolls.Count", Strings.DraftPollCountDisplayMessage));
		tabGrid.Children.Add(CreateTab(1, "1", "ShowPostedPollsCommand", "ic_watch_later_blue.png", "ic_watch_later_gray.png", "PostedPolls.Count", Strings.PostedPollCountDisplayMessage));

		var draftIndicator = new BoxView();
		Grid.SetRow(draftIndicator, 2);
		Grid.SetColumn(draftIndicator, 0);
		draftIndicator.SetBinding(BackgroundColorProperty, StatusBinding("TabColorConverter", "0"));
		draftIndicator.HeightRequest = 4;
		tabGrid.Children.Add(draftIndicator);

		var postedIndicator = new BoxView();
		Grid.SetRow(postedIndicator, 2);
		Grid.SetColumn(postedIndicator, 1);
		postedIndicator.SetBinding(BackgroundColorProperty, StatusBinding("TabColorConverter", "1"));
		postedIndicator.HeightRequest = 4;
		tabGrid.Children.Add(postedIndicator);

		rootGrid.Children.Add(tabGrid);

		// Success overlay
		var successGrid = new Grid
		{
			BackgroundColor = Colors.White,
			HorizontalOptions = LayoutOptions.Fill
		};
		Grid.SetRow(successGrid, 0);
		Grid.SetRowSpan(successGrid, 2);
		successGrid.SetBinding(IsVisibleProperty, new Binding("ShowActionSuccessfulMessage"));
		successGrid.VerticalOptions = LayoutOptions.Fill;

		var successImage = new SvgCachedImageTinted
		{
			HeightRequest = 80,
			HorizontalOptions = LayoutOptions.Center,
			Source = Images.CheckCircle
		};
		successImage.SetValue(SvgCachedImageTinted.TintColorProperty, FindStaticResource("SuccessScreenBackgroundColor"));
		successImage.VerticalOptions = LayoutOptions.Center;
		successImage.WidthRequest = 80;
		successGrid.Children.Add(successImage);
		rootGrid.Children.Add(successGrid);

		Content = rootGrid;
	}

	private static Grid CreateTab(int column, string tabIndex, string commandPath, string activeIcon, string inactiveIcon, string countPath, string countFormat)
	{
		var tab = new Grid();
		// Row 1 of the tab grid sits between the 1-unit border row and the 4-unit indicator row.
		Grid.SetRow(tab, 1);
		Grid.SetColumn(tab, column);
		tab.SetValue(BackgroundColorProperty, FindStaticResource("TabBackgroundColor"));

		var tapGesture = new TapGestureRecognizer();
		tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
		tab.GestureRecognizers.Add(tapGesture);

		var tabContent = new Grid
		{
			HorizontalOptions = LayoutOptions.Center,
			ColumnDefinitions =
			{
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Star }
			}
		};

		var activeImage = new Image
		{
			Aspect = Aspect.AspectFit,
			HeightRequest = 30,
			HorizontalOptions = LayoutOptions.Center
		};
		Grid.SetRow(activeImage, 0);
		Grid.SetColumn(activeImage, 0);
		// Both icons share column 0, and the paired converters, given the same tabIndex, decide
		// which one shows.
		activeImage.SetBinding(IsVisibleProperty, StatusBinding("IntIsEqualConverter", tabIndex));
		activeImage.Source = ImageSource.FromFile(activeIcon);
		activeImage.VerticalOptions = LayoutOptions.Center;
		activeImage.WidthRequest = 30;
		tabContent.Children.Add(activeImage);

		var inactiveImage = new Image
		{
			Aspect = Aspect.AspectFit,
			HeightRequest = 30,
			HorizontalOptions = LayoutOptions.Center
		};
		Grid.SetRow(inactiveImage, 0);
		Grid.SetColumn(inactiveImage, 0);
		inactiveImage.SetBinding(IsVisibleProperty, StatusBinding("IntIsNotEqualConverter", tabIndex));
		inactiveImage.Source = ImageSource.FromFile(inactiveIcon);
		inactiveImage.VerticalOptions = LayoutOptions.Center;
		inactiveImage.WidthRequest = 30;
		tabContent.Children.Add(inactiveImage);

		var countLabel = new Label();
		Grid.SetRow(countLabel, 0);
		Grid.SetColumn(countLabel, 1);
		// countFormat is applied as a format string to the bound count.
		countLabel.SetBinding(Label.TextProperty, new Binding(countPath, stringFormat: countFormat));
		countLabel.SetBinding(Label.TextColorProperty, StatusBinding("TabTextColorConverter", tabIndex));
		countLabel.VerticalOptions = LayoutOptions.Center;
		tabContent.Children.Add(countLabel);

		tab.Children.Add(tabContent);
		return tab;
	}

	/// <summary>
	/// All tab-state visuals go through this binding, so they update together when
	/// SelectedModeratorPollStatus changes.
	/// </summary>
	private static Binding StatusBinding(string converterKey, string tabIndex) =>
		new Binding("SelectedModeratorPollStatus", converter: FindStaticResource(converterKey) as IValueConverter, converterParameter: tabIndex);

	/// <summary>
	/// Yields null when there is no current Application or the key is absent, so a converter cast
	/// on the result is also null.
	/// </summary>
	private static object FindStaticResource(string key) =>
		Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
}
