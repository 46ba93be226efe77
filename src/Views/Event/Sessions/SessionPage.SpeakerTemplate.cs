/*
 * Builds the row template for each speaker on the session page. Each row places a 48-pixel photo
 * beside a stack of name, title and organization. All of these are bound by property name to an
 * EventSpeakerSummaryModel in the item's binding context, and the title and organization are
 * hidden when their text is null or empty.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    private static DataTemplate CreateSpeakerTemplate()
    {
        // The factory builds new controls each time the template's content is created, so no view
        // is shared between rows.
        return new DataTemplate(() =>
        {
            // AspectFill crops the photo to fill the 48 by 48 square rather than leaving empty
            // bands.
            var photo = new Image
            {
                WidthRequest = 48,
                HeightRequest = 48,
                Aspect = Aspect.AspectFill
            };
            photo.SetBinding(Image.SourceProperty, nameof(EventSpeakerSummaryModel.PhotoUri));

            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, nameof(EventSpeakerSummaryModel.Name));

            var title = new Label();
            title.SetBinding(Label.TextProperty, nameof(EventSpeakerSummaryModel.Title));
            // A second binding on the same Title path controls visibility, so an empty title takes
            // no vertical space in the stack.
            title.SetBinding(VisualElement.IsVisibleProperty, nameof(EventSpeakerSummaryModel.Title),
                converter: new IsStringNotNullOrEmptyConverter());

            var organization = new Label();
            organization.SetBinding(Label.TextProperty, nameof(EventSpeakerSummaryModel.Organization));
            organization.SetBinding(VisualElement.IsVisibleProperty, nameof(EventSpeakerSummaryModel.Organization),
                converter: new IsStringNotNullOrEmptyConverter());

            var details = new VerticalStackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { name, title, organization }
            };

            // The Auto column takes the photo's 48-pixel width, and the Star column gives the text
            // all remaining width.
            var grid = new Grid
            {
                ColumnSpacing = 12,
                Padding = new Thickness(8),
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            grid.Add(photo, 0, 0);
            grid.Add(details, 1, 0);

            return grid;
        });
    }
}
