/*
 * Builds the add-meeting form in code: six labelled inputs bound to view-model properties, a
 * participants list and a submit button, with busy and success overlays layered on top.
 * CreateField wraps each input with a title and a bound validation-error label, and GetResource
 * resolves colors and converters.
 */
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Meetings;

public partial class AddMeetingPage : BaseContentPage
{
    private ScrollView AddMeetingPageScrollView;

    public AddMeetingPage(AddMeetingViewModel addMeetingViewModel)
    {
        InitializeComponent();
        // The injected view model replaces the placeholder assigned in InitializeComponent, so the
        // bindings created there resolve against it.
        BindingContext = addMeetingViewModel;
    }

    private void InitializeComponent()
    {
        Title = Strings.AddMeeting;
        BackgroundColor = (Color)GetResource("EventPageBackgroundColor");
        HideSoftInputOnTapped = true;
        BindingContext = new AddMeetingViewModel();

        var titleEntry = new Entry
        {
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Fill,
            TextColor = (Color)GetResource("TextColor")
        };
        titleEntry.SetBinding(Entry.TextProperty, "Title");

        var locationEntry = new Entry
        {
            Margin = new Thickness(0),
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Fill,
            TextColor = (Color)GetResource("TextColor")
        };
        locationEntry.SetBinding(Entry.TextProperty, "Location");

        var descriptionEditor = new Editor
        {
            Margin = new Thickness(0),
            AutoSize = EditorAutoSizeOption.TextChanges,
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Fill,
            TextColor = (Color)GetResource("TextColor")
        };
        descriptionEditor.SetBinding(Editor.TextProperty, "Description");

        var datePicker = new DatePicker
        {
            Margin = new Thickness(0),
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = (Color)GetResource("TitleColor")
        };
        datePicker.SetBinding(DatePicker.DateProperty, "Date");
        datePicker.DateSelected += OnDateChanged;

        var startTimePicker = new TimePicker
        {
            Margin = new Thickness(0),
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = (Color)GetResource("TitleColor")
        };
        startTimePicker.PropertyChanged += OnStartTimeChanged;
        startTimePicker.SetBinding(TimePicker.TimeProperty, "StartTime");

        var endTimePicker = new TimePicker
        {
            Margin = new Thickness(0),
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = (Color)GetResource("TitleColor")
        };
        endTimePicker.SetBinding(TimePicker.TimeProperty, "EndTime");

        var participantsLabel = new Label
        {
            FontSize = 18,
            Text = Strings.Participants,
            TextColor = (Color)GetResource("TitleColor"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(participantsLabel, 0);

        var addParticipantTap = new TapGestureRecognizer();
        addParticipantTap.Tapped += OnAddParticipantIconTapped;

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
        addParticipantIcon.GestureRecognizers.Add(addParticipantTap);
        Grid.SetColumn(addParticipantIcon, 1);

        var participantsHeader = new Grid
        {
            Margin = new Thickness(0, 0, 0, 10),
            HorizontalOptions = LayoutOptions.Fill,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            Children = { participantsLabel, addParticipantIcon }
        };
        Grid.SetRow(participantsHeader, 0);

        var separator = new BoxView
        {
            BackgroundColor = Colors.LightGray,
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(separator, 1);

        var attendeesLayout = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Fill
        };
        attendeesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "MeetingAttendees");
        BindableLayout.SetItemTemplate(attendeesLayout, CreateAttendeeItemTemplate());
        Grid.SetRow(attendeesLayout, 2);

        var participantsGrid = new Grid
        {
            Padding = new Thickness(20),
            BackgroundColor = (Color)GetResource("BodyBackgroundColor"),
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Children = { participantsHeader, separator, attendeesLayout }
        };
        Grid.SetRow(participantsGrid, 6);

        var formGrid = new Grid
        {
            Margin = new Thickness(0, 20, 0, 0),
            RowSpacing = 30,
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Children =
            {
                CreateField(0, Strings.Title, "TitleValidationError", titleEntry),
                CreateField(1, Strings.Location, "LocationValidationError", locationEntry),
                CreateField(2, Strings.Description, "DescriptionValidationError", descriptionEditor),
                CreateField(3, Strings.Date, "DateValidationError", datePicker),
                CreateField(4, Strings.StartTime, "StartTimeValidationError", startTimePicker),
                CreateField(5, Strings.EndTime, "EndTimeValidationError", endTimePicker),
                participantsGrid
            }
        };

        AddMeetingPageScrollView = new ScrollView
        {
            StyleId = "AddMeetingPageScrollView",
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Content = formGrid
        };
        Grid.SetRow(AddMeetingPageScrollView, 0);

        var submitButton = new Button
        {
            BackgroundColor = (Color)GetResource("ButtonColor"),
            CornerRadius = 0,
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            HeightRequest = 80,
            MinimumHeightRequest = 80,
            HorizontalOptions = LayoutOptions.Fill,
            TextColor = Colors.White
        };
        submitButton.SetBinding(Button.CommandProperty, "SubmitCommand");
        submitButton.SetBinding(Button.TextProperty, new Binding(".",
            converter: (IValueConverter)GetResource("StringToUpperConverter"),
            converterParameter: Strings.AddMeeting));
        Grid.SetRow(submitButton, 1);

        var contentGrid = new Grid
        {
            Margin = new Thickness(0),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            Children = { AddMeetingPageScrollView, submitButton }
        };

        var busyIndicator = new BusyIndicator();
        busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, "IsBusy");
        busyIndicator.SetValue(BusyIndicator.ColorProperty, GetResource("TextColor"));

        var actionSuccessfulIndicator = new ActionSuccessfulIndicator();
        actionSuccessfulIndicator.SetBinding(VisualElement.IsVisibleProperty, "ShowActionSuccessfulMessage");

        Content = new Grid
        {
            VerticalOptions = LayoutOptions.Fill,
            Children = { contentGrid, busyIndicator, actionSuccessfulIndicator }
        };
    }

    private Grid CreateField(int row, string title, string validationErrorPath, View input)
    {
        var titleLabel = new Label
        {
            Margin = new Thickness(0),
            FontSize = 18,
            Text = title,
            TextColor = (Color)GetResource("TitleColor")
        };

        var errorLabel = new Label
        {
            Margin = new Thickness(0),
            FontSize = 16,
            TextColor = Colors.Red
        };
        // Visibility and text bind to the same error property, so the label follows the view
        // model's validation state.
        errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(validationErrorPath,
            converter: (IValueConverter)GetResource("IsTextVisibleConverter")));
        errorLabel.SetBinding(Label.TextProperty, validationErrorPath);

        var header = new HorizontalStackLayout
        {
            Spacing = 5,
            Children = { titleLabel, errorLabel }
        };
        Grid.SetRow(header, 0);
        Grid.SetRow(input, 1);

        var grid = new Grid
        {
            Margin = new Thickness(20, 0),
            RowSpacing = 5,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            Children = { header, input }
        };
        // The caller's form grid uses this row; rows 0 to 5 match its auto-sized rows.
        Grid.SetRow(grid, row);
        return grid;
    }

    private object GetResource(string key)
    {
        // Page-level resources take precedence over application-wide ones.
        return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
    }
}
