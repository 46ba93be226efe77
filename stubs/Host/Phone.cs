// Stand-in for the phone's system and MAUI's Android renderer. Start does what Android does to start
// the app: the device stand-in, the app class the manifest names ([Application], whose OnCreate builds
// the MauiApp), the launcher activity's create and start, then the App's window, made through
// IApplication.CreateWindow, created and activated (so App.OnStart runs). Pages get a handler with no
// platform view, so they are platform-enabled; views get the handlers the app registers itself, and
// named font sizes are the renderer's. The window's services answer MAUI's alerts, action sheets and
// prompts from the user (Answer). The app runs on one main thread; each action waits until the app's
// work settles. Screen.cs shows the screen.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using Android;
using Android.App;
using Android.Runtime;
using BarcodeScanning;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Activity = Android.App.Activity;

namespace Host;

public sealed partial class Phone
{
    readonly MainThread _main = new();
    readonly List<(string Text, Func<string, bool> Answer, Action Cancel)> _dialogs = [];
    IMauiContext _context = null!;
    int _requests;
    long _lastRequest;
    readonly Delays _delays = new();

    Phone() => ActivitySource.AddActivityListener(new ActivityListener
    {
        // Requests under way keep the app unsettled.
        ShouldListenTo = source => source.Name == "System.Net.Http",
        Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
        ActivityStarted = _ => Request(1),
        ActivityStopped = _ => Request(-1),
    });

    public Window Window { get; private set; } = null!;

    /// <summary>The open alert, action sheet or prompt as shown, if any.</summary>
    public string? Dialog => _dialogs.LastOrDefault().Text;

    /// <summary>The page in front: the top modal or popup, the open flyout menu, or the current page of the detail.</summary>
    public Page Page => Front(Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page!);

    static Page Front(Page page) => page switch
    {
        FlyoutPage flyout => flyout.IsPresented ? flyout.Flyout : Front(flyout.Detail),
        NavigationPage navigation => Front(navigation.CurrentPage),
        _ => page,
    };

    /// <summary>Starts the app of the given assembly as Android does, and waits until it settles.</summary>
    public static Phone Start(Assembly app)
    {
        AndroidDevice.Start();
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontSizes());
        var phone = new Phone();
        phone._delays.App = app;
        phone.Act(() =>
        {
            // The classes the manifest names: the application, and the activity the launcher starts.
            Type Named(Func<Type, bool> entry, string what) => app.GetTypes().FirstOrDefault(entry) ?? throw new InvalidOperationException($"{app.GetName().Name} has no {what}.");
            var application = (MauiApplication)Activator.CreateInstance(Named(type => type.IsDefined(typeof(ApplicationAttribute)), "[Application] class"),
                IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
            application.OnCreate();
            var activity = (Activity)Activator.CreateInstance(Named(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true, "main launcher activity"))!;
            activity.PerformCreate(null);
            activity.PerformStart();
            var context = phone._context = new MauiContext(new Services(application.Services, phone));
            var window = phone.Window = (Window)application.Application.CreateWindow(new ActivationState(context));
            window.Handler = phone.Handler();
            window.DescendantAdded += (_, e) => phone.Attach(e.Element);
            window.ModalPushing += (_, e) => phone.Attach(e.Modal);
            phone.Attach(window.Page!);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
        });
        return phone;
    }

    /// <summary>The back button: it cancels an open alert, closes a popup or modal, the menu, or the page.</summary>
    public void Back() => Act(() =>
    {
        if (_dialogs.Count > 0)
        {
            _dialogs[^1].Cancel();
            _dialogs.RemoveAt(_dialogs.Count - 1);
        }
        else if (Window.Navigation.ModalStack.LastOrDefault() is { } modal)
        {
            if (!modal.SendBackButtonPressed()) Window.Navigation.PopModalAsync();
        }
        else if (Window.Page is FlyoutPage { IsPresented: true } flyout) flyout.IsPresented = false;
        else if (!Window.Page!.SendBackButtonPressed()) Console.WriteLine("(back: the app goes to the background)");
    });

    /// <summary>Opens the flyout menu of the root FlyoutPage.</summary>
    public void Menu() => Act(() => (Free() && Window.Page is FlyoutPage flyout ? flyout : throw new InvalidOperationException("This screen has no menu.")).IsPresented = true);

