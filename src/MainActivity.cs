/*
 * Android entry activity for the MAUI app. On creation it runs the base setup, forces light mode
 * and initializes Firebase. On each start it asks for notification permission on API 33 and later.
 * Exceptions in either callback are logged and not rethrown.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Firebase;
using EvdeTo.Helpers.Extensions;
using AndroidX.AppCompat.App;
using Android.Content;

namespace EvdeTo;

[Activity(Theme = "@style/EventleafAppTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.SensorPortrait)]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);

            // This sets the mode for the whole process, so the app stays light even when the
            // system uses dark mode.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

            FirebaseApp.InitializeApp(ApplicationContext);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnStart()
    {
        try
        {
            base.OnStart();

            // The notification runtime permission exists only from API 33. Older versions skip the
            // request.
            if ((int)Build.VERSION.SdkInt >= 33)
            {
                if (CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != Permission.Granted)
                {
                    string[] requiredPermissions = [Android.Manifest.Permission.PostNotifications];
                    // Because OnStart runs every time the activity starts, the request is made
                    // again on each start until the permission is granted.
                    RequestPermissions(requiredPermissions, 0);
                }
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
