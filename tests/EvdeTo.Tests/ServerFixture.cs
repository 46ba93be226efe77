using System.Collections.Concurrent;
using EvdeTo.Helpers;
using GuideService;
using Host;
using Microsoft.AspNetCore.Builder;

namespace EvdeTo.Tests;

/// <summary>
/// Starts the event API stand-in in-process on a free loopback port with the tests' own data, points
/// GuideApiClient at it before its first use, then starts the app on the phone stand-in as stubs/Host does.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    public WebApplication Server { get; }
    public string Url { get; }
    public string Outbox { get; } = Directory.CreateTempSubdirectory("evdeto-outbox").FullName;
    public Phone Phone { get; }

    /// <summary>Path and raw query string of each command the server received.</summary>
    public ConcurrentQueue<string> Received { get; } = new();

    public ServerFixture()
    {
        Environment.SetEnvironmentVariable("ANDROID_DEVICE_DIR", Directory.CreateTempSubdirectory("evdeto-device").FullName);
        GuideServer.Received += Received.Enqueue;
        Server = GuideServer.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "testdata.json"), Outbox);
        Url = Server.Urls.First();
        Environment.SetEnvironmentVariable("GUIDE_API_URI", Url + "/guide/v1/");
        Phone = Phone.Start(typeof(App).Assembly);
    }

    /// <summary>Stores the credentials as the app does after logging in (empty ones sign out).</summary>
    public static void SignIn(string email, string password) =>
        (SettingsHelper.Instance.Email, SettingsHelper.Instance.Password) = (email, password);

    /// <summary>Closes any alert left open, signs in and opens the event's dashboard afresh, as the menu's "Reload event" does.</summary>
    public void OpenEvent(string email, string password, int eventId = 1)
    {
        while (Phone.Dialog != null) Phone.Back();
        Phone.Act(() =>
        {
            SignIn(email, password);
            SettingsHelper.Instance.LastEventId = eventId;
            NavigationService.ReloadEvent();
        });
    }

    public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture>;
