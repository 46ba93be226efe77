/*
 * Builds a 40-unit round button holding a 20-unit tinted SVG icon, and forwards every visual
 * setting and the tap command from the control's own bindable properties to the inner views. The
 * bindings name this control as their source, so they keep working when the page gives the control
 * a different BindingContext.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;

namespace EvdeTo.Controls;

/// <summary>
/// Round button showing a tinted SVG icon; a tap runs Command (gesture recognizers added by the
/// page work as well).
/// </summary>
public class CircleIconButtonSvg : ContentView
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CircleIconButtonSvg));

    /// <summary>
    /// The circle defaults to white and the icon to black, so the button is visible without any
    /// colour set.
    /// </summary>
    public static readonly BindableProperty BackgroundCircleColorProperty = BindableProperty.Create(nameof(BackgroundCircleColor), typeof(Color), typeof(CircleIconButtonSvg), Colors.White);

    public static readonly BindableProperty IconTintColorProperty = BindableProperty.Create(nameof(IconTintColor), typeof(Color), typeof(CircleIconButtonSvg), Colors.Black);

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CircleIconButtonSvg));

    public ImageSource Source
    {
        get => (ImageSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public Color BackgroundCircleColor
    {
        get => (Color)GetValue(BackgroundCircleColorProperty);
        set => SetValue(BackgroundCircleColorProperty, value);
    }

    public Color IconTintColor
    {
        get => (Color)GetValue(IconTintColorProperty);
        set => SetValue(IconTintColorProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public CircleIconButtonSvg()
    {
        var icon = new SvgCachedImageTinted { WidthRequest = 20, HeightRequest = 20, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        icon.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));
        icon.SetBinding(SvgCachedImageTinted.TintColorProperty, new Binding(nameof(IconTintColor), source: this));

        // StrokeThickness 0 leaves the ellipse without an outline; the circle's colour comes from
        // its background, which is bound on the next line.
        var circle = new Border { StrokeShape = new Ellipse(), StrokeThickness = 0, WidthRequest = 40, HeightRequest = 40, Content = icon };
        circle.SetBinding(BackgroundColorProperty, new Binding(nameof(BackgroundCircleColor), source: this));

        // The recognizer sits on the ContentView, not the circle, so the whole area the control is
        // laid out in reacts to taps, alongside any recognizers the page adds.
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
        GestureRecognizers.Add(tap);

        Content = circle;
    }
}
