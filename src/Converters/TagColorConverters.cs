namespace EvdeTo.Converters;

/// <summary>
/// Turns a session tag's colour text (such as "#FF8800") into a colour; empty or unreadable text
/// gives the default colour.
/// </summary>
public class TagBackgroundColorConverter : IValueConverter
{
    protected virtual Color DefaultColor => Colors.LightGray;

    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is string text && Color.TryParse(text, out var color) ? color : DefaultColor;

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// The text colour of a session tag.
/// </summary>
public class TagTextColorConverter : TagBackgroundColorConverter
{
    protected override Color DefaultColor => Colors.Black;
}