    /// <summary>Answers the open alert (yes/no or a button), action sheet (a button or its number) or prompt (the text, or its cancel button).</summary>
    public void Answer(string text) => Act(() =>
    {
        var dialog = _dialogs.LastOrDefault();
        if (dialog.Answer is null) throw new InvalidOperationException("No alert is open.");
        if (!dialog.Answer(text.Trim())) throw new InvalidOperationException("Answer one of the choices shown.");
        _dialogs.Remove(dialog);
    });

    /// <summary>The open barcode scanner reads a code.</summary>
    public void Scan(string text) => Act(() => ((Free() ? CameraView.Current : null) ?? throw new InvalidOperationException("No scanner is open.")).Detect(text));

    bool Free() => _dialogs.Count == 0 ? true : throw new InvalidOperationException("An alert is open: answer it.");

    /// <summary>The file that the camera or gallery hands the app from now on; empty is the user cancelling.</summary>
    public void Photo(string path) => AndroidDevice.PhotoFile = path.Length == 0 ? null : Path.GetFullPath(path);

    Task<bool> Alert(Page page, AlertArguments a) => Open($"{a.Message}\nanswer: {a.Accept ?? a.Cancel}{(a.Accept is null ? "" : " (yes) | " + a.Cancel + " (no)")}",
        a.Title, false, text => Is(text, a.Accept, "yes") ? (a.Accept is not null, true) : (false, a.Accept is null || Is(text, a.Cancel, "no")));

    Task<string?> ActionSheet(Page page, ActionSheetArguments a)
    {
        var choices = a.Buttons.Append(a.Destruction).Append(a.Cancel).OfType<string>().ToList();
        return Open(string.Join("\n", choices.Select((choice, i) => $"{i + 1}. {choice}")), a.Title, null, text =>
        {
            var choice = choices.FirstOrDefault(c => Is(text, c)) ?? (int.TryParse(text, out var n) && n > 0 && n <= choices.Count ? choices[n - 1] : null);
            return (choice, choice is not null);
        });
    }

    Task<string?> Prompt(Page page, PromptArguments a) =>
        Open($"{a.Message}\nanswer: the text ({a.Placeholder ?? a.InitialValue}), or {a.Cancel}", a.Title, null, text => (Is(text, a.Cancel) ? null : text, true));

    Task<T> Open<T>(string text, string? title, T cancel, Func<string, (T Value, bool Done)> answer)
    {
        var result = new TaskCompletionSource<T>();
        _dialogs.Add(($"-- {title} --\n{text}", reply =>
        {
            var (value, done) = answer(reply);
            if (done) result.SetResult(value);
            return done;
        }, () => result.SetResult(cancel)));
        return result.Task;
    }

    static bool Is(string text, string? choice, string? alias = null) =>
        choice is not null && (string.Equals(text, choice, StringComparison.OrdinalIgnoreCase) || string.Equals(text, alias, StringComparison.OrdinalIgnoreCase));

    /// <summary>Gives each page a handler as the renderer does, so it is platform-enabled.</summary>
    void Attach(Element element)
    {
        if (element is not Page page) return;
        page.Handler ??= Handler();
        foreach (var child in ((IElementController)page).LogicalChildren) Attach(child);
    }

    Renderer Handler()
    {
        var handler = new Renderer();
        handler.SetMauiContext(_context);
        return handler;
    }

    /// <summary>Runs the action on the app's main thread, then waits until the app settles.</summary>
    public void Act(Action action)
    {
        var since = Environment.TickCount64;
        Run(action);
        Settle(since);
    }

    void Run(Action action)
    {
        var done = new TaskCompletionSource();
        _main.Post(_ =>
        {
            try
            {
                action();
                done.SetResult();
            }
            catch (Exception ex)
            {
                done.SetException(ex is TargetInvocationException { InnerException: { } inner } ? inner : ex);
            }
        }, null);
        done.Task.GetAwaiter().GetResult();
    }

    void Request(int change)
    {
        Interlocked.Add(ref _requests, change);
        _lastRequest = Environment.TickCount64;
    }

