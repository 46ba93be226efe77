/*
 * Builds the MAUI host with App as the root. It registers libraries for the community toolkit,
 * barcode reading, image loading and popups, then the app's own handlers, lifecycle hooks,
 * services and four icon fonts.
 */
using BarcodeScanning;

using CommunityToolkit.Maui;

using EvdeTo.Helpers.Extensions;

using FFImageLoading.Maui;

using Microsoft.AppCenter.Analytics;

using Microsoft.AppCenter.Crashes;

using Microsoft.Extensions.Logging;

using Microsoft.Maui.LifecycleEvents;

using Mopups.Hosting;

using ZXing.Net.Maui.Controls;

namespace EvdeTo;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // The default MAUI services are registered before any handler or service registration
        // below.
        var builder = MauiApp.CreateBuilder(useDefaults: true);

        // Each call returns the same builder, so the discarded result loses nothing.
        _ = builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseBarcodeReader()
            .UseBarcodeScanning()
            .UseFFImageLoading()
            .ConfigureMopups();

        _ = builder
            .UseCustomHandlers()
            .UseLifecycleEvents()
            .UseServices()
            .ConfigureFonts(fonts =>
            {
                // The second argument is the alias that font-family settings use to refer to the
                // file.
                fonts.AddFont("FontAwesome6BrandsRegular.otf", "FontAwesome6BrandsRegular");
                fonts.AddFont("FontAwesome6ProLight.otf", "FontAwesome6ProLight");
                fonts.AddFont("FontAwesome6ProRegular.otf", "FontAwesome6ProRegular");
                fonts.AddFont("FontAwesome6ProSolid.otf", "FontAwesome6ProSolid");
            })
            .ConfigureLifecycleEvents(lifecycle => { });

        // Build freezes the configuration, so anything registered on the builder after this point
        // has no effect.
        return builder.Build();
    }
}
