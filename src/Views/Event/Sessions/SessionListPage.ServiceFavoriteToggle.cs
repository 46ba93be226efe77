/*
 * Handles the favorite toggle on session list rows and builds each row's template in code. Tapping
 * a row's favorite button plays a short bounce, flips the item's IsFavorite at once, then calls
 * ToggleFavorite. ToggleFavorite looks up the user's attendee key for the event and adds or
 * removes the favorite through the session API service. Any exception in that call reverts the
 * flag and shows either a sign-in prompt or a connection error. CreateSessionItemTemplate binds
 * each row's labels, visibility and button to the item view model, and FindResource supplies its
 * styles and converters.
 */
using EvdeTo.Controls;
using EvdeTo.Controls.OrientationSetter;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using Jolly.Fentevik.Api.Services;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionListPage : BaseContentPage
{
    /// <summary>
    /// Event handler for each row's favorite button, hence async void. Only the backend call sits
    /// inside the try, so exceptions from the animation or the cast escape it.
    /// </summary>
    private async void OnFavoriteTappedCommand(object? sender, EventArgs e)
    {
        // Does nothing unless the sender is a bindable object whose BindingContext is a
        // SessionListItemViewModel. The view model is read from the button's context, not from its
        // CommandParameter.
        if (((sender as BindableObject)?.BindingContext as SessionListItemViewModel) is { } sessionViewModel)
        {
            // The cast throws if the sender is some other bindable type. The only wiring shown is
            // the template's ImageButton.
            ImageButton button = (ImageButton)sender!;

            // Start with scale 1.0 (normal size)
            button.Scale = 1.0;
            // Two 150 ms scale steps run to completion before the state changes, so the flip
            // happens about 300 ms after the tap.
            await button.ScaleTo(1.2, 150, Easing.BounceOut);

            // Return back to normal size
            await button.ScaleTo(1.0, 150, Easing.CubicOut);
            
            // Toggle favorite status
            bool newFavoriteStatus = !sessionViewModel.IsFavorite;
            
            // Update local state immediately for responsive UI
            sessionViewModel.IsFavorite = newFavoriteStatus;
            
            try
            {
                // Null or empty keys reach ToggleFavorite and make it throw ArgumentException,
                // which lands in the catch below and undoes the optimistic flip.
                await ToggleFavorite(sessionViewModel.EventModel?.AccountKey, sessionViewModel.EventModel?.EventId, sessionViewModel.SessionModel?.SessionId, newFavoriteStatus);
            }
            catch (Exception ex)
            {
                // Log the exception for debugging
                System.Diagnostics.Debug.WriteLine($"Error toggling favorite: {ex.Message}");
                
                // Revert local change if backend call fails
                sessionViewModel.IsFavorite = !newFavoriteStatus;
                
                // Check if user is authenticated
                bool isUserAuthenticated = EventUserService.Instance.IsUserLogedInAtleastForOneAccount();
                
                // The message depends only on login state, not on the exception type. A logged-in
                // user with no attendee key, which raises InvalidOperationException, also sees the
                // connection error.
                if (!isUserAuthenticated)
                {
                    await Shell.Current.DisplayAlert(
                        "Sign In Required",
                        "You need to sign in to mark sessions as favorites. Would you like to go to the login page?",
                        "Sign In",
                        "Cancel").ContinueWith(t =>
                    {
                        // t.Result is true when "Sign In" was chosen. The continuation is
                        // scheduled on the captured UI context so the navigation runs on that
                        // context.
                        if (t.Result)
                        {
                            Shell.Current.GoToAsync(nameof(WelcomePage));
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    await Shell.Current.DisplayAlert(
                        "Connection Error",
                        "Unable to update favorite status. Please check your internet connection and try again.",
                        "OK");
                }
            }
        }
    }

    /// <summary>
    /// Validates the three ids, fetches the user's attendee record for the event, then calls add or
    /// remove depending on the requested new state. Every failure surfaces as an exception for the
    /// caller to handle.
    /// </summary>
    private async Task ToggleFavorite(string? accountKey, string? eventId, string? sessionId, bool isFavorite)
    {
        if (string.IsNullOrEmpty(accountKey) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(sessionId))
        {
            throw new ArgumentException("Missing required parameters: accountKey, eventId, or sessionId");
        }

        // Runs on every toggle, so each favorite change costs two service calls: this lookup and
        // the add or remove.
        UserAttendeeModel userAttendeeModel = await UserAPIService
            .GetUserAttendeeDetailsforEventAsync(accountKey, eventId);

        // The attendee key is required by both favorite calls. Without it, neither is attempted.
        if (userAttendeeModel is null || string.IsNullOrEmpty(userAttendeeModel.AttendeeKey))
        {
            throw new InvalidOperationException("User is not registered for this event or attendee key is missing");
        }

        // isFavorite is the desired new state: true adds the session to favorites, false removes
        // it.
        if (isFavorite)
        {
            await SessionAPIService.AddFavoriteSessionAsync(accountKey, eventId, userAttendeeModel.AttendeeKey, sessionId);
        }
        else
        {
            await SessionAPIService.RemoveFavoriteSessionAsync(accountKey, eventId, userAttendeeModel.AttendeeKey, sessionId);
        }
    }

    /// <summary>
    /// Looks in the page's own Resources first and falls back to application-level resources. If
    /// neither holds the key, or Application.Current is null, the result is null.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out object value))
        {
            return value;
        }

        // When the page lookup fails, value is already null from the first TryGetValue. It
        // therefore stays null if this second lookup also misses.
        Application.Current?.Resources.TryGetValue(key, out value);
        return value;
    }

    private DataTemplate CreateSessionItemTemplate()
    {
        // The factory runs once per realized row, so each row gets its own controls. All binding
        // paths resolve against that row's BindingContext.
        return new DataTemplate(() =>
        {
            var itemLayout = new VerticalStackLayout();
            // Row background follows IsLive through the converter, so live sessions can be tinted
            // differently.
            itemLayout.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsLive", converter: (IValueConverter)FindResource("SessionItemBackgroundConverter")));

            var tapGesture = new TapGestureRecognizer();
            // A tap anywhere on the row runs the item's ShowSessionDetailsCommand. The favorite
            // button handles its own taps through Clicked.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowSessionDetailsCommand"));
            itemLayout.GestureRecognizers.Add(tapGesture);

            var itemGrid = new Grid
            {
                Padding = new Thickness(20, 10, 20, 20),
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // The star column gives the details stack all remaining width. The auto column keeps
            // the favorite button at its natural size.
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var detailsLayout = new VerticalStackLayout
            {
                Spacing = 5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(detailsLayout, 0);

            // Title
            var titleLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)FindResource("ListItemH1TextStyle")
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            detailsLayout.Children.Add(titleLabel);

            // Live badge with session time
            var liveLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("LiveSessionColor"),
                VerticalOptions = LayoutOptions.Start
            };
            // The live label and the plain time label further down are mutually exclusive through
            // IsLive. Both show EventSessionTimeString.
            liveLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLive"));
            var liveText = new FormattedString();
            var liveSpan = new Span();
            // Binds to the whole item with the localized live word as converter parameter. The
            // span's text is whatever that converter produces from the two.
            liveSpan.SetBinding(Span.TextProperty,
                new Binding(".", converter: (IValueConverter)FindResource("StringToUpperConverter"), converterParameter: Strings.Live));
            liveText.Spans.Add(liveSpan);
            liveText.Spans.Add(new Span { Text = " " });
            var liveTimeSpan = new Span();
            liveTimeSpan.SetBinding(Span.TextProperty, new Binding("EventSessionTimeString"));
            liveText.Spans.Add(liveTimeSpan);
            liveLabel.FormattedText = liveText;
            detailsLayout.Children.Add(liveLabel);

            // Short description
            var descriptionLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)FindResource("ListItemH2TextStyle")
            };
            // The description is hidden through the converter applied to ShortDescription itself,
            // while its text binds separately below.
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShortDescription", converter: (IValueConverter)FindResource("IsTextVisibleConverter")));
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("ShortDescription"));
            detailsLayout.Children.Add(descriptionLabel);

            // Session time when not live
            var timeLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)FindResource("ListItemH2TextStyle")
            };
            // InverseBoolConverter shows this time line only when the session is not live, so the
            // time never appears twice.
            timeLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsLive", converter: (IValueConverter)FindResource("InverseBoolConverter")));
            timeLabel.SetBinding(Label.TextProperty, new Binding("EventSessionTimeString"));
            detailsLayout.Children.Add(timeLabel);

            // Attendee not allowed notice
            var notAllowedLabel = new Label
            {
                Style = (Style)FindResource("ListItemH3TextStyle")
            };
            // Bracketed notice, shown only when the item's ShowAttendeeNotAllowed flag is true.
            // The text is fixed, so only visibility is bound.
            notAllowedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAttendeeNotAllowed"));
            var notAllowedText = new FormattedString();
            notAllowedText.Spans.Add(new Span { Text = "[ " });
            notAllowedText.Spans.Add(new Span { Text = Strings.NotAllowed });
            notAllowedText.Spans.Add(new Span { Text = " ]" });
            notAllowedLabel.FormattedText = notAllowedText;
            detailsLayout.Children.Add(notAllowedLabel);

            // Registration required notice
            var registrationLabel = new Label
            {
                Style = (Style)FindResource("ListItemH3TextStyle")
            };
            // Same bracketed pattern, driven by ShowRegistrationRequired.
            registrationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowRegistrationRequired"));
            var registrationText = new FormattedString();
            registrationText.Spans.Add(new Span { Text = "[ " });
            registrationText.Spans.Add(new Span { Text = Strings.RegistrationRequired });
            registrationText.Spans.Add(new Span { Text = " ]" });
            registrationLabel.FormattedText = registrationText;
            detailsLayout.Children.Add(registrationLabel);

            // Tags
            var tagLayout = new FlexLayout
            {
                Style = (Style)FindResource("TagFlexLayout")
            };
            // Tags render as a wrapping bindable layout. Each tag uses the template from
            // CreateSessionTagTemplate.
            tagLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Tags"));
            BindableLayout.SetItemTemplate(tagLayout, CreateSessionTagTemplate());
            detailsLayout.Children.Add(tagLayout);

            itemGrid.Children.Add(detailsLayout);

            // Favorite button
            var favoriteButton = new ImageButton
            {
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(favoriteButton, 1);
            // Subscribing here attaches the page's handler to every row's button. The handler
            // finds the session through the button's inherited BindingContext.
            favoriteButton.Clicked += OnFavoriteTappedCommand;
            favoriteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            // The button appears only when the user is registered for the event, which matches
            // ToggleFavorite's need for an attendee key.
            favoriteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUserRegisteredForEvent"));
            // The icon follows IsFavorite, so the optimistic flip and any revert in the handler
            // update it immediately.
            favoriteButton.SetBinding(ImageButton.SourceProperty,
                new Binding("IsFavorite", converter: (IValueConverter)FindResource("FavoriteImageConverter")));
            favoriteButton.Style = (Style)FindResource("FavoriteButtonStyle");
            itemGrid.Children.Add(favoriteButton);

            itemLayout.Children.Add(itemGrid);

            // Separator
            var separator = new BoxView
            {
                Margin = new Thickness(20, 0),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Color = (Color)FindResource("ListSeparatorColor")
            };
            // A one-pixel separator, inset 20 on each side, closes every row. The last row gets
            // one too.
            itemLayout.Children.Add(separator);

            return itemLayout;
        });
    }
}
