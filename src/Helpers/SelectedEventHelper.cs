/*
 * Keeps one shared copy of the currently selected event and caches that event's lists, which are
 * fetched from the guide API. Load clears everything through UnloadEvent, then fetches the event
 * info and the signed-in user's attendee profile. Each list is fetched on its first read once an
 * event is loaded, then converted to view models and sorted, and kept until a Reload method or
 * UnloadEvent sets it back to null. The list and profile loaders each overwrite
 * LastFetchResultCode, so merely reading a list property can change that code. Session loading
 * also works out ticket-based access, which the session poll check reads later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Event.Contacts;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.ViewModel.Event.Surveys;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using static EvdeTo.ViewModel.Event.Sessions.SessionTypes;

namespace EvdeTo.Helpers
{
    public class SelectedEventHelper
    {
        #region Singleton Implementation

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode builds the instance once, on the first
        /// access of Instance; every caller of Instance then shares the same cached event state.
        /// </summary>
        private static readonly Lazy<SelectedEventHelper> LazyInstance =
            new Lazy<SelectedEventHelper>(() => new SelectedEventHelper());

        public static SelectedEventHelper Instance => LazyInstance.Value;

        #endregion Singleton Implementation

        #region Variables

        private List<ViewModel.Event.AttendeeList.AttendeeListItemViewModel> _attendeeList;
        private List<ViewModel.Event.Contacts.ContactListItemViewModel> _capturedContactsList;
        private EventInfoModel _eventInfo;
        private List<SurveySummaryViewModel> _surveyList;
        private List<ViewModel.Event.Sessions.SessionListItemViewModel> _sessionList;
        private List<ViewModel.Event.Sessions.SessionListItemViewModel> _allowedSessionList;
        private List<ViewModel.Event.Sessions.SessionTagViewModel> _sessionTags;
        private List<ViewModel.Event.Speakers.EventSpeakerSummaryViewModel> _speakerList;
        private List<ViewModel.Event.Exhibitors.EventExhibitorSummaryViewModel> _exhibitorList;
        private List<ViewModel.Event.Sponsors.EventSponsorSummaryViewModel> _sponsorList;
        private List<EventPhotoModel> _eventPhotos;
        private AttendeeModel _userProfile;
        /// <summary>
        /// Threshold for EventEndedLongAgo: an event counts as long over only when strictly more
        /// than this many days have passed since its UTC end.
        /// </summary>
        private static readonly int EventEndedLongAgoDurationInDays = 7;

        public static string DefaultProfileImage = "user_placeholder.png";

        #endregion Variables

        #region Public Properties

        /// <summary>
        /// Load and UnloadEvent both set this to false, so each newly loaded event starts with it
        /// false; nothing here sets it true, which only its public setter can do.
        /// </summary>
        public bool HasWelcomeImageBeenShown { get; set; }

        /// <summary>
        /// Copied from the event info only when the guide app is enabled for the event; otherwise
        /// it keeps the false that UnloadEvent left.
        /// </summary>
        public bool IsModeratorForEvent { get; private set; }

        public EventInfoModel EventInfo
        {
            get => _eventInfo;
            // Every assignment mirrors the event id into SettingsHelper.LastEventId, so
            // UnloadEvent, which assigns null, stores 0 there.
            private set
            {
                _eventInfo = value;
                SettingsHelper.Instance.LastEventId = _eventInfo?.EventId ?? 0;
            }
        }

        /// <summary>
        /// Like the other list properties, the getter returns null while no event is loaded and
        /// fetches on the first read. A failed fetch leaves the field null, so every later read
        /// calls the API again until one succeeds. The setter only assigns and never fetches, which
        /// is how the Reload and Unload methods clear the cache.
        /// </summary>
        public List<SurveySummaryViewModel> SurveyList
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_surveyList == null)
                {
                    LoadSurveyListForEvent();
                }

                return _surveyList;
            }
            set => _surveyList = value;
        }

        /// <summary>
        /// Shares LoadSessionListForEvent with AllowedSessionList: when either field is null,
        /// reading that property rebuilds both lists and also clears SessionTags.
        /// </summary>
        public List<ViewModel.Event.Sessions.SessionListItemViewModel> SessionList
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_sessionList == null)
                {
                    LoadSessionListForEvent();
                }

                return _sessionList;
            }
            set => _sessionList = value;
        }

        /// <summary>
        /// Set only by LoadSessionListForEvent, when at least one API session lists ticket names.
        /// An empty session response leaves it as it was, and UnloadEvent resets it to false.
        /// </summary>
        public bool EventHasTicketsForSessions { get; private set; }

        /// <summary>
        /// The subset of SessionList that the user may attend. When the event has no session
        /// tickets, it holds the same visible sessions as SessionList.
        /// </summary>
        public List<ViewModel.Event.Sessions.SessionListItemViewModel> AllowedSessionList
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_allowedSessionList == null)
                {
                    LoadSessionListForEvent();
                }

                return _allowedSessionList;
            }
            set => _allowedSessionList = value;
        }

        /// <summary>
        /// Each session fetch whose API call succeeds resets the three filter values: the type to
        /// All, the favorite type to DefaultSessionListFilterFavoriteType and the tag to null.
        /// </summary>
        public ViewModel.Event.Sessions.SessionTypes SessionListFilterSessionType { get; set; }

        /// <summary>
        /// A public field that is copied into SessionListFilterFavoriteType on each successful
        /// session fetch, so a change takes effect at the next session load.
        /// </summary>
        public ViewModel.Event.Sessions.FavoriteTypes DefaultSessionListFilterFavoriteType;
        public ViewModel.Event.Sessions.FavoriteTypes SessionListFilterFavoriteType { get; set; }

        public string SessionListFilterTag { get; set; }

        /// <summary>
        /// Built from SessionList rather than from its own API call; see LoadSessionTagsList.
        /// </summary>
        public List<ViewModel.Event.Sessions.SessionTagViewModel> SessionTags
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_sessionTags == null)
                {
                    LoadSessionTagsList();
                }

                return _sessionTags;
            }
            set => _sessionTags = value;
        }

        public List<ViewModel.Event.Speakers.EventSpeakerSummaryViewModel> SpeakerList
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_speakerList == null)
                {
                    LoadSpeakerListForEvent();
                }

                return _speakerList;
            }
            set => _speakerList = value;
        }

        public List<ViewModel.Event.Exhibitors.EventExhibitorSummaryViewModel> ExhibitorList
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_exhibitorList == null)
                {
                    LoadExhibitorListForEvent();
                }

                return _exhibitorList;
            }
            set => _exhibitorList = value;
        }

        public List<ViewModel.Event.Sponsors.EventSponsorSummaryViewModel> SponsorList
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_sponsorList == null)
                {
                    LoadSponsorListForEvent();
                }

                return _sponsorList;
            }
            set => _sponsorList = value;
        }

        public List<ViewModel.Event.AttendeeList.AttendeeListItemViewModel> AttendeeList
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_attendeeList == null)
                {
                    LoadAttendeeListForEvent();
                }

                return _attendeeList;
            }
            set => _attendeeList = value;
        }

        /// <summary>
        /// The async counterpart of the lazy list properties. The contacts cache has no public
        /// setter and is cleared by ReloadContactsList or UnloadEvent. Any exception is logged and
        /// turned into a null result.
        /// </summary>
        public async Task<List<ViewModel.Event.Contacts.ContactListItemViewModel>> GetCachedContactsList()
        {
            try
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_capturedContactsList == null)
                {
                    await LoadContacts();
                }

                return _capturedContactsList;
            }
            catch (Exception e)
            {
                e.LogException();
            }

            return null;
        }

        public List<EventPhotoModel> EventPhotos
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                if (_eventPhotos == null)
                {
                    LoadEventPhotos();
                }

                return _eventPhotos;
            }
            private set => _eventPhotos = value;
        }

        /// <summary>
        /// The three counters are refreshed only by ReloadUnreadMessageAndNotificationCount and are
        /// zeroed by UnloadEvent.
        /// </summary>
        public int UnreadNotificationsCount { get; private set; }

        public int UnreadMessagesCount { get; private set; }

        public int PendingMeetingsCount { get; private set; }

        /// <summary>
        /// Unlike the list properties, this getter never fetches. LoadUserProfile fills the profile
        /// during Load, and reads return null while no event is loaded, even if the field is set.
        /// </summary>
        public AttendeeModel UserProfile
        {
            get
            {
                if (!IsEventLoaded())
                {
                    return null;
                }

                return _userProfile;
            }
            set => _userProfile = value;
        }

        /// <summary>
        /// Holds the result of the most recent loader. It is null while a loader runs, or when
        /// LoadUserProfile stops early for a signed-out user or an empty email. Because lazy
        /// getters run loaders, read it straight after the call whose outcome you need.
        /// </summary>
        public ResultCodes? LastFetchResultCode { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The Reload methods only drop the cached value; the fetch happens on the next read of the
        /// property.
        /// </summary>
        public void ReloadAttendeeList()
        {
            try
            {
                AttendeeList = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void ReloadContactsList()
        {
            try
            {
                _capturedContactsList = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void ReloadExhibitorList()
        {
            try
            {
                ExhibitorList = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Clears only SessionList. The next SessionList read reruns LoadSessionListForEvent, which
        /// also rebuilds AllowedSessionList and clears SessionTags.
        /// </summary>
        public void ReloadSessionList()
        {
            try
            {
                SessionList = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void ReloadSpeakerList()
        {
            try
            {
                SpeakerList = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void ReloadSponsorList()
        {
            try
            {
                SponsorList = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void ReloadEventPhotos()
        {
            try
            {
                EventPhotos = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Returns false only when the event-info fetch fails or throws. A failed profile fetch
        /// still gives true, with LastFetchResultCode holding the profile result.
        /// </summary>
        public bool Load(int eventId)
        {
            try
            {
                HasWelcomeImageBeenShown = false;
                // Clears every cache and the previous EventInfo before fetching, so a failed load
                // leaves no event loaded and IsEventLoaded returns false.
                UnloadEvent();

                LastFetchResultCode = null;
                ApiCommandResult<EventInfoModel> response = GuideApiClient.GetEventInfo(eventId);

                // A null response or null Data counts as failure. The code recorded is the
                // response's own code, or Error when there was no response at all. The other
                // loaders follow the same pattern.
                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return false;
                }

                LastFetchResultCode = response.ResultCode;
                // Assigning through the property stores the new id in SettingsHelper.LastEventId.
                EventInfo = response.Data;

                // With the guide app disabled, the moderator flag and the user profile are skipped
                // and stay as UnloadEvent left them.
                if (!response.Data.IsGuideAppEnabled)
                {
                    return true;
                }

                IsModeratorForEvent = EventInfo.IsUserModeratorForEvent;

                // Overwrites LastFetchResultCode with the profile outcome, or with null when the
                // user is not signed in.
                LoadUserProfile();
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Public so that callers can force a fetch. An API failure or a null conversion leaves
        /// both lists null, since they are cleared first, so the next read of either property
        /// retries.
        /// </summary>
        public bool LoadSessionListForEvent()
        {
            try
            {
                // Clearing SessionTags here makes the tag list rebuild from the new sessions on
                // its next read.
                SessionList = null;
                AllowedSessionList = null;
                SessionTags = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<EventSessionSummaryModel>> response = GuideApiClient.GetEventSessionList();

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return false;
                }

                LastFetchResultCode = response.ResultCode;

                // The filters are reset only after the session API call has succeeded.
                SessionListFilterSessionType = All;
                SessionListFilterFavoriteType = DefaultSessionListFilterFavoriteType;
                SessionListFilterTag = null;

                // An empty response gives empty lists and leaves EventHasTicketsForSessions
                // untouched.
                if (response.Data.Count == 0)
                {
                    SessionList = new List<ViewModel.Event.Sessions.SessionListItemViewModel>();
                    AllowedSessionList = new List<ViewModel.Event.Sessions.SessionListItemViewModel>();
                    return true;
                }

                var convertedSessions = ConvertModelHelper.ConvertApiEventSessionSummaryToViewModels(response.Data);

                if (convertedSessions == null)
                {
                    LastFetchResultCode = ResultCodes.ExceptionCaught;
                    return false;
                }

                // Sorts by start time and breaks ties with the later end first. For example, two
                // sessions that start at 9:00 and end at 10:00 and 11:00 come out as the 11:00
                // one, then the 10:00 one.
                var sortedSessions = new List<ViewModel.Event.Sessions.SessionListItemViewModel>(convertedSessions
                    .OrderBy(x => x.StartDateInEventTimeZone)
                    .ThenByDescending(x => x.EndDateInEventTimeZone));

                SessionList = new List<ViewModel.Event.Sessions.SessionListItemViewModel>();
                AllowedSessionList = new List<ViewModel.Event.Sessions.SessionListItemViewModel>();

                // Worked out from the raw API models: a single session with any ticket name
                // switches the whole event to ticket-based access.
                EventHasTicketsForSessions = response.Data.Any(s => s.TicketNamesForSession.Any());

                // Without tickets, every visible session is both listed and allowed, and the Show
                // flags are not touched.
                if (!EventHasTicketsForSessions)
                {
                    foreach (ViewModel.Event.Sessions.SessionListItemViewModel resultSession in sortedSessions)
                    {
                        if (resultSession.IsVisible)
                        {
                            AllowedSessionList.Add(resultSession);
                            SessionList.Add(resultSession);
                        }
                    }

                    return true;
                }

                // Stays empty for an unregistered user, so only sessions with no required tickets
                // become allowed.
                var registeredSessionIds = new List<int>();

                // Registration is judged from UserProfile, which Load fills only for a signed-in
                // user of a guide-enabled event.
                bool isUserRegisteredForEvent = IsUserRegisteredForEvent();
                if (isUserRegisteredForEvent)
                {
                    ApiCommandResult<RegisteredSessionsForAttendeeModel> registeredSessionsResponse = GuideApiClient.GetRegisteredSessionsForAttendee();

                    // If this second call fails, the whole load fails and both lists are reset
                    // to null so the next read retries. LastFetchResultCode carries the
                    // registered-sessions result code.
                    if (registeredSessionsResponse?.Data == null || registeredSessionsResponse.ResultCode != ResultCodes.Success)
                    {
                        LastFetchResultCode = registeredSessionsResponse?.ResultCode ?? ResultCodes.Error;
                        SessionList = null;
                        AllowedSessionList = null;
                        return false;
                    }

                    LastFetchResultCode = registeredSessionsResponse.ResultCode;
                    registeredSessionIds = registeredSessionsResponse.Data.RegisteredSessionIds;
                }

                foreach (ViewModel.Event.Sessions.SessionListItemViewModel resultSession in sortedSessions)
                {
                    // Both flags are cleared first, so at most one ends up true, set by whichever
                    // branch is taken below.
                    resultSession.ShowAttendeeNotAllowed = false;
                    resultSession.ShowRegistrationRequired = false;

                    if (!resultSession.IsVisible)
                    {
                        continue;
                    }

                    // Traced for a registered user with registered id 12: a session with an empty
                    // RequiredTicketsList, or with id 12, goes into both lists. Any other ticketed
                    // session is flagged ShowAttendeeNotAllowed and listed only in SessionList. It
                    // is dropped from both when HideRestrictedSessions is on and the user is
                    // neither a customer user nor a cloud user. An unregistered user gets
                    // ShowRegistrationRequired instead.
                    if (string.IsNullOrEmpty(resultSession.RequiredTicketsList) ||
                        registeredSessionIds.Any(sId => sId == resultSession.EventSessionId))
                    {
                        AllowedSessionList.Add(resultSession);
                    }
                    else if (isUserRegisteredForEvent)
                    {
                        if ((EventInfo?.HideRestrictedSessions ?? false) && !CanUserViewRestrictedSessionsRegardlessOfSettings())
                        {
                            continue;
                        }

                        resultSession.ShowAttendeeNotAllowed = true;
                    }
                    else
                    {
                        if ((EventInfo?.HideRestrictedSessions ?? false) && !CanUserViewRestrictedSessionsRegardlessOfSettings())
                        {
                            continue;
                        }

                        resultSession.ShowRegistrationRequired = true;
                    }

                    SessionList.Add(resultSession);
                }
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects distinct tags across SessionList, skipping a tag when an already collected view
        /// model's Name equals its TagName, so the first tag met for each name is kept. Sessions
        /// with null Tags add nothing.
        /// </summary>
        private void LoadSessionTagsList()
        {
            try
            {
                // Set to an empty list first, so an early return leaves it empty rather than null.
                // The exception is when the SessionList read below triggers a session load,
                // because that load resets SessionTags to null.
                SessionTags = new List<ViewModel.Event.Sessions.SessionTagViewModel>();

                if (SessionList?.Any() != true)
                {
                    return;
                }

                var tempSessionTags = new List<ViewModel.Event.Sessions.SessionTagViewModel>();
                foreach (ViewModel.Event.Sessions.SessionListItemViewModel session in SessionList)
                {
                    if (session.Tags == null)
                    {
                        continue;
                    }

                    foreach (SessionTagModel tag in session.Tags)
                    {
                        if (tempSessionTags.Any(m => m.Name == tag.TagName))
                        {
                            continue;
                        }

                        tempSessionTags.Add(new ViewModel.Event.Sessions.SessionTagViewModel(tag));
                    }
                }

                // For sessions tagged Cloud, AI and Cloud again, this gives AI, then Cloud.
                SessionTags = tempSessionTags.OrderBy(t => t.Name).ToList();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Unlike the other loaders, a successful response with null Data is treated as an empty
        /// survey list rather than a failure. Surveys are sorted by CloseDate, earliest first.
        /// </summary>
        private void LoadSurveyListForEvent()
        {
            try
            {
                SurveyList = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<EventSurveyListItemModel>> response = GuideApiClient.GetEventSurveyList();

                if (response?.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return;
                }

                LastFetchResultCode = response.ResultCode;

                if (response.Data == null || response.Data.Count == 0)
                {
                    SurveyList = new List<SurveySummaryViewModel>();
                }
                else
                {
                    ObservableCollection<SurveySummaryViewModel> convertedSurveys = ConvertModelHelper.ConvertApiEventSurveySummaryToViewModels(response.Data);

                    if (convertedSurveys == null)
                    {
                        LastFetchResultCode = ResultCodes.ExceptionCaught;
                        return;
                    }

                    var sortedSurveys = new List<SurveySummaryViewModel>(convertedSurveys
                        .OrderBy(x => x.CloseDate));

                    SurveyList = new List<SurveySummaryViewModel>(sortedSurveys);
                }
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
            }
        }

        /// <summary>
        /// Returns false on an API failure, a null conversion or an exception, and SpeakerList
        /// stays null in all three cases.
        /// </summary>
        public bool LoadSpeakerListForEvent()
        {
            try
            {
                SpeakerList = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<EventSpeakerSummaryModel>> response = GuideApiClient.GetEventSpeakerList();

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return false;
                }

                LastFetchResultCode = response.ResultCode;

                if (response.Data.Count == 0)
                {
                    SpeakerList = new List<EventSpeakerSummaryViewModel>();
                }
                else
                {
                    ObservableCollection<EventSpeakerSummaryViewModel> convertedSpeakers = ConvertModelHelper.ConvertApiEventSpeakerListToViewModels(response.Data);

                    if (convertedSpeakers == null)
                    {
                        LastFetchResultCode = ResultCodes.ExceptionCaught;
                        return false;
                    }

                    // Keeps the converter's order; unlike sponsors and attendees, no sort is
                    // applied.
                    SpeakerList = new List<EventSpeakerSummaryViewModel>(convertedSpeakers);
                }
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as LoadSpeakerListForEvent, with the results kept in converter order.
        /// </summary>
        public bool LoadExhibitorListForEvent()
        {
            try
            {
                ExhibitorList = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<EventExhibitorSummaryModel>> response = GuideApiClient.GetEventExhibitorList();

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return false;
                }

                LastFetchResultCode = response.ResultCode;

                if (response.Data.Count == 0)
                {
                    ExhibitorList = new List<ViewModel.Event.Exhibitors.EventExhibitorSummaryViewModel>();
                }
                else
                {
                    ObservableCollection<ViewModel.Event.Exhibitors.EventExhibitorSummaryViewModel> convertedExhibitors = ConvertModelHelper.ConvertApiEventExhibitorListToViewModels(response.Data);

                    if (convertedExhibitors == null)
                    {
                        LastFetchResultCode = ResultCodes.ExceptionCaught;
                        return false;
                    }

                    ExhibitorList = new List<ViewModel.Event.Exhibitors.EventExhibitorSummaryViewModel>(convertedExhibitors);
                }
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
                return false;
            }

            return true;
        }

        /// <summary>
        /// A void counterpart of the public loaders: failure shows only through LastFetchResultCode
        /// and a null SponsorList. Sponsors are ordered by Name.
        /// </summary>
        private void LoadSponsorListForEvent()
        {
            try
            {
                SponsorList = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<EventSponsorSummaryModel>> response = GuideApiClient.GetEventSponsorList();

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return;
                }

                LastFetchResultCode = response.ResultCode;

                if (response.Data.Count == 0)
                {
                    SponsorList = new List<ViewModel.Event.Sponsors.EventSponsorSummaryViewModel>();
                }
                else
                {
                    ObservableCollection<ViewModel.Event.Sponsors.EventSponsorSummaryViewModel> convertedSponsors = ConvertModelHelper.ConvertApiEventSponsorListToViewModels(response.Data);

                    if (convertedSponsors == null)
                    {
                        LastFetchResultCode = ResultCodes.ExceptionCaught;
                        return;
                    }

                    var sortedSponsors = new List<ViewModel.Event.Sponsors.EventSponsorSummaryViewModel>(convertedSponsors
                        .OrderBy(x => x.Name));

                    SponsorList = new List<ViewModel.Event.Sponsors.EventSponsorSummaryViewModel>(sortedSponsors);
                }
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
            }
        }

        /// <summary>
        /// Attendees are ordered by FirstName. An empty response still goes through the converter
        /// instead of taking an empty-list shortcut.
        /// </summary>
        private void LoadAttendeeListForEvent()
        {
            try
            {
                AttendeeList = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<EventAttendeeListItemModel>> response = GuideApiClient.GetEventAttendeeList();

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return;
                }

                LastFetchResultCode = response.ResultCode;

                ObservableCollection<ViewModel.Event.AttendeeList.AttendeeListItemViewModel> convertedAttendees = ConvertModelHelper.ConvertApiEventAttendeeListToViewModel(response.Data ?? new List<EventAttendeeListItemModel>());

                if (convertedAttendees == null)
                {
                    LastFetchResultCode = ResultCodes.ExceptionCaught;
                    return;
                }

                var sortedSponsors = new List<ViewModel.Event.AttendeeList.AttendeeListItemViewModel>(convertedAttendees
                    .OrderBy(x => x.FirstName));

                AttendeeList = sortedSponsors.ToList();
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
            }
        }

        /// <summary>
        /// Awaits the contact fetch, then adds the signed-in user's own profile as a contact when
        /// the converter returns one. It then sorts everything by FirstName, so the user appears
        /// among the captured contacts.
        /// </summary>
        private async Task LoadContacts()
        {
            try
            {
                // Cleared first, so a failure leaves the cache null and the next
                // GetCachedContactsList call fetches again.
                _capturedContactsList = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<ContactListItemApiModel>> response = await GuideApiClient.GetContactList();

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return;
                }

                LastFetchResultCode = response.ResultCode;

                ObservableCollection<ViewModel.Event.Contacts.ContactListItemViewModel> convertedContacts = ConvertModelHelper.ConvertApiCapturedContactToViewModel(response.Data ?? new List<ContactListItemApiModel>());

                if (convertedContacts == null)
                {
                    LastFetchResultCode = ResultCodes.ExceptionCaught;
                    return;
                }

                // UserProfile is read through its getter, which is non-null only while an event is
                // loaded; GetCachedContactsList checks that before calling here.
                ContactListItemViewModel currentUserContact = ConvertModelHelper.ConvertUserProfileToContactListItemViewModel(UserProfile);

                if (currentUserContact != null)
                {
                    convertedContacts.Add(currentUserContact);
                }

                var sortedContacts = new List<ViewModel.Event.Contacts.ContactListItemViewModel>(convertedContacts
                    .OrderBy(x => x.FirstName));

                _capturedContactsList = sortedContacts.ToList();
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
            }
        }

        /// <summary>
        /// Photos are ordered by DisplayOrder, lowest first.
        /// </summary>
        private void LoadEventPhotos()
        {
            try
            {
                EventPhotos = null;

                LastFetchResultCode = null;
                ApiCommandResult<List<EventPhotoModel>> response = GuideApiClient.GetEventPhotos();

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return;
                }

                LastFetchResultCode = response.ResultCode;
                List<EventPhotoModel> photos = response.Data ?? new List<EventPhotoModel>();

                if (photos == null)
                {
                    LastFetchResultCode = ResultCodes.ExceptionCaught;
                    return;
                }

                EventPhotos = photos.OrderBy(x => x.DisplayOrder).ToList();
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
            }
        }

        /// <summary>
        /// Leaves LastFetchResultCode alone. Signed-out users get all three counts zeroed, while a
        /// failed fetch keeps the previous counts. The event id comes from the argument, not from
        /// EventInfo.
        /// </summary>
        public void ReloadUnreadMessageAndNotificationCount(int eventId)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    UnreadNotificationsCount = 0;
                    UnreadMessagesCount = 0;
                    PendingMeetingsCount = 0;
                    return;
                }

                ApiCommandResult<EventUnreadCountsModel> response = GuideApiClient.GetEventUnreadCounts(eventId);
                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    return;
                }

                UnreadNotificationsCount = response.Data.UnreadNotificationsCount;
                UnreadMessagesCount = response.Data.UnreadMessagesCount;
                PendingMeetingsCount = response.Data.PendingMeetingsCount;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Looks up the attendee by the signed-in user's email. A signed-out user or an empty email
        /// leaves UserProfile null and LastFetchResultCode null, not an error code.
        /// </summary>
        private void LoadUserProfile()
        {
            try
            {
                UserProfile = null;

                LastFetchResultCode = null;
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return;
                }

                string email = SettingsHelper.Instance.Email;
                if (string.IsNullOrEmpty(email))
                {
                    return;
                }

                ApiCommandResult<AttendeeModel> response = GuideApiClient.GetAttendee(email);

                if (response?.Data == null || response.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = response?.ResultCode ?? ResultCodes.Error;
                    return;
                }

                LastFetchResultCode = response.ResultCode;
                UserProfile = response.Data;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.ExceptionCaught;
            }
        }

        public bool IsEventLoaded()
        {
            try
            {
                return EventInfo != null;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Reads the field directly, so unlike the AttendeeList getter it never triggers a fetch.
        /// </summary>
        public bool IsAttendeeListLoaded()
        {
            try
            {
                return _attendeeList != null;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// The lifted comparison is false when UserProfile is null, and a RegistrationId of 0 also
        /// counts as not registered.
        /// </summary>
        public bool IsUserRegisteredForEvent()
        {
            try
            {
                return UserProfile?.RegistrationId > 0;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Customer and cloud users bypass HideRestrictedSessions in LoadSessionListForEvent and
        /// the ticket check in CanAttendeeAccessPollsForSession.
        /// </summary>
        public bool CanUserViewRestrictedSessionsRegardlessOfSettings()
        {
            try
            {
                return UserProfile?.IsCustomerUser == true ||
                       UserProfile?.IsCloudUser == true;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Same rule as CanUserAccessSurveysForEvent: registered attendees, customer users or cloud
        /// users.
        /// </summary>
        public bool CanUserAccessPollsForEvent()
        {
            try
            {
                return IsUserRegisteredForEvent() ||
                       UserProfile?.IsCustomerUser == true ||
                       UserProfile?.IsCloudUser == true;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Order matters: customer and cloud users pass first, then events without session tickets.
        /// EventHasTicketsForSessions reflects the last session load, so before any session load it
        /// is false and every session passes. Otherwise the AllowedSessionList read may fetch
        /// sessions. With no event loaded that list is null, Any throws, and the catch turns the
        /// exception into false.
        /// </summary>
        public bool CanAttendeeAccessPollsForSession(int sessionId)
        {
            try
            {
                if (UserProfile?.IsCustomerUser == true || UserProfile?.IsCloudUser == true)
                {
                    return true;
                }

                if (!EventHasTicketsForSessions)
                {
                    return true;
                }

                return AllowedSessionList.Any(s => s.EventSessionId == sessionId);
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        public bool CanUserAccessSurveysForEvent()
        {
            try
            {
                return IsUserRegisteredForEvent() ||
                       UserProfile?.IsCustomerUser == true ||
                       UserProfile?.IsCloudUser == true;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// For example, an end eight days ago gives TotalDays 8 &gt; 7, which is true, while
        /// exactly seven days gives false. A missing EventInfo throws inside the try and gives
        /// false.
        /// </summary>
        public bool EventEndedLongAgo()
        {
            try
            {
                if (!EventInfo.EventEndDateInUtc.HasValue)
                {
                    return false;
                }

                return (DateTime.UtcNow - EventInfo.EventEndDateInUtc.Value).TotalDays > EventEndedLongAgoDurationInDays;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Clears state through the property setters, which never fetch, and setting EventInfo to
        /// null stores 0 as LastEventId. The session type and favorite filters and
        /// LastFetchResultCode are not reset here; a successful session fetch resets the filters.
        /// </summary>
        public void UnloadEvent()
        {
            try
            {
                AllowedSessionList = null;
                AttendeeList = null;
                _capturedContactsList = null;
                EventHasTicketsForSessions = false;
                EventInfo = null;
                EventPhotos = null;
                ExhibitorList = null;
                HasWelcomeImageBeenShown = false;
                IsModeratorForEvent = false;
                PendingMeetingsCount = 0;
                SessionList = null;
                SessionListFilterTag = null;
                SessionTags = null;
                SpeakerList = null;
                SponsorList = null;
                SurveyList = null;
                UnreadMessagesCount = 0;
                UnreadNotificationsCount = 0;
                UserProfile = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        #endregion Public Methods
    }
}
