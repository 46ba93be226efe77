/*
 * Treats a positive nullable int as true and zero, negative or null as false. ConvertBack maps
 * true to 1 and false to 0.
 */
namespace EvdeTo.Converters
{
	public class IntToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			int? val = (int?)value;
			return val > 0 && val.HasValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return (bool)value ? 1 : 0;
		}
	}
}
