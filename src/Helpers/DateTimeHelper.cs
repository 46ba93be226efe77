/*
 * Converts between UTC and the wall-clock time of a zone given as a Windows time zone id, and
 * formats, compares and bounds dates for display and export. WinUI looks Windows ids up directly,
 * while other platforms first translate them to IANA ids with TZConvert. The display and export
 * formatters call ConvertToRegionalDateTime and format the result with a culture built from the
 * language name, which defaults to en-US. They can append a TZNames abbreviation through
 * GetAbbreviationForTimeZone and FormatTimeZoneAbbrForDisplay. On failure most methods return
 * null, an empty string or false instead of throwing, and many also log through LogException.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Maui.Devices;
using TimeZoneConverter;
using TimeZoneNames;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class DateTimeHelper
    {
        // Windows C# DateTime formats
        public const string DefaultCSharpDateFormat = @"MMM dd, yyyy";
        /// <summary>
        /// The five entries line up by position with DatePickerFormatStrings and
        /// BootStrapDatePickerFormatStrings: each index holds the same layout (month first, day
        /// first, short month, short weekday, full weekday and month), written in that list's own
        /// token syntax.
        /// </summary>
        public static readonly string[] CSharpDateFormatStrings = new[] { "MM/dd/yyyy", "dd/MM/yyyy", "MMM dd, yyyy", "ddd, MMM dd, yyyy", "dddd, MMMM dd, yyyy" };

        public const string DefaultCSharpTimeFormat = @"h:mm tt";

        public const string DefaultCSharpDateTimeFormat = @"MMM dd, yyyy h:mm tt";

        public const string LongMonthDateFormat = @"MMMM dd, yyyy";
        public const string LongMonthDateTimeFormat = @"MMMM dd, yyyy h:mm tt";

        public const string UtcTimeZoneId = "UTC";

        private const int DaysInWeek = 7;

        public static readonly string[] DatePickerFormatStrings = new[] { "mm/dd/yy", "dd/mm/yy", "M dd, yy", "D, M dd, yy", "DD, MM dd, yy" };
        public static readonly string[] BootStrapDatePickerFormatStrings = new[] { "MM/DD/YYYY", "DD/MM/YYYY", "MMM DD, YYYY", "ddd, MMM DD, YYYY", "dddd, MMMM DD, YYYY" };
        /// <summary>
        /// Holds four patterns, including two year-first orders; only the first two also appear in
        /// DbAndCSharpDateTimeFormatStrings.
        /// </summary>
        public static readonly string[] DbDateTimeFormatStrings = new[] { "MM/dd/yyyy", "dd/MM/yyyy", "yyyy-dd-MM", "yyyy-MM-dd" };
        public static readonly string[] DbAndCSharpDateTimeFormatStrings = new[] { "MM/dd/yyyy", "dd/MM/yyyy" };

        /// <summary>
        /// Flag precedence: dateOnly wins over timeOnly and ignores includeTimeZone, and timeOnly
        /// ignores longMonthFormat. A missing value, an empty zone id or a failed zone conversion
        /// each give an empty string, never an unconverted time.
        /// </summary>
        public static string FormatDateTimeForDisplay(DateTime? utcDateTime, string timeZoneId, string language, bool includeTimeZone = false, bool dateOnly = false, bool timeOnly = false, bool longMonthFormat = false)
        {
            if (!utcDateTime.HasValue)
                return string.Empty;

            if (string.IsNullOrEmpty(timeZoneId))
                return string.Empty;

            // Convert from UTC to regional datetime
            var regionalDateTime = ConvertToRegionalDateTime(utcDateTime.Value, timeZoneId);
            if (!regionalDateTime.HasValue)
                return string.Empty;

            // Only the language has a fallback, so CreateSpecificCulture always gets a name; a
            // missing zone has already returned empty above.
            if (string.IsNullOrEmpty(language))
                language = "en-US";

            if (dateOnly)
                return regionalDateTime.Value.ToString(longMonthFormat ? LongMonthDateFormat : DefaultCSharpDateFormat, CultureInfo.CreateSpecificCulture(language));

            if (timeOnly)
            {
                if (!includeTimeZone)
                {
                    return regionalDateTime.Value.ToString(DefaultCSharpTimeFormat, CultureInfo.CreateSpecificCulture(language));
                }
                else
                {
                    // The abbreviation comes from the same Windows id used for the conversion, so
                    // the time and its label always refer to one zone.
                    var timeZoneAbbreviation = GetAbbreviationForTimeZone(timeZoneId);
                    return regionalDateTime.Value.ToString(DefaultCSharpTimeFormat, CultureInfo.CreateSpecificCulture(language)) + FormatTimeZoneAbbrForDisplay(timeZoneAbbreviation);
                }
            }

            if (!includeTimeZone)
            {
                return regionalDateTime.Value.ToString(longMonthFormat ? LongMonthDateTimeFormat : DefaultCSharpDateTimeFormat, CultureInfo.CreateSpecificCulture(language));
            }
            else
            {
                var timeZoneAbbreviation = GetAbbreviationForTimeZone(timeZoneId);
                return regionalDateTime.Value.ToString(longMonthFormat ? LongMonthDateTimeFormat : DefaultCSharpDateTimeFormat, CultureInfo.CreateSpecificCulture(language)) + FormatTimeZoneAbbrForDisplay(timeZoneAbbreviation);
            }
        }

        /// <summary>
        /// Formats the value as given, with no zone conversion and no abbreviation, so callers must
        /// pass a time already in the wanted zone; the flag precedence matches the zone-aware
        /// overload.
        /// </summary>
        public static string FormatDateTimeForDisplay(DateTime? dateTime, string language, bool dateOnly = false, bool timeOnly = false, bool longMonthFormat = false)
        {
            if (!dateTime.HasValue)
                return string.Empty;

            if (string.IsNullOrEmpty(language))
                language = "en-US";

            if (dateOnly)
                return dateTime.Value.ToString(longMonthFormat ? LongMonthDateFormat : DefaultCSharpDateFormat, CultureInfo.CreateSpecificCulture(language));

            if (timeOnly)
                return dateTime.Value.ToString(DefaultCSharpTimeFormat, CultureInfo.CreateSpecificCulture(language));

            return dateTime.Value.ToString(longMonthFormat ? LongMonthDateTimeFormat : DefaultCSharpDateTimeFormat, CultureInfo.CreateSpecificCulture(language));
        }

        /// <summary>
        /// dateFormatString gets the time pattern appended unless dateOnly, so pass a date-only
        /// pattern; the default already holds a time and is used as given.
        /// </summary>
        public static string FormatDateTimeForExport(DateTime? utcDateTime, string timeZoneId, string language, string dateFormatString = DefaultCSharpDateTimeFormat, bool includeTimeZone = false, bool dateOnly = false)
        {
            if (!utcDateTime.HasValue)
                return string.Empty;

            if (string.IsNullOrEmpty(language))
                language = "en-US";

            if (string.IsNullOrEmpty(timeZoneId))
                return string.Empty;

            // Convert from UTC to regional datetime
            var regionalDateTime = ConvertToRegionalDateTime(utcDateTime.Value, timeZoneId);
            if (!regionalDateTime.HasValue)
                return string.Empty;

            // Append time only if datetime
            if (!dateOnly && dateFormatString != DefaultCSharpDateTimeFormat)
                dateFormatString += " " + DefaultCSharpTimeFormat;

            // With a caller pattern such as MM/dd/yyyy and dateOnly false, the pattern is now
            // MM/dd/yyyy h:mm tt; with dateOnly it stays date-only, and the abbreviation can still
            // be appended.
            if (!includeTimeZone)
            {
                return regionalDateTime.Value.ToString(dateFormatString, CultureInfo.CreateSpecificCulture(language));
            }
            else
            {
                var timeZoneAbbreviation = GetAbbreviationForTimeZone(timeZoneId);

                return regionalDateTime.Value.ToString(dateFormatString, CultureInfo.CreateSpecificCulture(language)) + FormatTimeZoneAbbrForDisplay(timeZoneAbbreviation);
            }
        }

        /// <summary>
        /// Every platform other than WinUI translates the id to IANA first. Any exception, such as
        /// an unknown id or a Local-kind value, which ConvertTimeFromUtc rejects, becomes null
        /// without logging, unlike the other converters here.
        /// </summary>
        public static DateTime? ConvertToRegionalDateTime(DateTime utcDateTime, string windowsTimeZoneId)
        {
            try
            {
                if (string.IsNullOrEmpty(windowsTimeZoneId))
                    return null;

                // Windows - the Windows time zone id can be used directly.
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    var utcTime = TimeZoneInfo.FindSystemTimeZoneById(windowsTimeZoneId);
                    return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, utcTime);
                }

                // Android and iOS
                if (!TZConvert.TryWindowsToIana(windowsTimeZoneId, out var ianaZone))
                    return null;

                // A translation that reports success but yields an empty IANA id is also treated
                // as failure and returns null.
                return string.IsNullOrEmpty(ianaZone)
                    ? null
                    : TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, TimeZoneInfo.FindSystemTimeZoneById(ianaZone));
            }
            catch (Exception)
            {
                // If we might throw an exception here (especially during development)
                return null;
            }
        }

        /// <summary>
        /// The input is read as wall-clock time in the zone whatever its Kind. Forcing Unspecified
        /// avoids the exception ConvertTimeToUtc throws when a Utc or Local value is paired with
        /// another zone. A time inside a daylight-saving gap is invalid there, so it throws and
        /// yields a logged null. Only Android and iOS translate the id; other platforms look it up
        /// unchanged.
        /// </summary>
        public static DateTime? ConvertToUtcDateTime(DateTime regionalDateTime, string timeZoneId)
        {
            try
            {
                if (string.IsNullOrEmpty(timeZoneId))
                    return null;

                // Regional datetimes are of kind unspecified
                var regionalDateTimeUnspecified = DateTime.SpecifyKind(regionalDateTime, DateTimeKind.Unspecified);

                // Android and iOS?
                if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                    timeZoneId = TZConvert.WindowsToIana(timeZoneId);

                return TimeZoneInfo.ConvertTimeToUtc(regionalDateTimeUnspecified, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static DateTime? GetUtcDateTimeFromString(string dateTime, string timeZoneId)
        {
            try
            {
                if (string.IsNullOrEmpty(dateTime) || string.IsNullOrEmpty(timeZoneId))
                    return null;

                // The one-letter fields accept both 9:5:0 and 09:05:00, on a 24-hour clock with
                // invariant culture. AM/PM text or a different field order makes ParseExact throw,
                // which gives a logged null.
                var parsedDateTime = DateTime.ParseExact(dateTime, "M/d/yyyy H:m:s", CultureInfo.InvariantCulture);

                // Convert from regional to UTC datetime.
                return ConvertToUtcDateTime(parsedDateTime, timeZoneId);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Without a zone id the calendar dates are compared in UTC. With one, both values are
        /// first moved into that zone, so two instants either side of UTC midnight can count as the
        /// same regional day. Missing values or a failed lookup give false.
        /// </summary>
        public static bool IsSameDay(DateTime? utcDateTime1, DateTime? utcDateTime2, string timeZoneId = "")
        {
            try
            {
                if (!utcDateTime1.HasValue || !utcDateTime2.HasValue)
                    return false;

                // Convert to regional time, ifvalid time zone passed.
                var dt1 = utcDateTime1.Value;
                var dt2 = utcDateTime2.Value;
                if (!string.IsNullOrEmpty(timeZoneId))
                {
                    // Android and iOS?
                    if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                        timeZoneId = TZConvert.WindowsToIana(timeZoneId);

                    dt1 = TimeZoneInfo.ConvertTimeFromUtc(dt1, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
                    dt2 = TimeZoneInfo.ConvertTimeFromUtc(dt2, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
                }

                // Date drops the time of day but the Kind flag is ignored by ==, so only the
                // calendar day matters.
                return (dt1.Date == dt2.Date);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// Checking Date and TimeOfDay for each pair amounts to requiring equal starts and equal
        /// ends to the tick after conversion. The Kind flag is not compared, and any missing value
        /// gives false.
        /// </summary>
        public static bool IsSameTimeRange(DateTime? utcStartDateTime1, DateTime? utcEndDateTime1, DateTime? utcStartDateTime2, DateTime? utcEndDateTime2, string timeZoneId = "")
        {
            try
            {
                if (!utcStartDateTime1.HasValue || !utcEndDateTime1.HasValue || !utcStartDateTime2.HasValue || !utcEndDateTime2.HasValue)
                    return false;

                // Convert to regional time, if valid time zone passed.
                var dtStart1 = utcStartDateTime1.Value;
                var dtEnd1 = utcEndDateTime1.Value;

                var dtStart2 = utcStartDateTime2.Value;
                var dtEnd2 = utcEndDateTime2.Value;

                if (!string.IsNullOrEmpty(timeZoneId))
                {
                    // Android and iOS?
                    if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                        timeZoneId = TZConvert.WindowsToIana(timeZoneId);

                    // Each value is converted on its own, so a range that crosses a
                    // daylight-saving change gets each end's own offset.
                    dtStart1 = TimeZoneInfo.ConvertTimeFromUtc(dtStart1, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
                    dtEnd1 = TimeZoneInfo.ConvertTimeFromUtc(dtEnd1, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));

                    dtStart2 = TimeZoneInfo.ConvertTimeFromUtc(dtStart2, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
                    dtEnd2 = TimeZoneInfo.ConvertTimeFromUtc(dtEnd2, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
                }

                // Start date not same date?
                if (dtStart1.Date != dtStart2.Date)
                    return false;

                // End date not same date?
                if (dtEnd1.Date != dtEnd2.Date)
                    return false;

                // Start time not same time?
                if (dtStart1.TimeOfDay != dtStart2.TimeOfDay)
                    return false;

                // End time not same time?
                if (dtEnd1.TimeOfDay != dtEnd2.TimeOfDay)
                    return false;

                // Else same date and time
                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// Translates the id for the platform, then tries the TZNames generic abbreviation and then
        /// the standard one, named in LocalizedResources.Strings.Culture. Only when both are empty
        /// does it fall back to the system zone's DisplayName. Errors are logged and give an empty
        /// string.
        /// </summary>
        public static string GetAbbreviationForTimeZone(string timeZoneId)
        {
            try
            {
                if (string.IsNullOrEmpty(timeZoneId))
                    return string.Empty;

                timeZoneId = ConvertTimeZoneIdForDevicePlatform(timeZoneId);

                var abbreviations = TZNames.GetAbbreviationsForTimeZone(timeZoneId, LocalizedResources.Strings.Culture.Name);
                var abbreviation = abbreviations.Generic;
                if (string.IsNullOrEmpty(abbreviation))
                {
                    abbreviation = abbreviations.Standard;
                    if (string.IsNullOrEmpty(abbreviation))
                    {
                        // Couldn't get abbreviation from TZNames logic. Parse from TimeZoneInfo Display Name
                        var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                        var displayName = timeZone.DisplayName;
                        // Takes the text inside the first parentheses, so a display name like
                        // "(UTC-05:00) Eastern Time" gives "UTC-05:00"; without a '(' the whole
                        // display name is returned.
                        var start = displayName.IndexOf('(');
                        if (start < 0)
                            return displayName;
                        var end = displayName.IndexOf(')');
                        abbreviation = displayName.Substring(start + 1, end - start - 1);
                    }
                }

                return string.IsNullOrEmpty(abbreviation) ? string.Empty : abbreviation;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return string.Empty;
            }
        }

        /// <summary>
        /// Adds a leading space and parentheses so the result can be concatenated straight after a
        /// formatted time, e.g. EST becomes " (EST)"; an empty abbreviation adds nothing.
        /// </summary>
        public static string FormatTimeZoneAbbrForDisplay(string timeZoneAbbr)
        {
            if (!string.IsNullOrEmpty(timeZoneAbbr))
                return " (" + timeZoneAbbr + ")";

            return string.Empty;
        }

        /// <summary>
        /// Compares ticks with DateTime.UtcNow regardless of Kind, so the value must already be
        /// UTC; a value equal to now is not in the future.
        /// </summary>
        public static bool IsDateInFuture(DateTime? utcDateTime)
        {
            if (!utcDateTime.HasValue)
                return false;

            return (utcDateTime > DateTime.UtcNow);
        }

        // String must be in format: (System.DateTime: ToString() format). This method exists as a wrapper around DateTime.TryParse()
        public static DateTime? ConvertStringToDateTime(string strDateTime)
        {
            // Parsing follows the current culture, so a string like 01/02 can read as either month
            // first or day first depending on the device; an unparsable string gives null, not an
            // exception.
            try
            {
                if (string.IsNullOrEmpty(strDateTime))
                    return null;

                // Try Current Culture first.
                if (DateTime.TryParse(strDateTime, out var date))
                    return date;

                // Could not convert to DateTime.
                return null;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static DateTime GetDayStart(this DateTime currentDate)
        {
            return currentDate.Date;
        }

        public static DateTime GetDayEnd(this DateTime currentDate)
        {
            // Returns the day's last tick, 23:59:59.9999999, so an inclusive <= comparison covers
            // the whole day; Date keeps the input's Kind.
            return currentDate.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime GetMonthStart(this DateTime currentDate)
        {
            // Built with the constructor, so the result has no time part and Kind Unspecified,
            // whatever the input's Kind.
            return new DateTime(currentDate.Year, currentDate.Month, 1);
        }

        public static DateTime GetMonthEnd(this DateTime currentDate)
        {
            // For February in a leap year: the start is the 1st, one month on is 1 March, and one
            // tick less is 29 February 23:59:59.9999999.
            return GetMonthStart(currentDate).AddMonths(1).AddTicks(-1);
        }

        public static DateTime GetYearStart(this DateTime currentDate)
        {
            return new DateTime(currentDate.Year, 1, 1);
        }

        public static DateTime GetYearEnd(this DateTime currentDate)
        {
            return GetYearStart(currentDate).AddYears(1).AddTicks(-1);
        }

        public static DateTime GetStartOfWeek(this DateTime currentDate)
        {
            // Counts days back to Monday. Wednesday (3) gives (3 - 1 + 7) % 7 = 2, and Sunday (0)
            // gives 6, so Sunday belongs to the week that began the Monday before. Adding 7 keeps
            // the value non-negative before the modulo.
            var start = ((int)currentDate.DayOfWeek - (int)DayOfWeek.Monday + DaysInWeek) % DaysInWeek;

            return currentDate.Date.AddDays(-1 * start);
        }

        public static DateTime GetEndOfWeek(this DateTime currentDate)
        {
            // Counts days forward to Sunday: Wednesday (3) gives (0 - 3 + 7) % 7 = 4, and Sunday
            // gives 0. The result is that Sunday's last tick, closing the Monday-to-Sunday week of
            // GetStartOfWeek.
            var end = ((int)DayOfWeek.Sunday - (int)currentDate.DayOfWeek + DaysInWeek) % DaysInWeek;

            return currentDate.Date.AddDays(end).GetDayEnd();
        }

        public static DateTime ChangeYear(this DateTime currentDate, int newYear)
        {
            // AddYears moves by the difference and clamps a day that no longer exists, so 29
            // February moved into a non-leap year becomes 28 February; the time of day is kept.
            return currentDate.AddYears(newYear - currentDate.Year);
        }

        public static string ConvertTimeZoneIdForDevicePlatform(string timeZoneId)
        {
            try
            {
                // WinUI keeps the Windows id. Elsewhere it is translated to IANA; a translation
                // error is logged and the input id is returned unchanged.
                return DeviceInfo.Platform == DevicePlatform.WinUI ? timeZoneId : TZConvert.WindowsToIana(timeZoneId);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return timeZoneId;
            }
        }

        /// <summary>
        /// Both times are taken as already in the event's zone and only formatted, with
        /// LocalizedResources.Strings.Culture. The zone id serves only for the abbreviation, giving
        /// output like "4:00 PM - 5:00 PM (EST)". Errors return null, not an empty string.
        /// </summary>
        public static string FormatSessionTimeForListDisplay(DateTime sessionStartDateTimeInEventTimeZone, DateTime sessionEndDateTimeInEventTimeZone, string eventTimeZoneId)
        {
            try
            {
                var sessionStartTime = sessionStartDateTimeInEventTimeZone.ToString(DefaultCSharpTimeFormat, LocalizedResources.Strings.Culture);
                var sessionEndTime = sessionEndDateTimeInEventTimeZone.ToString(DefaultCSharpTimeFormat, LocalizedResources.Strings.Culture);
                var formattedTime = sessionStartTime;
                if (!string.IsNullOrEmpty(sessionEndTime))
                    formattedTime += " - " + sessionEndTime;

                // Get the time zone abbr.
                var timeZoneAbbreviation = GetAbbreviationForTimeZone(eventTimeZoneId);

                // Append the time zone abbreviation if there is one.
                formattedTime += FormatTimeZoneAbbrForDisplay(timeZoneAbbreviation);

                return formattedTime;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static string FormatSessionDateTimeForListDisplay(DateTime sessionStartDateTimeInEventTimeZone, DateTime sessionEndDateTimeInEventTimeZone, string eventTimeZoneId)
        {
            try
            {
                // The event-zone times go to StringHelper with UtcTimeZoneId and no abbreviation;
                // the event zone is used only for the abbreviation appended below.
                var formattedDateTime =
                    StringHelper.GetEventDateTimeString(sessionStartDateTimeInEventTimeZone, sessionEndDateTimeInEventTimeZone, UtcTimeZoneId,
                        dateOnly: false, timeOnly: false, includeTimeZone: false, longMonthFormat: false);

                // Get the time zone abbr.
                var timeZoneAbbreviation = GetAbbreviationForTimeZone(eventTimeZoneId);

                // Append the time zone abbreviation if there is one.
                formattedDateTime += FormatTimeZoneAbbrForDisplay(timeZoneAbbreviation);

                return formattedDateTime;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// The times use the given language through the zone-free FormatDateTimeForDisplay
        /// overload, while the "ddd" day name uses the thread's current culture; the two spaces
        /// before the day are part of the output.
        /// </summary>
        public static string FormatSessionDateTimeSummaryForDisplay(DateTime startDateTime, DateTime endDateTime, string language)
        {
            try
            {
                var startFormatted = FormatDateTimeForDisplay(startDateTime, language, timeOnly: true); // 4:00 PM
                var endFormatted = FormatDateTimeForDisplay(endDateTime, language, timeOnly: true); // 5:00 PM
                var dayOfWeek = startDateTime.ToString("ddd");
                var combinedFormatted = startFormatted + " - " + endFormatted + "  " + dayOfWeek; // 4:00 PM - 5:00 PM  Thu

                return combinedFormatted;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public static string FormatSessionStartDateTimeForDisplay(DateTime? dateTime, string language)
        {
            if (!dateTime.HasValue)
                return string.Empty;

            if (string.IsNullOrEmpty(language))
                language = "en-US";

            // Display like: Thu, Sep 8, 2022 9:15 AM
            return dateTime.Value.ToString("ddd, MMM d, yyyy h:mm tt", CultureInfo.CreateSpecificCulture(language));
        }
    }
}
