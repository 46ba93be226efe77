/*
 * Builds a round, coloured button from an image inside an elliptical Border. It forwards the image
 * source, colour, sizes, margin and tap command from the control's bindable properties to the
 * inner views, through bindings whose source is the control itself. Sizes default to a 25-unit
 * image in a 50-unit circle; SocialMediaLink overrides them with smaller ones.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;

namespace EvdeTo.Controls;

/// <summary>
/// Round coloured button with an image in it; a tap runs Command.
/// </summary>
public class CustomImageButton : ContentView
{
    /// <summary>
    /// Image holds a text source such as a file name, which is turned into an ImageSource when it
    /// is bound to the inner image's SourceProperty.
    /// </summary>
    public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(CustomImageButton));
    /// <summary>
    /// Has no default, so the circle has no background colour of its own until ButtonColor is set.
    /// </summary>
    public static readonly BindableProperty ButtonColorProperty = BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(CustomImageButton));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomImageButton));
    public static readonly BindableProperty ImageHeightRequestProperty = BindableProperty.Create(nameof(ImageHeightRequest), typeof(double), typeof(CustomImageButton), 25d);
    public static readonly BindableProperty ImageWidthRequestProperty = BindableProperty.Create(nameof(ImageWidthRequest), typeof(double), typeof(CustomImageButton), 25d);
    public static readonly BindableProperty ButtonHeightRequestProperty = BindableProperty.Create(nameof(ButtonHeightRequest), typeof(double), typeof(CustomImageButton), 50d);
    public static readonly BindableProperty ButtonWidthRequestProperty = BindableProperty.Create(nameof(ButtonWidthRequest), typeof(double), typeof(CustomImageButton), 50d);
    /// <summary>
    /// Zero by default, so the image sits centred in the circle; a margin offsets it from that
    /// centre.
    /// </summary>
    public static readonly BindableProperty ImageMarginProperty = BindableProperty.Create(nameof(ImageMargin), typeof(Thickness), typeof(CustomImageButton), Thickness.Zero);

    public string Image { get => (string)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
    public Color ButtonColor { get => (Color)GetValue(ButtonColorProperty); set => SetValue(ButtonColorProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public double ImageHeightRequest { get => (double)GetValue(ImageHeightRequestProperty); set => SetValue(ImageHeightRequestProperty, value); }
    public double ImageWidthRequest { get => (double)GetValue(ImageWidthRequestProperty); set => SetValue(ImageWidthRequestProperty, value); }
    public double ButtonHeightRequest { get => (double)GetValue(ButtonHeightRequestProperty); set => SetValue(ButtonHeightRequestProperty, value); }
    public double ButtonWidthRequest { get => (double)GetValue(ButtonWidthRequestProperty); set => SetValue(ButtonWidthRequestProperty, value); }
    public Thickness ImageMargin { get => (Thickness)GetValue(ImageMarginProperty); set => SetValue(ImageMarginProperty, value); }

    public CustomImageButton()
    {
        // The type is fully qualified because, inside this class, the name Image means the string
        // property, not the Image view type.
        var image = new Microsoft.Maui.Controls.Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        image.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty, new Binding(nameof(Image), source: this));
        image.SetBinding(HeightRequestProperty, new Binding(nameof(ImageHeightRequest), source: this));
        image.SetBinding(WidthRequestProperty, new Binding(nameof(ImageWidthRequest), source: this));
        image.SetBinding(MarginProperty, new Binding(nameof(ImageMargin), source: this));

        // StrokeThickness 0 drops the outline, so the background colour alone draws the circle;
        // its size comes from the two button-size bindings that follow.
        var button = new Border { StrokeShape = new Ellipse(), StrokeThickness = 0, Content = image };
        button.SetBinding(BackgroundColorProperty, new Binding(nameof(ButtonColor), source: this));
        button.SetBinding(HeightRequestProperty, new Binding(nameof(ButtonHeightRequest), source: this));
        button.SetBinding(WidthRequestProperty, new Binding(nameof(ButtonWidthRequest), source: this));

        // Attached to the whole ContentView, so a tap anywhere on the control, not only on the
        // image, runs Command.
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
        GestureRecognizers.Add(tap);

        Content = button;
    }
}
