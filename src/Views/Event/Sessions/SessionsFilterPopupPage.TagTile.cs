/*
 * Builds in code the tile for one session tag in the filter popup. Each tile is a grid holding a
 * box and a name label, and both change color through converters bound to the tag's IsSelected.
 * Tapping the tile sends the tile's own binding context to the page view model's
 * TagSelectedCommand. Styles and converters are looked up in the page's resources first, then in
 * the application's.
 */
using EvdeTo.Helpers;
using EvdeTo.ViewModel.Event.Sessions;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionsFilterPopupPage : PopupPage
{
	public SessionsFilterPopupPage()
	{
		InitializeComponent();
		// The tiles' ancestor binding searches for this view model type to find
		// TagSelectedCommand.
		BindingContext = new SessionsFilterPopupPageViewModel();
	}

	private object LoadSessionTagTemplate()
	{
		var grid = new Grid
		{
			MinimumWidthRequest = 150d,
			Margin = new Thickness(5d),
			BindingContext = new SessionTagViewModel()
		};

		var tapGesture = new TapGestureRecognizer();
		// FindAncestorBindingContext walks up to the nearest ancestor whose binding context is the
		// page view model, so the command comes from the page rather than the tag.
		tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
			new Binding("TagSelectedCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SessionsFilterPopupPageViewModel))));
		// "." passes the tile's whole binding context, the tag, as the parameter.
		tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
		grid.GestureRecognizers.Add(tapGesture);

		var box = new BoxView
		{
			Style = FindStaticResource("PopupFilterViewBoxStyle") as Style
		};
		box.SetBinding(BoxView.ColorProperty,
			new Binding("IsSelected", converter: FindStaticResource("ListButtonBackgroundColorConverter") as IValueConverter));
		grid.Children.Add(box);

		var label = new Label
		{
			Style = FindStaticResource("FilterOptionsLabelStyle") as Style
		};
		label.SetBinding(Label.TextProperty, new Binding("Name"));
		label.SetBinding(Label.TextColorProperty,
			new Binding("IsSelected", converter: FindStaticResource("ListButtonTextColorConverter") as IValueConverter));
		grid.Children.Add(label);

		return grid;
	}

	private object FindStaticResource(string key)
	{
		// A page resource shadows an application resource with the same key. A key missing from
		// both returns null, which the callers' "as" casts turn into a null style or converter.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;

		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;

		return null;
	}
}
