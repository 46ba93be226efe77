/*
 * Builds the meeting-creation form in code and checks each input when it loses focus.
 * InitializeComponent creates the inputs and binds them by property name to AddMeetingViewModel
 * members. Each input's Unfocused handler reads the bound value back from that view model and
 * writes the matching ValidationError property, which the red label placed under that input
 * displays. Every handler returns early unless BindingContext is an AddMeetingViewModel, so
 * validation depends on that context being set before focus changes.
 */
#pragma warning disable CA1416
using Mopups.Pages;
using Mopups.Services;
using EvdeTo.Constants;
using EvdeTo.Dependencies;
using EvdeTo.Models.Event.Meetings;
using EvdeTo.ViewModel.Event;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.ViewModel.Localization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core.Extensions;

// ReSharper disable StringLiteralTypo

namespace EvdeTo.Views.Event.Meetings;

public partial class AddMeetingPage
{
    #region Properties

    #endregion

    #region Layout

    /// <summary>
    /// Bindings here give only a path, so they resolve against the page's BindingContext; this
    /// method never assigns one.
    /// </summary>
    private void InitializeComponent()
    {
        var titleEntry = new Entry { Placeholder = LocalizationResourceManager.Instance.GetValue("Title") };
        titleEntry.SetBinding(Entry.TextProperty, nameof(AddMeetingViewModel.Title));
        titleEntry.Unfocused += ValidateTitleUnfocused;

        var locationEntry = new Entry { Placeholder = LocalizationResourceManager.Instance.GetValue("Location") };
        locationEntry.SetBinding(Entry.TextProperty, nameof(AddMeetingViewModel.Location));
        locationEntry.Unfocused += ValidateLocationUnfocused;

        var descriptionEditor = new Editor
        {
            Placeholder = LocalizationResourceManager.Instance.GetValue("Description"),
            AutoSize = EditorAutoSizeOption.TextChanges
        };
        descriptionEditor.SetBinding(Editor.TextProperty, nameof(AddMeetingViewModel.Description));
        descriptionEditor.Unfocused += ValidateDescriptionUnfocused;

        var datePicker = new DatePicker();
        datePicker.SetBinding(DatePicker.DateProperty, nameof(AddMeetingViewModel.Date));
        datePicker.Unfocused += ValidateDateUnfocused;

        var startTimePicker = new TimePicker();
        startTimePicker.SetBinding(TimePicker.TimeProperty, nameof(AddMeetingViewModel.StartTime));
        startTimePicker.Unfocused += ValidateStartTimeUnfocused;

        var endTimePicker = new TimePicker();
        endTimePicker.SetBinding(TimePicker.TimeProperty, nameof(AddMeetingViewModel.EndTime));
        endTimePicker.Unfocused += ValidateEndTimeUnfocused;

        var attendeesView = new CollectionView();
        attendeesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(AddMeetingViewModel.MeetingAttendees));

