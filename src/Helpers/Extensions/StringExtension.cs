/*
 * Joins strings with commas, optionally followed by a space, and returns null for a null list or
 * an empty result. A positive maxCharacters truncates the text and appends "...", so ["ab","cd"]
 * with spaces and a limit of 4 gives "ab, ...".
 */
namespace EvdeTo.Helpers.Extensions;

public static class StringExtension
{
    public static string? ToCsv(this List<string>? stringList, bool addSpaces = false, int maxCharacters = 0)
    {
        try
        {
            string? csv = stringList == null ? null : string.Join("," + (addSpaces ? " " : null), stringList);
            if (string.IsNullOrEmpty(csv))
                return null;

            return maxCharacters > 0 && csv.Length > maxCharacters ? csv[..maxCharacters] + "..." : csv;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return null;
        }
    }
}
