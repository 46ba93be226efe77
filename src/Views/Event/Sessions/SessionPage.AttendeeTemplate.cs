/*
 * Builds the row template for the session's attendee list. Each row is a tappable horizontal
 * layout with a circular cached photo beside a column of name, organization and title labels.
 * Sizes, colors, cache duration and the visibility converter come from LookupListItemResource,
 * which checks the page's resources before the application's.
 */
using System;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.ViewModel.Event.Sponsors;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models;

using EvdeTo.Views.Event.Sponsors;
using Microsoft.Extensions.DependencyInjection;
using EvdeTo.Views.Event.Speakers;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    private DataTemplate CreateAttendeeListItemTemplate()
    {
        // The factory runs once per row the list creates, so every row gets its own views and its
        // own gesture recognizer.
        return new DataTemplate(() =>
        {
            var itemLayout = new HorizontalStackLayout
            {
                BindingContext = new AttendeeListItemViewModel()
            };

            var tapGesture = new TapGestureRecognizer();
            // The "." path binds the whole binding context of the row, so the tap handler receives
            // the row's item as its parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            tapGesture.Tapped += AttendeeListItem_OnTapped;
            itemLayout.GestureRecognizers.Add(tapGesture);

            var photo = new CachedImage
            {
                Margin = new Thickness(0, 0, 10, 0),
                Aspect = Aspect.AspectFit,
                CacheDuration = (TimeSpan?)LookupListItemResource("ImageCacheDurationInDays"),
                HeightRequest = (double)LookupListItemResource("ListItemImageSize"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = (double)LookupListItemResource("ListItemImageSize")
            };
            photo.SetBinding(CachedImage.SourceProperty, new Binding("PhotoUri"));
            // The circle crop is applied to the loaded image, so the square size request renders
            // as a round photo.
            photo.Transformations.Add(new CircleTransformation());
            itemLayout.Children.Add(photo);

            var textLayout = new VerticalStackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            var nameLabel = new Label
            {
                FontSize = (double)LookupListItemResource("ListItemTitleFontSize"),
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)LookupListItemResource("ListItemTitleColor")
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("FullNameForList"));
            textLayout.Children.Add(nameLabel);

            var organizationLabel = new Label
            {
                FontSize = (double)LookupListItemResource("ListItemAccentFontSize"),
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)LookupListItemResource("ListItemAccentColor")
            };
            // Visibility comes from the same Organization value passed through the resource
            // converter; if that key is missing the cast yields null and the binding has no
            // converter.
            organizationLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Organization", converter: (IValueConverter)LookupListItemResource("IsTextVisibleConverter")));
            organizationLabel.SetBinding(Label.TextProperty, new Binding("Organization"));
            textLayout.Children.Add(organizationLabel);

            var titleLabel = new Label
            {
                FontSize = (double)LookupListItemResource("ListItemAccentFontSize"),
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)LookupListItemResource("ListItemAccentColor")
            };
            titleLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Title", converter: (IValueConverter)LookupListItemResource("IsTextVisibleConverter")));
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            textLayout.Children.Add(titleLabel);

            itemLayout.Children.Add(textLayout);
            return itemLayout;
        });
    }

    /// <summary>
    /// Page-level resources shadow application-level ones with the same key. A null
    /// Application.Current is skipped, and a key found in neither dictionary returns null.
    /// </summary>
    private object LookupListItemResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
