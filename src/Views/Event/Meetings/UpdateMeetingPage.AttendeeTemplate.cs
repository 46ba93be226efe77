/*
 * Builds in code the item template for the attendee list on the update-meeting page: each item is
 * a vertical stack holding a three-column grid (circular photo, name and status, remove icon) and
 * then a thin gray divider. Converters, colors and the cache duration are looked up by key through
 * FindTemplateResource. Taps on the photo or the details send the whole item to
 * AttendeeListItem_OnTapped, while the remove icon sends only the attendee's Email to
 * OnDeleteButtonTapped.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Event.Contacts;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;

namespace EvdeTo.Views.Event.Meetings;

public partial class UpdateMeetingPage : BaseContentPage
{
	/// <summary>
	/// Checks the page's own resources first, then the application's; a key found in neither gives
	/// null, which the casts below pass on as a null converter, color or cache duration.
	/// </summary>
	private object FindTemplateResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;

		// Application.Current is checked first so the lookup still returns null, instead of
		// throwing, when no application object exists.
		return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
	}

	private DataTemplate CreateAttendeeItemTemplate()
	{
		// The factory runs for each realized item, so every item gets its own views and its own
		// gesture recognizers and handlers.
		return new DataTemplate(() =>
		{
			var container = new VerticalStackLayout
			{
				HorizontalOptions = LayoutOptions.Fill,
				BindingContext = new AttendeeForMeetingViewModel()
			};

			// Auto, Star, Auto: the photo and icon keep their own widths and the details column
			// takes the remaining space, so long text is truncated rather than pushing the icon
			// out.
			var grid = new Grid
			{
				Margin = new Thickness(0, 10, 0, 10),
				HorizontalOptions = LayoutOptions.Fill,
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto))
			};

			// Attendee photo
			var photo = new CachedImage
			{
				Margin = new Thickness(0, 0, 10, 0),
				Aspect = Aspect.AspectFit,
				CacheDuration = (TimeSpan?)FindTemplateResource("ImageCacheDurationInDays"),
				DownsampleToViewSize = false,
				ErrorPlaceholder = ImageSource.FromFile("user_placeholder.png"),
				HeightRequest = 60,
				HorizontalOptions = LayoutOptions.Start,
				LoadingPlaceholder = ImageSource.FromFile("image_loading.png"),
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = 60
			};
			Grid.SetColumn(photo, 0);
			photo.SetBinding(CachedImage.SourceProperty, new Binding("PhotoUri", converter: (IValueConverter)FindTemplateResource("PhotoOrDefaultConverter")));
			photo.Transformations.Add(new CircleTransformation());

			var photoTap = new TapGestureRecognizer();
			// Binding "." makes the tapped item itself the CommandParameter.
			photoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			photoTap.Tapped += AttendeeListItem_OnTapped;
			photo.GestureRecognizers.Add(photoTap);
			grid.Children.Add(photo);

			// Name and status
			var details = new VerticalStackLayout();
			Grid.SetColumn(details, 1);

			var detailsTap = new TapGestureRecognizer();
			detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			detailsTap.Tapped += AttendeeListItem_OnTapped;
			details.GestureRecognizers.Add(detailsTap);

			var nameLabel = new Label
			{
				FontSize = 20,
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = (Color)FindTemplateResource("CellTitleColor")
			};
			// The name label is shown only when the converter reports that AttendeeFullName has
			// text to display.
			nameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AttendeeFullName", converter: (IValueConverter)FindTemplateResource("IsTextVisibleConverter")));
			nameLabel.SetBinding(Label.TextProperty, new Binding("AttendeeFullName"));
			details.Children.Add(nameLabel);

			var statusLabel = new Label
			{
				Margin = new Thickness(0),
				FontAttributes = FontAttributes.Bold,
				FontSize = 14,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			// Visibility is bound to the nearest ancestor whose binding context is an
			// UpdateMeetingViewModel, not to the item; through the inverse converter the status is
			// shown only while IsDeclineMeetingDisabled is false.
			statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(
				"IsDeclineMeetingDisabled",
				converter: (IValueConverter)FindTemplateResource("InverseBoolConverter"),
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(UpdateMeetingViewModel))));
			// Text and color are both derived from the whole item by converters rather than from a
			// single property.
			statusLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindTemplateResource("MeetingUserStatusStringConverter")));
			statusLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)FindTemplateResource("MeetingStatusStringColorConverter")));
			details.Children.Add(statusLabel);

			grid.Children.Add(details);

			// Remove attendee icon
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
			Grid.SetColumn(deleteImage, 2);
			// The remove icon is hidden for the attendee whose IsMeetingCreator is true.
			deleteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMeetingCreator", converter: (IValueConverter)FindTemplateResource("InverseBoolConverter")));

			var deleteTap = new TapGestureRecognizer();
			// Unlike the other taps, only the Email is passed, so the delete handler receives a
			// string rather than the item.
			deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Email"));
			deleteTap.Tapped += OnDeleteButtonTapped;
			deleteImage.GestureRecognizers.Add(deleteTap);
			grid.Children.Add(deleteImage);

			container.Children.Add(grid);

			container.Children.Add(new BoxView
			{
				BackgroundColor = Colors.LightGray,
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.Fill
			});

			return container;
		});
	}
}
