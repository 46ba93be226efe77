namespace EvdeTo.Helpers;

/// <summary>
/// The app's settings for the push notification hub, kept as the app keeps its other secrets.
/// </summary>
public static class AppSettingsHelper
{
    public static string AzureNotificationHubListenEndPoint() => "<AZURE_NOTIFICATION_HUB_LISTEN_CONNECTION_STRING>";

    public static string AzureNotificationHubPath() => "<AZURE_NOTIFICATION_HUB_PATH>";
}
