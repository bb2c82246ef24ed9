// Stand-in: starts the subscription-service (licence server) stand-in (SubscriptionServer) on
// 127.0.0.1. It always answers "no subscription" and refuses every trial, store and sign-up request;
// its web sign-in page only sets the account's cookies.
// Usage: dotnet run --project stubs/SubscriptionService -- [port=5090] [token updates.json]
// (with a token and a file, TeamScheduling/GetUpdates answers that token the file's team updates).
// Then point the app at it with UPS_SERVICES=http://127.0.0.1:<port>.
using System;
using System.IO;
using System.Threading;

namespace SubscriptionService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5090;
            using (var server = SubscriptionServer.Start(port))
            {
                if (args.Length > 2)
                    server.HoldTeamUpdates(args[1], File.ReadAllText(args[2]));
                Console.WriteLine("Subscription service stand-in on " + server.BaseUrl + " (no subscription for anyone)");
                Console.WriteLine("Set UPS_SERVICES=" + server.BaseUrl + " for the app. Ctrl+C stops.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
