using System.Collections.Concurrent;
using Android;
using EvdeTo.Helpers;
using GuideService;
using Microsoft.AspNetCore.Builder;

namespace EvdeTo.Tests;

/// <summary>
/// Starts the event API stand-in in-process on a free loopback port with the tests' own data, points
/// GuideApiClient at it before its first use, and starts the device stand-in that the settings need.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    public WebApplication Server { get; }
    public string Url { get; }
    public string Outbox { get; } = Directory.CreateTempSubdirectory("evdeto-outbox").FullName;

    /// <summary>Path and raw query string of each command the server received.</summary>
    public ConcurrentQueue<string> Received { get; } = new();

    public ServerFixture()
    {
        Environment.SetEnvironmentVariable("ANDROID_DEVICE_DIR", Directory.CreateTempSubdirectory("evdeto-device").FullName);
        AndroidDevice.Start();
        GuideServer.Received += Received.Enqueue;
        Server = GuideServer.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "testdata.json"), Outbox);
        Url = Server.Urls.First();
        Environment.SetEnvironmentVariable("GUIDE_API_URI", Url + "/guide/v1/");
    }

    /// <summary>Stores the credentials as the app does after logging in (empty ones sign out).</summary>
    public static void SignIn(string email, string password) =>
        (SettingsHelper.Instance.Email, SettingsHelper.Instance.Password) = (email, password);

    public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture>;
