using EvdeTo.LocalizedResources;

namespace EvdeTo.Controls;

/// <summary>
/// Overlay in the success colour that confirms a finished action with Message; the page shows it
/// by binding IsVisible.
/// </summary>
public class ActionSuccessfulIndicator : ContentView
{
    public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(ActionSuccessfulIndicator), Strings.Done);

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public ActionSuccessfulIndicator()
    {
        IsVisible = false;
        SetDynamicResource(BackgroundColorProperty, "SuccessScreenBackgroundColor");
        var label = new Label { TextColor = Colors.White, FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
        Content = label;
    }
}
