// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes: nothing is sent anywhere; a tracked
// error is written to standard error.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>There is no App Center service here, so starting records nothing.</summary>
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception) => Console.Error.WriteLine(exception);
    }
}
