using Microsoft.Maui.Handlers;

namespace EvdeTo.Handlers;

/// <summary>
/// Handler of every WebView. Stand-in here: it maps the control with the common view mapper and
/// draws nothing (a device renderer would show the page).
/// </summary>
public class CustomWebViewHandler() : ViewHandler<WebView, object>(ViewMapper)
{
    protected override object CreatePlatformView() => new();
}
