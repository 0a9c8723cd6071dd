/*
 * Stand-in for the outside services that the program calls, all in one small HTTP server on
 * 127.0.0.1: the language service (SOAP 1.1 at /language), VIES (SOAP 1.1 at /vies), DPD (SOAP 1.1
 * at /dpd) and the Telegram Bot API (JSON at /bot<token>/<method>, with /test/ for the tester).
 * It answers from its data files (data/) and from what it is sent.
 *
 *   dotnet run --project stubs/ServicesStandIn -- [url]      (default http://127.0.0.1:5080/)
 */
namespace ServicesStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            using var server = new StandInServer(url, Path.Combine(AppContext.BaseDirectory, "data"));
            server.Start();

            Console.WriteLine($"Services stand-in on {url}; point the program at it with:");
            Console.WriteLine($"  export SYSANIA_LANG_DB=\"{LanguageService.ConnectionString}\"");
            Console.WriteLine($"  export SYSANIA_LANG_SERVICE={url}language");
            Console.WriteLine($"  export SYSANIA_VIES_SERVICE={url}vies");
            Console.WriteLine($"  export SYSANIA_TELEGRAM_TOKEN=123456:TEST-token SYSANIA_TELEGRAM_API={url}");
            Console.WriteLine("Ctrl+C ends it.");
            var ended = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; ended.Set(); };
            ended.Wait();
        }
    }
}
