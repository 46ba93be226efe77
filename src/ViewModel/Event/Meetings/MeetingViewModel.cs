/*
 * Holds the editable fields of an event meeting, each paired with a validation-error string the
 * view can bind to. The protected constructor seeds a one-hour slot starting at the next hour in
 * the selected event's time zone. AdjustEndTimeForNewStartDateTime keeps the end one hour after an
 * edited start. IsDataValid clears and then refills the error strings and reports whether every
 * check passed. GoToSelectedAttendee opens an attendee's detail page by matching email, and each
 * method logs exceptions instead of throwing them.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Meetings
{
    public partial class MeetingViewModel : BaseViewModel
    {
        [ObservableProperty]
        public partial DateTime Date { get; set; }

        [ObservableProperty]
        public partial string? DateValidationError { get; set; }

        [ObservableProperty]
        public partial string? Description { get; set; }

        [ObservableProperty]
        public partial string? DescriptionValidationError { get; set; }

        [ObservableProperty]
        public partial TimeSpan EndTime { get; set; }

        [ObservableProperty]
        public partial string? EndTimeValidationError { get; set; }

        [ObservableProperty]
        public partial string? Location { get; set; }

        [ObservableProperty]
        public partial string? LocationValidationError { get; set; }

        [ObservableProperty]
        public partial int MeetingId { get; set; }

        [ObservableProperty]
        public partial ObservableCollection<AttendeeForMeetingViewModel> MeetingAttendees { get; set; }
        [ObservableProperty]
        public partial bool ShowActionSuccessfulMessage { get; set; }

        [ObservableProperty]
        public partial TimeSpan StartTime { get; set; }

        [ObservableProperty]
        public partial string? StartTimeValidationError { get; set; }

        [ObservableProperty]
        public partial string? Title { get; set; }

        [ObservableProperty]
        public partial string? TitleValidationError { get; set; }

        protected MeetingViewModel()
        {
            try
            {
                // With no event loaded, the user is sent to the root page and the return skips
                // seeding, so Date and both times keep their defaults and MeetingAttendees stays
                // unassigned.
                if (!SelectedEventHelper.Instance.IsEventLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                // Gives "now" in the event's time zone, falling back to the device's local time
                // when the conversion returns null.
                var currentDateTime = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow,
                    SelectedEventHelper.Instance.EventInfo!.EventTimeZone) ?? DateTime.Now;
                // For example, 14:37:20 becomes 15:37:20 and then 15:00:20; seconds and
                // milliseconds are not cleared.
                var tentativeStartTime =
                    currentDateTime.AddHours(1).AddMinutes(-currentDateTime.Minute); //round to the next hour
                var tentativeEndTime = tentativeStartTime.AddHours(1);

                // Date comes from the rounded start, so at 23:20 the slot begins the next day at
                // 00:00:xx.
                Date = tentativeStartTime.Date;
                StartTime = tentativeStartTime.TimeOfDay;
                EndTime = tentativeEndTime.TimeOfDay;


                MeetingAttendees = new ObservableCollection<AttendeeForMeetingViewModel>();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the time of day of start plus one hour is kept, so a 23:30 start sets EndTime to
        /// 00:30 while Date stays unchanged.
        /// </summary>
        public void AdjustEndTimeForNewStartDateTime()
        {
            try
            {
                var newStartDateTime = Date + StartTime;
                var tentativeEndDateTime = newStartDateTime.AddHours(1);
                EndTime = tentativeEndDateTime.TimeOfDay;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void GoToSelectedAttendee(AttendeeForMeetingViewModel? userForMeetingViewModel)
        {
            try
            {
                if (userForMeetingViewModel == null)
                    return;

                // Matching is by email against the event's attendee list, taking the first match;
                // a null argument or no match leaves the page unchanged.
                var attendee = SelectedEventHelper
                    .Instance
                    .AttendeeList
                    .FirstOrDefault(m => m.Email == userForMeetingViewModel.Email);

                if (attendee == null)
                    return;

                NavigationService.GoToEventAttendeeDetailPage(attendee);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public bool IsDataValid()
        {
            try
            {
                // Errors are reset first so messages from an earlier call don't linger once the
                // user corrects a field.
                TitleValidationError = null;
                LocationValidationError = null;
                DescriptionValidationError = null;
                DateValidationError = null;
                EndTimeValidationError = null;
                StartTimeValidationError = null;

                var isDataValid = true;

                #region Title Required Validation

                // Title is required and may have at most 50 characters, so 51 fails; a
                // whitespace-only title passes because only null or empty is rejected.
                if (String.IsNullOrEmpty(Title))
                {
                    TitleValidationError = Strings.RequiredField;
                    isDataValid = false;
                }
                else if (Title.Length > 50)
                {
                    TitleValidationError = Strings.ShortNameErrorMessage;
                    isDataValid = false;
                }

                #endregion Title Required Validation

                #region Location Required Validation

                // Location is required and may have at most 255 characters.
                if (String.IsNullOrEmpty(Location))
                {
                    LocationValidationError = Strings.RequiredField;
                    isDataValid = false;
                }
                else if (Location.Length > 255)
                {
                    LocationValidationError = Strings.ShortTextErrorMessage;
                    isDataValid = false;
                }

                #endregion Location Required Validation

                #region Description Length Validation

                // Description is optional and is only length-checked when present.
                if (!string.IsNullOrEmpty(Description))
                {
                    if (Description.Length > 255)
                    {
                        DescriptionValidationError = Strings.ShortTextErrorMessage;
                        isDataValid = false;
                    }
                }

                #endregion Description Length Validation

                #region Date Validation

                var currentDate = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow,
                    SelectedEventHelper.Instance.EventInfo!.EventTimeZone) ?? DateTime.Now;
                // Start and end are both built on the same Date, so an end time past midnight is
                // not treated as the next day.
                var startDateTime = Date + StartTime;
                var endDateTime = Date + EndTime;

                // A past day sets only the date error; the start-time check runs only when the
                // date is today or later, e.g. today at 10:00 fails when it is 10:05 in the event
                // zone.
                if (currentDate.Date > Date)
                {
                    DateValidationError = Strings.MeetingDateCannotBeInPast;
                    isDataValid = false;
                }
                else if (currentDate > startDateTime)
                {
                    StartTimeValidationError = Strings.MeetingStartTimeCannotBeInPast;
                    isDataValid = false;
                }

                // Runs regardless of the checks above; because the comparison is strict, equal
                // start and end times pass.
                if (startDateTime > endDateTime)
                {
                    EndTimeValidationError = Strings.MustOccurAfterStartTime;
                    isDataValid = false;
                }

                #endregion Date Validation

                return isDataValid;
            }
            catch (Exception e)
            {
                // Any exception during validation counts as invalid data.
                e.LogException();
                return false;
            }
        }
    }
}
