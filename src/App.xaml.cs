/*
 * Bootstraps the application. The constructor forces the light theme, loads the XAML resources,
 * registers platform implementations with DependencyService and starts App Center. OnStart then
 * refreshes user data before starting navigation, and CreateWindow hosts MainPage. Each stage
 * catches and logs its own exceptions, so startup continues after a failure.
 */
namespace EvdeTo;

using Helpers;

using Helpers.Extensions;

using Microsoft.AppCenter;

using Microsoft.AppCenter.Analytics;

using Microsoft.AppCenter.Crashes;

using Microsoft.Maui.Devices;

using Microsoft.Maui.Dispatching;

public partial class App : Application
{
    /// <summary>
    /// One try block covers every step, so a throw at any line skips all later registrations and
    /// App Center startup; the exception is only logged.
    /// </summary>
    public App()
    {
        try
        {
            this.UserAppTheme = AppTheme.Light;
            this.InitializeComponent();
            DependencyService.Register<AndroidLocalFolder>();
            DependencyService.Register<CameraAndroid>();
            DependencyService.Register<Localize>();
            DependencyService.Register<PushNotificationsAndroidImplementation>();
            DependencyService.Register<OpenFileInNativeApplicationAndroidImplementation>();
            InitAppCenter();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Both accessors return null while no Application.Current exists.
    /// </summary>
    public static IDispatcher? AppDispatcher => Current?.Dispatcher;

    public static ResourceDictionary? AppResources => Current?.Resources;

    protected override void OnStart()
    {
        try
        {
            base.OnStart();

            // Shares a try block with LaunchApp, so if the refresh throws, navigation is not
            // launched.
            LoginHelper.RefreshSettingsTransientUserData();

            NavigationService.LaunchApp();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private static void InitAppCenter()
    {
        try
        {
            string appCenter;

            // Any platform other than iOS or Android falls through to the default key.
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                appCenter = "<APPCENTER_IOS_APP_SECRET>";
            }
            else if (DeviceInfo.Current.Platform == DevicePlatform.Android)
            {
                appCenter = "<APPCENTER_ANDROID_APP_SECRET>";
            }
            else
            {
                appCenter = "<APPCENTER_DEFAULT_APP_SECRET>";
            }

            // Only the Analytics and Crashes modules are started; a failure here is logged and the
            // app runs without them.
            AppCenter.Start(appCenter, typeof(Analytics), typeof(Crashes));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Each window request builds a new MainPage instance.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState) => new(new MainPage());
}
