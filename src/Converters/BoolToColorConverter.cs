namespace EvdeTo.Converters;

/// <summary>
/// Picks TrueColor or FalseColor from a bool; anything but true gives FalseColor.
/// </summary>
public class BoolToColorConverter : IValueConverter
{
    public Color? TrueColor { get; set; }

    public Color? FalseColor { get; set; }

    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is true ? TrueColor : FalseColor;

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
