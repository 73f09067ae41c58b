// Stand-in for the phone: starts the app as Android does, then takes a person's commands, one a line,
// and after each prints the screen once the app is idle.
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using AndroidHost;

static class Program
{
    const string Help = "commands: tap ID | type ID TEXT | check ID | date ID YYYY-MM-DD | row LIST N ID | button TEXT | up | menu TITLE | back"
        + " | gps LAT LNG | location on|off | net on|off | start CLASS | wait SECONDS | show | quit";

    static int Main(string[] args)
    {
        string data = "device-data", proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "http://127.0.0.1:5080";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--sdk") Device.SdkInt = int.Parse(args[i + 1]);
            else if (args[i] == "--proxy") proxy = args[i + 1];
            else { Console.Error.WriteLine("usage: Device [--data DIR] [--sdk N] [--proxy URL]"); return 2; }
        }
        Device.UseDataFolder(Path.GetFullPath(data));
        HttpClient.DefaultProxy = new Network(new Uri(proxy));

        Device.StartApp(Assembly.Load("Tracking"));
        Show();
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "") continue;
            if (line == "quit") break;
            Console.WriteLine("> " + line);
            try { Run(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("?? " + e.Message); Console.WriteLine(Help); }
            Show();
        }
        Device.EndProcess();
        return 0;
    }

    static void Run(string line)
    {
        string[] word = line.Split(' ', 2);
        string rest = word.Length > 1 ? word[1] : "";
        string[] part = rest.Split(' ');
        switch (word[0])
        {
            case "tap": Screen.Tap(rest); break;
            case "type": Screen.Type(part[0], rest.Length > part[0].Length ? rest.Substring(part[0].Length + 1) : ""); break;
            case "check": Screen.Check(rest); break;
            case "date": Screen.Date(part[0], DateTime.ParseExact(part[1], "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
            case "row": Screen.Row(part[0], int.Parse(part[1]), part[2]); break;
            case "button": Screen.Button(rest); break;
            case "up": Screen.Up(); break;
            case "menu": Screen.Menu(rest); break;
            case "back": Screen.Back(); break;
            case "gps": Gps.Give(double.Parse(part[0], CultureInfo.InvariantCulture), double.Parse(part[1], CultureInfo.InvariantCulture)); break;
            case "location": Device.LocationOn = OnOff(rest); break;
            case "net": Device.NetworkOn = OnOff(rest); break;
            case "start": Screen.Start(rest); break;
            // Waiting does not sleep. Unlike on a phone, only time for the enabled
            // System.Timers.Timer fields of this process's activities and bound services passes:
            // each fires once per whole interval in the seconds given (2.5 s at a 1000 ms interval
            // fires twice), and no other clock or delay moves.
            case "wait": Device.PassTime(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); break;
            case "show": break;
            default: throw new ArgumentException("unknown command " + word[0]);
        }
    }

    static bool OnOff(string value) => value == "on" ? true : value == "off" ? false : throw new ArgumentException("on or off");

    static void Show()
    {
        if (!Device.WaitIdle(TimeSpan.FromSeconds(10))) Console.WriteLine("(still busy after 10 s)");
        Console.Write(Screen.Render());
    }
}
