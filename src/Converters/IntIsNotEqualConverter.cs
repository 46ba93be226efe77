/*
 * Returns true when a bound int differs from the parameter parsed as an int. An unparsable
 * parameter compares as 0, so value 0 with parameter "x" gives false. Cast or null errors are
 * logged and also give false.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Converters;

public class IntIsNotEqualConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
      try
      {
          var val = (int)value;
          _ = int.TryParse(parameter.ToString(), out var param);
          return val != param;
      }
      catch (Exception ex)
      {
          ex.LogException();
          return false;
      }
  }

  public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    throw new NotImplementedException();
  }
}
