/*
 * Compares a bound int with the binding parameter parsed as an int. An unparsable parameter parses
 * to 0. A null or non-int value, or a null parameter, throws into the catch, which logs the error
 * and returns false.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Converters;

public class IntIsEqualConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
      try
      {
          var val = (int)value;
          _ = int.TryParse(parameter.ToString(), out var param);
          return val == param;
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
