namespace EvdeTo.Controls;

/// <summary>
/// Web view that shows a PDF document; CustomPdfWebViewHandler renders it on the platform.
/// </summary>
public class CustomPdfWebView : WebView
{
}
