namespace EvdeTo.Controls;

/// <summary>
/// Picker that offers every value of the enum T; bind SelectedItem to a T.
/// </summary>
public class EnumBindablePicker<T> : Picker where T : struct, Enum
{
    public EnumBindablePicker()
    {
        ItemsSource = Enum.GetValues<T>();
    }
}
