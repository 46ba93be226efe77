using System.Collections;

namespace EvdeTo.Converters;

/// <summary>
/// True when the bound list holds at least one item; null or empty gives false.
/// </summary>
public class EmptyListVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is IEnumerable list && list.GetEnumerator().MoveNext();

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
