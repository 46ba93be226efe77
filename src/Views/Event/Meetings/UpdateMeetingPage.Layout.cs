/*
 * Builds the meeting-update page's visual tree in code: a scrollable form of bound inputs, a
 * participants list, a save button, and overlaid busy and success indicators, all bound to a new
 * UpdateMeetingViewModel. CreateFieldSection pairs each input with a caption and a bound error
 * label. GetStaticResource resolves keys from page resources before application resources.
 */
using EvdeTo.Converters;
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Meetings;

public partial class UpdateMeetingPage : BaseContentPage
{
    UpdateMeetingPage UpdateMeeting;
    ScrollView UpdateMeetingPageScrollView;
    Editor EditorTextBox;

    /// <summary>
    /// Page resources are assigned before any GetStaticResource call, so the two converters
    /// registered here are found locally. The start-time handler is attached before its binding, so
    /// it also fires when the bound value is first applied.
    /// </summary>
    void InitializeComponent()
    {
        UpdateMeeting = this;

        Resources = new ResourceDictionary
        {
            { "MeetingUserStatusStringConverter", new MeetingUserStatusStringConverter() },
            { "MeetingStatusStringColorConverter", new MeetingStatusStringColorConverter() }
        };

        Title = Strings.UpdateMeeting;
        BackgroundColor = (Color)GetStaticResource("EventPageBackgroundColor");
        HideSoftInputOnTapped = true;
        BindingContext = new UpdateMeetingViewModel();

        var stringToUpperConverter = (IValueConverter)GetStaticResource("StringToUpperConverter");
        var titleColor = (Color)GetStaticResource("TitleColor");
        var textColor = (Color)GetStaticResource("TextColor");

        // Cancel meeting row
        var cancelIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 10,
            WidthRequest = 10,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("times_red.png")
        };
        AddTapHandler(cancelIcon, OnCancelMeetingTapped);

        var cancelLabel = new Label
        {
            BackgroundColor = Colors.White,
            FontAttributes = FontAttributes.Bold,
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = (Color)GetStaticResource("MeetingDeclinedColor")
        };
        cancelLabel.SetBinding(Label.TextProperty, new Binding(".", converter: stringToUpperConverter, converterParameter: Strings.CancelMeeting));
        AddTapHandler(cancelLabel, OnCancelMeetingTapped);

        var cancelGrid = new Grid
        {
            Margin = new Thickness(20, 0),
            HorizontalOptions = LayoutOptions.Fill,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(20)),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        cancelGrid.Add(cancelIcon, 1, 0);
        cancelGrid.Add(cancelLabel, 2, 0);

        // Input fields
        var titleEntry = new Entry { FontSize = 18, HorizontalOptions = LayoutOptions.Fill, TextColor = textColor };
        titleEntry.SetBinding(Entry.TextProperty, "Title");

        var locationEntry = new Entry { FontSize = 18, HorizontalOptions = LayoutOptions.Fill, TextColor = textColor };
        locationEntry.SetBinding(Entry.TextProperty, "Location");

        EditorTextBox = new Editor
        {
            AutoSize = EditorAutoSizeOption.TextChanges,
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Fill,
            TextColor = textColor
        };
        EditorTextBox.SetBinding(Editor.TextProperty, "Description");

        var datePicker = new DatePicker { FontSize = 18, HorizontalOptions = LayoutOptions.Start, TextColor = titleColor };
        datePicker.SetBinding(DatePicker.DateProperty, "Date");
        datePicker.DateSelected += OnDateChanged;

        var startTimePicker = new TimePicker { FontSize = 18, HorizontalOptions = LayoutOptions.Start, TextColor = titleColor };
        startTimePicker.PropertyChanged += OnStartTimeChanged;
        startTimePicker.SetBinding(TimePicker.TimeProperty, "StartTime");

        var endTimePicker = new TimePicker { FontSize = 18, HorizontalOptions = LayoutOptions.Start, TextColor = titleColor };
        endTimePicker.SetBinding(TimePicker.TimeProperty, "EndTime");

        // Participants
        var participantsLabel = new Label
        {
            FontSize = 18,
            Text = Strings.Participants,
            TextColor = titleColor,
            VerticalOptions = LayoutOptions.Center
        };

        var addParticipantIcon = new Image
        {
            Margin = new Thickness(0, 0, 10, 0),
            Aspect = Aspect.AspectFit,
            HeightRequest = 45,
            WidthRequest = 45,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("ic_circle_plus.png")
        };
        AddTapHandler(addParticipantIcon, OnAddParticipantIconTapped);

