/*
 * Shows a centred activity spinner while a bound flag is set. IsBusy drives both the control's own
 * visibility and the spinner's running state, and Color is passed on to the spinner.
 */
namespace EvdeTo.Controls;

/// <summary>
/// Spinner over the page content, shown only while IsBusy is true.
/// </summary>
public class BusyIndicator : ContentView
{
    /// <summary>
    /// Visibility is set in the change callback rather than bound, so it flips only when IsBusy
    /// actually changes. The default false raises no callback, which is why the constructor hides
    /// the view itself.
    /// </summary>
    public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(BusyIndicator), false,
        propertyChanged: (bindable, _, newValue) => ((BusyIndicator)bindable).IsVisible = (bool)newValue);

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BusyIndicator));

    public bool IsBusy
    {
        get => (bool)GetValue(IsBusyProperty);
        set => SetValue(IsBusyProperty, value);
    }

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public BusyIndicator()
    {
        IsVisible = false;
        var indicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsBusy), source: this));
        indicator.SetBinding(ActivityIndicator.ColorProperty, new Binding(nameof(Color), source: this));
        Content = indicator;
    }
}
