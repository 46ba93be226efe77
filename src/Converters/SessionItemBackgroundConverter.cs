using EvdeTo.Helpers;

namespace EvdeTo.Converters;

/// <summary>
/// Tints the row of a live session with the live colour; other rows keep the list background.
/// </summary>
public class SessionItemBackgroundConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is true ? ResourceHelper.Get<Color>("LiveSessionColor")?.WithAlpha(0.1f) : ResourceHelper.Get<Color>("ListBackgroundColor");

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