    /// <summary>Waits (up to 30 s) until nothing runs or waits on the main thread, no request is under way and that lasted
    /// 250 ms, no dispatcher timer and no Task.Delay of the app's begun since the tick count <paramref name="since"/> is
    /// (up to 3 s), and no spinner turns on the page in front (as a user waits for it, up to 5 s).</summary>
    public void Settle(long since = long.MaxValue)
    {
        for (var start = Environment.TickCount64; Environment.TickCount64 - start < 30_000; Thread.Sleep(20))
        {
            var waited = Environment.TickCount64 - start;
            if (_main.Pending == 0 && _requests == 0 && ThreadPool.PendingWorkItemCount == 0
                && Environment.TickCount64 - Math.Max(_lastRequest, _main.LastWork) > 250
                && ((!_delays.PendingSince(since) && !AndroidDevice.TimerRunningSince(since)) || waited > 3_000) && (_dialogs.Count > 0 || waited > 5_000 || !Spinning(Page))) return;
        }
    }

    /// <summary>The app's pauses (Task.Delay begun by the app's code) under way, with the tick count each began at, as the
    /// runtime's task events tell.</summary>
    sealed class Delays : System.Diagnostics.Tracing.EventListener
    {
        readonly ConcurrentDictionary<object, long> _pending = new();

        public Assembly? App { get; set; }

        public bool PendingSince(long since) => _pending.Values.Any(began => began >= since);

        protected override void OnEventSourceCreated(System.Diagnostics.Tracing.EventSource source)
        {
            if (source.Name == "System.Threading.Tasks.TplEventSource")
                EnableEvents(source, System.Diagnostics.Tracing.EventLevel.Informational, (System.Diagnostics.Tracing.EventKeywords)8);
        }

        protected override void OnEventWritten(System.Diagnostics.Tracing.EventWrittenEventArgs e)
        {
            if (e.EventName == "TraceOperationBegin" && e.Payload?[1] as string == "Task.Delay"
                && new System.Diagnostics.StackTrace().GetFrames().Any(frame => frame.GetMethod()?.DeclaringType?.Assembly == App))
                _pending[e.Payload[0]!] = Environment.TickCount64;
            else if (e.EventName == "TraceOperationEnd") _pending.TryRemove(e.Payload![0]!, out _);
        }
    }

    static bool Spinning(Element element) => element is not VisualElement { IsVisible: false }
        && (element is ActivityIndicator { IsRunning: true } or RefreshView { IsRefreshing: true } || Children(element).Any(Spinning));

    /// <summary>The app's main (UI) thread: work posted to it runs there in order.</summary>
    sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object? State)> _queue = [];
        int _pending;

        public MainThread() => new Thread(Loop) { IsBackground = true, Name = "main" }.Start();

        public int Pending => _pending;
        public long LastWork { get; private set; }

        public override void Post(SendOrPostCallback d, object? state)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }

        public override SynchronizationContext CreateCopy() => this;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (work, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work(state);
                }
                catch (Exception ex)
                {
                    // An exception the app leaves unhandled: shown instead of closing the app.
                    Console.Error.WriteLine($"! {ex}");
                }
                LastWork = Environment.TickCount64;
                Interlocked.Decrement(ref _pending);
            }
        }
    }

    /// <summary>The app's services, and the phone's dialogs under the keys MAUI asks for them.</summary>
    sealed class Services(IServiceProvider app, Phone phone) : IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => app.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(phone.Alert),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string?>>(phone.ActionSheet),
            "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string?>>(phone.Prompt),
            _ => ((IKeyedServiceProvider)app).GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No {serviceType} for {serviceKey}.");
    }

    /// <summary>The renderer's named font sizes (FontSize="Small" in XAML), in Android's sp.</summary>
    sealed class FontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Caption => 12, _ => 14,
        };
    }

    /// <summary>The handler of the window and of each page: no platform view, nothing drawn. A navigation page's
    /// push or pop shows the new stack at once and is finished, as the platform's navigation view reports it.</summary>
    sealed class Renderer() : ElementHandler<IElement, object>(new PropertyMapper<IElement>(), new CommandMapper<IElement, IElementHandler>
    {
        [nameof(IStackNavigation.RequestNavigation)] = (_, view, request) => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request!).NavigationStack),
    }), IViewHandler
    {
        public bool HasContainer { get; set; }
        public object? ContainerView => null;
        IView? IViewHandler.VirtualView => VirtualView as IView;

        protected override object CreatePlatformElement() => new();

        public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;

        public void PlatformArrange(Rect frame)
        {
        }
    }
}
