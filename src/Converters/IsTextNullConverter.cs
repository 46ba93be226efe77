namespace EvdeTo.Converters;

/// <summary>
/// True when the bound text is null or empty, e.g. to show content only while no message is set.
/// </summary>
public class IsTextNullConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => string.IsNullOrEmpty(value as string);

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
