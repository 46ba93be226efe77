/*
 * Builds, in code, the visual tree for one attendee row on the meeting details page: a circular
 * cached photo beside a name and a status label, followed by a one-unit separator line. The nested
 * template keeps a reference to its owning page. Taps are routed to that page's handler, and
 * resources are looked up in the page first, then in the application. Every binding resolves
 * against the attendee item except the status label's visibility, which reads the enclosing
 * meeting view model.
 */
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using EvdeTo.ViewModel.Event.Meetings;

namespace EvdeTo.Views.Event.Meetings;

public partial class MeetingDetailsPage
{
    private sealed partial class AttendeeRowTemplate
    {
        /// <summary>
        /// Must be assigned before LoadDataTemplate runs, because the tap subscriptions and
        /// FindResource both dereference it.
        /// </summary>
        internal MeetingDetailsPage root = null!;

        internal object LoadDataTemplate()
        {
            var attendeeLayout = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.Fill
            };

            var attendeeRow = new HorizontalStackLayout
            {
                Margin = new Thickness(0d, 10d, 0d, 10d),
                HorizontalOptions = LayoutOptions.Fill
            };

            // Each resource cast below receives null when FindResource finds no key; that is
            // accepted here for the nullable TimeSpan.
            var photo = new CachedImage
            {
                Margin = new Thickness(0d, 0d, 10d, 0d),
                Aspect = Aspect.AspectFit,
                CacheDuration = (TimeSpan?)FindResource("ImageCacheDurationInDays"),
                DownsampleToViewSize = false,
                ErrorPlaceholder = (ImageSource)new FFImageLoading.Maui.ImageSourceConverter().ConvertFromInvariantString("user_placeholder.png"),
                HeightRequest = 60d,
                HorizontalOptions = LayoutOptions.Start,
                LoadingPlaceholder = (ImageSource)new FFImageLoading.Maui.ImageSourceConverter().ConvertFromInvariantString("image_loading.png"),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 60d
            };
            photo.SetBinding(CachedImage.SourceProperty,
                new Binding(nameof(AttendeeForMeetingViewModel.PhotoUri),
                    converter: (IValueConverter)FindResource("PhotoOrDefaultConverter")));
            photo.Transformations.Add(new CircleTransformation());

            var photoTap = new TapGestureRecognizer();
            // Binding the command parameter to the item itself hands the whole attendee object to
            // the tap handler.
            photoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(Binding.SelfPath));
            photoTap.Tapped += root.AttendeeListItem_OnTapped;
            photo.GestureRecognizers.Add(photoTap);
            attendeeRow.Children.Add(photo);

            var detailsLayout = new VerticalStackLayout();
            // A second recognizer on the text column sends taps on the name or status to the same
            // handler as taps on the photo.
            var detailsTap = new TapGestureRecognizer();
            detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(Binding.SelfPath));
            detailsTap.Tapped += root.AttendeeListItem_OnTapped;
            detailsLayout.GestureRecognizers.Add(detailsTap);

            var nameLabel = new Label
            {
                FontSize = 20d,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)FindResource("CellTitleColor")
            };
            // Visibility is derived from the full name through IsTextVisibleConverter, so the
            // label can hide itself based on the name value.
            nameLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(AttendeeForMeetingViewModel.AttendeeFullName),
                    converter: (IValueConverter)FindResource("IsTextVisibleConverter")));
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendeeForMeetingViewModel.AttendeeFullName)));
            detailsLayout.Children.Add(nameLabel);

            var statusLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14d,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Searches up the tree for the nearest binding context of type
            // MeetingDetailsViewModel; the inverse converter shows the status only while
            // IsDeclineMeetingDisabled is false.
            statusLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(MeetingDetailsViewModel.IsDeclineMeetingDisabled),
                    converter: (IValueConverter)FindResource("InverseBoolConverter"),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MeetingDetailsViewModel))));
            // Text and colour both take the whole attendee item, and their converters derive the
            // status string and its colour from it.
            statusLabel.SetBinding(Label.TextProperty,
                new Binding(Binding.SelfPath,
                    converter: (IValueConverter)FindResource("MeetingUserStatusStringConverter")));
            statusLabel.SetBinding(Label.TextColorProperty,
                new Binding(Binding.SelfPath,
                    converter: (IValueConverter)FindResource("MeetingStatusStringColorConverter")));
            detailsLayout.Children.Add(statusLabel);

            attendeeRow.Children.Add(detailsLayout);
            attendeeLayout.Children.Add(attendeeRow);

            var separator = new BoxView
            {
                BackgroundColor = Colors.LightGray,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.Fill
            };
            attendeeLayout.Children.Add(separator);

            return attendeeLayout;
        }

        /// <summary>
        /// Page resources shadow application resources that use the same key; the result is null
        /// when neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
                return value;
            // Comparing with true turns a missing Application.Current into false, so that case
            // also returns null.
            return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
        }
    }
}
