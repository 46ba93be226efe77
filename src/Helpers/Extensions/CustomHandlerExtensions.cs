/*
 * Registers the app's custom platform handlers on the MAUI builder, pairing each custom control
 * type with the handler that renders it. It then returns the builder so startup calls can chain.
 * The plain WebView is mapped too, so every WebView in the app uses CustomWebViewHandler. Failures
 * are logged and the builder is still returned.
 */
using EvdeTo.Controls;
using EvdeTo.Controls.CheckBox;
using EvdeTo.Controls.RadioButton;
using EvdeTo.Handlers;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;

namespace EvdeTo.Helpers.Extensions;

public static class CustomHandlerExtensions
{
    public static MauiAppBuilder UseCustomHandlers(this MauiAppBuilder builder)
    {
        try
        {
            builder = builder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddHandler(typeof(CustomCheckBox), typeof(CheckBoxViewHandler));
                handlers.AddHandler(typeof(CustomPdfWebView), typeof(CustomPdfWebViewHandler));
                handlers.AddHandler(typeof(WebView), typeof(CustomWebViewHandler));
                handlers.AddHandler(typeof(NoTextSwitch), typeof(NoTextSwitchHandler));
                // The Handlers prefix selects the app's own RadioButtonHandler instead of the
                // same-named MAUI handler from the imported Microsoft.Maui.Handlers namespace.
                handlers.AddHandler(typeof(CustomRadioButton), typeof(Handlers.RadioButtonHandler));
                handlers.AddHandler(typeof(RatingControl), typeof(RatingControlHandler));
            });

            AddCustomization();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        return builder;
    }

    private static void AddCustomization()
    {
    }
}
