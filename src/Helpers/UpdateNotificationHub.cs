using EvdeTo.Helpers.Extensions;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.OS;
using Microsoft.Azure.NotificationHubs.Messaging;
using static Android.Gms.Tasks.Tasks;
using Microsoft.Azure.NotificationHubs;
using Java.Util;

namespace EvdeTo.Helpers;

/// <summary>
/// Registers the signed-in user's device token with Azure Notification Hubs under a per-user tag,
/// then asks the API to refresh that user's tags.
/// </summary>
public static class UpdateNotificationHub
{
    public static async Task<bool> SendRegistrationToServer(string token, Context context)
    {
        try
        {
            // A missing token or a signed-out user returns false before any hub call, so no
            // registration is made without a user id to tag.
            if (string.IsNullOrEmpty(token) || SettingsHelper.Instance.IsUserSignedIn() == false)
            {
                return false;
            }

            // The hub client is built from the listen endpoint and hub path on every call.
            var hub = NotificationHubClient.CreateClientFromConnectionString(AppSettingsHelper.AzureNotificationHubListenEndPoint(), AppSettingsHelper.AzureNotificationHubPath());

            //Delete redundant registrations for token
            await hub.DeleteRegistrationsByChannelAsync(token);

            //FCMv1
            // Create the template registration
            var body = "{\r\n    \"message\" : {\r\n        \"notification\": {\r\n            \"title\" : \"EvdeTo\",\r\n            \"body\" : \"$(message)\"\r\n        },\r\n        \"android\" : {\r\n            \"data\": { \r\n                \"message\": \"$(message)\"\r\n            }, \r\n            \"priority\":\"high\"\r\n        }\r\n    }\r\n}";

            // The single tag is "u-" plus the user id, for example "u-42", so alerts can target
            // one user's devices.
            List<string> tags = [$"u-{SettingsHelper.Instance.UserId}"];

            // Earlier registrations for this token were deleted just above, so each token ends up
            // with one template registration.
            await hub.CreateFcmV1TemplateRegistrationAsync(token, body, tags);

            // Storing the registration ID is optional, but it can help you if you need to update the registration later

            SettingsHelper.Instance.PlatformNativePushNotificationToken = token;

            //NOTE: this methods assumes that the App has already subscribed to a notification (GCM) channel (FirebaseChannel).
            //If the app does not, this will not work (do this either directly on the app side or be server side).
            //The channel name is necessary to show an alert on Anddroid in forground.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && context != null)
            {
                //https://firebase.google.com/docs/cloud-messaging/android-message-priority
                //https://developer.android.com/training/notify-user/build-notification
                var channel = new NotificationChannel("FirebaseChannel", "Event Alerts", NotificationImportance.High) { Description = string.Empty };
                // The cast assumes the context is an Activity; any other Context throws and the
                // catch returns false.
                var notificationManager = (NotificationManager)((Activity)context).GetSystemService(Context.NotificationService);
                if (notificationManager == null)
                    return false;
                notificationManager.CreateNotificationChannel(channel);
            }

            // The result depends on the tag update call; a null response counts as failure.
            var getApiUpdateTagResponse = await GuideApiClient.UpdateAzureNotificationsTags();

            return getApiUpdateTagResponse?.Data ?? false;
        }
        catch (Exception ex)
        {
            // Every failure is logged and reported as false, never rethrown.
            ex.LogException();
            return false;
        }
    }
}
