/*
 * Converts event-guide API models into the ViewModels the app's pages bind to, and turns a meeting
 * ViewModel back into an API model for sending. Most list converters follow one pattern: they
 * start an empty collection, return it for null or empty input, wrap each API item in order by
 * passing it to the matching ViewModel constructor, and on any exception log it and return a new
 * empty collection, so they never return null. The single-item converters return null for null
 * input or on failure instead. Conversation summaries and posts are enriched by matching an email
 * against SelectedEventHelper.Instance.AttendeeList, and the meeting conversion reads
 * SelectedEventHelper.Instance.EventInfo, so the selected event must be loaded before these are
 * called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Maui.Core.Extensions;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Event.Contacts;
using EvdeTo.ViewModel.Event.GamesAndPrizes;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.ViewModel.Event.Messages;
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.ViewModel.Event.Notifications;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.ViewModel.Event.Posts;
using EvdeTo.ViewModel.Event.Questions;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.ViewModel.Event.Sponsors;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.ViewModel.Event.Surveys;
using EvdeTo.ViewModel.MyEvents;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.Helpers
{
    /// <summary>
    /// Converting API models to ViewModels, or ViewModel to API models.
    /// </summary>
    public static class ConvertModelHelper
    {
        /// <summary>
        /// Converting API models to ViewModels for MyEvents events list.
        /// </summary>
        /// <returns>Converted events.</returns>
        public static ObservableCollection<EventListItemViewModel> ConvertApiEventListItemsToViewModels(List<EventListItemModel> eventListItemModels)
        {

            // The try covers the whole loop, so if one constructor throws, the items already
            // converted are thrown away and the caller gets an empty collection, not a partial
            // one.
            try
            {
                var newList = new ObservableCollection<EventListItemViewModel>();

                // Count can never be negative, so this is an empty check; an empty collection is
                // returned instead of null so callers can bind or iterate without a null test.
                if (eventListItemModels == null || eventListItemModels.Count <= 0)
                {
                    return newList;
                }

                foreach (var eventListItemModel in eventListItemModels)
                {
                    // One ViewModel per API item, in the same order; a null element in the list is
                    // passed to the constructor as it is.
                    newList.Add(new EventListItemViewModel(eventListItemModel));
                }

                return newList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                // A new empty collection is returned rather than newList, so no half-filled list
                // leaks out after the logged failure.
                return new ObservableCollection<EventListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting API models to ViewModels for Schedule tab sessions my events.
        /// </summary>
        /// <returns>Converted events.</returns>
        public static ObservableCollection<MyEventListItemViewModel> ConvertApiMyEventListItemsToViewModels(List<MyEventListItemModel> myEventListItemModels)
        {

            try
            {
                var newList = new ObservableCollection<MyEventListItemViewModel>();

                // Null and empty input give the same empty result, so the caller cannot tell "no
                // data" from "no list".
                if (myEventListItemModels == null || myEventListItemModels.Count <= 0)
                {
                    return newList;
                }

                foreach (var myEventListItemModel in myEventListItemModels)
                {
                    // Each item keeps its position, so any ordering the API applied is kept in the
                    // Schedule list.
                    newList.Add(new MyEventListItemViewModel(myEventListItemModel));
                }

                return newList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<MyEventListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting API models to ViewModels for meeting list.
        /// </summary>
        /// <returns>Converted meetings.</returns>
        public static ObservableCollection<MeetingListItemViewModel> ConvertApiMeetingListItemsToViewModels(List<MeetingModel> meetingModels)
        {

            try
            {
                var newList = new ObservableCollection<MeetingListItemViewModel>();

                // Same empty handling as the other list converters: null or zero meetings give an
                // empty, non-null collection.
                if (meetingModels == null || meetingModels.Count <= 0)
                {
                    return newList;
                }

                foreach (var meetingModel in meetingModels)
                {
                    // Meetings are wrapped one-to-one; no filtering or sorting happens here.
                    newList.Add(new MeetingListItemViewModel(meetingModel));
                }

                return newList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<MeetingListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting API models to ViewModels for users available for meeting. They are also able to be added as attendees for meeting.
        /// </summary>
        /// <returns>Converted users.</returns>
        public static ObservableCollection<AttendeeForMeetingViewModel> ConvertApiUsersForMeetingToViewModels(List<MeetingUserModel> usersForMeeting)
        {

            try
            {
                // The returned collection lists users who can be picked as meeting attendees; it
                // starts empty so failures and empty input look alike to the caller.
                var newList = new ObservableCollection<AttendeeForMeetingViewModel>();

                if (usersForMeeting == null || usersForMeeting.Count <= 0)
                {
                    return newList;
                }

                foreach (var user in usersForMeeting)
                {
                    // Each MeetingUserModel gets its own AttendeeForMeetingViewModel; duplicates
                    // in the input are not merged.
                    var userViewModel = new AttendeeForMeetingViewModel(user);
                    newList.Add(userViewModel);
                }

                return newList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                // On any error the caller gets an empty list of candidates, not null.
                return new ObservableCollection<AttendeeForMeetingViewModel>();
            }
        }

        /// <summary>
        /// Converting MeetingViewModel to MeetingModel API model.
        /// </summary>
        /// <returns>Rendered MeetingModel.</returns>
        public static MeetingModel ConvertMeetingViewModelToApiModel(MeetingViewModel viewModel, bool meetingAlreadyExists = true)
        {
            try
            {
                // Null input returns null rather than an empty model, so callers must check before
                // sending the result.
                if (viewModel == null)
                {
                    return null;
                }

                // EventId is taken from the currently selected event, not from the ViewModel; if
                // EventInfo is null the resulting exception is caught below and null is returned.
                // Each date is the ViewModel's day with its time part dropped plus a TimeSpan: a
                // Date of some day at 15:20 with StartTime 09:30 gives that day at 09:30.
                var apiModel = new MeetingModel()
                {
                    MeetingId = viewModel.MeetingId,
                    EventId = SelectedEventHelper.Instance.EventInfo.EventId,
                    Title = viewModel.Title,
                    Location = viewModel.Location,
                    Description = viewModel.Description,
                    StartDate = viewModel.Date.Date + viewModel.StartTime,
                    EndDate = viewModel.Date.Date + viewModel.EndTime,
                };

                // For an existing meeting MeetingUsers is not assigned here, so only the core
                // fields above are sent; attendees are attached only when the meeting is new.
                if (meetingAlreadyExists)
                {
                    return apiModel;
                }

                // A new meeting carries its attendee list, each copied with only UserId and Email;
                // if MeetingAttendees is null, the foreach throws, the catch logs it and null is
                // returned.
                apiModel.MeetingUsers = new List<MeetingUserModel>();

                foreach (var viewModelMeetingAttendee in viewModel.MeetingAttendees)
                {
                    apiModel.MeetingUsers.Add(new MeetingUserModel()
                    {
                        UserId = viewModelMeetingAttendee.UserId,
                        Email = viewModelMeetingAttendee.Email
                    });
                }

                return apiModel;
            }
            catch (Exception exception)
            {
                // Failure returns null, the same as null input, so a null result covers both
                // cases.
                exception.LogException();
                return null;
            }
        }

        /// <summary>
        /// Converting EventSessionSummaryModel API request to ViewModel.
        /// </summary>
        /// <returns>Rendered SessionListItemViewModel.</returns>
        public static ObservableCollection<SessionListItemViewModel> ConvertApiEventSessionSummaryToViewModels(List<EventSessionSummaryModel> apiEventSessions)
        {
            try
            {
                // Session rows for the schedule; the collection is created first so the
                // empty-input path and the normal path return the same type of object.
                var viewModelList = new ObservableCollection<SessionListItemViewModel>();

                if (apiEventSessions == null || apiEventSessions.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiEventSession in apiEventSessions)
                {
                    // Sessions are wrapped in input order; the list is not grouped or sorted here.
                    viewModelList.Add(new SessionListItemViewModel(apiEventSession));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<SessionListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting EventSurveyListItemModel API request to ViewModel.
        /// </summary>
        /// <returns>Rendered SurveySummaryViewModel.</returns>
        public static ObservableCollection<SurveySummaryViewModel> ConvertApiEventSurveySummaryToViewModels(List<EventSurveyListItemModel> eventSurveyListItemModels)
        {
            try
            {
                // Survey rows start from an empty collection; null or zero surveys return it
                // unchanged.
                var viewModelList = new ObservableCollection<SurveySummaryViewModel>();

                if (eventSurveyListItemModels == null || eventSurveyListItemModels.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var eventSurveyListItemModel in eventSurveyListItemModels)
                {
                    // One SurveySummaryViewModel per survey item, in input order.
                    viewModelList.Add(new SurveySummaryViewModel(eventSurveyListItemModel));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<SurveySummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting EventSpeakerSummaryModel API request to ViewModel.
        /// </summary>
        /// <returns>Rendered EventSpeakerSummaryViewModel.</returns>
        public static ObservableCollection<EventSpeakerSummaryViewModel> ConvertApiEventSpeakerListToViewModels(List<EventSpeakerSummaryModel> apiEventSpeakerList)
        {
            try
            {
                // Speaker rows; empty and null input both give an empty collection.
                var viewModelList = new ObservableCollection<EventSpeakerSummaryViewModel>();

                if (apiEventSpeakerList == null || apiEventSpeakerList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiEventSpeaker in apiEventSpeakerList)
                {
                    // Each speaker summary is wrapped as is; duplicates are kept.
                    viewModelList.Add(new EventSpeakerSummaryViewModel(apiEventSpeaker));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<EventSpeakerSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting EventAttendeeListItemModel API request to ViewModel.
        /// </summary>
        /// <returns>Rendered AttendeeListItemViewModel.</returns>
        public static ObservableCollection<AttendeeListItemViewModel> ConvertApiEventAttendeeListToViewModel(List<EventAttendeeListItemModel> eventAttendeeList)
        {
            try
            {
                // Attendee rows; the method name is singular but the result holds one ViewModel
                // per attendee.
                var viewModelList = new ObservableCollection<AttendeeListItemViewModel>();

                if (eventAttendeeList == null || eventAttendeeList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var eventAttendee in eventAttendeeList)
                {
                    // Attendees keep the API order; no filtering by name or email happens here.
                    viewModelList.Add(new AttendeeListItemViewModel(eventAttendee));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<AttendeeListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting EventExhibitorSummaryModel API request to ViewModel.
        /// </summary>
        /// <returns>Rendered EventExhibitorSummaryViewModel.</returns>
        public static ObservableCollection<EventExhibitorSummaryViewModel> ConvertApiEventExhibitorListToViewModels(List<EventExhibitorSummaryModel> apiEventExhibitorList)
        {
            try
            {
                // Exhibitor rows; empty input gives an empty, non-null collection.
                var viewModelList = new ObservableCollection<EventExhibitorSummaryViewModel>();

                if (apiEventExhibitorList == null || apiEventExhibitorList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiEventExhibitor in apiEventExhibitorList)
                {
                    // One EventExhibitorSummaryViewModel per exhibitor summary, in order.
                    viewModelList.Add(new EventExhibitorSummaryViewModel(apiEventExhibitor));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<EventExhibitorSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting EventSponsorSummaryModel API request to ViewModel.
        /// </summary>
        /// <param name="apiEventSponsorList">Event Sponsors</param>
        /// <returns>Rendered EventSponsorSummaryViewModel.</returns>
        public static ObservableCollection<EventSponsorSummaryViewModel> ConvertApiEventSponsorListToViewModels(List<EventSponsorSummaryModel> apiEventSponsorList)
        {
            try
            {
                // Sponsor rows; same null and empty handling as the other list converters.
                var viewModelList = new ObservableCollection<EventSponsorSummaryViewModel>();

                if (apiEventSponsorList == null || apiEventSponsorList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiEventSponsor in apiEventSponsorList)
                {
                    // Sponsors are wrapped in input order, without grouping.
                    viewModelList.Add(new EventSponsorSummaryViewModel(apiEventSponsor));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<EventSponsorSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting PollSummaryModel API request to ViewModel.
        /// </summary>
        /// <param name="apiPollList">Polls</param>
        /// <returns>Rendered PollSummaryViewModel.</returns>
        public static ObservableCollection<PollSummaryViewModel> ConvertApiPollListToViewModels(List<PollSummaryModel> apiPollList)
        {
            try
            {
                // Poll rows; an empty collection comes back for null, empty, or failing input.
                var viewModelList = new ObservableCollection<PollSummaryViewModel>();

                if (apiPollList == null || apiPollList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiPoll in apiPollList)
                {
                    // One PollSummaryViewModel per poll, in input order.
                    viewModelList.Add(new PollSummaryViewModel(apiPoll));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<PollSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting question API models to ViewModels that are asked for session.
        /// </summary>
        /// <returns>Rendered QuestionListItemViewModel list.</returns>
        public static ObservableCollection<QuestionListItemViewModel> ConvertApiQuestionsListToViewModels(bool isLoggedInUserSpeaker, List<QuestionForSessionDetailModel> apiQuestionsList)
        {

            try
            {
                // Question rows for a session's question list.
                var viewModelList = new ObservableCollection<QuestionListItemViewModel>();

                if (apiQuestionsList == null || apiQuestionsList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiQuestion in apiQuestionsList)
                {
                    // The same isLoggedInUserSpeaker flag is passed to every question, so all rows
                    // share one view of the current user's role.
                    viewModelList.Add(new QuestionListItemViewModel(isLoggedInUserSpeaker, apiQuestion));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<QuestionListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting UserConversationSummaryModel API models to ViewModels for conversation list.
        /// </summary>
        /// <returns>Rendered UserConversationSummaryViewModel list.</returns>
        public static List<UserConversationSummaryViewModel> ConvertApiUserConversationSummaryModelsToViewModels(List<UserConversationSummaryModel> userConversationSummaryModels)
        {
            try
            {
                // Returns a List, not an ObservableCollection, unlike most converters here.
                var viewModels = new List<UserConversationSummaryViewModel>();

                if (userConversationSummaryModels == null || userConversationSummaryModels.Count <= 0)
                {
                    return viewModels;
                }

                foreach (var summaryModel in userConversationSummaryModels)
                {
                    // The per-item converter catches its own exceptions and returns null, so one
                    // bad summary drops only that conversation instead of emptying the whole
                    // result.
                    UserConversationSummaryViewModel viewModel = ConvertApiUserConversationSummaryModelToViewModel(summaryModel);
                    // Null results are skipped, so summaries whose recipient email is not in the
                    // attendee list are left out and the result can be shorter than the input.
                    if (viewModel != null)
                    {
                        viewModels.Add(viewModel);
                    }
                }

                return viewModels;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new List<UserConversationSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting MessageModel API models to ViewModels for direct messages between users.
        /// </summary>
        /// <returns>Rendered MessageViewCellModel list.</returns>
        public static ObservableCollection<MessageViewCellModel> ConvertApiMessageModelsToViewModels(List<MessageModel> messageModels, string recipientPhotoUri)
        {

            try
            {
                // Message cells for one direct-message thread.
                var messages = new ObservableCollection<MessageViewCellModel>();

                if (messageModels == null || messageModels.Count <= 0)
                {
                    return messages;
                }

                foreach (var messageModel in messageModels)
                {
                    // Every message gets the same recipientPhotoUri, because one thread has a
                    // single other participant.
                    messages.Add(new MessageViewCellModel(messageModel, recipientPhotoUri));
                }

                return messages;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<MessageViewCellModel>();
            }
        }

        /// <summary>
        /// Converting EventPostApiModel API models to ViewModels for public user posts.
        /// </summary>
        /// <returns>Rendered PostViewCellModel list.</returns>
        public static ObservableCollection<PostViewCellModel> ConvertApiPostModelsToViewModels(List<EventPostApiModel> apiPostModels)
        {
            try
            {
                // Any() is used here instead of Count, with the same effect for a List: null or
                // empty gives an empty collection.
                if (apiPostModels == null || !apiPostModels.Any())
                {
                    return new ObservableCollection<PostViewCellModel>();
                }

                var postViewModels = new ObservableCollection<PostViewCellModel>();

                foreach (var apiPost in apiPostModels)
                {
                    // Each post is converted through the attendee lookup in
                    // ConvertApiPostModelToViewModel, which returns null on failure or when the
                    // poster is not an attendee.
                    var vm = ConvertApiPostModelToViewModel(apiPost);
                    // Null results are skipped, so posts whose author email has no match in
                    // AttendeeList are not shown.
                    if (vm != null)
                    {
                        postViewModels.Add(vm);
                    }
                }

                return postViewModels;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<PostViewCellModel>();
            }
        }

        /// <summary>
        /// Converting SessionNote API models to ViewModels for all public notes for session.
        /// </summary>
        /// <returns>Rendered SessionNotesSummaryViewModel list.</returns>
        public static ObservableCollection<SessionNotesSummaryViewModel> ConvertApiSessionNoteListToViewModels(List<SessionNote> apiSessionNoteList)
        {
            try
            {
                // Public session note rows; empty input gives an empty collection.
                var viewModelList = new ObservableCollection<SessionNotesSummaryViewModel>();

                if (apiSessionNoteList == null || apiSessionNoteList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiSessionNote in apiSessionNoteList)
                {
                    // One SessionNotesSummaryViewModel per note, in input order.
                    viewModelList.Add(new SessionNotesSummaryViewModel(apiSessionNote));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<SessionNotesSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting SpeakerNote API models to ViewModels for all public notes for speakers.
        /// </summary>
        /// <returns>Rendered SpeakerNotesSummaryViewModel list.</returns>
        public static ObservableCollection<SpeakerNotesSummaryViewModel> ConvertApiSpeakerNoteListToViewModels(List<SpeakerNote> apiSpeakerNoteList)
        {
            try
            {
                // Speaker note rows; null or empty input returns the empty collection at once.
                var viewModelList = new ObservableCollection<SpeakerNotesSummaryViewModel>();

                if (apiSpeakerNoteList == null || apiSpeakerNoteList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiSpeakerNote in apiSpeakerNoteList)
                {
                    // Each speaker note is wrapped as is, in order.
                    viewModelList.Add(new SpeakerNotesSummaryViewModel(apiSpeakerNote));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<SpeakerNotesSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting ExhibitorNote API models to ViewModels for all public notes for exhibitors.
        /// </summary>
        /// <returns>Rendered ExhibitorNotesSummaryViewModel list.</returns>
        public static ObservableCollection<ExhibitorNotesSummaryViewModel> ConvertApiExhibitorNoteListToViewModels(List<ExhibitorNote> apiExhibitorNoteList)
        {
            try
            {
                // Exhibitor note rows; same empty handling as the session and speaker note
                // converters.
                var viewModelList = new ObservableCollection<ExhibitorNotesSummaryViewModel>();

                if (apiExhibitorNoteList == null || apiExhibitorNoteList.Count <= 0)
                {
                    return viewModelList;
                }

                foreach (var apiExhibitorNote in apiExhibitorNoteList)
                {
                    // One ExhibitorNotesSummaryViewModel per note, in input order.
                    viewModelList.Add(new ExhibitorNotesSummaryViewModel(apiExhibitorNote));
                }

                return viewModelList;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<ExhibitorNotesSummaryViewModel>();
            }
        }

        /// <summary>
        /// Converting RegistrationOption API models to ViewModels for event registration options.
        /// </summary>
        /// <returns>Rendered RegistrationOptionViewModel list.</returns>
        public static ObservableCollection<RegistrationOptionViewModel> ConvertApiRegistrationOptionListToViewModels(List<RegistrationOptionModel> apiRegistrationOptionsList)
        {
            try
            {
                // Null or empty input returns a new empty collection before the result collection
                // is created.
                if (apiRegistrationOptionsList == null || !apiRegistrationOptionsList.Any())
                {
                    return new ObservableCollection<RegistrationOptionViewModel>();
                }

                var registrationOptions = new ObservableCollection<RegistrationOptionViewModel>();

                foreach (var registrationOption in apiRegistrationOptionsList)
                {
                    // Registration options keep the API order.
                    registrationOptions.Add(new RegistrationOptionViewModel(registrationOption));
                }

                return registrationOptions;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<RegistrationOptionViewModel>();
            }
        }
        
        /// <summary>
        /// Converting NotificationModel API models to ViewModels for event notifications.
        /// </summary>
        /// <returns>Rendered NotificationListItemViewModel list.</returns>
        public static List<NotificationListItemViewModel> ConvertApiNotificationListToViewModels(List<NotificationModel> apiNotifications)
        {
            // Returns a List rather than an ObservableCollection; null or empty input gives an
            // empty List.
            try
            {
                if (apiNotifications == null || !apiNotifications.Any())
                {
                    return new List<NotificationListItemViewModel>();
                }

                var viewModels = new List<NotificationListItemViewModel>();

                foreach (var scoresModel in apiNotifications)
                {
                    // One NotificationListItemViewModel per notification, in input order.
                    viewModels.Add(new NotificationListItemViewModel(scoresModel));
                }

                return viewModels;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new List<NotificationListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting GameScoresListItemModel API models to ViewModels for game scores by event.
        /// </summary>
        /// <returns>Rendered GameScoreListItemViewModel list.</returns>
        public static ObservableCollection<GameScoreListItemViewModel> ConvertApiGameScoresToViewModels(List<GameScoresListItemModel> apiGameScores)
        {
            try
            {
                // Null or empty scores give an empty collection.
                if (apiGameScores == null || !apiGameScores.Any())
                {
                    return new ObservableCollection<GameScoreListItemViewModel>();
                }

                var viewModels = new ObservableCollection<GameScoreListItemViewModel>();

                foreach (var scoresModel in apiGameScores)
                {
                    // Each score row is wrapped in input order; ranking or sorting is not done
                    // here.
                    viewModels.Add(new GameScoreListItemViewModel(scoresModel));
                }

                return viewModels;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<GameScoreListItemViewModel>();
            }
        }

        /// <summary>
        /// Converting ContactListItemApiModel API models to ViewModels for captured contacts by event.
        /// </summary>
        /// <returns>Rendered ContactListItemViewModel list.</returns>
        public static ObservableCollection<ContactListItemViewModel> ConvertApiCapturedContactToViewModel(List<ContactListItemApiModel> apiCapturedContacts)
        {
            try
            {
                // Null or zero captured contacts return an empty collection before any LINQ runs.
                if (apiCapturedContacts == null || apiCapturedContacts.Count == 0)
                {
                    return new ObservableCollection<ContactListItemViewModel>();
                }

                // Select is lazy, so each ContactListItemViewModel is built while
                // ToObservableCollection enumerates, which is still inside the try; a throwing
                // constructor therefore ends in the empty result below.
                return apiCapturedContacts.Select(x =>
                {
                    return new ContactListItemViewModel(x);
                }).ToObservableCollection();
            }
            catch (Exception exception)
            {
                exception.LogException();
                return new ObservableCollection<ContactListItemViewModel>();
            }
        }

        #region Private methods

        /// <summary>
        /// Builds one conversation row by joining the API summary with the matching attendee's name
        /// and photo, and formats when the last message was sent. It returns null for null input,
        /// for a recipient not found in the attendee list, or on any error; the list converter
        /// drops those nulls.
        /// </summary>
        private static UserConversationSummaryViewModel ConvertApiUserConversationSummaryModelToViewModel(UserConversationSummaryModel apiConversationSummary)
        {
            try
            {
                if (apiConversationSummary == null)
                {
                    return null;
                }

                // The recipient is matched by email without regard to case or culture, and the
                // first match wins if two attendees share an email. A null AttendeeList throws
                // here, and the catch below turns that into null.
                var recipient = SelectedEventHelper.Instance.AttendeeList.FirstOrDefault(m => string.Equals(m.Email, apiConversationSummary.RecipientEmail, StringComparison.InvariantCultureIgnoreCase));

                // A conversation whose recipient is not a known attendee gets no row, because the
                // name and photo come only from the attendee.
                if (recipient == null)
                {
                    return null;
                }

                // LastMessage is read without a null check; a summary without one throws, is
                // logged, and is dropped. CreationDate is turned into local time so the day
                // comparisons below use the device's calendar.
                var viewModel = new UserConversationSummaryViewModel()
                {
                    LastMessageId = apiConversationSummary.LastMessage.MessageId,
                    RecipientUserId = apiConversationSummary.RecipientUserId,
                    RecipientEmail = apiConversationSummary.RecipientEmail,
                    FirstName = recipient.FirstName,
                    LastName = recipient.LastName,
                    PhotoUri = recipient.PhotoUri,
                    LatestMessage = apiConversationSummary.LastMessage.MessageText,
                    LatestMessageDateTime = apiConversationSummary.LastMessage.CreationDate.ToLocalTime(),
                    UnreadMessageCount = apiConversationSummary.UnreadMessageCount
                };

                // When SortAttendeesByFirstNameLastName is true the name reads "First Last",
                // otherwise "Last, First", so it matches the attendee list's sort order.
                viewModel.UserFullName = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ? $"{viewModel.FirstName} {viewModel.LastName}" : $"{viewModel.LastName}, {viewModel.FirstName}";

                // Days counts whole 24-hour periods from today's midnight back to the message. A
                // message yesterday at 18:00 is 6 hours earlier, so 0 days; one 6 days ago at
                // 10:00 gives 5 days 14 hours, so 5.
                var numberOfDaysSinceLatestMsgSubmitted = (DateTime.Today - viewModel.LatestMessageDateTime).Days;

                // Messages from today are checked first, so the day count above only matters for
                // earlier messages.
                if (DateTime.Today == viewModel.LatestMessageDateTime.Date)
                {
                    // "t" is the short time pattern of the app's localized culture, so a message
                    // from today shows only its time.
                    viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("t", Strings.Culture);

                }
                else if (numberOfDaysSinceLatestMsgSubmitted < 6)
                {
                    // Fewer than 6 whole days shows the short weekday name. With the truncation
                    // above, this covers messages from yesterday back to 6 calendar days ago,
                    // except one sent exactly at midnight 6 days ago, which counts as 6 days. A
                    // message dated after now gives a negative count and also lands here.
                    viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("ddd", Strings.Culture);
                }
                else
                {
                    // Older messages show the month and day, adding the year only when it is not
                    // the current year, so dates from an earlier year stay unambiguous.
                    if (DateTime.Today.Year == viewModel.LatestMessageDateTime.Year)
                    {
                        viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("MMM dd", Strings.Culture);
                    }
                    else
                    {
                        viewModel.LastMessageDateTimeToDisplay = viewModel.LatestMessageDateTime.ToString("MMM dd, yyyy", Strings.Culture);
                    }
                }

                return viewModel;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }

        /// <summary>
        /// Builds one post cell and fills in the poster's display name and photo from the attendee
        /// list. Returns null for null input, for a poster with no matching attendee, or on any
        /// error, and ConvertApiPostModelsToViewModels leaves those posts out.
        /// </summary>
        private static PostViewCellModel ConvertApiPostModelToViewModel(EventPostApiModel apiPostModel)
        {
            try
            {
                if (apiPostModel == null)
                {
                    return null;
                }

                var viewModel = new PostViewCellModel(apiPostModel);

                // The poster is matched by email without regard to case or culture; with duplicate
                // emails the first attendee wins.
                var postUser = SelectedEventHelper.Instance.AttendeeList.FirstOrDefault(m => string.Equals(m.Email, apiPostModel.PostedByEmail, StringComparison.InvariantCultureIgnoreCase));

                // With no matching attendee, null is returned, so the post is not shown.
                if (postUser == null)
                {
                    viewModel.PostedByName = apiPostModel.PostedByEmail;
                    return null;
                }

                // Concatenation never gives null: with both names null or empty the result is " ",
                // which the whitespace check sends to the email fallback. With FirstName "Sam" and
                // a null LastName it gives "Sam " and keeps that.
                var fullName = postUser.FirstName + " " + postUser.LastName;
                viewModel.PostedByName = string.IsNullOrWhiteSpace(fullName) ? apiPostModel.PostedByEmail : fullName;
                // The photo comes from the attendee record, not from the post model.
                viewModel.ProfilePhotoUri = postUser.PhotoUri;

                return viewModel;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }

        /// <summary>
        /// Builds a contact row straight from an attendee profile, copying name, email,
        /// organization and photo through property setters rather than the API-model constructor
        /// used in ConvertApiCapturedContactToViewModel. Returns null for a null profile or if the
        /// copy throws.
        /// </summary>
        public static ContactListItemViewModel ConvertUserProfileToContactListItemViewModel(AttendeeModel userProfile)
        {
            try
            {
                if(userProfile == null)
                {
                    return null;
                }

                return new ContactListItemViewModel
                {
                    FirstName = userProfile.FirstName,
                    LastName = userProfile.LastName,
                    Email = userProfile.Email,
                    Organization = userProfile.Organization,
                    PhotoUri = userProfile.PhotoUri
                };
            }
            catch(Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion
    }
}
