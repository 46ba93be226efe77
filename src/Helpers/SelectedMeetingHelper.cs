/*
 * Holds one process-wide cached meeting and its sorted attendee list. Load fetches the meeting
 * from the guide API, records the outcome in LastFetchResultCode, then stores the meeting and
 * builds the attendee view models. AttendeesForMeeting rebuilds the list on demand from the stored
 * meeting when it is missing. Attendees are sorted using the name-order flag of the event held in
 * SelectedEventHelper, so that event must be loaded first.
 */
using CommunityToolkit.Mvvm.Messaging;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Meetings;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using System.Collections.ObjectModel;

namespace EvdeTo.Helpers
{
	public class SelectedMeetingHelper
	{
		private readonly static Lazy<SelectedMeetingHelper> LazyInstance = new(() => new SelectedMeetingHelper());

		private MeetingModel? _meetingInfo;
		private ObservableCollection<AttendeeForMeetingViewModel>? _attendeesForMeeting;

		public static SelectedMeetingHelper Instance
		{
			get { return LazyInstance.Value; }
		}

		public MeetingModel? MeetingInfo
		{
			get => _meetingInfo;
			set
			{
				// Load assigns null before it assigns the fetched meeting, so a fresh load always
				// passes through this branch and drops the old attendee list.
				if (value == null || _meetingInfo == null)
				{
					//Clear any cached data
					AttendeesForMeeting = null;
				}

				_meetingInfo = value;
			}
		}
		public int AttendeesForMeetingCount { get; set; }

		public ObservableCollection<AttendeeForMeetingViewModel>? AttendeesForMeeting
		{
			get
			{
				if (!IsLoaded())
				{
					//Nothing cached or loaded, return null
					return null;
				}

				// The list stays null when the meeting has no user list, when conversion returns
				// null, or when sorting throws. Each later read then tries the build again.
				if (_attendeesForMeeting == null)
				{
					//Load the cache
					LoadAttendeesForMeeting(MeetingInfo);
				}

				return _attendeesForMeeting;
			}
			set
			{
				_attendeesForMeeting = value;
			}
		}

		public ResultCodes? LastFetchResultCode { get; set; }

		public bool Load(int meetingId)
		{
			try
			{
				//Clear the cached data
				MeetingInfo = null;
				LastFetchResultCode = null;

				//Re-load from the server
				ApiCommandResult<MeetingModel>? meetingGetCommandResult = GuideApiClient.GetMeeting(meetingId);
				// A null response, missing data or any non-success code all count as failure. A
				// null response is recorded as OperationFailure.
				if (meetingGetCommandResult?.Data == null || meetingGetCommandResult.ResultCode != ResultCodes.Success)
				{
					LastFetchResultCode = meetingGetCommandResult?.ResultCode ?? ResultCodes.OperationFailure;
					return false;
				}
				LastFetchResultCode = meetingGetCommandResult.ResultCode;
								
				//Cache the item
				MeetingInfo = meetingGetCommandResult.Data;

				//Cache the attendees
				LoadAttendeesForMeeting(MeetingInfo);

				return true;
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();

				//Exception, mark it
				LastFetchResultCode = ResultCodes.UnknownException;
				return false;
			}
		}

		private void LoadAttendeesForMeeting(MeetingModel? meetingInfo)
		{
			try
			{
				//Clear
				AttendeesForMeeting = null;

				if (meetingInfo?.MeetingUsers == null)
				{
					return;
				}

				// An empty user list gives an empty collection rather than null, so readers can
				// tell an empty meeting from a list that was never built.
				if (meetingInfo.MeetingUsers.Count == 0)
				{
					AttendeesForMeeting = new ObservableCollection<AttendeeForMeetingViewModel>();
					return;
				}

				//Convert them to view models
				ObservableCollection<AttendeeForMeetingViewModel>? attendeeList = ConvertModelHelper.ConvertApiUsersForMeetingToViewModels(meetingInfo.MeetingUsers);
				if (attendeeList == null)
				{
					return;
				}

				// With the flag set, attendees sort by first name then last name; otherwise they
				// sort by last name then first. If the event info is null, the dereference throws,
				// the catch logs it and the list stays null.
				AttendeesForMeeting = SelectedEventHelper.Instance.EventInfo!.SortAttendeesByFirstNameLastName ?
					new ObservableCollection<AttendeeForMeetingViewModel>(attendeeList.OrderBy(u => u.AttendeeFirstName).ThenBy(u => u.AttendeeLastName)) :
					new ObservableCollection<AttendeeForMeetingViewModel>(attendeeList.OrderBy(u => u.AttendeeLastName).ThenBy(u => u.AttendeeFirstName));
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
			}
		}

		public bool IsLoaded()
		{
			return MeetingInfo != null;
		}
	}
}
