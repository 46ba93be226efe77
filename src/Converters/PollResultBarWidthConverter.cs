using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Converters;

/// <summary>
/// Turns the percentage of responses for a poll option into a bar width: that share of the full
/// width given as parameter, or of 100 units without one.
/// </summary>
public class PollResultBarWidthConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            var fullWidth = double.TryParse(parameter?.ToString(), System.Globalization.CultureInfo.InvariantCulture, out var width) ? width : 100;
            return System.Convert.ToDouble(value) * fullWidth / 100;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return 0d;
        }
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
