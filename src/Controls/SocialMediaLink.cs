/*
 * Composes a 40-unit CustomImageButton with a 20-unit icon and a one-line label in a horizontal
 * row. It forwards Icon, ButtonColor, Handle and Command from the control's own properties through
 * bindings whose source is the control.
 */
using System.Windows.Input;

namespace EvdeTo.Controls;

/// <summary>
/// A round icon followed by a handle or address (website, email, social account); a tap runs
/// Command.
/// </summary>
public class SocialMediaLink : ContentView
{
    public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(SocialMediaLink));
    public static readonly BindableProperty ButtonColorProperty = BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(SocialMediaLink));
    public static readonly BindableProperty HandleProperty = BindableProperty.Create(nameof(Handle), typeof(string), typeof(SocialMediaLink));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SocialMediaLink));

    public string Icon { get => (string)GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public Color ButtonColor { get => (Color)GetValue(ButtonColorProperty); set => SetValue(ButtonColorProperty, value); }
    public string Handle { get => (string)GetValue(HandleProperty); set => SetValue(HandleProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

    public SocialMediaLink()
    {
        // These sizes override CustomImageButton's defaults of a 25-unit image in a 50-unit
        // circle, giving a smaller button.
        var button = new CustomImageButton { ImageHeightRequest = 20, ImageWidthRequest = 20, ButtonHeightRequest = 40, ButtonWidthRequest = 40 };
        button.SetBinding(CustomImageButton.ImageProperty, new Binding(nameof(Icon), source: this));
        button.SetBinding(CustomImageButton.ButtonColorProperty, new Binding(nameof(ButtonColor), source: this));
        // The button is bound to Command as well, so a tap on the circle runs it through the
        // button's own recognizer.
        button.SetBinding(CustomImageButton.CommandProperty, new Binding(nameof(Command), source: this));

        // Tail truncation cuts a long handle with an ellipsis instead of wrapping it onto more
        // lines.
        var handle = new Label { VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation };
        handle.SetDynamicResource(Label.TextColorProperty, "HyperlinkColor");
        handle.SetBinding(Label.TextProperty, new Binding(nameof(Handle), source: this));

        // This recognizer covers the label too, so tapping the text runs the same Command as
        // tapping the icon.
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
        GestureRecognizers.Add(tap);

        Content = new HorizontalStackLayout { Spacing = 10, Children = { button, handle } };
    }
}
