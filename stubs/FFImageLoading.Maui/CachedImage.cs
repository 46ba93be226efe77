// Stand-in for FFImageLoading.Maui's CachedImage and SvgCachedImage: a plain MAUI Image (Source,
// Aspect) with the caching settings and transformations kept as properties, nothing cached.
using FFImageLoading.Work;

namespace FFImageLoading.Maui;

public class CachedImage : Image
{
    public static readonly BindableProperty CacheDurationProperty =
        BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage));

    /// <summary>
    /// Never shown in this stub, where FFImageLoading shows it when loading fails, and
    /// LoadingPlaceholder while loading.
    /// </summary>
    public static readonly BindableProperty ErrorPlaceholderProperty =
        BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

    public static readonly BindableProperty LoadingPlaceholderProperty =
        BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

    public static readonly BindableProperty TransformationsProperty =
        BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
            defaultValueCreator: _ => new List<ITransformation>());

    public TimeSpan? CacheDuration
    {
        get => (TimeSpan?)GetValue(CacheDurationProperty);
        set => SetValue(CacheDurationProperty, value);
    }

    public ImageSource? ErrorPlaceholder
    {
        get => (ImageSource?)GetValue(ErrorPlaceholderProperty);
        set => SetValue(ErrorPlaceholderProperty, value);
    }

    public ImageSource? LoadingPlaceholder
    {
        get => (ImageSource?)GetValue(LoadingPlaceholderProperty);
        set => SetValue(LoadingPlaceholderProperty, value);
    }

    public List<ITransformation> Transformations
    {
        get => (List<ITransformation>)GetValue(TransformationsProperty);
        set => SetValue(TransformationsProperty, value);
    }

    public bool DownsampleToViewSize { get; set; }
}

/// <summary>
/// Renders no SVG itself, unlike FFImageLoading's SvgCachedImage.
/// </summary>
public class SvgCachedImage : CachedImage { }

/// <summary>Turns "name.png" or an address into an ImageSource, as XAML does for Image.Source.</summary>
public class ImageSourceConverter : System.ComponentModel.TypeConverter
{
    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext? context, Type sourceType) =>
        sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(System.ComponentModel.ITypeDescriptorContext? context,
        System.Globalization.CultureInfo? culture, object value) =>
        value is string text ? (ImageSource)text : base.ConvertFrom(context, culture, value);
}

public static class AppHostBuilderExtensions
{
    /// <summary>Nothing to register: images load through MAUI's own image sources.</summary>
    public static MauiAppBuilder UseFFImageLoading(this MauiAppBuilder builder) => builder;
}
