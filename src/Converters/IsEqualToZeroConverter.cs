namespace EvdeTo.Converters;

/// <summary>
/// True when the bound count is zero; a null count counts as zero.
/// </summary>
public class IsEqualToZeroConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value == null || System.Convert.ToInt64(value) == 0;

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
