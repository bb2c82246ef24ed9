// Stand-in: starts the cloud storage and sign-in stand-in (CloudServer) on 127.0.0.1.
// Usage: dotnet run --project stubs/CloudServices -- [port=5080] [folder=./cloud-data]
// Then point the app at it with PRINOZA_CLOUD_SERVICES=http://127.0.0.1:<port>.
using System;
using System.Threading;

namespace CloudServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var folder = args.Length > 1 ? args[1] : "cloud-data";
            using (var server = CloudServer.Start(port, folder))
            {
                Console.WriteLine("Cloud services stand-in on " + server.BaseUrl + ", files in " + server.Folder);
                Console.WriteLine("Set PRINOZA_CLOUD_SERVICES=" + server.BaseUrl + " for the app. Ctrl+C stops.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
