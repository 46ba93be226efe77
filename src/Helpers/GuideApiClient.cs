/*
 * Wraps a remote JSON-over-HTTP API in one static method per server command. Most methods gather
 * three inputs: the stored email and password from SettingsHelper.Instance, the id of the
 * currently selected event from SelectedEventHelper.Instance, and their own arguments. They put
 * these into a JSON body, query-string pairs, or both, and pass them with a command name and a
 * fallback Data value to the private ExecuteApiCall. ExecuteApiCall POSTs to UriBase plus the
 * command and turns the reply into an ApiCommandResult<T>. Event-scoped methods need a user whose
 * credentials are stored and an event already selected before they are called. Most methods log
 * and return null on failure; GetContact, GetContactList and DeleteContact rethrow, and AddContact
 * returns a failure result instead.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using Jolly.Eventleaf.Api.Models.Guide;
using Newtonsoft.Json;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    /// <summary>
    /// Use this class to make API calls to the EvdeTo API
    /// </summary>
    public static class GuideApiClient
    {
        private static readonly string UriBase = Environment.GetEnvironmentVariable("GUIDE_API_URI") ?? "https://api.guide-service.example/guide/v1/";

        #region Public Methods

        /// <summary>
        /// Uses the EvdeTo API and returns the account status of a given user
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static ApiCommandResult<UserAccountStatusModel>? GetUserAccountStatus(string email)
        {
            // Both the empty-email guard and any exception raised here produce null, so null does
            // not tell bad input from a local failure. A non-success HTTP status instead comes
            // back as a result whose ResultCode is ServiceUnavailable and whose Data is the null
            // fallback.
            try
            {
                if (string.IsNullOrEmpty(email))
                    return null;

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("email", email),
                };

                // .Result blocks the calling thread until the HTTP call completes or the 60-second
                // client timeout elapses. ExecuteApiCall logs and swallows its own exceptions, so
                // a network or parse failure surfaces here as a null result rather than an
                // exception.
                return ExecuteApiCall<UserAccountStatusModel>("GetUserAccountStatus", null, null, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                // Reached only for exceptions raised in this method itself, because ExecuteApiCall
                // handles anything thrown while sending or parsing.
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// LogIn to the API to retrieve an UserId that can be used later to submit additional API requests
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static async Task<ApiCommandResult<int?>?> LogIn(string email = "", string password = "")
        {
            try
            {
                // An empty or null argument falls back to the credentials held in SettingsHelper,
                // so LogIn() with no arguments checks the stored user again. Passing both
                // arguments sends those values without changing what is stored.
                email = string.IsNullOrEmpty(email) ? SettingsHelper.Instance.Email : email;
                password = string.IsNullOrEmpty(password) ? SettingsHelper.Instance.Password : password;
                // If neither the argument nor the stored setting supplies a value, no request is
                // made and the method returns null.
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                    return null;

                // The credentials travel only in the JSON body; this command adds nothing to the
                // query string.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(email, password));
				// Awaited rather than blocked on. On a non-success status Data stays at the null
				// fallback with ResultCode ServiceUnavailable; on success Data is whatever int?
				// the server placed in its reply.
				return await ExecuteApiCall<int?>("LogIn", null, jsonPostData);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Resolves email and password exactly as LogIn does, falling back to the stored settings,
        /// but wraps them in RegisterNewUserApiModel and waits synchronously. The fallback Data of
        /// false is what callers see when the server answers with an error status.
        /// </summary>
        public static ApiCommandResult<bool>? RegisterNewUser(string email = "", string password = "")
        {
            try
            {
                email = string.IsNullOrEmpty(email) ? SettingsHelper.Instance.Email : email;
                password = string.IsNullOrEmpty(password) ? SettingsHelper.Instance.Password : password;
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                    return null;

                var jsonPostData = JsonConvert.SerializeObject(new RegisterNewUserApiModel(email, password));
                return ExecuteApiCall<bool>("RegisterNewUser", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Query-string-only request with the same shape as GetUserAccountStatus. An empty email
        /// returns null without contacting the server, and a rejected request returns Data false
        /// with ResultCode ServiceUnavailable.
        /// </summary>
        public static ApiCommandResult<bool>? SendActivationEmail(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                    return null;

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("email", email),
                };

                return ExecuteApiCall<bool>("SendActivationEmail", false, null, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		/// <summary>
		/// Uses no stored credentials, so it works before anyone has signed in. The address is
		/// percent-encoded into the query string, so characters such as + and @ arrive as %2B and
		/// %40 rather than being read as separators or spaces.
		/// </summary>
		public static ApiCommandResult<bool>? SendResetPasswordEmail(string email)
		{
			try
			{
				if (string.IsNullOrEmpty(email))
					return null;

				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("email", email),
				};

                return ExecuteApiCall<bool>("SendResetPasswordEmail", false, null, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static async Task<ApiCommandResult<bool>?> SendMessage(MessageModel messageToSend)
        {
            try
            {
                // Like the other sign-in-guarded methods, this returns null before reading
                // anything else when SettingsHelper reports no signed-in user. A signed-out caller
                // therefore gets null even if an event is selected.
                if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                // The null-forgiving operator only quiets the compiler. If no event is selected,
                // EventInfo is null and this line throws NullReferenceException, which the catch
                // below logs before returning null.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;

                // Stored credentials, the selected event id and the caller's message are bundled
                // into one SendMessageModel body; nothing is sent in the query string.
                var sendMessageModel = new SendMessageModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, eventId, messageToSend);

                var jsonPostData = JsonConvert.SerializeObject(sendMessageModel);
				return await ExecuteApiCall<bool>("SendMessage", false, jsonPostData);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Synchronous counterpart of ExportContactList for a single registration's notes. After
        /// the sign-in guard it packs the selected event, the given registration id, the
        /// destination address and the file type into one body.
        /// </summary>
        public static ApiCommandResult<bool>? SendExportedEventNotesEmail(int registrationId, string toAddress, ExportFileType fileType)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                // EventId is read inside the object initializer, so a missing selected event
                // throws here and the method ends in the catch with null. In that case no request
                // is sent.
                var exportNotesApiModel = new SendExportedEventNotesEmailCredentials(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo!.EventId,
                    RegistrationId = registrationId,
                    ToAddress = toAddress,
                    FileType = fileType
                };

                var jsonPostData = JsonConvert.SerializeObject(exportNotesApiModel);
                return ExecuteApiCall<bool>("SendExportedEventNotesEmail", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static async Task<ApiCommandResult<bool>?> AddContact(int contactUserId, string contactEmail)
		{
			try
			{
				// Unlike its neighbours, this returns a result object rather than null when the
				// user is signed out: a fresh ApiCommandResult with default members. A null can
				// still come back from ExecuteApiCall itself if sending or parsing throws.
				if (!SettingsHelper.Instance.IsUserSignedIn())
					return new ApiCommandResult<bool>();

				// No event id is sent. The contact is named by both ContactUserId and
				// ContactEmail, under the stored user's credentials.
				var addContactApiModel = new AddContactApiModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
				{
					ContactEmail = contactEmail,
					ContactUserId = contactUserId
                };

				var jsonPostData = JsonConvert.SerializeObject(addContactApiModel);
				return await ExecuteApiCall<bool>("AddContact", false, jsonPostData);
			}
			catch (Exception ex)
			{
				ex.LogException();
                // Gives the caller the message of an exception raised here, typically while
                // building or serializing the model, together with Data false and ResultCode
                // UnknownError. Network errors do not reach this catch because ExecuteApiCall
                // absorbs them.
                return new ApiCommandResult<bool> { Data = false, ErrorMessage = ex.Message, ResultCode = ResultCodes.UnknownError };
			}
		}

        /// <summary>
        /// Will export the list of "My Contacts" to a file and sends to the specified email address
        /// </summary>
        /// <param name="toAddress"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static async Task<ApiCommandResult<bool>?> ExportContactList(string toAddress, ExportFileType fileType)
		{
			try
			{
				// The sign-in guard comes before the event lookup, so a signed-out user gets null
				// even with no event selected. Once signed in, a missing event throws on the next
				// line and is logged in the catch.
				if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;

                // The body names the event, the address to send the file to and the export format.
                // The call is awaited, so the calling thread is not blocked while the server
                // prepares and sends the export.
                var exportNotesApiModel = new ExportContactListApiModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = eventId,
                    SendToEmailAddress = toAddress,
                    FileType = fileType
                };

                var jsonPostData = JsonConvert.SerializeObject(exportNotesApiModel);

                return await ExecuteApiCall<bool>("ExportContactList", false, jsonPostData);
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        /// <summary>
        /// Sign-in-guarded, event-scoped and synchronous. The registration option ids are passed to
        /// SendNotificationModel unchanged together with the notification's name and text, so any
        /// filtering of the list must happen before this call.
        /// </summary>
        public static ApiCommandResult<bool>? SendNotification(string notificationName, string notificationText, List<int> selectedRegistrationOptions)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                    return null;

                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;

                var sendNotificationModel = new SendNotificationModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, eventId, notificationName, notificationText, selectedRegistrationOptions);

                var jsonPostData = JsonConvert.SerializeObject(sendNotificationModel);
                return ExecuteApiCall<bool>("SendNotification", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static async Task<ApiCommandResult<ContactApiModel>?> GetContact(string contactEmail)
		{
			try
			{
                // There is no sign-in check here. With no stored user, the request still goes out
                // carrying whatever email and password SettingsHelper currently holds.
                var getContactApiModel = new GetContactApiModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
				{
					ContactEmail = contactEmail
				};

				var jsonPostData = JsonConvert.SerializeObject(getContactApiModel);
                return await ExecuteApiCall<ContactApiModel>("GetContact", null, jsonPostData);
			}
			catch (Exception ex)
			{
				ex.LogException();
                // Rethrows after logging instead of returning null, so callers must handle
                // exceptions raised while the body is built. The bare throw keeps the original
                // stack trace.
                throw;
			}
		}

		public static async Task<ApiCommandResult<List<ContactListItemApiModel>>?> GetContactList()
		{
			try
			{
                // The body holds only the stored credentials, and the request carries no event id,
                // so this works with no event selected.
                var getContactListApiModel = new GetContactListApiModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);
				var jsonPostData = JsonConvert.SerializeObject(getContactListApiModel);
				return await ExecuteApiCall<List<ContactListItemApiModel>>("GetContactList", null, jsonPostData);
			}
			catch (Exception ex)
			{
				ex.LogException();
				// Like GetContact, this logs and then rethrows, so the caller sees the original
				// exception.
				throw;
			}
		}

		public static ApiCommandResult<List<EventListItemModel>>? GetEventListItems(string searchTerm)
        {
            try
            {
                // Needs neither sign-in nor a selected event; the search term is the only input. A
                // null term makes Uri.EscapeDataString throw ArgumentNullException inside
                // ExecuteApiCall, which logs it and returns null. An empty term is sent as
                // searchTerm= with no value.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("searchTerm", searchTerm),
                };

                return ExecuteApiCall<List<EventListItemModel>>("GetEventListItems", null, null, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Takes the event id as an argument instead of reading SelectedEventHelper, so it works
        /// whether or not an event is currently selected.
        /// </summary>
        public static ApiCommandResult<EventInfoModel>? GetEventInfo(int eventId)
        {
            try
            {
                // Sets the request shape that most readers below repeat: the stored credentials in
                // the JSON body and the identifiers in the query string. For example, eventId 42
                // posts the credentials to GetEventInfo?eventId=42.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<EventInfoModel>("GetEventInfo", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<EventSessionSummaryModel>>? GetEventSessionList()
        {
            try
            {
                // The event id comes from the selected event, not from an argument. With no event
                // selected this dereference throws, and the catch logs it and returns null.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<EventSessionSummaryModel>>("GetEventSessionList", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Uses the same request shape as GetEventSessionList. The attendee is identified only by
        /// the stored credentials in the body; no registration id is sent.
        /// </summary>
        public static ApiCommandResult<RegisteredSessionsForAttendeeModel>? GetRegisteredSessionsForAttendee()
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<RegisteredSessionsForAttendeeModel>("GetRegisteredSessionsForAttendee", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<EventSessionDetailModel>? GetEventSessionDetail(int sessionId)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                // The pairs are appended in list order, with a "?" before the first and "&" before
                // each later one. Event 42 and session 7 therefore produce
                // GetEventSessionDetail?eventId=42&sessionId=7.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<EventSessionDetailModel>("GetEventSessionDetail", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<EventSpeakerSummaryModel>>? GetEventSpeakerList()
        {
            try
            {
                // Uses ?. rather than !, so with no selected event eventId is null. The next line
                // then returns null quietly, without an exception or a log entry, unlike the !
                // methods which log a NullReferenceException.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<EventSpeakerSummaryModel>>("GetEventSpeakerList", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<EventSpeakerDetailModel>? GetEventSpeakerDetail(int eventSpeakerId)
        {
            try
            {
                // Goes back to the ! access, so a missing selected event is logged as an exception
                // here, whereas the speaker list method skips it silently.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("eventSpeakerId", eventSpeakerId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<EventSpeakerDetailModel>("GetEventSpeakerDetail", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<EventAttendeeListItemModel>>? GetEventAttendeeList()
        {
            try
            {
                // Same single-parameter shape as the other event lists; the stored credentials in
                // the body decide which user the server sees.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<EventAttendeeListItemModel>>("GetEventAttendeeList", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<AttendeeModel>? GetAttendee(string email)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                // A null email throws NullReferenceException on the ToString call in this
                // initializer, and the catch logs it. An empty email is sent as email= with no
                // value.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("email", email.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<AttendeeModel>("GetAttendee", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<EventExhibitorSummaryModel>>? GetEventExhibitorList()
        {
            try
            {
                // Uses the quiet ?. check, like GetEventSpeakerList, so with no event selected the
                // method returns null without logging anything.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;

                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<EventExhibitorSummaryModel>>("GetEventExhibitorList", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<EventExhibitorDetailModel>? GetEventExhibitorDetail(int eventExhibitorId)
        {
            try
            {
                // Returns null silently when no event is selected. Otherwise it sends the event id
                // and the exhibitor id, with the credentials in the body.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;

                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("eventExhibitorId", eventExhibitorId.ToString(CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<EventExhibitorDetailModel>("GetEventExhibitorDetail", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<EventSponsorSummaryModel>>? GetEventSponsorList()
        {
            try
            {
                // Uses the ! variant, so with no event selected a logged NullReferenceException
                // precedes the null return.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<EventSponsorSummaryModel>>("GetEventSponsorList", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<EventSponsorDetailModel>? GetEventSponsorDetail(int eventSponsorId)
        {
            try
            {
                // Quiet-null variant: it checks for a selected event before building the body and
                // returns null without logging if there is none.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;

                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("eventSponsorId", eventSponsorId.ToString(CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<EventSponsorDetailModel>("GetEventSponsorDetail", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<MyTicketModel>? GetMyTicket(int eventId)
        {
            try
            {
                // Takes the event id as a parameter, so a ticket can be requested for any event
                // id, not just the selected one.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<MyTicketModel>("GetMyTicket", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<PollSummaryModel>>? GetUserPollListForSession(int selectedSessionId)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                // The session parameter is sent under the key selectedSessionId, not sessionId.
                // For event 42 and session 7 the path is
                // GetUserPollListForSession?eventId=42&selectedSessionId=7.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("selectedSessionId", selectedSessionId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<PollSummaryModel>>("GetUserPollListForSession", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<List<PollSummaryModel>>? GetUserPollListForEntireEvent()
		{
			try
			{
				// Event-wide variant of the user poll list: it sends only the event id, without a
				// session filter.
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<List<PollSummaryModel>>("GetUserPollListForEntireEvent", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

		public static ApiCommandResult<List<PollSummaryModel>>? GetModeratorPollListForSession(int selectedSessionId)
		{
			try
			{
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				// Sends the same inputs as GetUserPollListForSession. Only the command name
				// differs, so any difference in the polls returned comes from the endpoint.
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("selectedSessionId", selectedSessionId.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<List<PollSummaryModel>>("GetModeratorPollListForSession", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static ApiCommandResult<PollDetailModel>? GetPollDetailForRegistrant(int pollId)
        {
            try
            {
                // Fetches one poll, identified by event and poll id, for the stored user, with the
                // reply parsed as PollDetailModel.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollId", pollId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<PollDetailModel>("GetPollDetailForRegistrant", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<ModeratorPollDetailModel>? GetPollDetailForModerator(int pollId)
		{
			try
			{
				// Sends the same query as GetPollDetailForRegistrant but to a different command,
				// and parses the reply as ModeratorPollDetailModel instead of PollDetailModel.
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
					new KeyValuePair<string, string>("pollId", pollId.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<ModeratorPollDetailModel>("GetPollDetailForModerator", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        /// <summary>
        /// Returns an ApiCommandResult object that has a data property whose type is GuidePollResponsesCountsModel.
        /// </summary>
        /// <param name="pollId"></param>
        /// <returns></returns>
        public static ApiCommandResult<GuidePollResponsesCountsModel>? GetPollResponsesCounts(int pollId)
		{
			try
			{
				// Same event-and-poll query shape as the two poll detail methods above, with the
				// counts parsed into GuidePollResponsesCountsModel.
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
					new KeyValuePair<string, string>("pollId", pollId.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<GuidePollResponsesCountsModel>("GetPollResponsesCounts", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        /// <summary>
        /// Returns list of questions for the requested session
        /// </summary>
        /// <returns></returns>
        public static ApiCommandResult<QuestionsForSessionModel>? GetQuestionList(int sessionId)
        {
            try
            {
                // The event comes from the selected event and the session from the argument; both
                // are needed to identify the session's questions.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                        new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                    };

                return ExecuteApiCall<QuestionsForSessionModel>("GetQuestionList", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? SetQAndAStatusForSession(int sessionId, bool isOpen)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                // bool.ToString() gives "True" or "False", so opening Q&A for session 7 of event
                // 42 sends SetQAndAStatusForSession?eventId=42&sessionId=7&isOpen=True.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("isOpen", isOpen.ToString()),
                };

                return ExecuteApiCall<bool>("SetQAndAStatusForSession", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<CanAttendeeAskQuestionResultCode>? CanAttendeeAskQuestionForSession(int sessionId, int registrationId)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("registrationId", registrationId.ToString(CultureInfo.InvariantCulture)),
                };

                // The fallback Data is ErrorCommunicatingWithTheServer, so an HTTP error status
                // still yields a meaningful enum value rather than the enum's default member.
                // Invalid-command and success paths behave as for any other call.
                return ExecuteApiCall<CanAttendeeAskQuestionResultCode>("CanAttendeeAskQuestionForSession", CanAttendeeAskQuestionResultCode.ErrorCommunicatingWithTheServer, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? SubmitQuestion(int sessionId, int registrationId, string question)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                // The question text travels in the query string, not the body. EscapeDataString
                // percent-encodes it, so "Why?" becomes question=Why%3F, and longer questions make
                // the URL longer. A null question throws inside ExecuteApiCall, which returns
                // null.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("registrationId", registrationId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("question", question),
                };

                return ExecuteApiCall<bool>("SubmitQuestion", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdateQuestionStatus(int sessionId, int questionId, QuestionsForSessionsHelper.QuestionStatus newStatus)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                // Enum ToString sends the member name of newStatus. A value with no named member
                // is sent as its number instead.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("questionId", questionId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("newStatus", newStatus.ToString()),
                };

                return ExecuteApiCall<bool>("UpdateQuestionStatus", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Uses the EvdeTo API and returns a list of all events that the currently logged in user has registrations for.  
        /// </summary>
        /// <returns></returns>
        public static ApiCommandResult<List<MyEventListItemModel>>? GetMyEventListItems()
        {
            try
            {
                // Requires a signed-in user but no selected event. It returns every event the
                // stored credentials have registrations for, with nothing in the query string.
                if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                return ExecuteApiCall<List<MyEventListItemModel>>("GetMyEventListItems", null, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Returns list of Conversations for the logged-in User, 
        /// and any new conversations that have occurred after the lastMessageId
        /// </summary>
        public static async Task<ApiCommandResult<List<UserConversationSummaryModel>>?> GetConversationsForUser(int? lastMessageId = null)
        {
            try
            {
                // A missing selected event throws here and is logged. The awaited call lets UI
                // callers stay responsive while conversations load.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                // lastMessageId is appended only when it is supplied. Null gives ?eventId=42 for a
                // full fetch, while 15 gives ?eventId=42&lastMessageId=15.
                if (lastMessageId.HasValue)
                {
                    queryStringParms.Add(new KeyValuePair<string, string>("lastMessageId", lastMessageId.Value.ToString(CultureInfo.InvariantCulture)));
                }

                return await ExecuteApiCall<List<UserConversationSummaryModel>>("GetConversationsForUser", null, jsonPostData, queryStringParms);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Will return the messages for a given conversation
        /// </summary>
        /// <param name="recipientEmail"></param>
        /// <param name="lastMessageId"></param>
        /// <returns></returns>
        public static async Task<ApiCommandResult<EventMessagesForConversationModel>?> GetMessagesForConversation(string recipientEmail, int? lastMessageId)
        {
            try
            {
                // Checked before the selected event is read, so an empty recipient returns null
                // even when no event is selected, and nothing is logged.
                if (string.IsNullOrEmpty(recipientEmail))
                    return null;

                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("recipientEmail", recipientEmail.ToString(CultureInfo.InvariantCulture)),
                };

                // As in GetConversationsForUser, leaving lastMessageId null omits the key, so the
                // request names only the event and the recipient.
                if (lastMessageId.HasValue)
                {
                    queryStringParms.Add(new KeyValuePair<string, string>("lastMessageId", lastMessageId.Value.ToString(CultureInfo.InvariantCulture)));
                }

                return await ExecuteApiCall<EventMessagesForConversationModel>("GetMessagesForConversation", null, jsonPostData, queryStringParms);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<NotificationModel>>? GetNotificationListForRegistrant()
        {
            try
            {
                // Reads the event from the selection and the user from the stored credentials; no
                // paging or filter parameters are sent.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<NotificationModel>>("GetNotificationListForRegistrant", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<EventUnreadCountsModel>? GetEventUnreadCounts(int eventId)
        {
            try
            {
                // Takes the event id as an argument, so unread counts can be fetched for events
                // other than the selected one, for example while listing the user's events.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<EventUnreadCountsModel>("GetEventUnreadCounts", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<PollSessionSelectionModel>? GetAllowedSessionsForModerator(int eventId)
        {
            try
            {
                // Event id comes from the argument, not the selection. The body carries only the
                // stored credentials, whose account determines which sessions the server reports
                // for moderation.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<PollSessionSelectionModel>("GetAllowedSessionsForModerator", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<PollSessionSelectionModel>? GetAllowedSessionsForUser(int eventId)
		{
			try
			{
				// Same request as GetAllowedSessionsForModerator except for the command name; both
				// parse the reply into PollSessionSelectionModel.
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<PollSessionSelectionModel>("GetAllowedSessionsForUser", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static ApiCommandResult<List<EventSurveyListItemModel>>? GetEventSurveyList()
        {
            try
            {
                // Lists the selected event's surveys for the stored user, using the usual
                // credentials-in-body, event-in-query shape.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<EventSurveyListItemModel>>("GetEventSurveyList", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<EventSurveyDetailModel>? GetEventSurveyDetail(int surveyId)
		{
			try
			{
                // Sends the selected event together with the requested survey id. A missing
                // selection throws and is logged, giving null.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),   
					new KeyValuePair<string, string>("surveyId", surveyId.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<EventSurveyDetailModel>("GetEventSurveyDetail", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static ApiCommandResult<List<MeetingModel>>? GetMyMeetingListForEvent(int eventId)
        {
            try
            {
                // Takes the event id as a parameter rather than reading the selection; the
                // meetings returned are tied to the stored user.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<List<MeetingModel>>("GetMyMeetingListForEvent", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<MeetingModel>? GetMeeting(int meetingId)
        {
            try
            {
                // Ids here are formatted with the current culture rather than InvariantCulture.
                // For non-negative ints both produce the same digits.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString()),
                    new KeyValuePair<string, string>("meetingId", meetingId.ToString()),
                };
                return ExecuteApiCall<MeetingModel>("GetMeeting", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<EventPhotoModel>>? GetEventPhotos()
        {
            try
            {
                // Single eventId parameter from the selected event; the photos come back as a list
                // of EventPhotoModel.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString()),
                };
                return ExecuteApiCall<List<EventPhotoModel>>("GetEventPhotos", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<List<RegistrationOptionModel>>? GetEventRegistrationOptions()
		{
			try
			{
				// Reads the selected event's registration options. SendNotification takes a list
				// of these option ids.
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString()),
				};
				return ExecuteApiCall<List<RegistrationOptionModel>>("GetEventRegistrationOptions", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static ApiCommandResult<GamesAndPrizesListModel>? GetGameScores()
        {
            try
            {
                // Returns games and prizes for the selected event in a single
                // GamesAndPrizesListModel rather than a bare list.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString()),
				};
                return ExecuteApiCall<GamesAndPrizesListModel>("GetGameScores", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static async Task<ApiCommandResult<AttendanceCertificateListApiModel>?> GetAttendanceCertificatesForRegistrant()
		{
			try
			{
				// Async read of the stored user's certificates for the selected event; a missing
				// selection is logged and gives null.
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
				};
                return await ExecuteApiCall<AttendanceCertificateListApiModel>("GetAttendanceCertificatesForRegistrant", null, jsonPostData, queryStringParms);
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

		public static async Task<ApiCommandResult<AttendanceCertificateApiModel>?> GetAttendanceCertificate(int? sessionId)
		{
			try
			{
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
				};
				// Without a sessionId only eventId is sent, which asks for the certificate without
				// a session key. With one, the session id is appended as a second pair.
				if (sessionId.HasValue)
				{
					queryStringParms.Add(new KeyValuePair<string, string>("sessionId", sessionId.Value.ToString(CultureInfo.InstalledUICulture)));
				}
				return await ExecuteApiCall<AttendanceCertificateApiModel>("GetAttendanceCertificate", null, jsonPostData, queryStringParms);
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

		#endregion

        #region Methods

        public static ApiCommandResult<bool>? SelfCheckInForSession(int sessionId, string? checkInCode = null)
        {
            try
            {
                // checkInCode is optional and passed to the model as given, so a null code is sent
                // in the body. All inputs travel in the body; no query string is used.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var selfCheckIn = new SessionSelfCheckInModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, eventId, sessionId, checkInCode);

                var jsonPostData = JsonConvert.SerializeObject(selfCheckIn);
                return ExecuteApiCall<bool>("SelfCheckInForSession", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? SelfCheckOutForSession(int sessionId, string? checkOutCode = null)
        {
            try
            {
                // Mirror of SelfCheckInForSession using SessionSelfCheckOutModel and a check-out
                // code, with the same body-only request.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var selfCheckOut = new SessionSelfCheckOutModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, eventId, sessionId, checkOutCode);

                var jsonPostData = JsonConvert.SerializeObject(selfCheckOut);
                return ExecuteApiCall<bool>("SelfCheckOutForSession", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? SubmitPollResponse(int pollId, string pollResponse)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                // The poll response string is sent in the query string, escaped, next to the event
                // and poll ids. A null response throws inside ExecuteApiCall and yields null.
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollId", pollId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollResponse", pollResponse),
                };

                return ExecuteApiCall<bool>("SubmitPollResponse", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<NotesSummaryModel>? GetNotesSummary()
        {
            try
            {
                // Summary of the stored user's notes for the selected event, parsed into
                // NotesSummaryModel.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<NotesSummaryModel>("GetNotesSummary", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<SessionNote>>? GetNotesForSession(int sessionId)
        {
            try
            {
                // The notes readers use the quiet ?. check: with no selected event they return
                // null without a log entry.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<SessionNote>>("GetNotesForSession", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<SpeakerNote>>? GetNotesForSpeaker(int speakerId)
        {
            try
            {
                // Same as GetNotesForSession but keyed by speakerId and parsed as a list of
                // SpeakerNote.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("speakerId", speakerId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<SpeakerNote>>("GetNotesForSpeaker", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<List<ExhibitorNote>>? GetNotesForExhibitor(int exhibitorId)
        {
            try
            {
                // Same as GetNotesForSession but keyed by exhibitorId and parsed as a list of
                // ExhibitorNote.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<List<ExhibitorNote>>("GetNotesForExhibitor", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<SessionNote>? GetSessionNote(int sessionNoteId)
        {
            try
            {
                // Fetches one session note by its own id; the event id is still sent alongside it.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionNoteId", sessionNoteId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<SessionNote>("GetSessionNote", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<SpeakerNote>? GetSpeakerNote(int speakerNoteId)
        {
            try
            {
                // Single speaker note by id, with the same quiet-null guard and query shape as
                // GetSessionNote.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("speakerNoteId", speakerNoteId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<SpeakerNote>("GetSpeakerNote", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<ExhibitorNote>? GetExhibitorNote(int exhibitorNoteId)
        {
            try
            {
                // Single exhibitor note by id, mirroring GetSpeakerNote.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorNoteId", exhibitorNoteId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<ExhibitorNote>("GetExhibitorNote", null, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdateSessionNote(int sessionNoteId, int sessionId, string note)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // The note-writing methods reject a non-positive event id as well as a missing
                // one. An EventId of 0 therefore returns null without contacting the server.
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                // Update carries the existing SessionNoteId along with the event, session and new
                // text, all in the body.
                var updateSessionNoteModel = new UpdateSessionNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    SessionNoteId = sessionNoteId,
                    EventId = eventId.Value,
                    SessionId = sessionId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(updateSessionNoteModel);

                return ExecuteApiCall<bool>("UpdateSessionNote", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? SaveSessionNote(int sessionId, string note)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                // Differs from UpdateSessionNote only in having no SessionNoteId. The new note is
                // identified by event and session, and the result reports only success as a bool.
                var saveSessionNoteModel = new SaveSessionNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = eventId.Value,
                    SessionId = sessionId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(saveSessionNoteModel);

                return ExecuteApiCall<bool>("SaveSessionNote", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? DeleteSessionNote(int sessionNoteId)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                // Deletes use the query-string shape rather than a dedicated body model: the
                // credentials go in the body, and the event and note ids go in the query.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionNoteId", sessionNoteId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("DeleteSessionNote", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? DeleteSpeakerNote(int speakerNoteId)
        {
            try
            {
                // Same guard and request shape as DeleteSessionNote, keyed by speakerNoteId.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("speakerNoteId", speakerNoteId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("DeleteSpeakerNote", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? DeleteExhibitorNote(int exhibitorNoteId)
        {
            try
            {
                // Same guard and request shape as DeleteSessionNote, keyed by exhibitorNoteId.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorNoteId", exhibitorNoteId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("DeleteExhibitorNote", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static async Task<ApiCommandResult<bool>?> DeleteContact(string contactEmail)
        {
            try
            {
                // EventId is read with ! inside the initializer, so with no selected event a
                // NullReferenceException is logged and then rethrown to the caller instead of
                // being turned into null.
                var deleteContactApiModel = new DeleteContactApiModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo!.EventId,
                    ContactEmail = contactEmail
                };

                var jsonPostData = JsonConvert.SerializeObject(deleteContactApiModel);
				return await ExecuteApiCall<bool>("DeleteContact", false, jsonPostData);
            }
            catch (Exception ex)
            {
                ex.LogException();
                // Rethrows like GetContact and GetContactList, so every contact method except
                // AddContact and ExportContactList can raise exceptions to its caller.
                throw;
            }
        }

        public static ApiCommandResult<bool>? UpdateSpeakerNote(int speakerNoteId, int speakerId, string note)
        {
            try
            {
                // Speaker note writers keep the same non-positive event-id guard as the session
                // note writers.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                var updateSpeakerNoteModel = new UpdateSpeakerNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    SpeakerNoteId = speakerNoteId,
                    EventId = eventId.Value,
                    SpeakerId = speakerId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(updateSpeakerNoteModel);

                return ExecuteApiCall<bool>("UpdateSpeakerNote", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? SaveSpeakerNote(int speakerId, string note)
        {
            try
            {
                // Creates a speaker note from the event, speaker and text; compared with
                // UpdateSpeakerNote it has no SpeakerNoteId.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                var saveSpeakerNoteModel = new SaveSpeakerNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = eventId.Value,
                    SpeakerId = speakerId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(saveSpeakerNoteModel);

                return ExecuteApiCall<bool>("SaveSpeakerNote", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<int?>? AddPoll(int sessionId, string question, QuestionType questionType, List<string> answerOptions, bool includeOtherOption, string? defaultAnswer)
        {
            try
            {
                // No sign-in check; all poll fields go in the body. The fallback Data is null, so
                // an HTTP error status gives Data null with ResultCode ServiceUnavailable.
                var addPollModel = new AddPollModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo!.EventId,
                    SessionId = sessionId,
                    Question = question,
                    QuestionType = questionType,
                    AnswerOptions = answerOptions,
                    IncludeOtherOption = includeOtherOption,
                    DefaultAnswer = defaultAnswer
                };

                var jsonPostData = JsonConvert.SerializeObject(addPollModel);
                return ExecuteApiCall<int?>("AddPoll", null, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdatePoll(int sessionId, int pollId, string question, QuestionType questionType, List<string> answerOptions, bool includeOtherOption, string? defaultAnswer)
        {
            try
            {
                // Carries the same fields as AddPoll plus PollId, and reports success as a bool
                // with false as the fallback.
                var updatePollModel = new UpdatePollModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo!.EventId,
                    SessionId = sessionId,
                    PollId = pollId,
                    Question = question,
                    QuestionType = questionType,
                    AnswerOptions = answerOptions,
                    IncludeOtherOption = includeOtherOption,
                    DefaultAnswer = defaultAnswer
                };

                var jsonPostData = JsonConvert.SerializeObject(updatePollModel);
                return ExecuteApiCall<bool>("UpdatePoll", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? DeletePoll(int sessionId, int pollId)
        {
            try
            {
                // Identifies the poll by event, session and poll id in the body, rather than in
                // the query string used by the note deletes.
                var deletePollModel = new DeletePollModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo!.EventId,
                    SessionId = sessionId,
                    PollId = pollId
                };

                var jsonPostData = JsonConvert.SerializeObject(deletePollModel);
                return ExecuteApiCall<bool>("DeletePoll", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdateExhibitorNote(int exhibitorNoteId, int exhibitorId, string note)
        {
            try
            {
                // Exhibitor note writers reject a missing or non-positive event id before building
                // the body, like the session and speaker versions.
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                var updateExhibitorNoteModel = new UpdateExhibitorNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    ExhibitorNoteId = exhibitorNoteId,
                    EventId = eventId.Value,
                    ExhibitorId = exhibitorId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(updateExhibitorNoteModel);

                return ExecuteApiCall<bool>("UpdateExhibitorNote", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? SaveExhibitorNote(int exhibitorId, string note)
        {
            try
            {
                var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!eventId.HasValue || eventId.Value <= 0) return null;

                // Creates an exhibitor note; compared with UpdateExhibitorNote it has no
                // ExhibitorNoteId.
                var saveExhibitorNoteModel = new SaveExhibitorNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = eventId.Value,
                    ExhibitorId = exhibitorId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(saveExhibitorNoteModel);

                return ExecuteApiCall<bool>("SaveExhibitorNote", false, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static async Task<ApiCommandResult<bool>?> SubmitEventSurveyResponse(int surveyId, ObservableCollection<MobileFormElements> surveyForm)
		{
            try
            {
                // The whole survey form collection is handed to EventSurveyResponseModel and
                // serialized into the body together with the credentials, event and survey id.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;

                var eventSurveyResponseModel = new EventSurveyResponseModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, eventId, surveyId, surveyForm);

                var jsonPostData = JsonConvert.SerializeObject(eventSurveyResponseModel);
				return await ExecuteApiCall<bool>("SubmitEventSurveyResponse", false, jsonPostData);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static async Task<ApiCommandResult<SessionFeedbackDetailsModel>?> GetSessionFeedbackDetails(int sessionId)
		{
            try
            {
                // Async read keyed by the selected event and the given session; the reply is
                // parsed as SessionFeedbackDetailsModel.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
				};

				return await ExecuteApiCall<SessionFeedbackDetailsModel>("GetSessionFeedbackDetails", null, jsonPostData, queryStringParms);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
		}

		public static async Task<ApiCommandResult<bool>?> SubmitFeedbackResponse(int sessionId, ObservableCollection<MobileFormElements> feedbackForm)
		{
			try
			{
                // Sends the filled feedback form for one session in the body; the structure is the
                // same as SubmitEventSurveyResponse with a session id in place of a survey id.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var feedbackResponseModel = new FeedbackResponseModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, eventId, sessionId, feedbackForm);

				var jsonPostData = JsonConvert.SerializeObject(feedbackResponseModel);
                return await ExecuteApiCall<bool>("SubmitFeedbackResponse", false, jsonPostData);
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        /// <summary>
        /// Returns true when the API call is successful AND the Notification was actually updated
        /// </summary>
        /// <returns></returns>
        public static async Task<ApiCommandResult<bool>?> UpdateAzureNotificationsTags()
        {
            try
            {
                // Sends only the stored credentials; no event id or device data is added here.
                // Data false is the fallback for an HTTP error status.
                if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				return await ExecuteApiCall<bool>("UpdateAzureNotificationsTags", false, jsonPostData);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<bool>? SaveExhibitorRating(int exhibitorId, int rating)
		{
			try
			{
				// Two quiet guards, for sign-in and for a selected event, each return null without
				// logging. The rating is sent as given, since no range check is made here.
				if (!SettingsHelper.Instance.IsUserSignedIn()) return null;

				var eventId = SelectedEventHelper.Instance.EventInfo?.EventId;
				if (!eventId.HasValue) return null;

				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("rating", rating.ToString(CultureInfo.InvariantCulture)),
					new KeyValuePair<string, string>("eventId", eventId.Value.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<bool>("SaveExhibitorRating", false, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static ApiCommandResult<bool>? SaveSessionRating(int sessionId, int rating)
        {
            try
            {
                // Checks sign-in quietly, then reads the event with !, so a missing event is
                // logged as an exception rather than skipped.
                if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("rating", rating.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("SaveSessionRating", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<bool>? SaveSpeakerRating(int speakerId, int rating)
		{
			try
			{
				if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

				// Same flow as SaveSessionRating, keyed by speakerId; the speaker id is placed
				// before the rating and event id in the query string.
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("speakerId", speakerId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("rating", rating.ToString(CultureInfo.InvariantCulture)),
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<bool>("SaveSpeakerRating", false, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

		public static ApiCommandResult<bool>? SaveEventRating(int rating)
		{
			try
			{
				if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

				// Event-level rating: the event and rating are the only query pairs, and their
				// keys are written with a leading capital as shown.
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("EventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("Rating", rating.ToString(CultureInfo.InvariantCulture)),
				};

				return ExecuteApiCall<bool>("SaveEventRating", false, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

		public static ApiCommandResult<string?>? UpdateProfileImage(byte[]? profileImage)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                // profileImage may be null and is passed to ProfileImageModel unchanged, together
                // with the stored credentials.
                var jsonPostData = JsonConvert.SerializeObject(
                    new ProfileImageModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, profileImage));

                // Typed as string with a null fallback, so an HTTP error status gives Data null
                // with ResultCode ServiceUnavailable.
                return ExecuteApiCall<string>("UpdateProfileImage", null, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<bool>? UpdateAttendee(AttendeeModel attendeeModel)
		{
			try
			{
				if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

				// The edited attendee is wrapped with the stored credentials in
				// UpdateAttendeeModel; no selected event is read here.
				var jsonPostData = JsonConvert.SerializeObject(
					new UpdateAttendeeModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, attendeeModel));

				return ExecuteApiCall<bool>("UpdateAttendee", false, jsonPostData).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

		public static ApiCommandResult<bool>? MarkSelectedNotificationAsReadForUser(int notificationId)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn()) 
                    return null;

                // Reads the selected event with ! after the sign-in guard. The notification and
                // event ids go in the query string, with the credentials in the body.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;

                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("NotificationId", notificationId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("EventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("MarkSelectedNotificationAsReadForUser", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdateFavoriteExhibitor(int exhibitorId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                    return null;

                // No event id is sent for favorites; the server gets only the credentials, the
                // exhibitor id and the flag. bool.ToString(InvariantCulture) yields "True" or
                // "False".
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("ExhibitorId", exhibitorId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("IsFavorite", isFavorite.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("UpdateFavoriteExhibitor", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdateFavoriteSession(int sessionId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                    return null;

                // Same shape as UpdateFavoriteExhibitor, keyed by SessionId.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("SessionId", sessionId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("IsFavorite", isFavorite.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("UpdateFavoriteSession", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdateFavoriteSpeaker(int speakerId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                    return null;

                // Same shape as UpdateFavoriteExhibitor, keyed by SpeakerId.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("SpeakerId", speakerId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("IsFavorite", isFavorite.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("UpdateFavoriteSpeaker", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<PostPollResultCode?>? PostPollWithResultCode(int pollId)
		{
			try
			{
				// T is a nullable enum, so the null fallback lets callers tell an HTTP error
				// status apart from any real result code. The event id is read with ! inside the
				// list initializer.
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", SelectedEventHelper.Instance.EventInfo!.EventId.ToString(CultureInfo.InvariantCulture)),
					new KeyValuePair<string, string>("pollId", pollId.ToString(CultureInfo.InvariantCulture)),
				};
				return ExecuteApiCall<PostPollResultCode?>("PostPollWithResultCode", null, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static ApiCommandResult<int?>? AddMeeting(MeetingModel meetingToAdd)
        {
            try
            {
                // No selected event is read; the meeting is sent as the caller built it, wrapped
                // with the stored credentials. The fallback Data is null.
                var meetingInfo = new MeetingInfoWithCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    MeetingInfo = meetingToAdd
                };

                var jsonPostData = JsonConvert.SerializeObject(meetingInfo);
                return ExecuteApiCall<int?>("AddMeeting", null, jsonPostData).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? UpdateMeeting(MeetingModel meetingToUpdate, bool sendUpdateNotifications)
        {
            try
            {
                var meetingInfo = new MeetingInfoWithCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    MeetingInfo = meetingToUpdate
                };
                

                var jsonPostData = JsonConvert.SerializeObject(meetingInfo);

                // The notification flag goes in the query string as "True" or "False", while the
                // meeting itself travels in the body.
                var queryStringParms = new List<KeyValuePair<string, string>> 
                {
                    new KeyValuePair<string, string>("sendUpdateNotifications", sendUpdateNotifications.ToString()),
                }; 


                return ExecuteApiCall<bool>("UpdateMeeting", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool>? DeleteMeeting(int meetingId)
        {
            try
            {
                // Deletes by event and meeting id in the query string, with the credentials in the
                // body.
                var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("meetingId", meetingId.ToString(CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<bool>("DeleteMeeting", false, jsonPostData, queryStringParms).Result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

		public static ApiCommandResult<bool>? SetMeetingUserStatus(int meetingId, MeetingUserStatuses meetingUserStatus)
		{
			try
			{
				var eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
				var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
				// The status is sent as its enum member name, for example status=Accepted if such
				// a member exists, alongside the event and meeting ids.
				var queryStringParms = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
					new KeyValuePair<string, string>("meetingId", meetingId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("status", meetingUserStatus.ToString()),
				};
				return ExecuteApiCall<bool>("SetMeetingUserStatus", false, jsonPostData, queryStringParms).Result;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return null;
			}
		}

        public static async Task<ApiCommandResult<bool>?> AddPost(AddPostApiModel post)
        {
            try
            {
                // A null post or a signed-out user returns null before serializing. The body is
                // the caller's model serialized unchanged; this method adds no stored credentials
                // or event id to it.
                if (post == null || !SettingsHelper.Instance.IsUserSignedIn()) return null;
                var jsonPostData = JsonConvert.SerializeObject(post);
				return await ExecuteApiCall<bool>("AddPost", false, jsonPostData);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static async Task<ApiCommandResult<List<EventPostApiModel>>?> GetPosts(int? lastPostId)
        {
            try
            {
                // Explicitly typed int, so a missing selection fails here with a logged
                // NullReferenceException rather than being checked.
                int eventId = SelectedEventHelper.Instance.EventInfo!.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                };

                // Omitting lastPostId asks for posts without a starting point, while a value is
                // appended as a second pair, as in GetConversationsForUser.
                if (lastPostId.HasValue)
                {
                    queryStringParms.Add(new KeyValuePair<string, string>("lastPostId", lastPostId.Value.ToString(CultureInfo.InvariantCulture)));
                }

                return await ExecuteApiCall<List<EventPostApiModel>>("GetPosts", null, jsonPostData, queryStringParms);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static async Task<ApiCommandResult<bool>?> DeletePost(int postId)
        {
            try
            {
                // Identifies the post only by postId; no event id is sent, only the credentials in
                // the body.
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParms = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("postId", postId.ToString(CultureInfo.InvariantCulture)),
                };

                return await ExecuteApiCall<bool>("DeletePost", false, jsonPostData, queryStringParms);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Central transport for every public method. It sends one HTTP POST to UriBase plus
        /// command, appends any query pairs, attaches the JSON body if one is given, and returns
        /// the server's reply deserialized as ApiCommandResult&lt;T&gt;. It signals failure in
        /// three ways: an InvalidData result for an empty command, a ServiceUnavailable result for
        /// a non-success status, and null after logging any exception.
        /// </summary>
        private static async Task<ApiCommandResult<T>?> ExecuteApiCall<T>(string command, T defaultValue, string? jsonPostData, List<KeyValuePair<string, string>>? queryStringParams = null)
        {
            // Created up front so that the early-exit paths return defaultValue in Data. On
            // success this object is discarded and replaced by the deserialized reply.
            var apiCommandResult = new ApiCommandResult<T>
            {
                Data = defaultValue
            };

            // Guards against an empty command, which would post straight to the base address. This
            // check sits outside the try and cannot throw.
            if (string.IsNullOrEmpty(command))
            {
                apiCommandResult.ResultCode = ResultCodes.InvalidData;
                return apiCommandResult;
            }

            try
            {
                // A new client is created for each call and disposed by the using declaration when
                // the method returns, so no headers or settings carry over between calls.
                using var client = new HttpClient();
                // Each call builds a new Uri from UriBase, so a malformed GUIDE_API_URI value
                // throws here and is logged, and every call returns null.
                client.BaseAddress = new Uri(UriBase);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Applies to the whole request. When it elapses, PostAsync throws, and the catch
                // below logs it and returns null.
                client.Timeout = TimeSpan.FromSeconds(60);

                // The query string is built by hand. Each key and value is escaped with
                // Uri.EscapeDataString, so the pairs ("eventId","42") and ("email","a b@x") give
                // "GetAttendee?eventId=42&email=a%20b%40x". An empty or null list leaves the
                // command unchanged.
                var commandAddition = command;
                if (queryStringParams != null)
                {
                    for (var i = 0; i < queryStringParams.Count; i++)
                    {
                        commandAddition += (i == 0 ? "?" : "&");
                        commandAddition += Uri.EscapeDataString(queryStringParams[i].Key) + "=" + Uri.EscapeDataString(queryStringParams[i].Value);
                    }
                }

                // A null jsonPostData posts with no content. Otherwise the JSON is encoded as
                // UTF-16 (Encoding.Unicode), and StringContent declares that charset in the
                // Content-Type header beside application/json.
                var content = jsonPostData == null ? null : new StringContent(jsonPostData, Encoding.Unicode, "application/json");
                // Every command is sent as POST, including the reads. ConfigureAwait(false) lets
                // the rest of the method continue without returning to the caller's
                // synchronization context, which matters because many wrappers block on .Result.
                var response = await client.PostAsync(commandAddition, content).ConfigureAwait(false);

                // Any status outside 200–299 maps to ServiceUnavailable, so a 401 and a 503 look
                // the same to callers. The response body is not read in that case.
                if (!response.IsSuccessStatusCode)
                {
                    apiCommandResult.ResultCode = ResultCodes.ServiceUnavailable;
                    return apiCommandResult;
                }

                // Blocks on the body read instead of awaiting it; this runs after the
                // ConfigureAwait(false) continuation, not on the caller's context.
                var jsonResponseString = response.Content.ReadAsStringAsync().Result;
                // The reply must be a complete ApiCommandResult<T> envelope, not a bare T. Its
                // Data, ResultCode and ErrorMessage replace the defaults set above, and malformed
                // JSON throws into the catch, which returns null.
                return JsonConvert.DeserializeObject<ApiCommandResult<T>>(jsonResponseString);
            }
            catch (Exception ex)
            {
                // Covers URI, network, timeout and JSON failures alike. The caller cannot tell
                // them apart, only that the result is null.
                ex.LogException();
                return null;
            }
        }
        #endregion
    }
}
