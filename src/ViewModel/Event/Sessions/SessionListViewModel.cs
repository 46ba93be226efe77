/*
 * Drives the event's session screen, which has a calendar mode showing one day at a time and a
 * list mode showing filtered sessions grouped by day and loaded page by page. Session lists and
 * filter choices are read from and written back to SelectedEventHelper.Instance, so a new instance
 * starts with the filters the user left in place. GetData runs first: it reloads the lists, picks
 * the starting day and rebuilds the tag chips. After that, filter popup results, search text,
 * search-bar toggling and view-mode commands all go through ShowSessionsForSelectedDisplayMode,
 * which hands off to LoadMore or ShowSessionsForCalendarView. The view is asked to scroll or open
 * the filter popup through events.
 */
using System.Collections.ObjectModel;
using System.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using Mopups.Services;

namespace EvdeTo.ViewModel.Event.Sessions;

public partial class SessionListViewModel : BaseViewModel
{
    #region Private Properties

    /// <summary>
    /// Used in two places: as the debounce delay for search typing in ResetSearchTimer and as the
    /// deliberate pause in GetData after reloading.
    /// </summary>
    private const int PauseDurationBeforeSearchMilliseconds = 500;
    /// <summary>
    /// Guard against re-entering LoadMore. LoadMore sets it and clears it in its finally block.
    /// </summary>
    private bool _isListLoading;
    /// <summary>
    /// Number of sessions currently shown in list mode. Each LoadMore adds up to one page, and
    /// ResetGroupedAllSessionsList sets it back to 0.
    /// </summary>
    private int _numListItemsLoaded;
    /// <summary>
    /// Local copies of the popup filters, kept alongside the same values in SelectedEventHelper.
    /// The filtering code reads these copies.
    /// </summary>
    private FavoriteTypes _selectedFavoriteType;
    private SessionTypes _selectedSessionType;
    private string _selectedTag;
    /// <summary>
    /// Created on the first ResetSearchTimer call and reused after that.
    /// </summary>
    private StoppableTimer _textPauseTimer;

    /// <summary>
    /// List of all sessions for the current event.  This is the list
    /// we pull all of our additional lists from and store the master version.
    /// </summary>
    private List<SessionListItemViewModel> _allSessionsList = new();
    /// <summary>
    /// Sessions the user may attend. GetFilteredSessionList uses this list instead of
    /// _allSessionsList only while ShowAllowedSessions is true.
    /// </summary>
    private List<SessionListItemViewModel> _allowedSessionsList = new();

    /// <summary>
    /// Raises change notices for FilterSummaryText and ShowFilterSummary so the summary banner
    /// follows it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FilterSummaryText))]
    [NotifyPropertyChangedFor(nameof(ShowFilterSummary))]
    private bool _isFilterApplied;

    /// <summary>
    /// Stays null while the user is signed in and registered for the event. See
    /// UpdateMustBeRegisteredUserMessage.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowMustBeRegisteredUserMessage))]
    private string _mustBeRegisteredUserMessage;

    /// <summary>
    /// Always assigned a value with no time part (.Date), so it can be compared directly with each
    /// session's start date by day.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedDateString))]
    private DateTime _selectedDateInEventTimeZone;

    /// <summary>
    /// Changing it runs OnShowSearchBarChanged, which clears the search when the bar closes and
    /// redisplays the sessions.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowFilterSummary))]
    private bool _showSearchBar;

    #endregion

    #region Public Properties

    /// <summary>
    /// Day groups for list mode. The whole collection is replaced on each rebuild rather than
    /// edited in place.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SessionListItemViewModelGroup> _groupedAllSessionsList = new();

    /// <summary>
    /// The mode actually on screen. It is true in list mode and also whenever the search bar is
    /// open, whatever mode the user picked.
    /// </summary>
    [ObservableProperty]
    private bool _isListViewDisplayed;

    /// <summary>
    /// The user's chosen mode. OnIsListViewModeSelectedChanged copies it into IsListViewDisplayed
    /// unless the search bar is open.
    /// </summary>
    [ObservableProperty]
    private bool _isListViewModeSelected;

    /// <summary>
    /// Recomputed by ShowSessionsForCalendarView and checked first by NextSession.
    /// </summary>
    [ObservableProperty]
    private bool _isNextEnabled;

