/*
 * Provides formatting and validation helpers for user-facing strings: an email check, meeting and
 * event date ranges, and short names. The event range method reads the app language from
 * SettingsHelper, falling back to the default language. It relies on DateTimeHelper for time zone
 * conversion and display formatting. Every method catches exceptions, logs them and returns false
 * or null instead of throwing.
 */
using CommunityToolkit.Mvvm.Messaging;
using EvdeTo.Helpers.Extensions;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvdeTo.Helpers
{
	public static class StringHelper
	{
		/// <summary>
		/// Is this email address valid?
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		public static bool IsEmailAddressValid(string? email)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(email))
				{
					return false;
				}

				//Email addresses are not case sensitive
				email = email.ToLower();

				return Regex.IsMatch(email,
					@"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?");
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
				return false;
			}
		}

		public static string? GetMeetingTimeString(DateTime startDateTime, DateTime endDateTime)
		{
			try
			{
				// No format provider is passed, so the AM/PM markers follow the current thread
				// culture, giving something like "9:05 AM - 10:30 AM".
				return $"{startDateTime.ToString("h:mm tt")} - {endDateTime.ToString("h:mm tt")}";
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
				return null;
			}
		}

		/// <summary>
		/// Chooses one layout from the flags in a fixed order: missing start, missing end,
		/// timeOnly, and then same-day versus multi-day ranges. A null start gives an empty string,
		/// while an exception gives null.
		/// </summary>
		public static string? GetEventDateTimeString(DateTime? startDateTime, DateTime? endDateTime, string? timeZoneId, bool dateOnly = false, bool timeOnly = false, bool longMonthFormat = false, bool includeTimeForSingleDayEvents = false, bool includeTimeZone = true)
		{
			try
			{
				string languageId = SettingsHelper.Instance.LanguageId ?? SettingsHelper.DefaultLanguageId;

				if (!startDateTime.HasValue)
				{
					return string.Empty;
				}

				if (!endDateTime.HasValue)
				{
					return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, includeTimeZone, dateOnly: dateOnly, timeOnly: timeOnly, longMonthFormat: longMonthFormat);
				}

				if (timeOnly)
				{
					// Only the end time is given the includeTimeZone flag, so a time zone shows at
					// most once, after the whole range.
					return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, timeOnly: true) + " - " + DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, includeTimeZone, timeOnly: true);
				}

				//Display things in the events timezone
				string formattedStartDateTimeString = DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, longMonthFormat: longMonthFormat) ?? string.Empty;
				string formattedEndDateTimeString = DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, longMonthFormat: longMonthFormat) ?? string.Empty;

				DateTime? regionalizedStartDateTime = DateTimeHelper.ConvertToRegionalDateTime(startDateTime.Value, timeZoneId);
				DateTime? regionalizedEndDateTime = DateTimeHelper.ConvertToRegionalDateTime(endDateTime.Value, timeZoneId);

				// Both conversions must succeed before the days can be compared. If either returns
				// null, an empty string is returned.
				if (!regionalizedStartDateTime.HasValue || !regionalizedEndDateTime.HasValue)
				{
					return string.Empty;
				}

				//Do we have a time set? (i.e. a single day event or a multi day event that occurs on a single day)
				if (regionalizedStartDateTime.Value.Date == regionalizedEndDateTime.Value.Date)
				{
					// The days were compared in the event's time zone, not in the raw values. This
					// branch returns "date - start time - end time", and only the end time may
					// carry the zone.
					if (dateOnly && includeTimeForSingleDayEvents)
					{
						string formattedStartDate = DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, dateOnly: true, longMonthFormat: longMonthFormat) ?? string.Empty;
						string formattedStartTime = DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, timeOnly: true) ?? string.Empty;
						string formattedEndTime = DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, includeTimeZone, timeOnly: true) ?? string.Empty;

						return $"{formattedStartDate} - {formattedStartTime} - {formattedEndTime}";
					}

					if (dateOnly)
					{
						//Single day events, we only want to show the date, this most likely a session being shown
						//Return as is
						return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, dateOnly: true, longMonthFormat: longMonthFormat);
					}

					//Show the start and end time of the event
					string newFormattedEndDateTimeString = regionalizedEndDateTime.Value.ToString("h:mm tt", CultureInfo.CreateSpecificCulture(languageId));
					// The date already appears in the start string, so the end is shown only as a
					// time, using the language's culture.
					return $"{formattedStartDateTimeString} - {newFormattedEndDateTimeString}";
				}

				//Multi day event, lets see what to show
				if (regionalizedStartDateTime.Value.Month == regionalizedEndDateTime.Value.Month && regionalizedStartDateTime.Value.Year == regionalizedEndDateTime.Value.Year && dateOnly)
				{
					//Same month and year, show something like Aug 24 - 25, 2023 instead of Aug 24, 2023 - Aug 25, 2023
					return $"{regionalizedStartDateTime.Value.ToString(longMonthFormat ? "MMMM dd" : "MMM dd", CultureInfo.CreateSpecificCulture(languageId))} - {regionalizedEndDateTime.Value.ToString("dd, yyyy")}";
				}

				// This is reached for date-only ranges that span different months or years, for
				// example 30 August to 2 September. Both dates are shown in full.
				if (dateOnly)
				{
					return DateTimeHelper.FormatDateTimeForDisplay(startDateTime, timeZoneId, languageId, dateOnly: true, longMonthFormat: longMonthFormat) + @" - " +
						DateTimeHelper.FormatDateTimeForDisplay(endDateTime, timeZoneId, languageId, dateOnly: true, longMonthFormat: longMonthFormat);
				}

				// Full start and end values are joined, and when includeTimeZone is true the zone
				// abbreviation is appended once after both.
				string completeString = $"{formattedStartDateTimeString} - {formattedEndDateTimeString}";

				return includeTimeZone ?
					completeString + DateTimeHelper.FormatTimeZoneAbbrForDisplay(DateTimeHelper.GetAbbreviationForTimeZone(timeZoneId)) :
					completeString;
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
				return null;
			}
		}

		public static string? GetAbbreviatedNameFromFullNameString(string fullName)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(fullName))
				{
					return null;
				}

				// RemoveEmptyEntries skips runs of spaces, so "Jane  Doe" still splits into two
				// words.
				string[] names = fullName.Split(' ', StringSplitOptions.RemoveEmptyEntries);

				if (names.Length <= 1)
				{
					// A single word comes back as the original input, including any surrounding
					// spaces.
					return fullName;
				}

				// Keeps the first word plus the first letter of the second and drops the rest. For
				// example, "Jane Marie Doe" gives "Jane M".
				return $"{names[0]} {names[1][0]}";
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
				return null;
			}
		}
	}
}