        var participantsHeader = new Grid
        {
            Margin = new Thickness(0, 0, 0, 10),
            HorizontalOptions = LayoutOptions.Fill,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        participantsHeader.Add(participantsLabel, 0, 0);
        participantsHeader.Add(addParticipantIcon, 1, 0);

        var separator = new BoxView
        {
            BackgroundColor = Colors.LightGray,
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill
        };

        var attendeesLayout = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Fill };
        attendeesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "MeetingAttendees");
        BindableLayout.SetItemTemplate(attendeesLayout, CreateAttendeeItemTemplate());

        var participantsSection = new Grid
        {
            Padding = new Thickness(20),
            BackgroundColor = (Color)GetStaticResource("BodyBackgroundColor"),
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        participantsSection.Add(participantsHeader, 0, 0);
        participantsSection.Add(separator, 0, 1);
        participantsSection.Add(attendeesLayout, 0, 2);

        // Form
        var formGrid = new Grid
        {
            Margin = new Thickness(0, 20, 0, 0),
            RowSpacing = 30,
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        formGrid.Add(cancelGrid, 0, 0);
        formGrid.Add(CreateFieldSection(Strings.Title, "TitleValidationError", titleEntry), 0, 1);
        formGrid.Add(CreateFieldSection(Strings.Location, "LocationValidationError", locationEntry), 0, 2);
        formGrid.Add(CreateFieldSection(Strings.Description, "DescriptionValidationError", EditorTextBox), 0, 3);
        formGrid.Add(CreateFieldSection(Strings.Date, "DateValidationError", datePicker), 0, 4);
        formGrid.Add(CreateFieldSection(Strings.StartTime, "StartTimeValidationError", startTimePicker), 0, 5);
        formGrid.Add(CreateFieldSection(Strings.EndTime, "EndTimeValidationError", endTimePicker), 0, 6);
        formGrid.Add(participantsSection, 0, 7);

        UpdateMeetingPageScrollView = new ScrollView { Content = formGrid };
        UpdateMeetingPageScrollView.SetBinding(VisualElement.IsVisibleProperty, "IsLoaded");

        // Save button
        var saveButton = new Button { Style = (Style)GetStaticResource("FullWidthButton") };
        saveButton.Clicked += OnSaveButtonClicked;
        saveButton.SetBinding(VisualElement.IsVisibleProperty, "IsLoaded");
        saveButton.SetBinding(Button.TextProperty, new Binding(".", converter: stringToUpperConverter, converterParameter: Strings.SaveMeeting));

        var contentGrid = new Grid
        {
            Margin = new Thickness(0),
            RowSpacing = 0,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        contentGrid.Add(UpdateMeetingPageScrollView, 0, 0);
        contentGrid.Add(saveButton, 0, 1);

        // Indicators
        var busyIndicator = new BusyIndicator();
        busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, "IsBusy");
        busyIndicator.SetValue(BusyIndicator.ColorProperty, textColor);

        var successIndicator = new ActionSuccessfulIndicator();
        successIndicator.SetBinding(VisualElement.IsVisibleProperty, "ShowActionSuccessfulMessage");

        Content = new Grid
        {
            VerticalOptions = LayoutOptions.Fill,
            Children = { contentGrid, busyIndicator, successIndicator }
        };
    }

    Grid CreateFieldSection(string caption, string errorPath, View input)
    {
        var captionLabel = new Label
        {
            Margin = new Thickness(0),
            FontSize = 18,
            Text = caption,
            TextColor = (Color)GetStaticResource("TitleColor")
        };

        var errorLabel = new Label
        {
            Margin = new Thickness(0),
            FontSize = 16,
            TextColor = Colors.Red
        };
        // Visibility and text share one path, so the error label appears only when the converter
        // judges that error text visible.
        errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(errorPath, converter: (IValueConverter)GetStaticResource("IsTextVisibleConverter")));
        errorLabel.SetBinding(Label.TextProperty, errorPath);

        var header = new HorizontalStackLayout
        {
            Spacing = 5,
            Children = { captionLabel, errorLabel }
        };

        var section = new Grid
        {
            Margin = new Thickness(20, 0),
            HorizontalOptions = LayoutOptions.Fill,
            RowSpacing = 5,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };
        section.Add(header, 0, 0);
        section.Add(input, 0, 1);
        return section;
    }

    static void AddTapHandler(View view, EventHandler<TappedEventArgs> handler)
    {
        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += handler;
        view.GestureRecognizers.Add(tapGesture);
    }

    object GetStaticResource(string key)
    {
        // Page-level entries take precedence over application-level entries with the same key.
        if (Resources.TryGetValue(key, out var value))
            return value;

        Application.Current.Resources.TryGetValue(key, out value);
        // Returns null when neither dictionary has the key.
        return value;
    }
}
