// Stand-in for Firebase messaging and the Play services task it answers with (Firebase,
// Firebase.Messaging, Android.Gms.Tasks, Android.Gms.Extensions). This device's token is a
// generated id kept in the Preferences stand-in; a new one is handed to the app's messaging
// service (the class deriving from FirebaseMessagingService), and AndroidDevice.ReceivePush hands
// it a message as Firebase does.
using Android.App;
using Android.Content;
using Microsoft.Maui.Storage;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp? Instance { get; private set; }

        /// <summary>Starts messaging: a device without a token gets one, and the service hears of it.</summary>
        public static FirebaseApp InitializeApp(Context context)
        {
            Instance ??= new FirebaseApp();
            if (Messaging.FirebaseMessaging.Token is null) Messaging.FirebaseMessagingService.Create()?.OnNewToken(Messaging.FirebaseMessaging.MakeToken());
            return Instance;
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        private const string Store = "firebase.messaging", TokenKey = "token";

        public static FirebaseMessaging Instance { get; } = new();

        internal static string? Token => Preferences.Default.Get<string?>(TokenKey, null, Store);

        internal static string MakeToken()
        {
            var token = Guid.NewGuid().ToString("N");
            Preferences.Default.Set(TokenKey, token, Store);
            return token;
        }

        public Android.Gms.Tasks.Task GetToken() => new(new Java.Lang.String(Token ?? MakeToken()));
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>The app's messaging service, as its manifest entry names it.</summary>
        internal static FirebaseMessagingService? Create()
        {
            var device = typeof(FirebaseMessagingService).Assembly.GetName().Name;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetReferencedAssemblies().Any(reference => reference.Name == device))
                .SelectMany(assembly => assembly.GetExportedTypes())
                .FirstOrDefault(type => type.IsSubclassOf(typeof(FirebaseMessagingService)) && !type.IsAbstract
                    && type.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>()
                        .Any(filter => filter.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
            return type is null ? null : (FirebaseMessagingService?)Activator.CreateInstance(type);
        }
    }

    public sealed class RemoteMessage(IDictionary<string, string> data) : Java.Lang.Object
    {
        public IDictionary<string, string> Data => data;
    }
}

namespace Android.Gms.Tasks
{
    /// <summary>A finished Play services task holding its result.</summary>
    public class Task(Java.Lang.Object? result) : Java.Lang.Object
    {
        public Java.Lang.Object? Result => result;
    }

    public static class Tasks
    {
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Runtime.CompilerServices.TaskAwaiter<Java.Lang.Object?> GetAwaiter(this Android.Gms.Tasks.Task task) =>
            System.Threading.Tasks.Task.FromResult(task.Result).GetAwaiter();
    }
}
