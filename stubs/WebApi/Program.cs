// Stand-in for the app's web API (webapi.aspx) server: the program that runs it.
// dotnet run --project stubs/WebApi [-- --port N | --urls URL]   (default http://127.0.0.1:5080)

namespace WebApi
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    url = "http://127.0.0.1:" + args[i + 1];
                else if (args[i] == "--urls")
                    url = args[i + 1];
            }

            using var server = WebApiServer.Start(url);
            Console.WriteLine("Web API stand-in: " + new Uri(server.BaseAddress, "webapi.aspx") + " (Ctrl+C stops it)");
            server.WaitForShutdown();
        }
    }
}
