/*
 * Registers and unregisters this device for push messages. It gets the current Firebase Cloud
 * Messaging token from FirebaseMessaging and either sends it to UpdateNotificationHub or uses it
 * to delete the device's registrations in Azure Notification Hubs. Failures are logged and
 * reported as false.
 */
using Android.Content;
using Android.Gms.Extensions;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;
using Firebase.Messaging;
using Microsoft.Azure.NotificationHubs;

namespace EvdeTo.Helpers
{
	//Implements the RegisterForPushNotifications->RegisterForPushNotificationsAsync() method
	public class PushNotificationsAndroidImplementation : IPushNotifications
	{
		private static Context CurrentContext
		{
			get
			{
				return Platform.CurrentActivity;
			}
		}
		public async Task<bool> RegisterForPushNotificationsAsync()
		{
			try
			{
				var token = await GetFirebaseTokenAsync();

				if (string.IsNullOrEmpty(token))
                {
					return false;
                }

                return await UpdateNotificationHub.SendRegistrationToServer(token, CurrentContext);
            }
			catch (Exception ex)
			{
				ex.LogException();
				return false;
			}
		}

		public async Task<bool> UnregisterFromPushNotificationsAsync(string token)
		{
			try
			{
				// An empty token falls back to the device's current token, so callers that did not
				// keep the token can still unregister.
				if (string.IsNullOrEmpty(token))
				{
					token = await GetFirebaseTokenAsync();

					if (string.IsNullOrEmpty(token))
                    {
                        return false;
                    }
				}

				var hubClient = NotificationHubClient.CreateClientFromConnectionString(AppSettingsHelper.AzureNotificationHubListenEndPoint(), AppSettingsHelper.AzureNotificationHubPath());
				// Removes all hub registrations whose channel is this token.
				await hubClient.DeleteRegistrationsByChannelAsync(token);

				return true;
            }
			catch (Exception ex)
			{
				ex.LogException();
				return false;
			}
		}

        private static async Task<string> GetFirebaseTokenAsync()
        {
            try
            {
                // GetToken returns a Java object; awaiting it relies on the Android.Gms.Extensions
                // awaiter, and its ToString gives the token text.
                var firebaseResponse = await FirebaseMessaging.Instance.GetToken();

                var result = firebaseResponse?.ToString();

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
