/*
 * Builds the session detail page in code against a new SessionViewModel, binding each control by
 * property name. Small factories make the labels, notices, buttons and titled sections. List
 * sections reuse CreateSection and pass their items path through EmptyListVisibilityConverter for
 * visibility. Sizes, colours, styles and converters come from LookupListItemResource and are cast
 * to the type each property expects.
 */
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    private sealed partial class DocumentRowTemplate
    {
        /// <summary>
        /// Gives the document row template a reference back to this page.
        /// </summary>
        internal SessionPage root = null!;
    }

    /// <summary>
    /// Builds the page in code from the pieces' row templates; the content stays hidden until the
    /// session is loaded.
    /// </summary>
    private void InitializeComponent()
    {
        BindingContext = new SessionViewModel();

        var content = new VerticalStackLayout { Margin = new Thickness(20), Spacing = 5, MaximumWidthRequest = 800 };
        content.SetBinding(IsVisibleProperty, new Binding("IsLoaded"));
        content.Children.Add(CreateTextLabel("Title", "PageHeaderTextSize", "TextColor"));
        content.Children.Add(CreateTextLabel("SessionDateTimeSummaryString", "ListItemTitleFontSize", "ListItemAccentColor"));
        content.Children.Add(CreateTextLabel("Location", "ListItemTitleFontSize", "ListItemAccentColor"));
        content.Children.Add(CreateNotice("ShowAttendeeNotAllowed", Strings.NotAllowed));
        content.Children.Add(CreateNotice("ShowRegistrationRequired", Strings.RegistrationRequired));

        var favoriteButton = new ImageButton { HorizontalOptions = LayoutOptions.Start, Style = (Style)LookupListItemResource("FavoriteButtonStyle") };
        favoriteButton.SetBinding(ImageButton.CommandProperty, new Binding("ToggleFavoriteCommand"));
        favoriteButton.SetBinding(ImageButton.SourceProperty,
            new Binding("IsFavorite", converter: (IValueConverter)LookupListItemResource("FavoriteImageConverter")));
        content.Children.Add(favoriteButton);

        var rating = new RatingControl { HeightRequest = 30, HorizontalOptions = LayoutOptions.Start };
        rating.SetValue(RatingControl.IsReadOnlyProperty, false);
        rating.SetBinding(RatingControl.ValueProperty, new Binding("Rating", BindingMode.TwoWay));
        content.Children.Add(CreateSection(Strings.RateThisSession, "IsSessionRatingAllowed", null, rating));

        var actions = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, Margin = new Thickness(0, 10) };
        actions.Children.Add(CreateButton(Strings.CheckIn, "ShowCheckInButton", null, CheckInOutButton_OnClick));
        actions.Children.Add(CreateButton(Strings.CheckOut, "ShowCheckOutButton", null, CheckInOutButton_OnClick));
        actions.Children.Add(CreateButton(Strings.Polls, "ShowPollsButton", "PollsCommand"));
        actions.Children.Add(CreateButton(Strings.QAndA, "ShowQAndAButton", "QAndACommand"));
        actions.Children.Add(CreateButton(Strings.Feedback, "ShowFeedbackButton", "FeedbackCommand"));
        var notesButton = CreateButton("", "ShowNotesButton", "NotesCommand");
        notesButton.SetBinding(Button.TextProperty, new Binding("SessionNotesCaption"));
        actions.Children.Add(notesButton);
        content.Children.Add(actions);

        var joinButton = CreateButton("", "ShowVirtualSessionJoinButton", "JoinVirtualSessionCommand");
        joinButton.SetBinding(Button.TextProperty, new Binding("VirtualSessionJoinCaption"));
        joinButton.SetBinding(IsEnabledProperty, new Binding("EnableJoinVirtualSessionButton"));
        content.Children.Add(joinButton);
        content.Children.Add(CreateTextLabel("VirtualSessionJoinInstructions", "ListItemAccentFontSize", "ListItemAccentColor"));

        var description = CreateTextLabel("Description", "ListItemTitleFontSize", "ListItemTitleColor");
        description.TextType = TextType.Html;
        var tags = new FlexLayout { Style = (Style)LookupListItemResource("TagFlexLayout") };
        tags.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Tags"));
        BindableLayout.SetItemTemplate(tags, CreateTagTemplate());
        content.Children.Add(CreateSection(Strings.About, "ShowAboutSection", null, description, tags));

        content.Children.Add(CreateListSection(Strings.Speakers, "Speakers", CreateTappableTemplate(CreateSpeakerTemplate(), SpeakerListItem_OnTapped)));
        content.Children.Add(CreateListSection(Strings.Sponsors, "Sponsors", CreateSponsorListItemTemplate()));

        var profileStatus = new Label { Style = (Style)LookupListItemResource("AccentTextLinkStyle") };
        profileStatus.SetBinding(Label.TextProperty, new Binding("ProfileStatusString", stringFormat: Strings.MyStatus + ": {0}"));
        var profileStatusTap = new TapGestureRecognizer();
        profileStatusTap.Tapped += ProfileStatusLinkTapped;
        profileStatus.GestureRecognizers.Add(profileStatusTap);
        content.Children.Add(CreateListSection(Strings.Attendees, "Attendees", CreateAttendeeListItemTemplate(), profileStatus));
        content.Children.Add(CreateListSection(Strings.Documents, "Documents", new DataTemplate(new DocumentRowTemplate { root = this }.LoadDataTemplate)));

        var busyIndicator = new BusyIndicator();
        busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsBusy"));
        Content = new ScrollView { Content = new Grid { content, busyIndicator } };
    }

    private Label CreateTextLabel(string path, string fontSizeKey, string colorKey)
    {
        // Each resource is cast directly, so the font size key must hold a double and the colour
        // key a Color.
        var label = new Label { FontSize = (double)LookupListItemResource(fontSizeKey), TextColor = (Color)LookupListItemResource(colorKey) };
        // Visibility and text bind to the same path, and IsTextVisibleConverter decides from that
        // value whether the label shows.
        label.SetBinding(IsVisibleProperty, new Binding(path, converter: (IValueConverter)LookupListItemResource("IsTextVisibleConverter")));
        label.SetBinding(Label.TextProperty, new Binding(path));
        return label;
    }

    /// <summary>
    /// A "[ text ]" notice; tapping it lists the registration options the session requires.
    /// </summary>
    private Label CreateNotice(string visiblePath, string text)
    {
        var notice = new Label { Text = $"[ {text} ]", Style = (Style)LookupListItemResource("ListItemH3TextStyle") };
        notice.SetBinding(IsVisibleProperty, new Binding(visiblePath));
        var tap = new TapGestureRecognizer();
        tap.Tapped += OpenRequiredOptionsForSessionPopup;
        notice.GestureRecognizers.Add(tap);
        return notice;
    }

    private Button CreateButton(string text, string visiblePath, string? commandPath, EventHandler? clicked = null)
    {
        var button = new Button { Text = text, Margin = new Thickness(0, 0, 10, 10), Style = (Style)LookupListItemResource("ButtonStyle") };
        button.SetBinding(IsVisibleProperty, new Binding(visiblePath));
        // A button may have a command, a Clicked handler, both or neither. The check-in and
        // check-out buttons use only the handler.
        if (commandPath != null)
        {
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        }

        if (clicked != null)
        {
            button.Clicked += clicked;
        }

        return button;
    }

    /// <summary>
    /// A titled section, shown while the bound flag (or list, through the converter) says so.
    /// </summary>
    private VerticalStackLayout CreateSection(string title, string visiblePath, string? converterKey, params View[] views)
    {
        var section = new VerticalStackLayout { Margin = new Thickness(0, 20, 0, 0), Spacing = 10 };
        section.SetBinding(IsVisibleProperty, new Binding(visiblePath,
            converter: converterKey == null ? null : (IValueConverter)LookupListItemResource(converterKey)));
        // The title is upper-cased with the culture of the Strings resources.
        var header = new Label
        {
            FontSize = (double)LookupListItemResource("ListTitleFontSize"),
            Text = title.ToUpper(Strings.Culture),
            TextColor = (Color)LookupListItemResource("ListTitleColor")
        };
        section.Children.Add(header);
        section.Children.Add(new Border { Style = (Style)LookupListItemResource("BorderLineStyle") });
        foreach (var view in views)
        {
            section.Children.Add(view);
        }

        return section;
    }

    private VerticalStackLayout CreateListSection(string title, string itemsPath, DataTemplate itemTemplate, params View[] views)
    {
        var list = new VerticalStackLayout { Spacing = 10 };
        list.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(itemsPath));
        BindableLayout.SetItemTemplate(list, itemTemplate);
        // The list is appended after any extra views, so the attendee status link sits above the
        // attendees. The section's visibility is driven by the items path itself.
        return CreateSection(title, itemsPath, "EmptyListVisibilityConverter", [.. views, list]);
    }

    /// <summary>
    /// Wraps a row template so a tap on the row hands its item to the page's handler.
    /// </summary>
    private static DataTemplate CreateTappableTemplate(DataTemplate template, EventHandler<TappedEventArgs> tapped) => new(() =>
    {
        // CreateContent runs the wrapped template for each row, so every row gets its own gesture
        // recognizer. The "." path hands the row's own item to the handler as the command
        // parameter.
        var row = (View)template.CreateContent();
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        tap.Tapped += tapped;
        row.GestureRecognizers.Add(tap);
        return row;
    });
}
