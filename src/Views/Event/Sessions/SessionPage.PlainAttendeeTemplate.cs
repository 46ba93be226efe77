/*
 * Builds the row template for an attendee list. Each row shows the attendee's photo on the left
 * and a stack on the right with the name, organization and title. Tapping anywhere in a row passes
 * that row's attendee to AttendeeListItem_OnTapped.
 */
using CommunityToolkit.Maui.Converters;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    private DataTemplate CreateAttendeeItemTemplate()
    {
        // The factory runs each time the template is instantiated, so every row gets its own
        // controls and its own recognizer and handler subscription.
        return new DataTemplate(() =>
        {
            var tap = new TapGestureRecognizer();
            // The parameter is the row's whole item rather than one field, so the tap handler
            // receives the tapped attendee itself.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                static (AttendeeListItemViewModel item) => item);
            tap.Tapped += AttendeeListItem_OnTapped;

            var photo = new Image();
            photo.SetBinding(Image.SourceProperty,
                static (AttendeeListItemViewModel item) => item.PhotoUri);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty,
                static (AttendeeListItemViewModel item) => item.FullNameForList);

            var organizationLabel = new Label();
            organizationLabel.SetBinding(Label.TextProperty,
                static (AttendeeListItemViewModel item) => item.Organization);
            // The converter hides the label when Organization is null or empty, so the stack
            // collapses instead of leaving a blank line. The title label below follows the same
            // rule.
            organizationLabel.SetBinding(VisualElement.IsVisibleProperty,
                static (AttendeeListItemViewModel item) => item.Organization,
                converter: new IsStringNotNullOrEmptyConverter());

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty,
                static (AttendeeListItemViewModel item) => item.Title);
            titleLabel.SetBinding(VisualElement.IsVisibleProperty,
                static (AttendeeListItemViewModel item) => item.Title,
                converter: new IsStringNotNullOrEmptyConverter());

            var details = new VerticalStackLayout
            {
                Children = { nameLabel, organizationLabel, titleLabel }
            };

            // The Auto column takes the photo's width, and the Star column gives all remaining
            // width to the text stack.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            grid.Add(photo, 0, 0);
            grid.Add(details, 1, 0);
            // The recognizer sits on the grid rather than on one child, so a tap on the photo or
            // on any label fires it.
            grid.GestureRecognizers.Add(tap);

            return grid;
        });
    }
}
