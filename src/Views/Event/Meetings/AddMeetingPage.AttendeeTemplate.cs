/*
 * Builds, in code, the row template for a list of meeting attendees: a circular photo, a name
 * label and a delete icon in a three-column grid, above a one-pixel separator. Converters, colours
 * and the cache duration are looked up by key through FindStaticResource, which checks the page
 * first and then the application. Taps on the photo or the name go to AttendeeListItem_OnTapped
 * with the bound item as the parameter. The delete icon passes its row's Email to
 * OnDeleteButtonTapped.
 */
using System;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Meetings;

public partial class AddMeetingPage : BaseContentPage
{
	public AddMeetingPage()
	{
		InitializeComponent();
	}

	private DataTemplate CreateAttendeeItemTemplate()
	{
		// The factory runs once for each created row, so every view and gesture recognizer below
		// is a new instance. A recognizer belongs to only one view, so the photo and the name each
		// get their own, even though both call the same handler.
		return new DataTemplate(() =>
		{
			var photo = new CachedImage
			{
				Margin = new Thickness(0, 0, 10, 0),
				Aspect = Aspect.AspectFit,
				CacheDuration = (TimeSpan?)FindStaticResource("ImageCacheDurationInDays"),
				DownsampleToViewSize = false,
				ErrorPlaceholder = ImageSource.FromFile("user_placeholder.png"),
				HeightRequest = 60,
				HorizontalOptions = LayoutOptions.Start,
				LoadingPlaceholder = ImageSource.FromFile("image_loading.png"),
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = 60
			};
			photo.SetBinding(CachedImage.SourceProperty,
				new Binding("PhotoUri", converter: (IValueConverter)FindStaticResource("PhotoOrDefaultConverter")));
			photo.Transformations.Add(new CircleTransformation());

			var photoTap = new TapGestureRecognizer();
			// Binding to "." passes the whole row item as the parameter, not one of its
			// properties.
			photoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			photoTap.Tapped += AttendeeListItem_OnTapped;
			photo.GestureRecognizers.Add(photoTap);

			var nameLabel = new Label
			{
				FontSize = 20,
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Center
			};
			nameLabel.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("AttendeeFullName", converter: (IValueConverter)FindStaticResource("IsTextVisibleConverter")));
			nameLabel.SetBinding(Label.TextProperty, new Binding("AttendeeFullName"));
			nameLabel.SetValue(Label.TextColorProperty, FindStaticResource("CellTitleColor"));

			var nameTap = new TapGestureRecognizer();
			nameTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			nameTap.Tapped += AttendeeListItem_OnTapped;
			nameLabel.GestureRecognizers.Add(nameTap);

			var deleteImage = new Image
			{
				Margin = new Thickness(0, 0, 25, 0),
				Aspect = Aspect.AspectFit,
				HeightRequest = 15,
				HorizontalOptions = LayoutOptions.End,
				Opacity = 0.5,
				Source = ImageSource.FromFile("times_black.png"),
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 15
			};
			// Visibility comes from IsMeetingCreator, passed through the converter stored under
			// InverseBoolConverter.
			deleteImage.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("IsMeetingCreator", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));

			var deleteTap = new TapGestureRecognizer();
			deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Email"));
			deleteTap.Tapped += OnDeleteButtonTapped;
			deleteImage.GestureRecognizers.Add(deleteTap);

			// Worked widths: the photo column is 70 wide (60 plus a right margin of 10), and the
			// delete column is 40 (15 plus 25). The name column takes the remaining space and
			// truncates at the tail.
			var rowGrid = new Grid
			{
				Margin = new Thickness(0, 10, 0, 10),
				HorizontalOptions = LayoutOptions.Fill,
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto))
			};
			rowGrid.Add(photo, 0);
			rowGrid.Add(nameLabel, 1);
			rowGrid.Add(deleteImage, 2);

			var separator = new BoxView
			{
				BackgroundColor = Colors.LightGray,
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.Fill
			};

			var itemLayout = new VerticalStackLayout
			{
				HorizontalOptions = LayoutOptions.Fill,
				BindingContext = new AttendeeForMeetingViewModel()
			};
			itemLayout.Children.Add(rowGrid);
			itemLayout.Children.Add(separator);

			return itemLayout;
		});
	}

	private object FindStaticResource(string key)
	{
		// Page resources take priority over application resources that share a key. A missing key,
		// or no current application, returns null, and the callers' casts turn that into a null
		// converter, colour or duration.
		if (Resources.TryGetValue(key, out var value))
			return value;

		return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
	}
}
