// Stand-in for the TimeZoneNames package: abbreviations are made from .NET's own zone names
// (TimeZoneInfo), as the initials of each name's words ("Pacific Time" gives "PT").
using System.Text.RegularExpressions;

namespace TimeZoneNames;

public static class TZNames
{
    /// <summary>
    /// Generic from the zone's display name without its "(UTC..)" and "(City)" parts, Standard from
    /// its standard name. .NET names zones in the process's UI culture, so <paramref name="languageCode"/>
    /// is not used.
    /// </summary>
    public static TimeZoneValues GetAbbreviationsForTimeZone(string timeZoneId, string languageCode)
    {
        var zone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        var generic = Regex.Replace(zone.DisplayName, @"^\(.*?\)\s*|\s*\([^)]*\)$", "");
        return new TimeZoneValues { Generic = Initials(generic), Standard = Initials(zone.StandardName) };
    }

    // A word holding a digit ("GMT+05:30") is kept whole; other words give their capital initial.
    static string Initials(string name) => string.Concat(name.Split(' ', StringSplitOptions.RemoveEmptyEntries)
        .Select(word => word.Any(char.IsDigit) ? word : char.IsUpper(word[0]) ? word[..1] : ""));
}

public class TimeZoneValues
{
    public string? Generic { get; set; }
    public string? Standard { get; set; }
}
