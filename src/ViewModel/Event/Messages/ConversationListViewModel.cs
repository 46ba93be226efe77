/*
 * Drives the messages screen's list of conversations. GetData checks that the user is signed in
 * and registered, loads every conversation summary, sorts them by highest LastMessageId and hands
 * them to ApplyFilter, which builds the displayed list from the unfiltered one by name. After each
 * load, a five-second timer keeps calling RefreshConversationList. That method asks only for
 * activity after _lastRetrievedMessageId and merges the results into both lists by
 * RecipientUserId. The filter text, the two lists, IsBusy and the last-message id are state shared
 * by the initial load, the timer and the pull-to-refresh command.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using Jolly.Eventleaf.Api.Models;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Shared;
using System.Collections.ObjectModel;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Messages;

public partial class ConversationListViewModel : BaseViewModel
{
    #region Properties

    [ObservableProperty]
    private string _conversationSummaryFilterText;
    // summaryList is a filtered version of unfilteredSummaryList
    // if there is no active filter, then filteredSummaryList = unfilteredSummaryList
    [ObservableProperty]
    ObservableCollection<UserConversationSummaryViewModel> _filteredConversationList = new();//this is the list that displays in ui
    [ObservableProperty] 
    private string? _mustBeRegisteredUserMessage; // if this is not null or empty, then user cannot use messages
    [ObservableProperty]
    ObservableCollection<UserConversationSummaryViewModel> _unfilteredConversationSummaryList = new();
    [ObservableProperty]
    bool _isRefreshing;
    /// <summary>
    /// Highest LastMessageId seen by the incremental refresh, passed to the API so only newer
    /// activity comes back; GetData resets it to 0. Example: if a refresh returns summaries with
    /// ids 40 and 57, the next refresh passes 57.
    /// </summary>
    private int _lastRetrievedMessageId;
    /// <summary>
    /// Created on the first call to RestartConversationListTimer and reused afterwards; it is null
    /// until the first load or refresh finishes.
    /// </summary>
    private StoppableTimer _refreshConversationListTimer;

    #endregion
    /// <summary>
    /// When no event is loaded it navigates to the root page, but the object is still constructed;
    /// exceptions are only logged.
    /// </summary>
    public ConversationListViewModel()
    {
        try
        {

            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    /// <summary>
    /// Both icon flags require event registration and differ only on EventEndedLongAgo, so at most
    /// one is true, and neither is when the user is not registered.
    /// </summary>
    public bool ShowAddConversationIcon => SelectedEventHelper.Instance.IsUserRegisteredForEvent() && !SelectedEventHelper.Instance.EventEndedLongAgo();
    public bool ShowDisabledAddConversationIcon => SelectedEventHelper.Instance.IsUserRegisteredForEvent() && SelectedEventHelper.Instance.EventEndedLongAgo();
    public static void GoToConversation(string recipientEmail)
    {
        try
        {
            NavigationService.GoToConversationDetailPage(recipientEmail);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
    /// <summary>
    /// Does nothing when the timer has not been created yet.
    /// </summary>
    public void StopConversationListTimer()
    {
        try
        {

            _refreshConversationListTimer?.Stop();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// apply filter on all messages to get filtered list
    /// </summary>
    void ApplyFilter()
    {
        try
        {
            if (UnfilteredConversationSummaryList == null)
            {
                FilteredConversationList = [];
                return;
            }

            //return all messages if no active filter
            var summaryList = !string.IsNullOrEmpty(ConversationSummaryFilterText) ?
                UnfilteredConversationSummaryList.Where(x => x.UserFullName.Contains(ConversationSummaryFilterText, StringComparison.CurrentCultureIgnoreCase)) : UnfilteredConversationSummaryList;
            // Either branch copies into a new collection, so the filtered list never shares the
            // instance of the unfiltered one. Matching is a current-culture, case-insensitive
            // substring test on UserFullName, so filter text "AN" keeps a name containing "an".
            FilteredConversationList = new(summaryList);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #region Commands

    public void GetData()
    {
        // The work is queued through App.AppDispatcher and GetData returns without waiting, so the
        // lists are not necessarily loaded when it returns.
        App.AppDispatcher.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;
                // Cleared first so an earlier sign-in or registration message goes away once the
                // checks pass. The early returns below still run the finally block, which clears
                // IsBusy and starts the refresh timer.
                MustBeRegisteredUserMessage = null;
                // before we can send/get messages, the user must be registered w/ event
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    MustBeRegisteredUserMessage =Strings.LogInRequiredToAccessMessagesMessage;
                    return;
                }
                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    MustBeRegisteredUserMessage = $"{Strings.RegistrationRequiredToAccessMessagesMessage}{Environment.NewLine}{Environment.NewLine}{Strings.LogInAsDifferentUserMessage}";
                    return;
                }
                // Resetting the id makes the first timer refresh after this load request from 0.
                _lastRetrievedMessageId = 0;
                var apiResult = await GuideApiClient.GetConversationsForUser();
                // A null result, a non-success code or missing data all empty the unfiltered list,
                // and the possibly null result code goes to the shared error handler.
                if (apiResult?.ResultCode != ResultCodes.Success || apiResult.Data == null)
                {
                    UnfilteredConversationSummaryList = new();
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                var apiSummaryModels = ConvertModelHelper.ConvertApiUserConversationSummaryModelsToViewModels(apiResult.Data);
                if (apiSummaryModels == null)
                {
					UnfilteredConversationSummaryList = new();
                    return;
                }
                // Highest LastMessageId first; RefreshConversationList inserts new conversations
                // at index 0 to keep the newest at that end.
                var summaryList = new ObservableCollection<UserConversationSummaryViewModel>(apiSummaryModels.OrderByDescending(x => x.LastMessageId));
                UnfilteredConversationSummaryList = new(summaryList);
                ApplyFilter();
            }
            catch (Exception ex)
            {
                ex.LogException();
                UnfilteredConversationSummaryList = new();
            }
            finally
            {
                IsBusy = false;
                // Runs on success, early return and failure alike, so polling starts after every
                // GetData call.
                RestartConversationListTimer();
            }
        });
    }


	/// <summary>
	/// gets a list of summaries, updating as necessary to existing message list
	/// sets value of _lastRetrievedMessageId
	/// apply UNFILTERED results to UnfilteredConversationSummaryList property
	/// apply FILTERED results to FilteredConversationList property
	/// </summary>
	async Task RefreshConversationList(bool reloadList)
    {
		try
        {
            // The timer is stopped while the API call is awaited and restarted in finally, which
            // also runs on each early return below.
            StopConversationListTimer();
			IsBusy = true;
	
			// Emptying both lists makes every returned summary count as new, so each one is
			// inserted.
			if (reloadList)
			{
				UnfilteredConversationSummaryList = [];
				FilteredConversationList = [];
			}

			var apiResult = await GuideApiClient.GetConversationsForUser(_lastRetrievedMessageId); 
			// A null result, NoData, an error code or an empty conversion all end the refresh
			// without touching the lists or _lastRetrievedMessageId.
			if (apiResult == null || apiResult.ResultCode == ResultCodes.NoData)
				return;
			if (apiResult.ResultCode != ResultCodes.Success || apiResult.Data == null)
				return;

			var apiSummaryModels = ConvertModelHelper.ConvertApiUserConversationSummaryModelsToViewModels(apiResult.Data);
			if (apiSummaryModels == null || apiSummaryModels.Count < 1)
				return;

			_lastRetrievedMessageId = apiSummaryModels.Max(x => x.LastMessageId);
            if (apiSummaryModels.Count <=0)
                return;
			// Merge by RecipientUserId. A known conversation has its latest message, id, times and
			// unread count overwritten in place, and an unknown one is inserted at the top. The
			// unfiltered list is not re-sorted here.
			foreach (var newConversation in apiSummaryModels)
			{
				var existingConversation = UnfilteredConversationSummaryList.FirstOrDefault(u => u.RecipientUserId == newConversation.RecipientUserId);
				if (existingConversation == null)
				{
					UnfilteredConversationSummaryList.Insert(0, newConversation);
				}
				else
				{
                    existingConversation.LatestMessage = newConversation.LatestMessage;
                    existingConversation.LastMessageId = newConversation.LastMessageId;
					existingConversation.LatestMessageDateTime = newConversation.LatestMessageDateTime;
					existingConversation.LastMessageDateTimeToDisplay = newConversation.LastMessageDateTimeToDisplay;
					existingConversation.UnreadMessageCount = newConversation.UnreadMessageCount;
				}
			}
            // Only new summaries matching the current filter are merged into the displayed list;
            // this test lowercases both sides.
            var matchingApiSummaryModels = string.IsNullOrWhiteSpace(ConversationSummaryFilterText) ? apiSummaryModels : apiSummaryModels
                .Where(x => x.UserFullName.ToLower().Contains(ConversationSummaryFilterText.ToLower()))
                .ToList();
            if (matchingApiSummaryModels.Count <= 0)
                return;
            // Works on a copy so the bound collection is replaced once, after sorting. Existing
            // items are usually the same instances as in the unfiltered list, because ApplyFilter
            // builds this list from them.
            var filteredConversationList = FilteredConversationList.ToList();
			foreach (var newConversation in matchingApiSummaryModels)
			{
				var existingConversation = filteredConversationList.FirstOrDefault(u => u.RecipientUserId == newConversation.RecipientUserId);
				if (existingConversation == null)
				{
					filteredConversationList.Insert(0, newConversation);
				}
				else
				{
                    existingConversation.LatestMessage = newConversation.LatestMessage;
                    existingConversation.LastMessageId = newConversation.LastMessageId;
					existingConversation.LatestMessageDateTime = newConversation.LatestMessageDateTime;
					existingConversation.LastMessageDateTimeToDisplay = newConversation.LastMessageDateTimeToDisplay;
					existingConversation.UnreadMessageCount = newConversation.UnreadMessageCount;
				}
			}
			// Sorting by highest LastMessageId moves an updated conversation up; for example, one
			// whose id rose from 12 to 60 now comes before one at 45.
			filteredConversationList = filteredConversationList.OrderByDescending(c => c.LastMessageId).ToList();
			FilteredConversationList = new(filteredConversationList);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
		finally
		{
			IsBusy = false;
			RestartConversationListTimer();
		}
	}

	/// <summary>
	/// Restart timer to refresh conversation list every 5 seconds
	/// </summary>
	private void RestartConversationListTimer()
	{
		try
		{
			_refreshConversationListTimer?.Stop();

			if (_refreshConversationListTimer == null)
			{
                // Built on the first call with a 5000 ms interval, and each tick runs a refresh
                // that does not reload. Later calls stop and start this same instance.
                _refreshConversationListTimer = new StoppableTimer(TimeSpan.FromMilliseconds(5000),
					async () => await RefreshConversationList(false));
				_refreshConversationListTimer.Start();
			}
			else
			{
				_refreshConversationListTimer.Start();
			}
		}
        catch (Exception e)
        {
            e.LogException();
        }
	}

	[RelayCommand]
    void ShowAttendeeList()
    {
        NavigationService.GoToAttendeeSelectionPage();
    }

    [RelayCommand]
    void ShowUserProfile(UserConversationSummaryViewModel userConversationSummaryViewModel)
    {
        try
        {
            // A null item or a blank email does nothing. The attendee page receives an item that
            // carries only the email.
            if (string.IsNullOrWhiteSpace(userConversationSummaryViewModel?.RecipientEmail))
                return;

            AttendeeListItemViewModel attendeeListItemViewModel = new()
                { Email = userConversationSummaryViewModel.RecipientEmail };
            NavigationService.GoToEventAttendeeDetailPage(attendeeListItemViewModel);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
	async Task Refresh()
    {
        try
        {
            // Skipped while GetData or a refresh has IsBusy set.
            if (IsBusy)
                return;

            IsRefreshing = true;

            await RefreshConversationList(false);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            // Cleared on every path, including the IsBusy skip, so the refresh indicator stops.
            IsRefreshing = false;
        }
    }
	#endregion
	#region OnChanged Methods
	/// <summary>
	/// when value of filter changes, filter ObservableCollection
	/// </summary>
	/// <param name="value"></param>
	partial void OnConversationSummaryFilterTextChanged(string value)
	{
		// Rebuilds the displayed list from the full unfiltered list on each text change.
		ApplyFilter();
	}
	#endregion
}
