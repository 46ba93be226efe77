using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Converters;

/// <summary>
/// Tab bar converters: the bound selection (an int or enum) is compared with the tab's number in
/// the converter parameter.
/// </summary>
public abstract class TabSelectionConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            return Convert(value != null && int.TryParse(parameter?.ToString(), out var tab) && System.Convert.ToInt32(value) == tab);
        }
        catch (Exception ex)
        {
            ex.LogException();
            return Convert(false);
        }
    }

    protected abstract object? Convert(bool isSelected);

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Colours the strip under the selected tab; the others stay transparent.
/// </summary>
public class TabColorConverter : TabSelectionConverter
{
    protected override object? Convert(bool isSelected) => isSelected ? ResourceHelper.Get<Color>("HighlightedTextColor") : Colors.Transparent;
}

/// <summary>
/// Highlights the text of the selected tab.
/// </summary>
public class TabTextColorConverter : TabSelectionConverter
{
    protected override object? Convert(bool isSelected) => ResourceHelper.Get<Color>(isSelected ? "HighlightedTextColor" : "AccentTextColor");
}

public class MyListTabColorConverter : TabColorConverter
{
}

public class MyListTabTextColorConverter : TabTextColorConverter
{
}

public class MyListTabIsSelectedConverter : TabSelectionConverter
{
    protected override object? Convert(bool isSelected) => isSelected;
}

public class MyListTabIsNotSelectedConverter : TabSelectionConverter
{
    protected override object? Convert(bool isSelected) => !isSelected;
}
