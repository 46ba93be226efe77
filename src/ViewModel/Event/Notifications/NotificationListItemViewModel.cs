/*
 * Turns an API notification into a list-row view model and works out a status text for it. The
 * constructor copies the values once. StatusDescription is worked out again on every read, using
 * those copied values and the current UTC clock. A processed notification shows its processed
 * time. A scheduled one shows either its future send time or a sending label. Anything else has no
 * status text.
 */
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;

namespace EvdeTo.ViewModel.Event.Notifications
{
    public class NotificationListItemViewModel
    {
        public NotificationListItemViewModel()
        {
        }
        
        /// <summary>
        /// A null argument leaves every property at its default. An exception partway through is
        /// logged and swallowed, so the object can end up only partly filled.
        /// </summary>
        public NotificationListItemViewModel(NotificationModel apiNotification)
        {
            try
            {
                if (apiNotification == null)
                {
                    return;
                }

                NotificationId = apiNotification.NotificationId;
                MessageText = apiNotification.MessageText;
                SendOnTimeInUtc = apiNotification.SendOnTimeInUtc;
                ProcessedOnTimeInUtc = apiNotification.ProcessedOnTimeInUtc;
                IsRead = apiNotification.IsRead;
                IsProcessed = apiNotification.IsProcessed;
                IsScheduled = apiNotification.IsScheduled;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int NotificationId { get; set; }
        
        public string MessageText { get; set; }

        public DateTime? SendOnTimeInUtc { get; set; }
        
        public DateTime? ProcessedOnTimeInUtc { get; set; }

        public bool IsRead { get; set; }

        public bool IsProcessed { get; set; }
        
        public bool IsScheduled { get; set; }
        
        public bool IsProcessedAndNotRead => IsProcessed && !IsRead;

        /// <summary>
        /// The checks run in order: processed, then scheduled for the future, then scheduled with
        /// no send time or a past one. The first match decides the text, and an unscheduled,
        /// unprocessed notification gets null.
        /// </summary>
        public string StatusDescription
        {
            get
            {
                try
                {
                    if (IsProcessed)
                    {
                        // The UTC time is converted to device local time before formatting. A null
                        // processed time is passed to the formatter as null.
                        DateTime? dateTime = ProcessedOnTimeInUtc?.ToLocalTime();
                        string formattedProcessedOnTime = DateTimeHelper.FormatDateTimeForDisplay(dateTime, SettingsHelper.Instance.LanguageId, false, false, false);
                        return formattedProcessedOnTime;
                    }

                    // The lifted > comparison is false when SendOnTimeInUtc is null. For example,
                    // with a send time of 10:00 UTC and the clock at 09:00, this branch shows the
                    // scheduled text, and from 10:00 onward the next branch shows Sending.
                    if (!IsProcessed && IsScheduled && SendOnTimeInUtc > DateTime.UtcNow)
                    {
                        DateTime? dateTime = SendOnTimeInUtc?.ToLocalTime();
                        string formattedSendOnTime = DateTimeHelper.FormatDateTimeForDisplay(dateTime, SettingsHelper.Instance.LanguageId, false, false, false);
                        return string.Format(Strings.NotificationScheduled, formattedSendOnTime);
                    }
                    
                    // Catches the scheduled cases the previous check let through, including a null
                    // send time.
                    if (!IsProcessed && IsScheduled && (SendOnTimeInUtc == null || SendOnTimeInUtc <= DateTime.UtcNow))
                    {
                        return Strings.Sending;
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    return null;
                }
            }
        }
    }
}
