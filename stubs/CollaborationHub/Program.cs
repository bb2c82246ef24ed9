// Stand-in: starts the collaboration hub stand-in (HubServer, hub "mppHub") on 127.0.0.1, serving
// the plans of a folder (a plan's file name is the file id that CollaborationManager joins with).
// Usage: dotnet run --project stubs/CollaborationHub -- [port=5100] [folder=./plans]
// Then point the app at it with COLLABORATION_HUB=http://127.0.0.1:<port>.
using System;
using System.Threading;

namespace CollaborationHub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5100;
            var folder = args.Length > 1 ? args[1] : "plans";
            using (var server = HubServer.Start(port, folder))
            {
                Console.WriteLine("Collaboration hub stand-in on " + server.BaseUrl + ", plans in " + server.Folder);
                Console.WriteLine("Set COLLABORATION_HUB=" + server.BaseUrl + " for the app. Ctrl+C stops.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
