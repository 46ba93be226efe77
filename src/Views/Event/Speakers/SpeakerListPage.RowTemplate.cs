/*
 * Builds in code the row template for the speaker list. Each row is a vertical stack holding a
 * three-column grid (circular photo, text block, favorite button) and a thin separator. Row
 * controls bind to properties of the row's item. Styles, converters and the cache duration come
 * from FindStaticResource, which checks the page's resources before the application's and throws
 * when a key is found in neither. Tapping the photo or the text runs the item's ItemTappedCommand,
 * while the favorite button goes through a Clicked handler on the page.
 */
using System;
using System.Collections.Generic;
using EvdeTo.Helpers;
using Mopups.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using EvdeTo.Controls;
using EvdeTo.Views.Event;
using EvdeTo.Views.Event.Speakers;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;

namespace EvdeTo.Views.Event.Speakers
{
    public partial class SpeakerListPage : BaseContentPage
    {
        private DataTemplate CreateSpeakerItemTemplate()
        {
            // The factory runs for each row the list creates, so every row gets its own controls
            // and resources are resolved again each time; a missing key therefore throws when a
            // row is built, not when the template is created.
            return new DataTemplate(() =>
            {
                var itemLayout = new VerticalStackLayout();

                // The two Auto columns size to the photo and the button, and the Star column gives
                // the text block whatever width is left between them.
                var rowGrid = new Grid
                {
                    Padding = new Thickness(20, 10, 10, 10),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto)
                    }
                };

                var photo = new CachedImage
                {
                    Margin = new Thickness(0, 8, 10, 0),
                    Aspect = Aspect.AspectFit,
                    CacheDuration = (TimeSpan?)FindStaticResource("ImageCacheDurationInDays"),
                    ErrorPlaceholder = ImageSource.FromFile("user_placeholder.png"),
                    HeightRequest = 60,
                    HorizontalOptions = LayoutOptions.Start,
                    LoadingPlaceholder = ImageSource.FromFile("image_loading.png"),
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 60
                };
                Grid.SetColumn(photo, 0);
                photo.SetBinding(CachedImage.SourceProperty,
                    new Binding("PhotoUri", converter: (IValueConverter)FindStaticResource("PhotoOrDefaultConverter")));
                var photoTap = new TapGestureRecognizer();
                // The path resolves against the row's binding context, so the command comes from
                // the item itself, not from the page.
                photoTap.SetBinding(TapGestureRecognizer.CommandProperty, "ItemTappedCommand");
                photo.GestureRecognizers.Add(photoTap);
                photo.Transformations.Add(new CircleTransformation());
                rowGrid.Children.Add(photo);

                var textLayout = new VerticalStackLayout();
                Grid.SetColumn(textLayout, 1);
                var textTap = new TapGestureRecognizer();
                textTap.SetBinding(TapGestureRecognizer.CommandProperty, "ItemTappedCommand");
                textLayout.GestureRecognizers.Add(textTap);

                var nameLabel = new Label();
                nameLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("ListItemH1TextStyle"));
                nameLabel.SetBinding(Label.TextProperty, "Name");
                textLayout.Children.Add(nameLabel);

                var titleLabel = new Label();
                // Visibility is decided by IsTextVisibleConverter from the same Title value the
                // label displays; the organization label below follows the same pattern.
                titleLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Title", converter: (IValueConverter)FindStaticResource("IsTextVisibleConverter")));
                titleLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("ListItemH2TextStyle"));
                titleLabel.SetBinding(Label.TextProperty, "Title");
                textLayout.Children.Add(titleLabel);

                var organizationLabel = new Label();
                organizationLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Organization", converter: (IValueConverter)FindStaticResource("IsTextVisibleConverter")));
                organizationLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("ListItemH2TextStyle"));
                organizationLabel.SetBinding(Label.TextProperty, "Organization");
                textLayout.Children.Add(organizationLabel);

                var ratingControl = new ShowRatingControl
                {
                    Margin = new Thickness(0, 3, 0, 0)
                };
                ratingControl.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(".", converter: (IValueConverter)FindStaticResource("IsSpeakerRatingAllowedConverter")));
                ratingControl.SetBinding(ShowRatingControl.RatingProperty, "Rating");
                textLayout.Children.Add(ratingControl);

                rowGrid.Children.Add(textLayout);

                var favoriteButton = new ImageButton
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(favoriteButton, 2);
                // The button uses a page-level Clicked handler instead of a bound command;
                // CommandParameter is still bound to the item so the handler can find out which
                // speaker was tapped.
                favoriteButton.Clicked += OnFavoriteTappedCommand;
                favoriteButton.SetBinding(ImageButton.CommandParameterProperty, ".");
                favoriteButton.SetBinding(ImageButton.SourceProperty,
                    new Binding("IsFavorite", converter: (IValueConverter)FindStaticResource("FavoriteImageConverter")));
                // Margin and HorizontalOptions were set directly above, and directly set values
                // take precedence over style setters, so the style cannot override them.
                favoriteButton.SetValue(VisualElement.StyleProperty, FindStaticResource("FavoriteButtonStyle"));
                rowGrid.Children.Add(favoriteButton);

                itemLayout.Children.Add(rowGrid);

                var separator = new BoxView
                {
                    Margin = new Thickness(20, 0),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill
                };
                separator.SetValue(BoxView.ColorProperty, FindStaticResource("ListSeparatorColor"));
                itemLayout.Children.Add(separator);

                return itemLayout;
            });
        }

        /// <summary>
        /// Entries in the page's own Resources shadow application entries with the same key.
        /// Throwing KeyNotFoundException means a missing key stops template construction instead of
        /// yielding a null style or converter.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
