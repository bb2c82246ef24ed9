/*
 * Tests each UPS client against a local HTTP listener and checks the exact path, query and JSON
 * body it sends, plus how it maps the reply or an error. UpsListener takes a free port, starts an
 * HttpListener on it and points the static UpsServiceUrls.Override at it. It then serves exactly
 * one request on a background task. A test makes one client call, reads Request.Result to compare
 * what was sent, and then checks the returned object or the thrown exception. Because Override is
 * shared by every client, each listener is disposed before the next one opens, which clears the
 * setting again.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UPSClient_PCL;
using UPSClient_PCL.Models;
using UPSClient_PCL.Models.OnlineTemplates;
using UPSClient_PCL.src;
using UPSClient_PCL.src.Errors;
using UPSClient_PCL.src.Models.Divisions;
using UPSClient_PCL.src.Models.Subprojects;
using UPSWebSite.Api.Models;
using Xunit;

namespace Tests
{
    // A local listener that the UPS_SERVICES setting (UpsServiceUrls) points the clients at: it answers one
    // request with the given status and body, and hands back the path (with the query) and the body it got.
    internal sealed class UpsListener : IDisposable
    {
        /// <summary>
        /// Owned by this instance and closed in Dispose, so the port is freed at the end of each
        /// using block.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Completes once the single request has been answered; tests read Result only after the
        /// client call has returned, so it does not wait for long.
        /// </summary>
        internal readonly Task<(string path, string body)> Request;

        internal UpsListener(int status, string reply)
        {
            // Binding to port 0 makes the OS pick a free port; the probe is stopped right away so
            // the HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash, unlike the override below, which the
            // clients extend with paths such as /ups/api/Team/AddMember.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            UpsServiceUrls.Override = $"http://127.0.0.1:{port}";
            Request = Task.Run(() =>
            {
                // Blocks until the first request arrives, and only that one is answered; a second
                // call from a test would get no reply.
                var ctx = listener.GetContext();
                // A request without a body reads as "", which is what the online templates test
                // expects.
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var bytes = Encoding.UTF8.GetBytes(reply);
                // The status must be set before the first write, because writing sends the
                // headers.
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                // PathAndQuery keeps the query string, e.g.
                // "/onlinetemplatesservice/api/Search/?query=Software&priority=2".
                return (ctx.Request.Url.PathAndQuery, body);
            });
        }

        public void Dispose()
        {
            // Cleared first so that clients created after this block go back to their default
            // address.
            UpsServiceUrls.Override = null;
            listener.Close();
        }
    }

    // Each 011 client on its default address, whose host the setting replaces.
    public class UPSClientsTests
    {
        [Fact]
        public void Account_CreatesTheDrive365OrganizationFolder()
        {
            // Status 1 in the reply is expected to come back as
            // CreateDrive365FolderStatus.FolderCreated.
            using (var ups = new UpsListener(200, "{\"Drive365FolderId\":\"f9\",\"Message\":\"ok\",\"Status\":1}"))
            {
                var reply = new AccountClient().CreateAndAssignDrive365OrganizationFolder(new CreateDrive365FolderRequest { Email = "a@b.c", Token = "t1", OrganizationID = 4 });

                // The JSON is compared as one string, so property order and casing in the sent
                // body matter.
                Assert.Equal(("/ups/api/Account/CreateAndAssignDrive365OrganizationFolder", "{\"Email\":\"a@b.c\",\"Token\":\"t1\",\"OrganizationID\":4}"), ups.Request.Result);
                Assert.Equal("f9", reply.Drive365FolderId);
                Assert.Equal(CreateDrive365FolderStatus.FolderCreated, reply.Status);
            }
        }

        [Fact]
        public void Team_AddMemberErrorComesBackAsUpsApiException()
        {
            // A 400 whose body is error JSON is expected to surface as UpsApiException with
            // IsLangKey, Message and ErrorDetails parsed.
            using (var ups = new UpsListener(400, "{\"IsLangKey\":true,\"Message\":\"kTeam_Full\",\"ErrorDetails\":[\"3 of 3\"]}"))
            {
                // An empty AddMemberRequest goes out as "{}", whereas MembersRequest below sends
                // an unset InsertList as null.
                var e = Assert.Throws<UpsApiException>(() => new TeamClient().AddNewTeamMember(new AddMemberRequest()));

                Assert.Equal(("/ups/api/Team/AddMember", "{}"), ups.Request.Result);
                Assert.True(e.Error.IsLangKey);
                Assert.Equal("kTeam_Full", e.Error.Message);
                Assert.Equal(new[] { "3 of 3" }, e.Error.ErrorDetails);
            }

            // a removal refused with a body that is no error JSON still fails
            using (var ups = new UpsListener(500, "Server Error"))
                Assert.Throws<System.Net.Http.HttpRequestException>(() => new TeamClient().RemoveTeamMember(new RemoveTeamMemberRequest()));
        }

        [Fact]
        public void Members_ListsTheOrganization()
        {
            using (var ups = new UpsListener(200, "{\"MembersList\":[{\"Name\":\"Anna\",\"Email\":\"anna@example.com\"}]}"))
            {
                var reply = new MembersClient().GetOrganizationMembers(new MembersRequest { Email = "a@b.c", Token = "t1" });

                Assert.Equal(("/ups/api/Members/GetOrganizationMembers", "{\"Email\":\"a@b.c\",\"Token\":\"t1\",\"InsertList\":null}"), ups.Request.Result);
                Assert.Equal("anna@example.com", Assert.Single(reply.MembersList).Email);
            }
        }

        [Fact]
        public void Divisions_ListsTheTeamsDivisions()
        {
            using (var ups = new UpsListener(200, "{\"Divisions\":[{\"Id\":4,\"Name\":\"Ops\",\"FolderId\":\"f4\"}],\"Errors\":[]}"))
            {
                // Credentials come from the two delegates, and the client adds AppSecret to the
                // body itself.
                var client = new DivisionsClient { GetAuthEmail = () => "a@b.c", GetAuthToken = () => "t1" };
                var reply = client.GetDivisionsForTeam();

                Assert.Equal(("/ups/api/Divisions/GetDivisionsForTeam", "{\"Email\":\"a@b.c\",\"Token\":\"t1\",\"AppSecret\":\"YOUR_APP_SECRET\"}"), ups.Request.Result);
                Assert.Equal("Ops", Assert.Single(reply).Name);
                Assert.Equal("f4", reply[0].FolderId);
            }

            // members that the body reports as not set fail
            using (var ups = new UpsListener(200, "{\"Errors\":[\"DivisionNameAlreadyUsed\"]}"))
            {
                var client = new DivisionsClient { GetAuthEmail = () => "a@b.c", GetAuthToken = () => "t1" };
                // The status is 200, yet the non-empty Errors array alone must make SetMembers
                // throw DivisionApiException.
                Assert.Throws<DivisionApiException>(() => client.SetMembers(4, new[] { "anna@example.com" }));
            }
        }

        [Fact]
        public void Share_GetsTheSharedFileInfo()
        {
            using (var ups = new UpsListener(200, "{\"FromEmail\":\"anna@example.com\",\"ToEmail\":\"a@b.c\",\"Drive365FileId\":\"d7\"}"))
            {
                // The positional arguments are expected to become the body fields ExternalId,
                // Email and Token, in that order.
                var reply = new ShareClient().GetSharedFileInfo("x1", "a@b.c", "t1");

                Assert.Equal(("/ups/api/Share/GetSharedFileInfo", "{\"ExternalId\":\"x1\",\"Email\":\"a@b.c\",\"Token\":\"t1\"}"), ups.Request.Result);
                Assert.Equal("anna@example.com", reply.FromEmail);
                Assert.Equal("d7", reply.Drive365FileId);
            }
        }

        [Fact]
        public void MasterSubprojects_GetsTheSubprojectsInfo()
        {
            using (var ups = new UpsListener(200, "{\"SubprojectsInfo\":[{\"ProjectGuid\":\"g1\",\"ProjectInfo\":\"Phase 1\"}]}"))
            {
                var request = new GetSubprojectsInfoRequest { Email = "a@b.c", Token = "t1", SubprojectGuids = new System.Collections.Generic.List<string> { "g1" } };
                var reply = new MasterSubprojectsClient().GetSubprojectsInfo(request);

                Assert.Equal(("/ups/api/MasterSubprojects/GetSubprojectsInfo", "{\"Email\":\"a@b.c\",\"Token\":\"t1\",\"SubprojectGuids\":[\"g1\"]}"), ups.Request.Result);
                Assert.Equal("Phase 1", Assert.Single(reply).ProjectInfo);
            }

            // a save that the server refuses fails
            using (var ups = new UpsListener(500, ""))
                Assert.Throws<System.Net.Http.HttpRequestException>(() => new MasterSubprojectsClient().SaveSubscriptionInfo(new SaveSubprojectsInfoRequest()));
        }

        [Fact]
        public void OnlineTemplates_SearchesByQueryAndPriority()
        {
            using (var ups = new UpsListener(200, "[{},{}]"))
            {
                // Search is asynchronous, so .Result waits for the list; the reply "[{},{}]"
                // yields two items.
                var reply = new OnlineTemplatesClient().Search(new SearchRequestModel { Query = "Software", Priority = "2" }).Result;

                // The query and priority travel in the query string under a separate
                // onlinetemplatesservice base path, and the body is empty.
                Assert.Equal(("/onlinetemplatesservice/api/Search/?query=Software&priority=2", ""), ups.Request.Result);
                Assert.Equal(2, reply.Count);
            }
        }

        [Fact]
        public void Global_GetsTheTeamsSettings()
        {
            using (var ups = new UpsListener(200, "{}"))
            {
                var reply = new GlobalClient().GetSettings(new SettingsRequest { Email = "a@b.c", Token = "t1" });

                Assert.Equal(("/ups/api/Global/GetSettings", "{\"Email\":\"a@b.c\",\"Token\":\"t1\"}"), ups.Request.Result);
                // Even the reply "{}" must produce a settings object, not null.
                Assert.NotNull(reply);
            }
        }
    }
}