    /// <summary>
    /// Recomputed by ShowSessionsForCalendarView and checked first by PreviousSession.
    /// </summary>
    [ObservableProperty]
    private bool _isPreviousEnabled;

    /// <summary>
    /// The text the user has entered to search session names by.
    /// </summary>
    [ObservableProperty]
    private string _searchText;

    /// <summary>
    /// List of sessions for the SelectedDate
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SessionListItemViewModel> _sessionListForSelectedDate = new();

    /// <summary>
    /// Tag chips rebuilt in GetData, with a "show all" placeholder at index 0 when any tags exist.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SessionTagViewModel> _sessionTags;

    /// <summary>
    /// Uses the same format and culture as the group keys in RebuildGroupedSessionSearchResultList,
    /// so the calendar header reads like a list group header.
    /// </summary>
    public string SelectedDateString => SelectedDateInEventTimeZone
        .ToString("ddd, MMM dd", Strings.Culture).ToUpper();

    /// <summary>
    /// While the search bar is open the summary is hidden, even with filters applied.
    /// </summary>
    public bool ShowFilterSummary => IsFilterApplied && !ShowSearchBar;

    /// <summary>
    /// The allowed-only list applies only when the event has tickets for sessions and the chosen
    /// type is Allowed. Otherwise the Allowed type shows all sessions.
    /// </summary>
    private bool ShowAllowedSessions => SelectedEventHelper.Instance.EventHasTicketsForSessions &&
                                        _selectedSessionType == SessionTypes.Allowed;

