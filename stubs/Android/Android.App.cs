// Stand-in for the Android app model the app calls: Android.App (manifest attributes, Application,
// Activity, Service, notifications), Android.Content (Context, Intent), Android.Content.PM,
// Android.OS, Android.Runtime, Android.Manifest, Android.Media and Android.Net. What the app starts
// or posts is kept and printed through AndroidDevice.Show; permissions asked for are granted.
using System.Collections.Concurrent;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes { O = 26, Tiramisu = 33, UpsideDownCake = 34 }

    public static class Build
    {
        public const string Manufacturer = "Stand-in";
        public const string Model = "Headless phone";

        public static class VERSION
        {
            public const string Release = "14";
            /// <summary>
            /// The level is fixed at API 34 (Android 14) whatever machine runs the code, so every
            /// version check here sees UpsideDownCake; on a phone it is that device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    /// <summary>Shared storage: a folder per type (Download...) under AndroidDevice.StorageFolder.</summary>
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var folder = Path.Combine(AndroidDevice.StorageFolder, type);
            Directory.CreateDirectory(folder);
            return new Java.IO.File(folder);
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }

    public enum ScreenOrientation { Unspecified = -1, SensorPortrait = 7 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public Context ApplicationContext => (Context?)Android.App.Application.Instance ?? this;

        /// <summary>
        /// Only the notification service is returned here, and any other name gives null, where
        /// Android returns the matching system service.
        /// </summary>
        public Java.Lang.Object? GetSystemService(string name) => name == NotificationService ? NotificationManager.Device : null;

        /// <summary>
        /// Only permissions granted through RequestPermissions count here, while Android also
        /// reports install-time permissions declared in the manifest as granted.
        /// </summary>
        public Permission CheckSelfPermission(string permission) =>
            AndroidDevice.Granted.ContainsKey(permission) ? Permission.Granted : Permission.Denied;
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000 }

    /// <summary>What the app asks another screen or app to do; ToString writes it as Android logs it.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";

        private readonly Dictionary<string, string?> _extras = [];
        private string? _action, _type, _title;
        private Type? _component;
        private ActivityFlags _flags;
        private Intent? _target;

        public Intent()
        {
        }

        public Intent(string? action) => _action = action;

        public Intent(Context packageContext, Type type) => _component = type;

        public Intent AddFlags(ActivityFlags flags)
        {
            _flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string? value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent SetType(string? type)
        {
            _type = type;
            return this;
        }

        public Intent SetAction(string? action)
        {
            _action = action;
            return this;
        }

        public static Intent CreateChooser(Intent target, string? title) =>
            new("android.intent.action.CHOOSER") { _target = target, _title = title };

        /// <summary>What Android compares to match two intents: all but the extras and flags.</summary>
        internal string Filter => $"{_action} {_type} {_component}";

        public override string ToString()
        {
            var parts = new List<string?> { _action is null ? null : "act=" + _action, _type is null ? null : "typ=" + _type,
                _component is null ? null : "cmp=" + _component.Name, _flags == 0 ? null : $"flg={_flags}",
                _title is null ? null : "title=" + _title, _target is null ? null : "target=" + _target };
            parts.AddRange(_extras.Select(extra => $"{extra.Key}={extra.Value}"));
            return "Intent { " + string.Join(" ", parts.OfType<string>()) + " }";
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Media;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string? Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;
    }

    public class Application : Context
    {
        internal static Application? Instance { get; private set; }

        public static Context Context => Instance!;

        /// <summary>
        /// Both arguments are ignored; the constructor only records this object as the Instance
        /// that ApplicationContext and Context hand out.
        /// </summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) => Instance = this;

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        /// <summary>The system's calls that run the activity (Android's performCreate/performStart).</summary>
        public void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformStart() => OnStart();

        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        /// <summary>The user answers the permission dialog with Allow.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Each permission is granted at once, requestCode is unused and no result callback
            // follows; Android shows a dialog and reports the answer later through
            // OnRequestPermissionsResult.
            foreach (var permission in permissions)
            {
                AndroidDevice.Granted[permission] = true;
                AndroidDevice.Show($"permission: {permission} granted");
            }
        }

        public void StartActivityForResult(Intent intent, int requestCode) => AndroidDevice.Show($"activity: {intent} for result {requestCode}");
    }

    public class Service : Context
    {
    }

    public enum NotificationImportance { Low = 2, Default = 3, High = 4 }

    public enum NotificationVisibility { Private = 0, Public = 1 }

    public class NotificationChannel(string id, string name, NotificationImportance importance) : Java.Lang.Object
    {
        public string Id => id;
        public string Name => name;
        public NotificationImportance Importance => importance;
        public string? Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool Vibration { get; private set; }
        public bool Lights { get; private set; }
        public Android.Net.Uri? Sound { get; private set; }

        public void EnableVibration(bool vibration) => Vibration = vibration;

        public void EnableLights(bool lights) => Lights = lights;

        public void SetSound(Android.Net.Uri? sound, AudioAttributes? audioAttributes) => Sound = sound;
    }

    public class Notification : Java.Lang.Object
    {
        public string? ChannelId { get; private set; }
        public string? Title { get; private set; }
        public string? Text { get; private set; }
        public bool AutoCancel { get; private set; }
        public PendingIntent? ContentIntent { get; private set; }
        public int SmallIcon { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new();

            public Builder(Context context, string channelId)
            {
                ArgumentNullException.ThrowIfNull(context);
                _notification.ChannelId = channelId;
            }

            public Builder SetChannelId(string channelId) => Set(n => n.ChannelId = channelId);
            public Builder SetContentTitle(string? title) => Set(n => n.Title = title);
            public Builder SetContentText(string? text) => Set(n => n.Text = text);
            public Builder SetAutoCancel(bool autoCancel) => Set(n => n.AutoCancel = autoCancel);
            public Builder SetContentIntent(PendingIntent? intent) => Set(n => n.ContentIntent = intent);
            public Builder SetSmallIcon(int icon) => Set(n => n.SmallIcon = icon);
            /// <summary>
            /// The same Notification comes back on each call, so setters used after Build change
            /// that object too; Android builds a new Notification each time.
            /// </summary>
            public Notification Build() => _notification;

            private Builder Set(Action<Notification> set)
            {
                set(_notification);
                return this;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000, UpdateCurrent = 0x8000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly ConcurrentDictionary<string, PendingIntent> Made = new();

        private PendingIntent(Intent intent) => Intent = intent;

        public Intent Intent { get; private set; }

        /// <summary>As on Android, a matching one made before (same request code and intent, extras
        /// aside) is handed back; only UpdateCurrent puts the new intent in it.</summary>
        public static PendingIntent? GetActivity(Context? context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // The context is ignored, and neither Immutable nor Mutable is required, while Android
            // 12 and later throws for an app targeting it that passes neither.
            var pendingIntent = Made.GetOrAdd($"{requestCode} {intent.Filter}", _ => new PendingIntent(intent));
            if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) pendingIntent.Intent = intent;
            return pendingIntent;
        }
    }

    /// <summary>The notification shade: Shade holds what is shown, by id; each post is printed.</summary>
    public sealed class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Device = new();
        private readonly ConcurrentDictionary<string, NotificationChannel> _channels = new();

        public ConcurrentDictionary<int, Notification> Shade { get; } = new();

        public static NotificationManager? FromContext(Context context) =>
            (NotificationManager?)context.GetSystemService(Context.NotificationService);

        public NotificationChannel? GetNotificationChannel(string channelId) => _channels.GetValueOrDefault(channelId);

        // Android keeps a channel's first settings.
        public void CreateNotificationChannel(NotificationChannel channel) => _channels.TryAdd(channel.Id, channel);

        public void Notify(int id, Notification notification)
        {
            // The notification is posted whatever its channel or the notification permission;
            // Android 8 and later drops posts to an unknown channel, and Android 13 and later
            // drops them without POST_NOTIFICATIONS.
            Shade[id] = notification;
            AndroidDevice.Show($"notification {id}: {notification.Title}: {notification.Text} ({notification.ContentIntent?.Intent})");
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri? GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse($"content://settings/system/{type.ToString().ToLowerInvariant()}_sound");
    }

    public enum AudioUsageKind { Notification = 5 }

    public sealed class AudioAttributes : Java.Lang.Object
    {
        private AudioAttributes()
        {
        }

        public AudioUsageKind Usage { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes _attributes = new();

            public Builder? SetUsage(AudioUsageKind usage)
            {
                _attributes.Usage = usage;
                return this;
            }

            public AudioAttributes? Build() => _attributes;
        }
    }

    /// <summary>The EXIF orientation values.</summary>
    public enum Orientation { Undefined, Normal, FlipHorizontal, Rotate180, FlipVertical, Transpose, Rotate90, Transverse, Rotate270 }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _uri;

        private Uri(string uri) => _uri = uri;

        public static Uri? Parse(string uri) => new(uri);

        public override string ToString() => _uri;
    }
}
