// Stand-in for the phone, the one program a user starts: it starts the event API stand-in on a free
// loopback port with its data file (unless GUIDE_API_URI names a server already) and points the app
// at it, starts the app as Android does (Phone.cs), then shows the screen after each command.
using GuideService;
using Host;

if (Environment.GetEnvironmentVariable("GUIDE_API_URI") is not { Length: > 0 })
{
    var server = GuideServer.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "data.json"));
    Environment.SetEnvironmentVariable("GUIDE_API_URI", server.Urls.First() + "/guide/v1/");
}
Console.WriteLine("Commands: tap N | type N TEXT | pick N CHOICE | back | menu | answer TEXT | scan TEXT | photo PATH | quit");
var phone = Phone.Start(typeof(EvdeTo.MainActivity).Assembly);
for (var line = ""; line is not null && line.Trim() != "quit"; line = Console.ReadLine())
{
    var words = line.Trim().Split(' ', 3);
    var (verb, rest) = (words[0], line.Trim().Split(' ', 2).ElementAtOrDefault(1) ?? "");
    var number = int.TryParse(words.ElementAtOrDefault(1), out var n) ? n : 0;
    try
    {
        switch (verb)
        {
            case "tap": phone.Tap(number); break;
            case "type" or "pick": phone.Type(number, words.ElementAtOrDefault(2) ?? ""); break;
            case "back": phone.Back(); break;
            case "menu": phone.Menu(); break;
            case "answer": phone.Answer(rest); break;
            case "scan": phone.Scan(rest); break;
            case "photo": phone.Photo(rest); break;
            case "": break;
            default: Console.WriteLine($"? {verb}"); continue;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine($"? {ex.Message}");
        continue;
    }
    Console.WriteLine(phone.Screen());
}