    /// <summary>
    /// Reads the filters from SelectedEventHelper, not from the local fields. It joins each
    /// non-default part with " + " in this order: favorite type, session type, tag. For example,
    /// Favorites with tag "Keynote" gives "Favorites + Keynote". It returns null when no filter is
    /// applied or when an exception occurs.
    /// </summary>
    public string FilterSummaryText
    {
        get
        {
            try
            {
                if (!IsFilterApplied)
                {
                    return null;
                }

                var summaryText = string.Empty;

                // The favorite type is compared with the event's default, not with
                // FavoriteTypes.All, so whatever the default is never shows in the summary.
                if (SelectedEventHelper.Instance.SessionListFilterFavoriteType !=
                    SelectedEventHelper.Instance.DefaultSessionListFilterFavoriteType)
                {
                    summaryText = SelectedEventHelper.Instance.SessionListFilterFavoriteType.ToString();
                }

                if (SelectedEventHelper.Instance.SessionListFilterSessionType !=
                    SessionTypes.All)
                {
                    if (string.IsNullOrWhiteSpace(summaryText))
                    {
                        summaryText = SelectedEventHelper.Instance.SessionListFilterSessionType.ToString();
                    }
                    else
                    {
                        summaryText += " + " + SelectedEventHelper.Instance.SessionListFilterSessionType;
                    }
                }

                // Whitespace-only tags count as no tag here and in IsFilterApplied.
                if (!string.IsNullOrWhiteSpace(SelectedEventHelper.Instance.SessionListFilterTag))
                {
                    if (string.IsNullOrWhiteSpace(summaryText))
                    {
                        summaryText = SelectedEventHelper.Instance.SessionListFilterTag;
                    }
                    else
                    {
                        summaryText += " + " + SelectedEventHelper.Instance.SessionListFilterTag;
                    }
                }

                return summaryText;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
    }

    /// <summary>
    /// Shown only when the allowed-only list is in effect and a message is set.
    /// </summary>
    public bool ShowMustBeRegisteredUserMessage => !String.IsNullOrEmpty(MustBeRegisteredUserMessage) && ShowAllowedSessions;

    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    public SessionListViewModel()
    {
        try
        {
            // Takes the helper's cached lists, substituting empty lists for null so later LINQ
            // calls never see null.
            _allSessionsList = SelectedEventHelper.Instance.SessionList ?? new List<SessionListItemViewModel>();
            _allowedSessionsList = SelectedEventHelper.Instance.AllowedSessionList ?? new();
            _selectedSessionType = SelectedEventHelper.Instance.SessionListFilterSessionType;
            _selectedFavoriteType = SelectedEventHelper.Instance.SessionListFilterFavoriteType;
            _selectedTag = SelectedEventHelper.Instance.SessionListFilterTag;
            // The same rule ApplyPopupFilter uses: a filter counts as applied if the tag is set,
            // the favorite type differs from the default, or the session type is not All.
            IsFilterApplied = !string.IsNullOrWhiteSpace(SelectedEventHelper.Instance.SessionListFilterTag) ||
                              SelectedEventHelper.Instance.SessionListFilterFavoriteType != SelectedEventHelper.Instance.DefaultSessionListFilterFavoriteType ||
                              SelectedEventHelper.Instance.SessionListFilterSessionType !=
                              SessionTypes.All;

            // Without a loaded event there are no sessions to show, so navigation goes back to the
            // root page.
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
            }
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Called with the popup's choices. Each value is stored both locally and in
    /// SelectedEventHelper so it outlasts this instance.
    /// </summary>
    public void ApplyPopupFilter(SessionTypes sessionType, FavoriteTypes favoriteType, string tag)
    {
        try
        {
            _selectedSessionType = sessionType;
            SelectedEventHelper.Instance.SessionListFilterSessionType = sessionType;
            // ShowMustBeRegisteredUserMessage depends on _selectedSessionType through
            // ShowAllowedSessions, which is a plain field, so the notice has to be raised by hand.
            OnPropertyChanged(nameof(ShowMustBeRegisteredUserMessage));
            _selectedFavoriteType = favoriteType;
            SelectedEventHelper.Instance.SessionListFilterFavoriteType = favoriteType;
            _selectedTag = tag;
            SelectedEventHelper.Instance.SessionListFilterTag = tag;
            IsFilterApplied = !string.IsNullOrWhiteSpace(SelectedEventHelper.Instance.SessionListFilterTag) ||
                              SelectedEventHelper.Instance.SessionListFilterFavoriteType != SelectedEventHelper.Instance.DefaultSessionListFilterFavoriteType ||
                              SelectedEventHelper.Instance.SessionListFilterSessionType !=
                              SessionTypes.All;
            // The summary changes with the filters even while one stays applied.
            OnPropertyChanged(nameof(FilterSummaryText));
            // Paging starts again from zero. Otherwise LoadMore would treat the old count as
            // already loaded and skip the first page of the new results.
            ResetGroupedAllSessionsList();
            ShowSessionsForSelectedDisplayMode();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Puts every filter back to its neutral value, both locally and in SelectedEventHelper, then
    /// redisplays the sessions.
    /// </summary>
    public void ClearPopupFilter()
    {
        try
        {
            _selectedSessionType = SessionTypes.All;
            _selectedFavoriteType = FavoriteTypes.All;
            _selectedTag = null;
            SelectedEventHelper.Instance.SessionListFilterTag = null;
            SelectedEventHelper.Instance.SessionListFilterFavoriteType = SelectedEventHelper.Instance.DefaultSessionListFilterFavoriteType;
            SelectedEventHelper.Instance.SessionListFilterSessionType = SessionTypes.All;
            OnPropertyChanged(nameof(ShowMustBeRegisteredUserMessage));
            // Setting this to false also hides the summary through its change notices.
            IsFilterApplied = false;
            ShowSessionsForSelectedDisplayMode();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Loads the sessions and session tags and shows them
    /// </summary>
    /// <param name="fetchData">whether to reload the session lists and reset the selected date</param>
    public async Task GetData(bool fetchData = true)
    {
        // Runs on the main thread because it assigns bound collections and properties.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                // A call made while another is busy returns immediately instead of waiting for it.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                if (fetchData)
                {
                    // Only a full fetch reloads the lists. GetData(false) redisplays from the
                    // lists already held.
                    ReloadSessionLists();

                    // Pause before showing the result which allows user to see that something is happening
                    await Task.Delay(PauseDurationBeforeSearchMilliseconds);
                }

                if (fetchData)
                {
                    // The starting day is chosen only on a full fetch, so a refresh without
                    // fetching keeps the day the user had moved to.
                    SelectedDateInEventTimeZone = GetInitialValueForSelectedDate();
                }

                // Remembers the selected tags before the collection is replaced, so their
                // selection can be restored by name afterwards.
                var selectedTags = SessionTags?.Where(st => st.IsSelected).ToList() ?? new List<SessionTagViewModel>();
                var eventSessionTags = SelectedEventHelper.Instance.SessionTags;
                SessionTags = new ObservableCollection<SessionTagViewModel>(eventSessionTags
                    .OrderBy(m => m.Name));
                
                // The placeholder is added only when the event has at least one tag, so an event
                // without tags shows no chips.
                if (SessionTags.Count > 0)
                {
                    SessionTags.Insert(0, new SessionTagViewModel()
                    {
                        IsShowAllTagsPlaceholder = true,
                        Name = Strings.ShowAllTags, 
                        BackgroundColor = Colors.LightGray,
                        TextColor = Colors.DarkSlateGray
                    });
                }

                foreach (var sessionTag in SessionTags)
                {
                    // Matches names case-insensitively. A previously selected placeholder matches
                    // the new placeholder through its Name.
                    if (selectedTags.Any(st => string.Equals(st.Name, sessionTag.Name, StringComparison.OrdinalIgnoreCase) && st.IsSelected))
                    {
                        sessionTag.IsSelected = true;
                    }
                }

                ShowSessionsForSelectedDisplayMode();
                // Asks the view to scroll only in list mode without search. In calendar mode
                // ShowSessionsForCalendarView has already raised the event.
                if (!ShowSearchBar && IsListViewDisplayed)
                {
                    ScrollToSelectedSessionEvent?.Invoke();
                }

                UpdateMustBeRegisteredUserMessage();

                IsLoaded = true;
            }
            catch (Exception e)
            {
                e.LogException();
                // After a failure the master list is emptied, so later displays show no sessions
                // until the next reload.
                _allSessionsList = new List<SessionListItemViewModel>();
            }
            finally
            {
                // Runs on every exit from the delegate, including the early return at the busy
                // check.
                IsBusy = false;
            }
        });

    }

    public delegate void NeedToOpenFilterPopupDelegate(SessionTypes sessionType, FavoriteTypes favoriteType,
        string selectedTag);

    /// <summary>
    /// Invoked when the filter popup should open
    /// </summary>
    public event NeedToOpenFilterPopupDelegate NeedToOpenFilterPopup;

    /// <summary>
    /// Debounces search input: any pending countdown is stopped, and the same timer, bound to
    /// ShowSearchResults, is started again.
    /// </summary>
    public void ResetSearchTimer()
    {
        try
        {
            _textPauseTimer?.Stop();

            if (_textPauseTimer == null)
            {
                _textPauseTimer = new StoppableTimer(TimeSpan.FromMilliseconds(PauseDurationBeforeSearchMilliseconds), ShowSearchResults);
            }

            _textPauseTimer.Start();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    public delegate void ScrollToSelectedSessionEventHandler();

    /// <summary>
    /// Invoked when the list view should be scrolled to the
    /// selected session
    /// </summary>
    public event ScrollToSelectedSessionEventHandler ScrollToSelectedSessionEvent;

    /// <summary>
    /// Requires a signed-in user who is registered for the event, and shows an error message
    /// otherwise. It changes the cached items first so the UI updates at once, then sends the
    /// change to the server on a background task that is not awaited.
    /// </summary>
    public void ToggleSessionIsFavorite(int sessionId, bool isFavorite)
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(Strings.LogInRequired, Strings.LogInRequiredForFeatureMessage);
                return;
            }

            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(Strings.RegistrationRequiredTitle, Strings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine + Strings.LogInAsDifferentUserMessage);
                return;
            }

            // Looks the session up in the helper's list by id. An id that is not found ends the
            // method with no error and no server call.
            var sessionInList =
                SelectedEventHelper.Instance.SessionList.FirstOrDefault(m =>
                    m.EventSessionId == sessionId);

            if (sessionInList == null)
            {
                return;
            }

            sessionInList.IsFavorite = isFavorite;

            // Update sessionList showing in My Agenda as well.
            var sessionInMyAgenda =
                SelectedEventHelper.Instance.AllowedSessionList?.FirstOrDefault(m =>
                    m.EventSessionId == sessionId);

            if (sessionInMyAgenda != null)
            {
                sessionInMyAgenda.IsFavorite = isFavorite;
            }

            Task.Run(() => { GuideApiClient.UpdateFavoriteSession(sessionId, isFavorite); });
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Passes the current local filter values so the popup can start from the user's present
    /// choices.
    /// </summary>
    [RelayCommand]
    private void OpenFilter()
    {
        try
        {
            NeedToOpenFilterPopup?.Invoke(_selectedSessionType, _selectedFavoriteType, _selectedTag);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Gets the session list filtered by whether or not the user has selected
    /// to only see favorites and by what was entered in the search session name textbox
    /// </summary>
    /// <returns></returns>
    private List<SessionListItemViewModel> GetFilteredSessionList()
    {
        try
        {
            // Works on a copy, so none of the filtering below changes the cached lists.
            var filteredSessionList = ShowAllowedSessions
                ? new List<SessionListItemViewModel>(_allowedSessionsList)
                : new List<SessionListItemViewModel>(_allSessionsList);

            if (_selectedFavoriteType == FavoriteTypes.Favorites)
            {
                filteredSessionList = filteredSessionList.Where(m => m.IsFavorite).ToList();
            }

            // The tag must equal a session's TagName exactly, including case.
            if (!string.IsNullOrEmpty(_selectedTag))
            {
                filteredSessionList = filteredSessionList.Where(m => m.Tags.Any(t => t.TagName == _selectedTag))
                    .ToList();
            }

            if (!string.IsNullOrEmpty(SearchText))
            {
                // Case-insensitive by lowering both sides. An empty or null SearchText applies no
                // title filter.
                filteredSessionList = filteredSessionList.Where(x => x.Title.ToLower().Contains(SearchText.ToLower()))
                    .ToList();
            }

            // Sorts by day, then start time, then end time, then title. This order also places
            // sessions correctly within each list group.
            return filteredSessionList
                .OrderBy(m => m.StartDateInEventTimeZone.Date)
                .ThenBy(m => m.StartDateInEventTimeZone)
                .ThenBy(m => m.EndDateInEventTimeZone)
                .ThenBy(m => m.Title)
                .ToList();
        }
        catch (Exception e)
        {
            e.LogException();
            return new List<SessionListItemViewModel>();
        }
    }


    /// <summary>
    /// Gets today's date if there are sessions on it, otherwise the first session date.
    /// If there are no sessions, returns the event start date, or today if that is not known.
    /// </summary>
    /// <returns></returns>
    private DateTime GetInitialValueForSelectedDate()
    {
        // Chooses the day the calendar opens on.
        DateTime returnDate;
        DateTime todaysDate = DateTime.Now.Date;

        try
        {
            // With no sessions, the event's start date converted into the event time zone is used.
            // Device-local today is used when the event has no start date or the conversion
            // returns null.
            if (_allSessionsList == null || _allSessionsList.Count < 1)
            {
                DateTime? eventStartDateInUtc = SelectedEventHelper.Instance.EventInfo.EventStartDateInUtc?.Date;

                if (!eventStartDateInUtc.HasValue)
                {
                    returnDate = todaysDate;
                }
                else
                {
                    var eventStartDate = DateTimeHelper.ConvertToRegionalDateTime(eventStartDateInUtc.Value,
                        SelectedEventHelper.Instance.EventInfo.EventTimeZone)?.Date;
                    returnDate = eventStartDate ?? todaysDate;
                }
            }
            else
            {
                // "Today" is taken in the event's time zone, falling back to UTC when the
                // conversion returns null, so it compares on the same basis as
                // StartDateInEventTimeZone.
                DateTime todaysDateInEventTimeZone =
                    (DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow,
                        SelectedEventHelper.Instance.EventInfo.EventTimeZone) ?? DateTime.UtcNow).Date;

                // If any session starts today, today is used. Otherwise the day of the earliest
                // session is used, whether that day is past or future.
                if (_allSessionsList.Any(s => s.StartDateInEventTimeZone.Date == todaysDateInEventTimeZone))
                {
                    returnDate = todaysDateInEventTimeZone;
                }
                else
                {
                    returnDate = _allSessionsList.OrderBy(s => s.StartDateInEventTimeZone).First().StartDateInEventTimeZone.Date;
                }
            }
        }
        catch (Exception e)
        {
            e.LogException();
            // On any exception the device's local date is used.
            returnDate = todaysDate;
        }

        return returnDate;
    }

    /// <summary>
    /// Grows the list by one page and rebuilds the day groups from the visible portion.
    /// </summary>
    private void RebuildGroupedSessionSearchResultList(List<SessionListItemViewModel> sessionSearchResultsList)
    {
        try
        {
            if (sessionSearchResultsList == null)
            {
                return;
            }

            // Takes up to one more page than is currently shown. For example, with a page size of
            // 20 and 45 results, successive calls show 20, then 40, then 45.
            var dataToShow = sessionSearchResultsList.Take(_numListItemsLoaded + CommonHelper.InfiniteScrollingRowsPerPage).ToList();
            _numListItemsLoaded = dataToShow.Count;
            // Groups are keyed by the uppercase "ddd, MMM dd" label. Because the items are sorted
            // by start time first, the groups come out in date order.
            var dataGroups = dataToShow.OrderBy(eventSession => eventSession.StartDateInEventTimeZone)
                .ThenBy(eventSession => eventSession.EndDateInEventTimeZone)
                .ThenBy(eventSession => eventSession.Title)
                .GroupBy(eventSession =>
                    eventSession.StartDateInEventTimeZone.ToString("ddd, MMM dd", Strings.Culture)
                        .ToUpper())
                .Select(eventSessionGroup => new SessionListItemViewModelGroup(eventSessionGroup.Key, eventSessionGroup));

            // Replacing the collection raises a single property change, so the bound view reloads
            // all groups at once.
            GroupedAllSessionsList = new ObservableCollection<SessionListItemViewModelGroup>(dataGroups);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Give us an updated list of sessions trimmed appropriately
    /// </summary>
    private void ReloadSessionLists()
    {
        try
        {
            // Refreshes the helper's cache first, then takes the new lists, replacing null with
            // empty lists.
            SelectedEventHelper.Instance.ReloadSessionList();
            _allSessionsList = SelectedEventHelper.Instance.SessionList ?? new List<SessionListItemViewModel>();
            _allowedSessionsList = SelectedEventHelper.Instance.AllowedSessionList ?? new();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    [RelayCommand]
    private void ShowCalendarView()
    {
        try
        {
            // Reloads the lists before switching. Setting the mode runs
            // OnIsListViewModeSelectedChanged, which updates IsListViewDisplayed.
            ReloadSessionLists();
            IsListViewModeSelected = false;
            ShowSessionsForSelectedDisplayMode();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    [RelayCommand]
    private void ShowListView()
    {
        try
        {
            // Same sequence as ShowCalendarView but selects list mode.
            ReloadSessionLists();
            IsListViewModeSelected = true;
            ShowSessionsForSelectedDisplayMode();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    [RelayCommand]
    private void NextSession()
    {
        try
        {
            if (!IsNextEnabled)
            {
                return;
            }

            // Searches the unfiltered master list, so the next day may show no sessions once
            // filters are applied. The earliest session after the selected day decides the new
            // day.
            var nextSessionGroup = _allSessionsList.Where(s => s.StartDateInEventTimeZone.Date > SelectedDateInEventTimeZone)
                .OrderBy(s => s.StartDateInEventTimeZone).ToList();

            if (!nextSessionGroup.Any())
            {
                // Disables the button if no later day is found, for example after the lists were
                // reloaded.
                IsNextEnabled = false;
                return;
            }

            SelectedDateInEventTimeZone = nextSessionGroup.First().StartDateInEventTimeZone.Date;

            ShowSessionsForCalendarView();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    [RelayCommand]
    private void PreviousSession()
    {
        try
        {
            if (!IsPreviousEnabled)
            {
                return;
            }

            // Mirror of NextSession: the latest session before the selected day decides the new
            // day.
            var previousSessionGroup = _allSessionsList.Where(s => s.StartDateInEventTimeZone.Date < SelectedDateInEventTimeZone)
                .OrderByDescending(s => s.StartDateInEventTimeZone).ToList();

            if (!previousSessionGroup.Any())
            {
                IsPreviousEnabled = false;
                return;
            }

            SelectedDateInEventTimeZone = previousSessionGroup.First().StartDateInEventTimeZone.Date;

            ShowSessionsForCalendarView();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Timer callback. It restarts paging so search results begin at the first page, then
    /// redisplays.
    /// </summary>
    private void ShowSearchResults()
    {
        try
        {
            ResetGroupedAllSessionsList();
            ShowSessionsForSelectedDisplayMode();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Show the sessions for today.  Load next/previous dates.
    /// </summary>
    private void ShowSessionsForCalendarView()
    {
        try
        {
            // The buttons reflect days in the unfiltered list, matching how NextSession and
            // PreviousSession move between days.
            IsPreviousEnabled = _allSessionsList.Any(s => s.StartDateInEventTimeZone.Date < SelectedDateInEventTimeZone);
            IsNextEnabled = _allSessionsList.Any(s => s.StartDateInEventTimeZone.Date > SelectedDateInEventTimeZone);

            var filteredSessionGroup = GetFilteredSessionList() ?? new List<SessionListItemViewModel>();
            // Keeps only filtered sessions starting on the selected day.
            // SelectedDateInEventTimeZone has no time part, so the day comparison is exact.
            var todaysSessions = filteredSessionGroup.Where(s => s.StartDateInEventTimeZone.Date == SelectedDateInEventTimeZone)
                .ToList();

            SessionListForSelectedDate = new ObservableCollection<SessionListItemViewModel>(todaysSessions);
            ScrollToSelectedSessionEvent?.Invoke();
        }
        catch(Exception e)
        {
            e.LogException();
            // On failure the day's list is cleared rather than left stale.
            SessionListForSelectedDate = new ObservableCollection<SessionListItemViewModel>();
        }
    }

    /// <summary>
    /// Empties the list and sets the paging count back to zero, so the next LoadMore starts from
    /// the first page.
    /// </summary>
    private void ResetGroupedAllSessionsList()
    {
        try
        {
            _numListItemsLoaded = 0;
            GroupedAllSessionsList = new ObservableCollection<SessionListItemViewModelGroup>();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Adds one page of filtered results to the list view. The guard stops a nested or repeated
    /// call while one is running.
    /// </summary>
    [RelayCommand]
    private void LoadMore()
    {
        try
        {
            if (_isListLoading)
            {
                return;
            }

            _isListLoading = true;
            var sessionSearchResultsList = GetFilteredSessionList() ?? new List<SessionListItemViewModel>();

            // Also filters titles by the search text, comparing case-insensitively in the current
            // culture.
            sessionSearchResultsList = string.IsNullOrEmpty(SearchText)
                ? sessionSearchResultsList.ToList()
                : sessionSearchResultsList.Where(x => x.Title.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase)).ToList();

            // When every result is already shown, nothing is rebuilt. With zero results and a
            // count of zero, the list stays as it was.
            if (_numListItemsLoaded >= sessionSearchResultsList.Count)
            {
                return;
            }

            RebuildGroupedSessionSearchResultList(sessionSearchResultsList);
        }
        catch (Exception e)
        {
            e.LogException();
            GroupedAllSessionsList = new ObservableCollection<SessionListItemViewModelGroup>();
        }
        finally
        {
            // Raised on every exit so the tag chips refresh alongside the list.
            OnPropertyChanged(nameof(SessionTags));
            _isListLoading = false;
        }
    }

    /// <summary>
    /// Closing the search bar clears the text, which runs LoadMore through OnSearchTextChanged
    /// before the full redisplay.
    /// </summary>
    partial void OnShowSearchBarChanged(bool value)
    {
        if (!value)
        {
            SearchText = null;
        }
        ShowSessionsForSelectedDisplayMode();
    }

    /// <summary>
    /// While searching, the list stays displayed. The chosen mode takes effect when the search bar
    /// closes and ShowSessionsForSelectedDisplayMode runs.
    /// </summary>
    partial void OnIsListViewModeSelectedChanged(bool value)
    {
        if (!ShowSearchBar)
        {
            IsListViewDisplayed = value;
        }
    }

    /// <summary>
    /// Every change to the text runs LoadMore immediately, keeping the current page count. The
    /// debounced restart from the first page comes from ShowSearchResults.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        LoadMore();
    }

    /// <summary>
    /// The list view wins whenever the search bar is open, because search results are shown only in
    /// list form.
    /// </summary>
    private void ShowSessionsForSelectedDisplayMode()
    {
        try
        {
            if (IsListViewModeSelected || ShowSearchBar)
            {
                LoadMore();
                IsListViewDisplayed = true;
            }
            else
            {
                ShowSessionsForCalendarView();
                IsListViewDisplayed = false;
            }
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// Sign-in is checked before registration, so a signed-out user sees the sign-in message even
    /// if they would also be unregistered.
    /// </summary>
    private void UpdateMustBeRegisteredUserMessage()
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                MustBeRegisteredUserMessage = Strings.LogInRequiredToAddSessionToListMessage;
                return;
            }

            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                MustBeRegisteredUserMessage = Strings.RegistrationRequiredToAccessMyAgenda + Environment.NewLine + Environment.NewLine + Strings.LogInAsDifferentUserMessage;
                return;
            }

            MustBeRegisteredUserMessage = null;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
}
