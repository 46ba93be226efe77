/*
 * Holds a single, lazily created list of the current user's meetings for the selected event,
 * sorted by start date. Reading MeetingList loads the list on first access. ReloadMeetingList
 * clears the list, fetches meetings from the API and converts the results to view models. It
 * records the outcome in LastFetchResultCode.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Jolly.Eventleaf.Api.Models;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Meetings;

namespace EvdeTo.Helpers;

public class MeetingListHelper
{
    private ObservableCollection<MeetingListItemViewModel> _meetingsList;

    public static MeetingListHelper Instance => LazyInstance.Value;

    public ObservableCollection<MeetingListItemViewModel> MeetingList
    {
        get
        {
            // After a failed reload the list stays null, so every read retries the fetch.
            if (_meetingsList == null)
                ReloadMeetingList();

            return _meetingsList;
        }
        set => _meetingsList = value;
    }

    public ResultCodes? LastFetchResultCode { get; set; }

    public bool ReloadMeetingList()
    {
        try
        {
            MeetingList = null;
            LastFetchResultCode = null;
            
            var result = GuideApiClient.GetMyMeetingListForEvent(SelectedEventHelper.Instance.EventInfo.EventId);
            if (result?.Data == null || result.ResultCode != ResultCodes.Success)
            {
                // A missing response is recorded as Failure; otherwise the API's own result code
                // is kept.
                LastFetchResultCode = result?.ResultCode ?? ResultCodes.Failure;
                return false;
            }

            LastFetchResultCode = result.ResultCode;

            // An empty result still counts as success and yields an empty, non-null list.
            if (result.Data.Count == 0)
            {
                MeetingList = new ObservableCollection<MeetingListItemViewModel>();
                return true;
            }

            var vmCollection = ConvertModelHelper.ConvertApiMeetingListItemsToViewModels(result.Data);
            if (vmCollection == null)
            {
                LastFetchResultCode = ResultCodes.UnhandledClientException;
                return false;
            }
            
            MeetingList = new ObservableCollection<MeetingListItemViewModel>(vmCollection.OrderBy(m => m.StartDate));
            return true;
        }
        catch (Exception ex)
        {
            ex.LogException();
            LastFetchResultCode = ResultCodes.UnhandledClientException;
            return false;
        }
    }

    /// <summary>
    /// Lazy builds the single instance once, on first use of Instance.
    /// </summary>
    private static readonly Lazy<MeetingListHelper> LazyInstance = new(() => new MeetingListHelper());
}
