/*
 * Tests the subscription client against local HTTP endpoints. Serve answers one request with a
 * fixed status and body, and hands back the path and body the client posted, so a test checks both
 * what was sent and how the reply was read. A success reply becomes type, seat counts and
 * divisions, while an error status gives null. With the service URL overridden to a local
 * subscription server, the default client reports no valid subscription.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrinoZa;
using SubscriptionService;
using UPSClient_PCL;
using Xunit;

namespace Tests
{
    public class UPSClientTests
    {
        // Answers one request on 127.0.0.1 with the given status and body; the task yields the
        // path and body the client sent.
        static (string baseUrl, Task<(string path, string body)> request) Serve(int status, string reply)
        {
            // A TcpListener on port 0 is given a free port by the operating system. It is stopped
            // at once so that HttpListener can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            // HttpListener prefixes must end in a slash. The base URL returned below has none, and
            // the client appends its own path, as the path check in the first test shows.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/ups/api/");
            listener.Start();
            // The handler calls GetContext once: it reads the whole body, writes the reply, closes
            // the response and stops the listener. Exactly one request is served.
            var request = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                ctx.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                listener.Stop();
                return (ctx.Request.Url.AbsolutePath, body);
            });
            return ($"http://127.0.0.1:{port}/ups/api", request);
        }

        [Fact]
        public void GetSubscriptionDetailsV2_PostsCredentialsAndParsesReply()
        {
            var (url, request) = Serve(200, "{\"SubscriptionType\":\"PMO\",\"SubscriptionStatus\":\"Active\",\"QtyPmo\":3," +
                "\"TeamMembers\":[{\"Role\":\"Editor\"},{\"Role\":\"Read Only\"}],\"Divisions\":[{\"Id\":4,\"Name\":\"Ops\",\"FolderId\":\"f4\"}]}");

            var response = new SubscriptionClient(url, 10).GetSubscriptionInfo(new SubscriptionRequest { Email = "a@b.c", Token = "t1" });

            var (path, body) = request.Result;
            Assert.Equal("/ups/api/Subscription/GetSubscriptionDetailsV2", path);
            var json = JObject.Parse(body);
            Assert.Equal("a@b.c", (string)json["Email"]);
            Assert.Equal("t1", (string)json["Token"]);
            Assert.Equal("PMO", response.SubscriptionType);
            // Only one of the two team members counts as assigned. Available is QtyPmo minus that
            // count, 3 − 1 = 2.
            Assert.Equal(1, response.QtyAssigned);
            Assert.Equal(2, response.QtyAvailable);
            Assert.Equal("Ops", response.Divisions[0].Name);
            Assert.Equal("f4", response.Divisions[0].FolderId);
        }

        [Fact]
        public void GetSubscriptionDetailsV2_ErrorStatusGivesNull()
        {
            var (url, request) = Serve(402, "{\"Message\":\"no subscription\"}");

            var response = new SubscriptionClient(url, 10).GetSubscriptionInfo(new SubscriptionRequest { Email = "a@b.c", Token = "t1" });

            // Waiting on the request confirms the call reached the server. A 402 reply then yields
            // null rather than an exception.
            request.Wait();
            Assert.Null(response);
        }

        [Fact]
        public void LicenceStandIn_ThroughTheSetting_ReportsNoSubscription()
        {
            using (var server = SubscriptionServer.Start(0))
            {
                UpsServiceUrls.Override = server.BaseUrl;
                try
                {
                    // As UniversalPlatform calls it: the default base URL, here mapped to the stand-in.
                    var response = new SubscriptionClient(null, 10).GetSubscriptionInfo(new SubscriptionRequest { Email = "a@b.c", Token = "t1" }, 0);

                    Assert.False(new Drive365Consumer().IsSubscriptionValid(response));
                    Assert.False(response.IsTrial);
                    Assert.Equal("none", response.SubscriptionStatus.ToLower());
                }
                finally
                {
                    UpsServiceUrls.Override = null;
                }
            }
        }
    }
}
