/*
 * Builds the view for one meeting row in code, as two alternative grids stacked in one outer grid,
 * with the row item's IsDeclined flag choosing which one is visible. Styles, colours, fonts and
 * the inverse-bool converter come from GetTemplateResource, which looks in the page's resources
 * before the application's. Bindings without an explicit source resolve against the row's
 * inherited binding context. The one exception, the status column, reads the ancestor
 * MeetingListViewModel. Tapping anywhere on the row calls OnItemTapped with the row item as the
 * command parameter.
 */
using EvdeTo.LocalizedResources;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Meetings;

public partial class MeetingListPage : BaseContentPage
{
    /// <summary>
    /// Looks up a key in the page's own resources first and falls back to the application-wide
    /// dictionary, so a page-level entry overrides an app-level one with the same key. It returns
    /// null when neither holds the key or when Application.Current is null, and callers cast that
    /// null straight through.
    /// </summary>
    private object GetTemplateResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        // The null check on Application.Current keeps the lookup from dereferencing a missing
        // application. The out variable from the first lookup is reused here.
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>
    /// Each call builds a fresh control tree with its own gesture recognizer and bindings. Because
    /// the bindings name only property paths, one built view can serve whichever meeting item
    /// becomes its binding context.
    /// </summary>
    private View CreateMeetingListItemView()
    {
        // Fetched once and shared by every inverse binding in this row, so all of them rely on the
        // same converter instance.
        var inverseBoolConverter = (IValueConverter)GetTemplateResource("InverseBoolConverter");

        var itemGrid = new Grid { Padding = new Thickness(20, 10, 10, 0) };

        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += OnItemTapped;
        // The "." path binds the whole binding context, so the tap handler receives the meeting
        // item itself rather than one of its properties.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        itemGrid.GestureRecognizers.Add(tapGesture);

        // Row shown for a declined meeting
        var declinedGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // The declined grid and the meeting grid sit in the same single cell of itemGrid, and one
        // is bound to IsDeclined while the other is bound to its inverse. With IsDeclined true,
        // only this compact title-plus-tag row shows; with it false, only the full layout below
        // shows.
        declinedGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDeclined"));

        var declinedTitleLabel = new Label { Style = (Style)GetTemplateResource("ListItemH1TextStyle") };
        Grid.SetColumn(declinedTitleLabel, 0);
        declinedTitleLabel.SetBinding(Label.TextProperty, new Binding("MeetingTitle"));
        declinedGrid.Children.Add(declinedTitleLabel);

        // NoWrap keeps the declined tag on one line in its Auto column, while the Star column
        // gives the title whatever width is left.
        var declinedLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            LineBreakMode = LineBreakMode.NoWrap,
            Style = (Style)GetTemplateResource("ListItemH3TextStyle"),
            Text = Strings.Declined,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetColumn(declinedLabel, 1);
        declinedGrid.Children.Add(declinedLabel);

        itemGrid.Children.Add(declinedGrid);

        // Row shown for any other meeting
        var meetingGrid = new Grid
        {
            RowSpacing = 5,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        meetingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDeclined", converter: inverseBoolConverter));

        var titleLabel = new Label { Style = (Style)GetTemplateResource("ListItemH1TextStyle") };
        Grid.SetRow(titleLabel, 0);
        Grid.SetColumn(titleLabel, 0);
        titleLabel.SetBinding(Label.TextProperty, new Binding("MeetingTitle"));
        meetingGrid.Children.Add(titleLabel);

        var statusLayout = new VerticalStackLayout { Margin = new Thickness(10, 0, 0, 0) };
        Grid.SetRow(statusLayout, 0);
        Grid.SetColumn(statusLayout, 1);
        // The source is the nearest ancestor whose binding context is a MeetingListViewModel, not
        // the row item, so one list-wide flag hides or shows this column on every row. The invited
        // label inside it shows only when IsDeclineMeetingDisabled is false and the row's own
        // IsInvited is true.
        statusLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(
            "IsDeclineMeetingDisabled",
            converter: inverseBoolConverter,
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MeetingListViewModel))));

        var invitedLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            Style = (Style)GetTemplateResource("ListItemH3TextStyle"),
            Text = Strings.InvitedMeetingStatusText,
            TextColor = (Color)GetTemplateResource("MeetingInvitedColor"),
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        invitedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInvited"));
        statusLayout.Children.Add(invitedLabel);

        meetingGrid.Children.Add(statusLayout);

        // Tail truncation keeps a long date to one line in the Auto-height row 1.
        var dateLabel = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            Style = (Style)GetTemplateResource("ListItemH2TextStyle")
        };
        Grid.SetRow(dateLabel, 1);
        Grid.SetColumn(dateLabel, 0);
        dateLabel.SetBinding(Label.TextProperty, new Binding("FormattedMeetingDate"));
        meetingGrid.Children.Add(dateLabel);

        var locationLabel = new Label { Style = (Style)GetTemplateResource("ListItemH2TextStyle") };
        Grid.SetRow(locationLabel, 2);
        Grid.SetColumn(locationLabel, 0);
        locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
        meetingGrid.Children.Add(locationLabel);

        var participantsLayout = new VerticalStackLayout { Margin = new Thickness(0, 5, 0, 0) };
        Grid.SetRow(participantsLayout, 3);
        Grid.SetColumn(participantsLayout, 0);

        var participantsGrid = new Grid
        {
            VerticalOptions = LayoutOptions.Center,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        // Spanning columns 0 and 1 puts the rounded badge behind the icon and the count but leaves
        // the column-2 text outside it. A corner radius of 15 is half the 30 height, so both ends
        // are fully round.
        var participantsBadge = new Border
        {
            Padding = new Thickness(0),
            BackgroundColor = new Color(0.8745098f, 0.94509804f, 0.99215686f, 1f),
            HeightRequest = 30,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15) }
        };
        Grid.SetColumn(participantsBadge, 0);
        Grid.SetColumnSpan(participantsBadge, 2);
        participantsGrid.Children.Add(participantsBadge);

        // The 15 left margin here and the 15 right margin on the count label inset the badge's
        // contents from its rounded ends.
        var userIconLabel = new Label
        {
            Margin = new Thickness(15, 0, 0, 0),
            FontFamily = (string)GetTemplateResource("FontAwesomeSolid"),
            FontSize = 12,
            Text = FontAwesomeGlyphs.User,
            TextColor = (Color)GetTemplateResource("MeetingCreatorColor"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(userIconLabel, 0);
        participantsGrid.Children.Add(userIconLabel);

        var participantCountLabel = new Label
        {
            Margin = new Thickness(5, 0, 15, 3),
            FontAttributes = FontAttributes.Bold,
            FontSize = 14,
            LineBreakMode = LineBreakMode.TailTruncation,
            TextColor = (Color)GetTemplateResource("MeetingCreatorColor"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(participantCountLabel, 1);
        participantCountLabel.SetBinding(Label.TextProperty, new Binding("ParticipantCount"));
        participantsGrid.Children.Add(participantCountLabel);

        // This label and invitedByLabel share column 2 and are bound to
        // IsMeetingCreatedByCurrentUser and its inverse, so only one of them shows at a time.
        var createdByMeLabel = new Label
        {
            Margin = new Thickness(10, 0, 0, 0),
            FontSize = 14,
            Text = Strings.CreatedByMe,
            TextColor = (Color)GetTemplateResource("MeetingCreatorColor"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(createdByMeLabel, 2);
        createdByMeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMeetingCreatedByCurrentUser"));
        participantsGrid.Children.Add(createdByMeLabel);

        var invitedByLabel = new Label
        {
            Margin = new Thickness(10, 0, 0, 0),
            FontSize = 14,
            TextColor = (Color)GetTemplateResource("MeetingCreatorColor"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(invitedByLabel, 2);
        invitedByLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMeetingCreatedByCurrentUser", converter: inverseBoolConverter));
        // The text comes from the item only when the meeting was created by someone else;
        // otherwise the label stays hidden whatever InvitedByMessage holds.
        invitedByLabel.SetBinding(Label.TextProperty, new Binding("InvitedByMessage"));
        participantsGrid.Children.Add(invitedByLabel);

        participantsLayout.Children.Add(participantsGrid);
        meetingGrid.Children.Add(participantsLayout);

        // The one-unit-high separator fills the bottom row. Its 10 top margin spaces it from the
        // participants row above.
        var separator = new BoxView
        {
            Margin = new Thickness(0, 10, 0, 0),
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill,
            Color = (Color)GetTemplateResource("ListSeparatorColor")
        };
        Grid.SetRow(separator, 4);
        Grid.SetColumn(separator, 0);
        // The span covers columns 0 and 1.
        Grid.SetColumnSpan(separator, 2);
        meetingGrid.Children.Add(separator);

        itemGrid.Children.Add(meetingGrid);

        // The caller receives only the outer grid, which owns both alternative layouts and the tap
        // recognizer.
        return itemGrid;
    }
}
