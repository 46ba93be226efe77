/*
 * Builds a poll row view model from an API poll summary and works out a status text for it. The
 * constructor copies the values once and sets SessionTitle and IsPosted from them. PollStatus is
 * worked out on every read. An unposted poll shows as draft. Once the user has answered, it shows
 * the answer. Otherwise it shows the posted date, formatted in the selected event's time zone.
 */
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;

namespace EvdeTo.ViewModel.Event.Polls
{
    public class PollSummaryViewModel
    {
        /// <summary>
        /// A null argument leaves every property at its default. Exceptions are logged and
        /// swallowed, so the object can end up only partly filled.
        /// </summary>
        public PollSummaryViewModel(PollSummaryModel apiPoll)
        {
            try
            {
                if (apiPoll == null)
                    return;
                
                EventId = apiPoll.EventId;
                PollId = apiPoll.PollId;
                Question = apiPoll.Question;
                QuestionType = apiPoll.QuestionType;
                SessionId = apiPoll.SessionId;
                // A session id of 0 is shown as the localized all-sessions text instead of the
                // title from the API.
                SessionTitle = SessionId == 0 ? Strings.AllSessions : apiPoll.SessionTitle;
                PostedOn = apiPoll.PostedOn;
                HasResponded = apiPoll.HasResponded;
                ResponseDate = apiPoll.ResponseDate;
                Response = apiPoll.Response;
                // IsPosted follows whether PostedOn has a value at construction. After that, each
                // of them can be set separately.
                IsPosted = apiPoll.PostedOn.HasValue;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public int EventId { get; set; }

        public int PollId { get; set; }
        
        public string Question { get; set; }
        
        public QuestionType QuestionType { get; set; }
        
        public int SessionId { get; set; }
        
        public string SessionTitle { get; set; }

        public bool HasResponded { get; set; }

        public DateTime? ResponseDate { get; set; }

        public string Response { get; set; }

        public bool IsPosted { get; set; }
        
        public DateTime? PostedOn { get; set; }

        public string PollStatus
        {
            get
            {
                if (!IsPosted)
                {
                    return Strings.Draft;
                }

                if (HasResponded)
                {
                    if (QuestionType == QuestionType.YesAndNo)
                    {
                        // Yes/no answers are matched without regard to case, so "YES" maps to the
                        // localized Yes. Any other answer text gives null.
                        if (string.Equals(Response, "Yes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return Strings.Yes;
                        }

                        if (string.Equals(Response, "No", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return Strings.No;
                        }

                        return null;
                    }
                    
                    // Other question types show the raw answer text unchanged.
                    return Response;
                }

                // Reached only when IsPosted is true but PostedOn is null. That can happen only if
                // the properties were set after construction.
                if (PostedOn == null)
                {
                    return null;
                }

                // Uses the event's time zone from SelectedEventHelper rather than converting to
                // device local time.
                return string.Format(Strings.Posted, DateTimeHelper.FormatDateTimeForDisplay(PostedOn, SelectedEventHelper.Instance.EventInfo.EventTimeZone, SettingsHelper.Instance.LanguageId, false, false, false, false));
            }
        }
    }
}
