namespace EvdeTo.Converters;

/// <summary>
/// Upper-cases the converter parameter when one is given (a fixed caption), otherwise the bound
/// text.
/// </summary>
public class StringToUpperConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => ((parameter ?? value) as string)?.ToUpper(culture);

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
