namespace EvdeTo.Controls;

/// <summary>
/// A switch drawn without its on/off captions (see NoTextSwitchHandler); TextOn and TextOff are
/// still handed to the platform switch.
/// </summary>
public class NoTextSwitch : Switch
{
    public static readonly BindableProperty TextOnProperty = BindableProperty.Create(nameof(TextOn), typeof(string), typeof(NoTextSwitch), string.Empty);

    public static readonly BindableProperty TextOffProperty = BindableProperty.Create(nameof(TextOff), typeof(string), typeof(NoTextSwitch), string.Empty);

    public string TextOn
    {
        get => (string)GetValue(TextOnProperty);
        set => SetValue(TextOnProperty, value);
    }

    public string TextOff
    {
        get => (string)GetValue(TextOffProperty);
        set => SetValue(TextOffProperty, value);
    }
}
