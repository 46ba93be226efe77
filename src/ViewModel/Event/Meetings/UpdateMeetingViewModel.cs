/*
 * Lets the user edit or delete the meeting held by SelectedMeetingHelper. The constructor takes
 * the meeting id, and GetData copies that meeting's fields and attendees into the inherited
 * bindable properties. AddAttendeeToMeeting and RemoveAttendeeFromMeeting edit the attendee list
 * in memory. SaveMeeting sends the whole view model to UpdateMeeting, and DeleteMeeting sends the
 * id to DeleteMeeting. After a successful call, each shows the success flag for about two seconds
 * and then pops the page; the two events ask the view to scroll.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Meetings;

public partial class UpdateMeetingViewModel : MeetingViewModel
{
    /// <summary>
    /// The toolkit generates a public IsDeclineMeetingDisabled property with change notification
    /// from this field; GetData fills it from the event settings.
    /// </summary>
    [ObservableProperty]
    private bool _isDeclineMeetingDisabled;

    public UpdateMeetingViewModel()
    {
        try
        {
            // With no event loaded the constructor leaves MeetingId unset, so the id guards in the
            // other methods stop their work.
            if (!SelectedEventHelper.Instance.IsEventLoaded())
                return;

            // A missing meeting or a non-positive id means there is nothing to edit, so the page
            // falls back to the root.
            if (!SelectedMeetingHelper.Instance.IsLoaded() || (SelectedMeetingHelper.Instance.MeetingInfo.MeetingId <= 0))
            {
                NavigationService.GoToRootPage();
                return;
            }

            MeetingId = SelectedMeetingHelper.Instance.MeetingInfo.MeetingId;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Raised after an attendee is added, so the view can scroll to the bottom of the list.
    /// </summary>
    public event EventHandler? ScrollToEndEvent;
    /// <summary>
    /// Raised when validation fails in SaveMeeting, so the view can scroll to the top of the form.
    /// </summary>
    public event EventHandler? ScrollToTopEvent;

    public void AddAttendeeToMeeting(AttendeeListItemViewModel? attendeeToAdd)
    {
        try
        {
            // An attendee without an email is ignored, because email is the key for both the
            // duplicate check and removal.
            if (string.IsNullOrEmpty(attendeeToAdd?.Email)) return;
            if (!SelectedEventHelper.Instance.IsEventLoaded()) return;
            if (!SelectedMeetingHelper.Instance.IsLoaded() || (SelectedMeetingHelper.Instance.MeetingInfo.MeetingId <= 0)) return;

            IsBusy = true;

            var newAttendee = new AttendeeForMeetingViewModel
            {
                MeetingId = MeetingId,
                UserId = attendeeToAdd.UserId ?? default,
                Email = attendeeToAdd.Email,
                PhotoUri = attendeeToAdd.PhotoUri,
                AttendeeFirstName = attendeeToAdd.FirstName,
                AttendeeLastName = attendeeToAdd.LastName,
                AttendeeOrganization = attendeeToAdd.Organization,
                AttendeeTitle = attendeeToAdd.Title,
                MeetingUserStatus = MeetingUserStatuses.Invited
            };

            if (MeetingAttendees.Any(u => string.Equals(u.Email?.ToLower(), attendeeToAdd.Email.ToLower(), StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            // The current user's entry is taken out before sorting and re-inserted at index 0 by
            // AddCurrentUserAsMeetingCreatorToMeetingAttendeeList. This keeps the creator first
            // whatever the sort order.
            RemoveAttendeeFromMeeting(SelectedEventHelper.Instance.UserProfile.Email);

            MeetingAttendees.Add(newAttendee);

            if (SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName)
            {
                // The list is rebuilt as a new collection rather than sorted in place. For
                // example, "Ann Zed" sorts before "Bob Able" by first name, but after him by last
                // name.
                MeetingAttendees = new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees
                    .OrderBy(m => m.AttendeeFirstName)
                    .ThenBy(m => m.AttendeeLastName)
                    .ToList());
            }
            else
            {
                MeetingAttendees = new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees
                    .OrderBy(m => m.AttendeeLastName)
                    .ThenBy(m => m.AttendeeFirstName)
                    .ToList());
            }
            
            AddCurrentUserAsMeetingCreatorToMeetingAttendeeList();

            ScrollToEndEvent?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async void DeleteMeeting()
    {
        try
        {
            // Ids below 1 are never sent to the delete call.
            if ((MeetingId < 1) || !SelectedEventHelper.Instance.IsEventLoaded()) return;

            IsBusy = true;

            // The result counts as a failure if it is null or its code is anything other than
            // Success; in that case an error is shown and the page stays open.
            ApiCommandResult<bool>? deleteMeetingResult = GuideApiClient.DeleteMeeting(MeetingId);

            if ((deleteMeetingResult == null) || (deleteMeetingResult.ResultCode != ResultCodes.Success))
            {
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.UnableToDeleteMeeting);
                return;
            }

            ShowActionSuccessfulMessage = true;

            // The success flag stays on for about two seconds, is cleared only if it is still set,
            // and then the page is popped.
            await Task.Delay(2000)
                .ContinueWith(_ =>
                {
                    if (ShowActionSuccessfulMessage)
                    {
                        ShowActionSuccessfulMessage = false;
                    }
                });

            await NavigationService.PopNavigationStack();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Marked async void so it can be fired from the view; every exception is caught and logged
    /// inside.
    /// </summary>
    public async void GetData()
    {
        try
        {
            MeetingModel? meetingInfo = null;

            // If the meeting is gone, the user is sent to the root page instead of seeing empty
            // fields.
            await Task.Run(() => { meetingInfo = SelectedMeetingHelper.Instance.MeetingInfo; });

            if (meetingInfo == null)
            {
                NavigationService.GoToRootPage();
                return;
            }

            Title = meetingInfo.Title;
            Location = meetingInfo.Location;
            Description = meetingInfo.Description;
            // The date and the two times of day are split out of the start and end timestamps. The
            // end date's day part is dropped, so the form assumes a single-day meeting.
            Date = meetingInfo.StartDate.Date;
            StartTime = meetingInfo.StartDate.TimeOfDay;
            EndTime = meetingInfo.EndDate.TimeOfDay;
            MeetingAttendees = ConvertModelHelper.ConvertApiUsersForMeetingToViewModels(meetingInfo.MeetingUsers);
            IsDeclineMeetingDisabled = SelectedEventHelper.Instance.EventInfo.IsDeclineMeetingDisabled;

            // This uses the same event-level sort order as AddAttendeeToMeeting, so the list order
            // does not jump after an add.
            if (SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName)
            {
                MeetingAttendees = new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees
                    .OrderBy(m => m.AttendeeFirstName)
                    .ThenBy(m => m.AttendeeLastName)
                    .ToList());
            }
            else
            {
                MeetingAttendees = new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees
                    .OrderBy(m => m.AttendeeLastName)
                    .ThenBy(m => m.AttendeeFirstName)
                    .ToList());
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            // IsLoaded is set even when loading failed, so the view leaves its loading state
            // either way.
            IsLoaded = true;
        }
    }
    public void RemoveAttendeeFromMeeting(string? attendeeEmail)
    {
        try
        {
            if (string.IsNullOrEmpty(attendeeEmail)) return;
            if (!SelectedEventHelper.Instance.IsEventLoaded()) return;
            if (!SelectedMeetingHelper.Instance.IsLoaded() || (SelectedMeetingHelper.Instance.MeetingInfo.MeetingId <= 0)) return;

            IsBusy = true;

            // Unlike the duplicate check in AddAttendeeToMeeting, this match is exact and
            // case-sensitive; if no entry matches, nothing changes.
            AttendeeForMeetingViewModel? attendeeToRemove = MeetingAttendees.FirstOrDefault(u => u.Email == attendeeEmail);

            if (attendeeToRemove == null) return;

            MeetingAttendees.Remove(attendeeToRemove);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Builds an entry for the signed-in user, marked IsMeetingCreator, and puts it at the front of
    /// the list. No MeetingId or status is set on it, unlike entries added from the attendee list.
    /// </summary>
    private void AddCurrentUserAsMeetingCreatorToMeetingAttendeeList()
    {
        try
        {
            IsBusy = true;

            var newAttendee = new AttendeeForMeetingViewModel
            {
                UserId = SelectedEventHelper.Instance.UserProfile.UserId ?? default,
                Email = SelectedEventHelper.Instance.UserProfile.Email,
                PhotoUri = SelectedEventHelper.Instance.UserProfile.PhotoUri,
                AttendeeFirstName = SelectedEventHelper.Instance.UserProfile.FirstName,
                AttendeeLastName = SelectedEventHelper.Instance.UserProfile.LastName,
                AttendeeOrganization = SelectedEventHelper.Instance.UserProfile.Organization,
                AttendeeTitle = SelectedEventHelper.Instance.UserProfile.Title,
                IsMeetingCreator = true
            };

            MeetingAttendees.Insert(0, newAttendee);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async void SaveMeeting(bool sendUpdateNotifications)
    {
        try
        {
            // If validation fails, nothing is sent and the view is asked to scroll up to where the
            // errors are shown.
            if (!IsDataValid())
            {
                ScrollToTopEvent?.Invoke(this, EventArgs.Empty);
                return;
            }

            IsBusy = true;

            // A null conversion result is treated like a failed save.
            var meeting = ConvertModelHelper.ConvertMeetingViewModelToApiModel(this, false);

            if (meeting == null)
            {
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.UnableToSaveMeetingMessage);
                return;
            }

            ApiCommandResult<bool>? saveMeetingResult = GuideApiClient.UpdateMeeting(meeting, sendUpdateNotifications);

            if ((saveMeetingResult == null) || (saveMeetingResult.ResultCode != ResultCodes.Success))
            {
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.UnableToSaveMeetingMessage);
                return;
            }

            // Attendees with a user id below 1 were added by email alone; reloading the event's
            // attendee list lets them appear with real ids afterwards.
            if (meeting.MeetingUsers.Any(m => m.UserId < 1)) SelectedEventHelper.Instance.ReloadAttendeeList();

            ShowActionSuccessfulMessage = true;

            // This is the same two-second success display as DeleteMeeting, and it runs only after
            // a successful update.
            await Task.Delay(2000)
                .ContinueWith(_ =>
                {
                    if (ShowActionSuccessfulMessage)
                    {
                        ShowActionSuccessfulMessage = false;
                    }
                });

            await NavigationService.PopNavigationStack();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
