/*
 * Opens a meeting link in the native Zoom app when that app can take it, and otherwise in the
 * system browser. JoinVirtualSessionInNativeApplication asks GetNativeAppDescriptor to classify
 * the trimmed link. For Zoom links the descriptor records the platform's app scheme and a
 * rewritten app URI; for other links it records only the original. The app URI is used only after
 * the launcher confirms the scheme can be opened. Any other outcome, including a link that cannot
 * be rewritten, falls back to the browser with the link as passed in.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class VirtualSessionHelper
    {
        private const string HttpsProtocol = "https://";
        private const string ZoomDomainName = "zoom.us";

        private const string ZoomWinUIProtocol = "zoommtg://";
        private const string ZoomAndroidIosProtocol = "zoomus://";

        /// <summary>
        /// Template for the app URI, appended after the app scheme; {0} is the meeting number.
        /// </summary>
        private const string ZoomNativeAppUri = "zoom.us/join?confno={0}";
        private const string ZoomNativeAppUriPasswordParam = "&pwd={0}";

        public static async Task JoinVirtualSessionInNativeApplication(string virtualSessionUri)
        {
            try
            {
                var nativeAppDescriptor = GetNativeAppDescriptor(virtualSessionUri);

                if (!string.IsNullOrWhiteSpace(nativeAppDescriptor?.NativeAppUri))
                {
                    if (await Launcher.CanOpenAsync(nativeAppDescriptor.AppProtocol))
                    {
                        await Launcher.OpenAsync(nativeAppDescriptor.NativeAppUri);
                        return;
                    }
                }

                // new Uri throws for text that is not an absolute URI; the catch only logs it.
                if (!string.IsNullOrWhiteSpace(virtualSessionUri))
                {
                    await Browser.OpenAsync(new Uri(virtualSessionUri), BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private static NativeAppUriDescriptor.NativeAppType GetAppTypeFromUri(string uri)
        {
            try
            {
                if (IsZoomUri(uri))
                {
                    return NativeAppUriDescriptor.NativeAppType.Zoom;
                }

                return NativeAppUriDescriptor.NativeAppType.Unknown;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return NativeAppUriDescriptor.NativeAppType.Unknown;
            }
        }

        private static NativeAppUriDescriptor GetNativeAppDescriptor(string originalUri)
        {
            try
            {
                originalUri = originalUri?.Trim();

                var uriDescriptor = new NativeAppUriDescriptor
                {
                    OriginalUri = originalUri
                };

                // An empty or all-space link is returned without being classified.
                if (string.IsNullOrEmpty(originalUri))
                {
                    return uriDescriptor;
                }

                uriDescriptor.AppType = GetAppTypeFromUri(originalUri);

                switch (uriDescriptor.AppType)
                {
                    case NativeAppUriDescriptor.NativeAppType.Zoom:
                        {
                            uriDescriptor.AppProtocol = GetZoomAppProtocol();
                            uriDescriptor.NativeAppUri = GetZoomNativeAppUri(originalUri);
                        }
                        break;
                    case NativeAppUriDescriptor.NativeAppType.Unknown:
                    default:
                        break;
                }

                return uriDescriptor;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        private static bool IsZoomUri(string uri)
        {
            try
            {
                return IsZoomWebUri(uri) || IsZoomNativeAppUri(uri);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        private static bool IsZoomWebUri(string uri)
        {
            try
            {
                if (string.IsNullOrEmpty(uri))
                {
                    return false;
                }

                if (!uri.StartsWith(HttpsProtocol, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                var nsMatch = System.Text.RegularExpressions.Regex.Match(uri, HttpsProtocol + @"[0-9A-z.]*" + ZoomDomainName + @"/");

                return nsMatch.Success;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        private static bool IsZoomNativeAppUri(string uri)
        {
            try
            {
                if (string.IsNullOrEmpty(uri))
                {
                    return false;
                }

                // Both the desktop and the mobile Zoom schemes count as Zoom links, whichever
                // platform is running.
                return uri.StartsWith(ZoomWinUIProtocol, StringComparison.InvariantCultureIgnoreCase) ||
                    uri.StartsWith(ZoomAndroidIosProtocol, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        private static string GetZoomAppProtocol()
        {
            try
            {
                return DeviceInfo.Platform == DevicePlatform.WinUI ?
                    ZoomWinUIProtocol : ZoomAndroidIosProtocol;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return ZoomAndroidIosProtocol;
            }
        }

        private static string GetZoomNativeAppUri(string uri)
        {
            try
            {
                var nativeProtocol = GetZoomAppProtocol();
                // A link that is already in this platform's app scheme is passed through
                // unchanged.
                if (uri.StartsWith(nativeProtocol, StringComparison.InvariantCultureIgnoreCase))
                {
                    return uri;
                }

                var conferenceCodeMatch = System.Text.RegularExpressions.Regex.Match(uri, @"/j/([0-9]+)");
                var passwordMatch = System.Text.RegularExpressions.Regex.Match(uri, @"pwd=([0-9A-z]+)");

                if (!conferenceCodeMatch.Success)
                {
                    return null;
                }

                var conferenceCode = conferenceCodeMatch.Groups[1].Value;
                // The password is optional; the match stops at the first character outside the
                // class, such as & or #.
                string password = passwordMatch.Success ? passwordMatch.Groups[1].Value : null;

                var result = nativeProtocol + string.Format(ZoomNativeAppUri, conferenceCode);

                if (!string.IsNullOrWhiteSpace(password))
                {
                    result += string.Format(ZoomNativeAppUriPasswordParam, password);
                }

                return result;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
