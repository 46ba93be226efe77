using EvdeTo.Controls;
using Microsoft.Maui.Handlers;

namespace EvdeTo.Handlers;

/// <summary>
/// Handler of CustomPdfWebView. Stand-in here: it maps the control with the common view mapper and
/// draws nothing (a device renderer would show the PDF).
/// </summary>
public class CustomPdfWebViewHandler() : ViewHandler<CustomPdfWebView, object>(ViewMapper)
{
    protected override object CreatePlatformView() => new();
}
