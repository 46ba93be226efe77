// Stand-in for ZXing.Net.Maui's BarcodeGeneratorView: visual only, a view holding the text and
// format of the code it shows; no image is drawn.
namespace ZXing.Net.Maui
{
    public enum BarcodeFormat { QrCode }
}

namespace ZXing.Net.Maui.Controls
{
    public class BarcodeGeneratorView : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(BarcodeGeneratorView));

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(BarcodeFormat), typeof(BarcodeGeneratorView), BarcodeFormat.QrCode);

        public string? Value
        {
            get => (string?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public BarcodeFormat Format
        {
            get => (BarcodeFormat)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }
    }

    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to register: the generator view needs no services here.</summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
