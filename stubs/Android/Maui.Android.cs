// Stand-in for MAUI's Android host and Android-only members: MauiApplication, MauiAppCompatActivity,
// Platform.CurrentActivity, the handler's Context, Color.ToPlatform, RemoveFromParent; also
// AndroidX's AppCompatDelegate and the resource ids an Android build generates (ResourceConstant).
using Android.App;
using Android.OS;
using Android.Runtime;

/// <summary>
/// MAUI's ViewHandler as it is on Android, with the Context that platform views are made with. It
/// stands in the global namespace, so the app's handlers, which import Microsoft.Maui.Handlers,
/// find it first.
/// </summary>
public abstract class ViewHandler<TVirtualView, TPlatformView> : Microsoft.Maui.Handlers.ViewHandler<TVirtualView, TPlatformView>
    where TVirtualView : class, IView
    where TPlatformView : class
{
    protected ViewHandler(IPropertyMapper mapper, CommandMapper? commandMapper = null) : base(mapper, commandMapper)
    {
    }

    public Android.Content.Context Context =>
        (Android.Content.Context?)Microsoft.Maui.ApplicationModel.AndroidPlatformExtensions.Current ?? global::Android.App.Application.Instance
        ?? throw new InvalidOperationException("Context cannot be null here");
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) => Current = this;

        public static MauiApplication Current { get; private set; } = null!;
        public IServiceProvider Services { get; private set; } = null!;
        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        /// <summary>Builds the app, makes it the platform application and makes its Application object,
        /// as the app's start on Android does.</summary>
        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Activity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ApplicationModel.AndroidPlatformExtensions.Current = this;
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class AndroidPlatformExtensions
    {
        internal static Activity? Current;

        extension(Platform)
        {
            /// <summary>The activity in front: the last one created.</summary>
            public static Activity? CurrentActivity => Current;
        }
    }
}

namespace Microsoft.Maui.Platform
{
    public static class AndroidPlatformViewExtensions
    {
        public static global::Android.Graphics.Color ToPlatform(this Graphics.Color color)
        {
            color.ToRgba(out var r, out var g, out var b, out var a);
            return new(r, g, b, a);
        }

        public static void RemoveFromParent(this global::Android.Views.View view) => view.Parent?.RemoveView(view);
    }
}

namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1, ModeNightNo = 1, ModeNightYes = 2;

        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>The ids of the app's Android resources (src/Platforms/Android/Resources).</summary>
    public class ResourceConstant
    {
        public class Drawable
        {
            public const int star = 0x7f080001;
            public const int star_select = 0x7f080002;
            public const int SystemNotificationIcon = 0x7f080003;
        }
    }
}
