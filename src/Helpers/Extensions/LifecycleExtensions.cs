/*
 * Hooks into MAUI lifecycle configuration through ConfigureLifecycleEvents and returns the builder
 * for chaining. The callback registers no platform events, so the call adds no behavior of its
 * own.
 */
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace EvdeTo.Helpers.Extensions;

public static class LifecycleExtensions
{
    private const int WindowsDefaultWindowWidth = 1024;
    private const int WindowsDefaultWindowHeight = 768;
    private const int WindowsMinWindowWidth = 640;
    private const int WindowsMinWindowHeight = 480;
    private const string GuideAppMainWindowPersistenceId = "GuideAppMainWindowPersistenceId";

    public static MauiAppBuilder UseLifecycleEvents(this MauiAppBuilder builder)
    {
        return builder.ConfigureLifecycleEvents(events =>
        {
        });
    }
}
