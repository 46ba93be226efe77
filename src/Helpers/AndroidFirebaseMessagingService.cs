/*
 * Receives push messages and token changes from Firebase Cloud Messaging and turns each data
 * message that carries a non-empty "message" entry into a system notification. OnMessageReceived
 * passes the message's data dictionary to ProcessNotification. ProcessNotification packs every
 * data pair into extras of an intent for MainActivity and wraps that intent in a PendingIntent.
 * ProcessNotificationWithChannelSupport then makes sure the channel exists, builds the
 * notification and posts it under a random id. OnNewToken forwards each refreshed token to
 * UpdateNotificationHub, and every step catches and logs its own exceptions, so a bad message only
 * drops that one notification.
 */
using Android.App;
using Android.Content;
using Android.Media;
using EvdeTo.Helpers.Extensions;
using Firebase.Messaging;

namespace EvdeTo.Helpers
{
    [Service(Name = "com.fentevik.guide.AndroidFirebaseMessagingService")]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class AndroidFirebaseMessagingService : FirebaseMessagingService
    {
        // Identifies the channel on the device; Android keeps a channel's sound, vibration and
        // importance once it is created, so changing the settings in CreateChannelIfNotExists has
        // no effect where this id already exists unless the id changes too.
        public const string ChannelId = "FirebaseChannel";
        public const string ChannelName = "Event Alerts";

        public const string NotificationTitle = "EvdeTo";

        // Data key whose value becomes the notification text; a message without it, or with it
        // empty, produces no notification.
        private const string MessageField = "message";

        // This is the foreground activity, not the service, so it is null when no activity is
        // shown; notification building then uses the application context.
        private static Context CurrentContext
        {
            get
            {
                return Platform.CurrentActivity;
            }
        }
        // Declared async void because the base method returns void; the try/catch keeps a failed
        // registration from escaping, since an unhandled exception from an async void method would
        // end the process.
        public override async void OnNewToken(string token)
        {
            try
            {
                base.OnNewToken(token);
                // CurrentContext may be null here, because this service can run with no activity
                // in the foreground.
                await UpdateNotificationHub.SendRegistrationToServer(token, CurrentContext);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                if (message == null)
                {
                    return;
                }
                ProcessNotification(message.Data);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ProcessNotification(IDictionary<string, string> data)
        {
            try
            {
                if (data == null)
                {
                    return;
                }

                data.TryGetValue(MessageField, out var messageValue);

                if (string.IsNullOrEmpty(messageValue))
                {
                    return;
                }

                var intent = new Intent(this, typeof(MainActivity));
                // SingleTop reuses a MainActivity that is already at the top of its task, which
                // then receives these extras through OnNewIntent instead of a new instance being
                // created.
                intent.AddFlags(ActivityFlags.SingleTop);
                foreach (var key in data.Keys)
                {
                    intent.PutExtra(key, data[key]);
                }
                const int requestCode = 0;

                // With a fixed request code, the Update flag replaces the extras of an existing
                // matching PendingIntent with this message's data. Immutable is required
                // on newer Android versions.
                var pendingIntent = PendingIntent.GetActivity(this, requestCode, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

                if (pendingIntent == null)
                {
                    return;
                }

                ProcessNotificationWithChannelSupport(messageValue, pendingIntent);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private static void ProcessNotificationWithChannelSupport(string messageBody, PendingIntent pendingIntent)
        {
            try
            {
                if (string.IsNullOrEmpty(messageBody))
                {
                    return;
                }

                var context = CurrentContext ?? Android.App.Application.Context;
                var notificationManager = NotificationManager.FromContext(context);

                if (notificationManager == null)
                {
                    return;
                }

                // The channel has to exist before posting, because on Android 8 and later a
                // notification sent to a missing channel is not shown.
                CreateChannelIfNotExists(notificationManager);

                var notificationBuilder = new Notification.Builder(context, ChannelId)
                    .SetChannelId(ChannelId)
                    .SetContentTitle(NotificationTitle)
                    .SetContentText(messageBody)
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent)
                    .SetSmallIcon(Resource.Drawable.SystemNotificationIcon);

                var notification = notificationBuilder.Build();

                // Each notification gets a fresh id from 0 to 9998, so a new message is usually
                // added alongside earlier ones instead of replacing them.
                notificationManager.Notify(GenerateRandomNumber(), notification);
                notification.Dispose();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private static void CreateChannelIfNotExists(NotificationManager notificationManager)
        {
            try
            {
                var channel = notificationManager.GetNotificationChannel(ChannelId);

                if (channel == null)
                {
                    channel = new NotificationChannel(ChannelId, ChannelName, NotificationImportance.High);
                    channel.EnableVibration(true);
                    channel.EnableLights(true);
                    channel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), new AudioAttributes.Builder()
                        .SetUsage(AudioUsageKind.Notification)?.Build());
                    channel.LockscreenVisibility = NotificationVisibility.Public;

                    notificationManager.CreateNotificationChannel(channel);
                }

                channel.Dispose();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private static int GenerateRandomNumber()
        {
            var random = new Random();
            return random.Next(9999);
        }
    }
}
