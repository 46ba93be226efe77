/*
 * Returns true for a non-empty string and false for null or empty. A non-string value fails the
 * cast, is logged, and counts as visible.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Converters;

public class IsTextVisibleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            return !string.IsNullOrEmpty((string)value);
        }
        catch (Exception ex)
        {
            ex.LogException();
            return true;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
