/*
 * Opens social-media profiles, web sites, mail and phone links through the platform launcher, each
 * built from a handle, address or number that the caller supplies. Every method returns without
 * doing anything for a null or empty argument. Every method logs failures instead of throwing, so
 * callers can await them without their own error handling.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class ThirdPartyLinkHelper
    {
        public static async Task OpenFacebookLink(string facebookHandle)
        {
            try
            {
                if (string.IsNullOrEmpty(facebookHandle))
                {
                    return;
                }

                if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
                {
                    try
                    {
                        // The handle is appended unescaped; if the result is not a valid URI, both
                        // this launch and the fallback throw, and the outer catch only logs it.
                        await Launcher.OpenAsync(new Uri("fb://profile/" + facebookHandle));
                    }
                    catch (Exception nativeAppException)
                    {
                        nativeAppException.LogException();
                        await Launcher.OpenAsync(new Uri("https://www.facebook.com/" + facebookHandle));
                    }
                }
                else
                {
                    await Launcher.OpenAsync(new Uri("https://www.facebook.com/" + facebookHandle));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public static async Task OpenTwitterLink(string twitterHandle)
        {
            try
            {
                if (string.IsNullOrEmpty(twitterHandle))
                {
                    return;
                }

                if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
                {
                    try
                    {
                        await Launcher.OpenAsync(new Uri("twitter://user?screen_name=" + twitterHandle));
                    }
                    catch (Exception nativeAppException)
                    {
                        nativeAppException.LogException();
                        await Launcher.OpenAsync(new Uri("https://www.twitter.com/" + twitterHandle));
                    }
                }
                else
                {
                    await Launcher.OpenAsync(new Uri("https://www.twitter.com/" + twitterHandle));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public static async Task OpenLinkedIn(string linkedInHandle)
        {
            try
            {
                if (string.IsNullOrEmpty(linkedInHandle))
                {
                    return;
                }

                await Launcher.OpenAsync(new Uri("https://linkedin.com/" + linkedInHandle));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public static async Task OpenWebsite(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                    return;

                if (!url.StartsWith("http"))
                    url = "https://" + url;

                await Launcher.OpenAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public static async Task OpenEmail(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    return;
                }

                await Launcher.OpenAsync(new Uri("mailto:" + email));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public static async Task OpenPhone(string phone)
        {
            try
            {
                if (string.IsNullOrEmpty(phone))
                {
                    return;
                }

                // Hands the number to whichever app handles tel: links, typically the dialer.
                await Launcher.OpenAsync(new Uri("tel:" + phone));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
