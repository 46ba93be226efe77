/*
 * Combines several bound values into one boolean that is true only when every value is a bool set
 * to true, so an empty array gives true. A null array, a target type that cannot take a bool, or
 * any null, non-bool or false entry gives false. ConvertBack can only split a true result back
 * into true for each target.
 */
using System.Globalization;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Converters;

public class AllTrueMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            if (values == null || !targetType.IsAssignableFrom(typeof(bool)))
            {
                return false;
            }

            foreach (var value in values)
            {
                bool boolValue;
                if (value is bool b)
                {
                    boolValue = b;
                }
                else
                {
                    // A single non-bool entry fails the whole check, so [true, "yes"] gives false
                    // rather than being skipped.
                    return false;
                }

                if (!boolValue) return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return false;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        try
        {
            if (value is not bool boolValue || targetTypes.Any(t => !t.IsAssignableFrom(typeof(bool))))
                return null;

            // Each target gets a boxed true; for two targets the result is [true, true].
            if (boolValue)
                return targetTypes.Select(_ => true as object).ToArray();

            return null; // Cannot determine individual boolean values
        }
        catch (Exception ex)
        {
            ex.LogException();
            return null;
        }
    }
}
