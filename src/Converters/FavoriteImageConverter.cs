/*
 * Chooses the favorite icon file name from a bool: true gives the solid blue icon and false gives
 * the gray outline. Any non-bool value, null included, gives an empty string; ConvertBack throws.
 */
namespace EvdeTo.Converters;

public class FavoriteImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            bool isFavorited;
            if (value is bool b)
            {
                isFavorited = b;
                return isFavorited ? "ic_favorite_solid_blue.png" : "ic_favorite_border_gray.png";
            }

            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
