/*
 * Builds the row template for the speaker list. Each row is a three-column grid: the speaker
 * photo, a stack of text details, and a favorite star. Tapping the photo or the details runs the
 * row item's ItemTappedCommand.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Converters;
using EvdeTo.Helpers;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Speakers;

[ExcludeFromCodeCoverage]
public partial class SpeakerListPage : BaseContentPage
{
    private static DataTemplate CreateSpeakerItemTemplate()
    {
        // The lambda runs for each row it creates, so every row gets its own controls and
        // recognizers, bound to that row's EventSpeakerSummaryViewModel.
        return new DataTemplate(() =>
        {
            var photo = new Image { WidthRequest = 56, HeightRequest = 56, Aspect = Aspect.AspectFill };
            photo.SetBinding(Image.SourceProperty, nameof(EventSpeakerSummaryViewModel.PhotoUri));
            // The photo and the details each get their own tap recognizer with the same command;
            // the star column has none, so taps on the star do nothing.
            var photoTap = new TapGestureRecognizer();
            photoTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(EventSpeakerSummaryViewModel.ItemTappedCommand));
            photo.GestureRecognizers.Add(photoTap);

            var details = new VerticalStackLayout { Spacing = 2 };
            var detailsTap = new TapGestureRecognizer();
            detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(EventSpeakerSummaryViewModel.ItemTappedCommand));
            details.GestureRecognizers.Add(detailsTap);

            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, nameof(EventSpeakerSummaryViewModel.Name));

            var title = new Label();
            title.SetBinding(Label.TextProperty, nameof(EventSpeakerSummaryViewModel.Title));
            // The converter hides the label when Title is null or empty, so the stack shows no
            // blank line for it.
            title.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(EventSpeakerSummaryViewModel.Title), converter: new IsStringNotNullOrEmptyConverter()));

            var organization = new Label();
            organization.SetBinding(Label.TextProperty, nameof(EventSpeakerSummaryViewModel.Organization));
            organization.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(nameof(EventSpeakerSummaryViewModel.Organization), converter: new IsStringNotNullOrEmptyConverter()));

            var rating = new Label();
            // Binding the context to "." keeps it equal to the inherited row item.
            rating.SetBinding(BindableObject.BindingContextProperty, ".");
            rating.SetBinding(Label.TextProperty,
                new Binding(nameof(EventSpeakerSummaryViewModel.Rating), stringFormat: "{0:0.0}"));

            details.Children.Add(name);
            details.Children.Add(title);
            details.Children.Add(organization);
            details.Children.Add(rating);

            // The star text is fixed; only its visibility follows the bool IsFavorite.
            var favorite = new Label { Text = "\u2605", VerticalOptions = LayoutOptions.Center };
            favorite.SetBinding(BindableObject.BindingContextProperty, ".");
            favorite.SetBinding(VisualElement.IsVisibleProperty, nameof(EventSpeakerSummaryViewModel.IsFavorite));

            // The Auto columns fit the 56-unit photo and the star, and the Star column gives the
            // details all the remaining width.
            var grid = new Grid
            {
                Padding = new Thickness(12, 8),
                ColumnSpacing = 12,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };
            grid.Add(photo, 0);
            grid.Add(details, 1);
            grid.Add(favorite, 2);
            return grid;
        });
    }
}
