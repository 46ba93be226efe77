using EvdeTo.Helpers;

namespace EvdeTo.Converters;

/// <summary>
/// Shows the bound image address, or the default placeholder when it is empty.
/// </summary>
public class ImageOrDefaultConverter : IValueConverter
{
    protected virtual string DefaultImage => CommonHelper.DefaultPlaceholderImage;

    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => (ImageSource)(value is string uri && !string.IsNullOrWhiteSpace(uri) ? uri : DefaultImage);

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// A person's photo, or the default profile image.
/// </summary>
public class PhotoOrDefaultConverter : ImageOrDefaultConverter
{
    protected override string DefaultImage => SelectedEventHelper.DefaultProfileImage;
}

/// <summary>
/// Same as PhotoOrDefaultConverter, under the key the attendee and contact lists use.
/// </summary>
public class PhotoImageUriOrDefaultConverter : PhotoOrDefaultConverter
{
}

/// <summary>
/// A sponsor logo, or the sponsor placeholder.
/// </summary>
public class SponsorOrDefaultConverter : ImageOrDefaultConverter
{
    protected override string DefaultImage => "sponsor_placeholder.png";
}
