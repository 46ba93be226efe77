// Stand-in for the phone itself. AndroidDevice.Start() sets the Essentials implementations that a
// phone supplies and net10.0 lacks, through their internal SetDefault/SetCurrent hooks: Preferences
// kept in a JSON file, FileSystem folders, Launcher/Browser/Share that print what they are asked to
// open or share, MediaPicker that hands back the photo the host gives (PhotoFile), DeviceInfo of an
// Android phone, a dispatcher that queues work on the main thread's loop, and a MainThread that runs
// work on the calling thread. The app's documents folder (SpecialFolder.MyDocuments) is its private
// files folder, as on Android.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Android.OS;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace Android;

public static class AndroidDevice
{
    private static readonly ConcurrentQueue<string> Lines = new();
    private static int _started;

    /// <summary>The app's private folder (preferences, cache, files): $ANDROID_DEVICE_DIR, else one in the user's app data.</summary>
    public static string Folder { get; } = System.Environment.GetEnvironmentVariable("ANDROID_DEVICE_DIR") is { Length: > 0 } folder
        ? Path.GetFullPath(folder)
        : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "android-device");

    /// <summary>Shared storage (Download...): the user's home, or "storage" in $ANDROID_DEVICE_DIR when that is set.</summary>
    public static string StorageFolder => System.Environment.GetEnvironmentVariable("ANDROID_DEVICE_DIR") is { Length: > 0 }
        ? Path.Combine(Folder, "storage")
        : System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);

    /// <summary>The photo that the camera takes or the gallery gives; null is the user cancelling.</summary>
    public static string? PhotoFile { get; set; }

    /// <summary>Whether a dispatcher timer started at or after the tick count <paramref name="since"/> still runs.</summary>
    public static bool TimerRunningSince(long since) => Timers.Values.Any(began => began >= since);

    private static readonly ConcurrentDictionary<object, long> Timers = new();

    /// <summary>Every line the device printed: what was opened, shared, started, asked or notified.</summary>
    public static IReadOnlyCollection<string> Shown => Lines;

    internal static ConcurrentDictionary<string, bool> Granted { get; } = new();

    /// <summary>Sets the phone's parts; the host and the tests call it once before the app starts.</summary>
    public static void Start()
    {
        if (Interlocked.Exchange(ref _started, 1) == 1) return;

        var phone = new Phone();
        // As in .NET on Android, the app's documents folder is its private files folder.
        System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", phone.AppDataDirectory);
        Hook(typeof(Preferences), "SetDefault", new DevicePreferences(Path.Combine(Folder, "preferences.json")));
        Hook(typeof(FileSystem), "SetCurrent", phone);
        Hook(typeof(DeviceInfo), "SetCurrent", phone);
        Hook(typeof(Launcher), "SetDefault", phone);
        Hook(typeof(Browser), "SetDefault", phone);
        Hook(typeof(Share), "SetDefault", phone);
        Hook(typeof(MediaPicker), "SetDefault", phone);
        Hook(typeof(Clipboard), "SetDefault", phone);
        Hook(typeof(AppInfo), "SetCurrent", phone);
        Hook(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => true), new Action<Action>(action => action()));
        DispatcherProvider.SetCurrent(new DeviceDispatcher());
    }

    /// <summary>A push message reaches the app's messaging service, as Firebase delivers it.</summary>
    public static void ReceivePush(IDictionary<string, string> data) =>
        FirebaseMessagingService.Create()?.OnMessageReceived(new RemoteMessage(data));

    internal static void Show(string line)
    {
        Lines.Enqueue(line);
        Console.WriteLine(line);
    }

    private static void Hook(Type type, string name, params object[] arguments) =>
        type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, arguments);

    /// <summary>SharedPreferences: one store per shared name, all in one JSON file, written on each change.</summary>
    private sealed class DevicePreferences(string file) : IPreferences
    {
        private readonly Dictionary<string, Dictionary<string, string>> _stores = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) ?? []
            : [];

        public bool ContainsKey(string key, string? sharedName = null)
        {
            lock (_stores) return Store(sharedName).ContainsKey(key);
        }

        public void Remove(string key, string? sharedName = null) => Change(sharedName, store => store.Remove(key));

        public void Clear(string? sharedName = null) => Change(sharedName, store => store.Clear());

        public void Set<T>(string key, T value, string? sharedName = null) => Change(sharedName, store =>
        {
            if (value is null) store.Remove(key);
            else store[key] = value switch
            {
                DateTime date => date.ToBinary().ToString(CultureInfo.InvariantCulture),
                IFormattable formattable => formattable.ToString(value is DateTimeOffset ? "O" : null, CultureInfo.InvariantCulture),
                _ => value.ToString() ?? string.Empty,
            };
        });

        public T Get<T>(string key, T defaultValue, string? sharedName = null)
        {
            string? text;
            lock (_stores)
            {
                if (!Store(sharedName).TryGetValue(key, out text)) return defaultValue;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
                : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
        }

        private Dictionary<string, string> Store(string? sharedName) =>
            _stores.TryGetValue(sharedName ?? string.Empty, out var store) ? store : _stores[sharedName ?? string.Empty] = [];

        private void Change(string? sharedName, Action<Dictionary<string, string>> change)
        {
            lock (_stores)
            {
                change(Store(sharedName));
                Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                File.WriteAllText(file, JsonSerializer.Serialize(_stores));
            }
        }
    }

    /// <summary>The phone's facts and folders, and the apps it hands work to: the browser, the mail,
    /// dialer and map apps, a file viewer, the share sheet, the camera and the gallery.</summary>
    private sealed class Phone : IDeviceInfo, IFileSystem, ILauncher, IBrowser, IShare, IMediaPicker, IClipboard, IAppInfo
    {
        public string PackageName => "com.evdeto.app";
        string IAppInfo.Name => "EvdeTo";
        string IAppInfo.VersionString => typeof(AndroidDevice).Assembly.GetName().Version!.ToString(3);
        Version IAppInfo.Version => typeof(AndroidDevice).Assembly.GetName().Version!;
        public string BuildString => typeof(AndroidDevice).Assembly.GetName().Version!.Revision.ToString(CultureInfo.InvariantCulture);
        public void ShowSettingsUI() => Show("settings: app info");
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        private string? _clip;

        public bool HasText => !string.IsNullOrEmpty(_clip);
        public event EventHandler<EventArgs>? ClipboardContentChanged;
        public Task<string?> GetTextAsync() => Task.FromResult(_clip);

        public Task SetTextAsync(string? text)
        {
            _clip = text;
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Print($"clipboard: {text}", true);
        }

        private static readonly string[] Schemes = ["http", "https", "mailto", "tel", "sms", "geo"];

        public string Model => Build.Model;
        public string Manufacturer => Build.Manufacturer;
        public string Name => System.Environment.MachineName;
        public string VersionString => Build.VERSION.Release;
        public Version Version => new(int.Parse(Build.VERSION.Release, CultureInfo.InvariantCulture), 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;

        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Folder, "cache")).FullName;
        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Folder, "files")).FullName;

        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri.IsFile ? File.Exists(uri.LocalPath) : Schemes.Contains(uri.Scheme));

        /// <summary>Like Android, fails when no app on the phone takes the address.</summary>
        public async Task<bool> OpenAsync(Uri uri)
        {
            if (!await CanOpenAsync(uri)) throw new InvalidOperationException($"No app on this device opens {uri}");
            Show($"launcher: {uri}");
            return true;
        }

        public Task<bool> OpenAsync(OpenFileRequest request) => Print($"launcher: file {request.File?.FullPath}", true);

        public async Task<bool> TryOpenAsync(Uri uri) => await CanOpenAsync(uri) && await OpenAsync(uri);

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Print($"browser: {uri}", true);

        public Task RequestAsync(ShareTextRequest request) => Print("share: " + string.Join(" | ",
            new[] { request.Title, request.Subject, request.Text, request.Uri }.Where(part => !string.IsNullOrEmpty(part))), true);

        public Task RequestAsync(ShareFileRequest request) => Print($"share: {request.Title} | file {request.File?.FullPath}", true);

        public Task RequestAsync(ShareMultipleFilesRequest request) =>
            Print($"share: {request.Title} | files {string.Join(", ", request.Files?.Select(file => file.FullPath) ?? [])}", true);

        public bool IsCaptureSupported => true;

        public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Photo("gallery");

        public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Photo("camera");

        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) =>
            await Photo("gallery") is { } photo ? [photo] : [];

        public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);

        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => Task.FromResult(new List<FileResult>());

        public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);

        private static Task<FileResult?> Photo(string from) =>
            Print($"{from}: {PhotoFile ?? "cancelled"}", PhotoFile is null ? null : new FileResult(PhotoFile));

        private static Task<T> Print<T>(string line, T result)
        {
            Show(line);
            return Task.FromResult(result);
        }
    }

    /// <summary>Queues dispatched work behind the work under way on a thread that has a loop (the main
    /// thread's SynchronizationContext), as Android's looper does, else runs it at once on the calling
    /// thread; delays and timers on the thread pool.</summary>
    private sealed class DeviceDispatcher : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => false;

        public IDispatcher GetForCurrentThread() => this;

        public bool Dispatch(Action action)
        {
            if (SynchronizationContext.Current is { } looper) looper.Post(_ => action(), null);
            else action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            _ = Task.Delay(delay).ContinueWith(_ => action(), TaskScheduler.Default);
            return true;
        }

        public IDispatcherTimer CreateTimer() => new DeviceTimer();
    }

    private sealed class DeviceTimer : IDispatcherTimer
    {
        private Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;

        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            Timers[this] = System.Environment.TickCount64;
            _timer = new Timer(_ =>
            {
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            Interlocked.Exchange(ref _timer, null)?.Dispose();
            Timers.TryRemove(this, out _);
        }
    }
}
