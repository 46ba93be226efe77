/*
 * Registers the localization, popup and native image services in the MAUI dependency container as
 * transient, so each resolve creates a new instance. It returns the builder, and any registration
 * failure is logged.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Services;
using EvdeTo.Interfaces;
using EvdeTo.Platforms.Android.Dependencies;

namespace EvdeTo.Helpers.Extensions;

public static class ServiceExtensions
{
    public static MauiAppBuilder UseServices(this MauiAppBuilder builder)
    {
        try
        {
            var services = builder.Services;
            services.AddTransient<ILocalize, Localize>();
            services.AddTransient<IPopupService, PopupService>();
            services.AddTransient<INativeImageService, NativeImageService>();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        return builder;
    }
}
