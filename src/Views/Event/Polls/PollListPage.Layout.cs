/*
 * Builds the poll list page in code as a two-row grid. The top row layers a no-results message
 * under a pull-to-refresh list that loads more items as the user nears its end, and the bottom
 * 60-unit row holds a two-tab bar. Every element binds by name to the PollListViewModel set as the
 * page's binding context. Both tabs key their icons, text colour and indicator colour off
 * SelectedPollStatus, each comparing it with its own parameter, "0" or "1".
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvdeTo.Handlers;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;
using EvdeTo.LocalizedResources;

namespace EvdeTo.Views.Event.Polls;

[XamlFilePath("Views\\Event\\Polls\\PollListPage.xaml")]
public partial class PollListPage : BaseContentPage
{
	public PollListPage()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		SetBinding(TitleProperty, new Binding("SelectedSessionTitle"));
		SetValue(VisualElement.BackgroundColorProperty, FindResource("EventPageBackgroundColor"));
		BindingContext = new PollListViewModel();

		var rootGrid = new Grid { RowSpacing = 0 };
		rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

		var noResultsLayout = new VerticalStackLayout();
		Grid.SetRow(noResultsLayout, 0);
		noResultsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: GetConverter("InverseBoolConverter")));
		noResultsLayout.SetValue(VisualElement.StyleProperty, FindResource("ListWithNoResultsStackLayout"));

		var messageLabel = new Label();
		messageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayMessage", converter: GetConverter("IsTextVisibleConverter")));
		messageLabel.SetValue(VisualElement.StyleProperty, FindResource("ListWithNoResultsLabel"));
		messageLabel.SetBinding(Label.TextProperty, new Binding("DisplayMessage"));
		noResultsLayout.Children.Add(messageLabel);
		rootGrid.Children.Add(noResultsLayout);

		var refreshView = new RefreshView();
		Grid.SetRow(refreshView, 0);
		refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshCommand"));
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));

		var pollList = new CollectionView
		{
			Margin = new Thickness(0, 10, 0, 0),
			RemainingItemsThreshold = 5,
			ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
			SelectionMode = SelectionMode.None,
			ItemTemplate = CreatePollItemTemplate()
		};
		pollList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("SelectedPollList"));
		pollList.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("LoadMoreCommand"));
		refreshView.Content = pollList;
		rootGrid.Children.Add(refreshView);

		var tabBar = new Grid
		{
			Margin = new Thickness(0),
			Padding = new Thickness(0),
			ColumnSpacing = 1,
			HeightRequest = 60,
			RowSpacing = 0,
			VerticalOptions = LayoutOptions.End
		};
		Grid.SetRow(tabBar, 1);
		tabBar.SetValue(VisualElement.BackgroundColorProperty, FindResource("TabBorderColor"));
		tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		tabBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
		tabBar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		tabBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });

		var topBorder = new Grid { HeightRequest = 1 };
		Grid.SetRow(topBorder, 0);
		Grid.SetColumn(topBorder, 0);
		Grid.SetColumnSpan(topBorder, 2);
		topBorder.SetValue(VisualElement.BackgroundColorProperty, FindResource("TabBorderColor"));
		tabBar.Children.Add(topBorder);

		tabBar.Children.Add(CreateTab(0, "0", "ShowOpenPollsCommand", "ic_circle_blue.png", "ic_circle_gray.png", "OpenPolls.Count", Strings.OpenTab));
		tabBar.Children.Add(CreateTab(1, "1", "ShowSubmittedPollsCommand", "ic_watch_later_blue.png", "ic_watch_later_gray.png", "SubmittedPolls.Count", Strings.AnsweredTab));

		tabBar.Children.Add(CreateTabIndicator(0, "0"));
		tabBar.Children.Add(CreateTabIndicator(1, "1"));

		rootGrid.Children.Add(tabBar);

		Content = rootGrid;
	}

	private Grid CreateTab(int column, string statusParameter, string commandPath, string activeIcon, string inactiveIcon, string countPath, string textFormat)
	{
		var tab = new Grid();
		// Row 1 is the star-sized row between the tab bar's 1-unit border row and its 4-unit
		// indicator row.
		Grid.SetRow(tab, 1);
		Grid.SetColumn(tab, column);
		tab.SetValue(VisualElement.BackgroundColorProperty, FindResource("TabBackgroundColor"));

		var tapGesture = new TapGestureRecognizer();
		tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
		tab.GestureRecognizers.Add(tapGesture);

		var content = new Grid { HorizontalOptions = LayoutOptions.Center };
		content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

		// Both icons sit in column 0. The equal and not-equal converters, given the same status
		// parameter, decide which icon is visible.
		content.Children.Add(CreateTabIcon(activeIcon, "IntIsEqualConverter", statusParameter));
		content.Children.Add(CreateTabIcon(inactiveIcon, "IntIsNotEqualConverter", statusParameter));

		var label = new Label { VerticalOptions = LayoutOptions.Center };
		Grid.SetRow(label, 0);
		Grid.SetColumn(label, 1);
		label.SetValue(VisualElement.StyleProperty, FindResource("TabTextStyle"));
		// The count is formatted through textFormat, which is applied as the binding's
		// StringFormat.
		label.SetBinding(Label.TextProperty, new Binding(countPath, stringFormat: textFormat));
		label.SetBinding(Label.TextColorProperty, new Binding("SelectedPollStatus", converter: GetConverter("TabTextColorConverter"), converterParameter: statusParameter));
		content.Children.Add(label);

		tab.Children.Add(content);
		return tab;
	}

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
		icon.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedPollStatus", converter: GetConverter(converterKey), converterParameter: statusParameter));
		return icon;
	}

	private BoxView CreateTabIndicator(int column, string statusParameter)
	{
		var indicator = new BoxView { HeightRequest = 4 };
		// Row 2 is the 4-unit strip at the bottom of the tab bar.
		Grid.SetRow(indicator, 2);
		Grid.SetColumn(indicator, column);
		indicator.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedPollStatus", converter: GetConverter("TabColorConverter"), converterParameter: statusParameter));
		return indicator;
	}

	private IValueConverter GetConverter(string key)
	{
		// A missing key or a resource that is not a converter gives null. The binding then passes
		// values through unconverted.
		return FindResource(key) as IValueConverter;
	}

	private object FindResource(string key)
	{
		// Page resources are checked before application resources, so a page entry with the same
		// key overrides the application one.
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
