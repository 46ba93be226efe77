namespace EvdeTo.Helpers;

/// <summary>
/// Resolves a service registered with the app builder (see ServiceExtensions.UseServices).
/// </summary>
public static class AppService
{
    public static T? GetService<T>() where T : class
        => (IPlatformApplication.Current?.Services ?? Application.Current?.Handler?.MauiContext?.Services)?.GetService<T>();
}