        var submitButton = new Button { Text = LocalizationResourceManager.Instance.GetValue("Submit") };
        submitButton.SetBinding(Button.CommandProperty, nameof(AddMeetingViewModel.SubmitCommand));

        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(AddMeetingViewModel.IsBusy));

        var successLabel = new Label
        {
            Text = LocalizationResourceManager.Instance.GetValue("ActionSuccessful"),
            HorizontalOptions = LayoutOptions.Center
        };
        successLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(AddMeetingViewModel.ShowActionSuccessfulMessage));

        var statusLayout = new VerticalStackLayout { Children = { busyIndicator, successLabel } };
        statusLayout.SetBinding(BindableObject.BindingContextProperty, ".");

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(16),
                Spacing = 8,
                Children =
                {
                    titleEntry,
                    CreateValidationLabel(nameof(AddMeetingViewModel.TitleValidationError)),
                    locationEntry,
                    CreateValidationLabel(nameof(AddMeetingViewModel.LocationValidationError)),
                    descriptionEditor,
                    CreateValidationLabel(nameof(AddMeetingViewModel.DescriptionValidationError)),
                    datePicker,
                    CreateValidationLabel(nameof(AddMeetingViewModel.DateValidationError)),
                    startTimePicker,
                    CreateValidationLabel(nameof(AddMeetingViewModel.StartTimeValidationError)),
                    endTimePicker,
                    CreateValidationLabel(nameof(AddMeetingViewModel.EndTimeValidationError)),
                    attendeesView,
                    submitButton,
                    statusLayout
                }
            }
        };
    }

    private static Label CreateValidationLabel(string path)
    {
        var label = new Label { TextColor = Colors.Red, FontSize = 12 };
        label.SetBinding(Label.TextProperty, path);
        // Visibility is bound to the same error path through the converter, so the label is hidden
        // whenever the error is null or empty.
        label.SetBinding(VisualElement.IsVisibleProperty, path, converter: new IsStringNotNullOrEmptyConverter());
        return label;
    }

    #endregion

    #region Methods

    #region Title

    private void ValidateTitleUnfocused(object sender, FocusEventArgs args)
    {
        // With any other context there is nothing to validate, and no error is touched.
        if (BindingContext is not AddMeetingViewModel m)
            return;

        var title = m.Title;
        // A blank or whitespace-only title clears the error, so leaving the field empty shows no
        // message.
        if (string.IsNullOrWhiteSpace(title))
        {
            m.TitleValidationError = null;
            return;
        }

        // Length counts every character, including surrounding spaces. Too short gives the
        // localized minimum message, too long gives "MaxChar: " plus the limit, and anything in
        // range clears the error.
        if (title.Length < ValidationConstants.EventTitleMinChar)
            m.TitleValidationError = ViewModel.Localization.LocalizationResourceManager.Instance
                .GetValue("ThisFieldCannotBeLessThan4Characters");
        else if (title.Length > ValidationConstants.EventTitleMaxChar)
            m.TitleValidationError =
                $"{ViewModel.Localization.LocalizationResourceManager.Instance.GetValue("MaxChar")}: {ValidationConstants.EventTitleMaxChar}";
        else
            m.TitleValidationError = null;
    }

    #endregion

    #region Description

    private void ValidateDescriptionUnfocused(object sender, FocusEventArgs args)
    {
        if (BindingContext is not AddMeetingViewModel m)
            return;

        var description = m.Description;
        if (string.IsNullOrWhiteSpace(description))
        {
            m.DescriptionValidationError = null;
            return;
        }

        // Only an upper bound is checked for the description, and the message reports the limit.
        int len = description.Length;

        var charCount = len;
        if (charCount > ValidationConstants.EventDescriptionMaxChar)
            m.DescriptionValidationError =
                $"{ViewModel.Localization.LocalizationResourceManager.Instance.GetValue("MaxChar")}: {ValidationConstants.EventDescriptionMaxChar}";
        else
            m.DescriptionValidationError = null;
    }

    #endregion

    #region Location

    private void ValidateLocationUnfocused(object sender, FocusEventArgs args)
    {
        if (BindingContext is not AddMeetingViewModel m)
            return;

        var location = m.Location;
        if (string.IsNullOrWhiteSpace(location))
        {
            m.LocationValidationError = null;
            return;
        }

        int len = location.Length;

        var charCount = len;
        // As with the description, the location has no minimum length.
        if (charCount > ValidationConstants.EventLocationMaxChar)
            m.LocationValidationError =
                $"{ViewModel.Localization.LocalizationResourceManager.Instance.GetValue("MaxChar")}: {ValidationConstants.EventLocationMaxChar}";
        else
            m.LocationValidationError = null;
    }

    #endregion

    private void ValidateDateUnfocused(object sender, EventArgs args)
    {
        if (BindingContext is not AddMeetingViewModel m)
            return;

        var date = m.Date;
        // A default date the user never set counts as untouched and shows no error.
        if (date == default && !m.DateWasSet)
        {
            m.DateValidationError = null;
            return;
        }

        // Only calendar days are compared against local today, so today passes at any hour while
        // yesterday fails.
        m.DateValidationError = date.Date < DateTime.Now.Date
            ? LocalizationResourceManager.Instance.GetValue("CannotBeInThePast")
            : null;
    }

    private void ValidateStartTimeUnfocused(object sender, EventArgs args)
    {
        if (BindingContext is not AddMeetingViewModel m)
            return;

        var time = m.StartTime;
        // A 00:00 value is ambiguous, so the WasSet flag separates an untouched picker from a
        // chosen midnight.
        if (time == default && !m.StartTimeWasSet)
        {
            m.StartTimeValidationError = null;
            return;
        }

        // A start time of 00:00 that the user explicitly chose fails the 08:00 lower bound.
        if (time == default)
        {
            m.StartTimeValidationError = $"{LocalizationResourceManager.Instance.GetValue("InvalidTime")} {new TimeSpan(8, 0, 0):hh\\:mm}";
        }
        else if (time < new TimeSpan(8, 0, 0))
            m.StartTimeValidationError = $"{LocalizationResourceManager.Instance.GetValue("InvalidTime")} {new TimeSpan(8, 0, 0):hh\\:mm}";
        else if (time > new TimeSpan(23, 59, 59))
            m.StartTimeValidationError = LocalizationResourceManager.Instance.GetValue("InvalidTime");
        else
            m.StartTimeValidationError = null;
    }

    private void ValidateEndTimeUnfocused(object sender, EventArgs args)
    {
        if (BindingContext is not AddMeetingViewModel m)
            return;

        var time = m.EndTime;
        if (time == default && !m.EndTimeWasSet)
        {
            m.EndTimeValidationError = null;
            return;
        }

        // The minimum end is StartTime plus MeetingIntervalRequired. With a 30-minute interval, a
        // 09:00 start rejects an 09:20 end. The appended interval uses TimeSpan's default format,
        // for example "00:30:00".
        if (m.StartTime.Add(ValidationConstants.MeetingIntervalRequired) is var minEndTime && time < minEndTime)
            m.EndTimeValidationError = $"{LocalizationResourceManager.Instance.GetValue("MinimumTimeSlotValue")} {ValidationConstants.MeetingIntervalRequired}";
        else if (time > new TimeSpan(23, 59, 59))
            m.EndTimeValidationError = LocalizationResourceManager.Instance.GetValue("InvalidTime");
        else
            m.EndTimeValidationError = null;
    }

    /// <summary>
    /// Resets all six errors so every validation label hides; field values stay as they are.
    /// </summary>
    private void ClearValidationErrorsOnLogOut()
    {
        if (BindingContext is not AddMeetingViewModel m)
            return;

        m.TitleValidationError = null;
        m.LocationValidationError = null;
        m.DescriptionValidationError = null;
        m.DateValidationError = null;
        m.StartTimeValidationError = null;
        m.EndTimeValidationError = null;
    }

    #endregion
}
