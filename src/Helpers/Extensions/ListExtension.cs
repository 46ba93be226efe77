/*
 * Appends every item of a second list to an existing one, in order, and does nothing for a null or
 * empty range. Exceptions, such as adding to a read-only list, are logged.
 */
namespace EvdeTo.Helpers.Extensions;

public static class ListExtension
{
    public static void AddRange<T>(this IList<T> list, IList<T>? range)
    {
        try
        {
            if (range == null || !range.Any())
                return;

            foreach (var item in range)
            {
                list.Add(item);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
