// Stand-in for the event API server: an ASP.NET Core minimal API on a loopback address answering
// POST /guide/v1/{command} as GuideApiClient expects (UTF-16 JSON body in, ApiCommandResult<T> JSON out).
// Command line: GuideService [url (http://127.0.0.1:5080)] [data file (data.json beside it)] [outbox folder]
using System.Text;
using Jolly.Eventleaf.Api.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GuideService;

public static class GuideServer
{
    /// <summary>Raised with the path and raw query string of each command received.</summary>
    public static event Action<string>? Received;

    static readonly Dictionary<string, Func<Ctx, object?>> Handlers = new(StringComparer.OrdinalIgnoreCase);

    static GuideServer()
    {
        AccountHandlers.Add(Handlers);
        ContentHandlers.Add(Handlers);
        InteractionHandlers.Add(Handlers);
    }

    public static void Main(string[] args)
    {
        Received += Console.WriteLine;
        var app = Start(args.ElementAtOrDefault(0) ?? "http://127.0.0.1:5080",
            args.ElementAtOrDefault(1) ?? Path.Combine(AppContext.BaseDirectory, "data.json"), args.ElementAtOrDefault(2));
        app.WaitForShutdown();
    }

    /// <summary>Starts the server on the given URL with the data of the given file; StopAsync stops it.</summary>
    public static WebApplication Start(string url, string dataPath, string? outbox = null)
    {
        var store = new Store(dataPath, outbox ?? Path.Combine(Path.GetTempPath(), "GuideService-outbox"));
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.MapPost("/guide/v1/{command}", (HttpContext http, string command) => Handle(store, http, command));
        app.MapGet("/guide/v1/files/{name}", (string name) => store.Files.TryGetValue(name, out var bytes) ? Results.Bytes(bytes, "image/jpeg")
            : name.EndsWith(".pdf") ? Results.Bytes(Store.Pdf(["Stand-in for the event API server: a document.", name]), "application/pdf")
            : Results.Bytes(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), "image/png"));
        app.MapGet("/guide/v1/confirm/{token}", (string token) =>
        {
            lock (store) return store.Tokens.Remove(token, out var action) ? Results.Text(action()) : Results.NotFound();
        });
        app.StartAsync().GetAwaiter().GetResult();
        Console.WriteLine($"GuideService (event API stand-in) on {app.Urls.First()}, data {dataPath}, outbox {store.Outbox}");
        return app;
    }

    static async Task<IResult> Handle(Store store, HttpContext http, string command)
    {
        Received?.Invoke(http.Request.Path + http.Request.QueryString);
        if (!Handlers.TryGetValue(command, out var handler)) return Results.NotFound();
        var encoding = MediaTypeHeaderValue.TryParse(http.Request.ContentType, out var type) ? type.Encoding : null;
        var text = await new StreamReader(http.Request.Body, encoding ?? Encoding.UTF8).ReadToEndAsync();
        var reply = new ApiCommandResult<object?>();
        try
        {
            var body = string.IsNullOrWhiteSpace(text) ? [] : JObject.Parse(text);
            lock (store) reply.Data = handler(new Ctx(store, http.Request, body, command != "RegisterNewUser"));
        }
        catch (Fail f)
        {
            (reply.ResultCode, reply.ErrorMessage, reply.Data) = (f.Code, f.Message, f.Value);
        }
        catch (Exception e) when (e is FormatException or JsonException or ArgumentException or InvalidCastException or OverflowException)
        {
            // A request it can't read (a missing or malformed value) is refused as HTTP 400.
            return Results.BadRequest(e.Message);
        }
        // Nulls are left out, so a refused command's Data reads back as the client's default (false for a bool).
        var json = JsonConvert.SerializeObject(reply, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }).Replace("{files}", $"{http.Request.Scheme}://{http.Request.Host}/guide/v1/files/");
        return Results.Content(json, "application/json", Encoding.UTF8);
    }
}
