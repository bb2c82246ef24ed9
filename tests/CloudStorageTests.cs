/*
 * Exercises each cloud-storage consumer (Drive365, OneDrive, SharePoint, Project Online, Google
 * Drive, Dropbox, Box) against one CloudServer that CloudServicesFixture starts once and shares
 * across the whole class. The OAuth consumers sign in as the app does: the authorize address is
 * fetched with redirects off, the code is cut from the Location header, and it is exchanged or
 * redeemed for an access token. SharePoint and Project Online instead visit a landing page and
 * keep the cookies it sets. Most tests then run SaveListDownload or check the exact error each
 * consumer raises for an expired token or a missing file. All tests write into one server folder,
 * so SaveListDownload draws a random file name and each Project Online test uses its own project
 * name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using CloudServices;
using PrinoZa;
using UPSClient_PCL;
using ValdeTra.Mpp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The cloud-services stand-in, started once on a free port with its files in a temporary
    /// folder; the consumers are pointed at it through CloudServiceUrls.
    /// </summary>
    public class CloudServicesFixture : IDisposable
    {
        public readonly CloudServer Server;

        public CloudServicesFixture()
        {
            // Port 0 makes CloudServer pick a free port, and the GUID in the folder name means
            // each run starts with an empty folder.
            Server = CloudServer.Start(0, Path.Combine(Path.GetTempPath(), "cloud-stand-in-" + Guid.NewGuid().ToString("N")));
            // xUnit builds the class fixture before the first test's constructor runs, so every
            // consumer made in the tests already sees this override.
            CloudServiceUrls.Override = Server.BaseUrl;
        }

        public void Dispose()
        {
            // The server is stopped before its folder is deleted, so no request is still writing
            // there when the files are removed.
            Server.Dispose();
            // Clearing the override keeps later code in the same process from reaching this closed
            // server.
            CloudServiceUrls.Override = null;
            Directory.Delete(Server.Folder, true);
        }
    }

    /// <summary>
    /// IClassFixture gives every test in this class the same fixture instance, and with it the same
    /// server and folder.
    /// </summary>
    public class CloudStorageTests : IClassFixture<CloudServicesFixture>
    {
        /// <summary>
        /// The redirect URI only has to match between the authorize request and the token exchange;
        /// it is never followed, because the code is read from the Location header.
        /// </summary>
        private const string Redirect = "https://www.vendor-portal.example/";
        private readonly CloudServer server;

        public CloudStorageTests(CloudServicesFixture fixture)
        {
            server = fixture.Server;
        }

        /// <summary>
        /// The sign-in page's redirect code, as the app's web view receives it.
        /// </summary>
        private static string AuthorizationCode(CloudStorageConsumer consumer)
        {
            // With AllowAutoRedirect off the 302 stays in the response, so its Location header can
            // be read directly.
            using (var client = new HttpClient(new HttpClientHandler() { AllowAutoRedirect = false }))
            {
                // The URL is built from config, so appKey, redirectUri and authorizeUri must
                // already be set, as SignIn and SignedInOneDrive do first.
                var url = consumer.config.authorizeUri + "?response_type=code&client_id=" + consumer.config.appKey + "&redirect_uri=" + Uri.EscapeDataString(consumer.config.redirectUri);
                var location = client.GetAsync(url).Result.Headers.Location.ToString();
                // Adding 5 skips the characters of "code=" and keeps the rest of the string; for
                // "...?code=abc" it returns "abc", so the code has to be the last query parameter.
                return location.Substring(location.IndexOf("code=") + 5);
            }
        }

        /// <summary>
        /// Signs in as OAuthDialog does: the code is exchanged at the token address.
        /// </summary>
        private static void SignIn(CloudStorageConsumer consumer, string authorizeUri, string tokenUri)
        {
            consumer.config.appKey = "app";
            consumer.config.appSecret = "secret";
            consumer.config.redirectUri = Redirect;
            consumer.config.authorizeUri = CloudServiceUrls.Map(authorizeUri);
            consumer.config.tokenUri = CloudServiceUrls.Map(tokenUri);
            using (var client = new HttpClient())
            {
                // client_id and client_secret repeat the appKey and appSecret set above, and the
                // redirect URI repeats the one sent with the authorize request.
                var body = "grant_type=authorization_code&client_id=app&client_secret=secret&code=" + AuthorizationCode(consumer) + "&redirect_uri=" + Uri.EscapeDataString(Redirect);
                var response = client.PostAsync(consumer.config.tokenUri, new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
                // Only access_token is copied into the consumer's token; any other field of the
                // JSON reply is ignored.
                consumer.token.access_token = Newtonsoft.Json.Linq.JObject.Parse(response.Content.ReadAsStringAsync().Result)["access_token"].ToString();
            }
        }

        private static string Read(Stream stream)
        {
            // The reader disposes the stream it wraps, so a downloaded stream can be read only
            // once.
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The job every consumer offers: save a new file in a folder, overwrite it, find it in
        /// the folder's listing (filtered by extension) and download it.
        /// </summary>
        private static void SaveListDownload(CloudStorageConsumer consumer, string folderId)
        {
            // Eight hex characters of a GUID keep names from colliding, since all tests share one
            // server folder.
            var name = "plan-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".mpp";
            var created = consumer.SaveCreateDocument(new MemoryStream(Encoding.UTF8.GetBytes("first")), name, "application/octet-stream", folderId);
            Assert.Equal(name, created.Name);
            Assert.Equal(consumer.name, created.cloudConsumer);

            // The overwrite is addressed by the Id the create returned and must keep that same Id.
            var overwritten = consumer.SaveOverwriteDocument(new MemoryStream(Encoding.UTF8.GetBytes("second version")), created.Id);
            Assert.Equal(created.Id, overwritten.Id);

            // The upper-case filter against a lower-case ".mpp" name expects the extension match
            // to ignore case.
            var listed = consumer.ListFilesInFolder(folderId, new[] { ".MPP" });
            Assert.Contains(listed, item => item.Id == created.Id && !item.isFolder);
            // Only non-folder items are checked, because folders may still be listed under a
            // filter that matches no file.
            Assert.DoesNotContain(consumer.ListFilesInFolder(folderId, new[] { ".xml" }), item => !item.isFolder);

            var data = consumer.GetDocument(created);
            Assert.Equal(name, data.cloudItem.Name);
            // The download must return the overwritten content, not the "first" that was created.
            Assert.Equal("second version", Read(data.fileStream));
        }

        private static Drive365Consumer SignedInDrive365()
        {
            // Drive365 needs no OAuth round trip: its credentials are set directly, and an empty
            // SubscriptionResponse means no subscription.
            return new Drive365Consumer(false, false)
            {
                Credentials = new Drive365Consumer.Drive365Credentials() { Email = "user@example.test", Token = "ups-token" },
                // What the licence stand-in answers: no subscription.
                SubscriptionResponse = new SubscriptionResponse()
            };
        }

        [Fact]
        public void Drive365_SavesListsDownloads_AndLocksAnOpenProject()
        {
            var consumer = SignedInDrive365();
            SaveListDownload(consumer, consumer.getRootFolderId());

            var mine = new Drive365OnlineUsersClient(false) { Credentials = consumer.Credentials };
            var other = new Drive365OnlineUsersClient(false) { Credentials = new Drive365Consumer.Drive365Credentials() { Email = "other@example.test", Token = "t" } };
            Assert.True(mine.CanConnect("project-1"));
            // SendConnectingRequests returns before the server records the user, so the next line
            // polls up to 50 times at 100 ms, about 5 s.
            mine.SendConnectingRequests("project-1");
            for (int i = 0; i < 50 && mine.GetConnectedUser("project-1") == ""; i++) Thread.Sleep(100);
            Assert.Equal("user@example.test", mine.GetConnectedUser("project-1"));
            // While one user holds project-1, another user's CanConnect on it is refused.
            Assert.False(other.CanConnect("project-1"));

            // a project opened right after the open ones are closed stays connected
            mine.StopSendingRequestsAndDisconnect();
            mine.SendConnectingRequests("project-2");
            // This waits both for project-1 to be released and for project-2 to be held before
            // asserting.
            for (int i = 0; i < 50 && (mine.GetConnectedUser("project-1") != "" || mine.GetConnectedUser("project-2") == ""); i++) Thread.Sleep(100);
            Assert.True(mine.HasMppIds());
            Assert.Equal("user@example.test", mine.GetConnectedUser("project-2"));
        }

        [Fact]
        public void Drive365_MissingFile_FallsBackToSoapAndRaisesItsFault()
        {
            var consumer = SignedInDrive365();
            var e = Assert.ThrowsAny<Exception>(() => consumer.GetDocument("missing"));
            // The consumer's call may arrive wrapped in a TargetInvocationException, so one level
            // is unwrapped before the SOAP FaultException is expected.
            Assert.IsAssignableFrom<FaultException>(e is TargetInvocationException ? e.InnerException : e);
        }

        private static OneDriveConsumer SignedInOneDrive()
        {
            var consumer = new OneDriveConsumer();
            consumer.config.appKey = "app";
            consumer.config.appSecret = "secret";
            consumer.config.redirectUri = Redirect;
            consumer.config.authorizeUri = CloudServiceUrls.Map("https://login.live.com/oauth20_authorize.srf");
            consumer.config.tokenUri = CloudServiceUrls.Map("https://login.live.com/oauth20_token.srf");
            // OneDrive redeems the code through its own RedeemCodeForAccessToken rather than
            // through the SignIn helper's token POST.
            consumer.RedeemCodeForAccessToken(AuthorizationCode(consumer), Redirect);
            return consumer;
        }

        [Fact]
        public void OneDrive_SignsIn_SavesListsDownloads()
        {
            var consumer = SignedInOneDrive();
            Assert.True(consumer.TokenIsOk());
            SaveListDownload(consumer, consumer.getRootFolderId());
            // The root listing has to include the shared-with-me folder, as a folder, under the Id
            // "drive/sharedWithMe".
            Assert.Contains(consumer.ListFilesInFolder("root", new[] { ".mpp" }), item => item.Id == "drive/sharedWithMe" && item.isFolder);
            // a folder that another drive shares takes a new plan as well
            Directory.CreateDirectory(Path.Combine(server.Folder, "sharedwithme", "Team"));
            // The folder made on disk a line earlier must be listed by name under the shared Id,
            // and its Id then serves as the save target.
            SaveListDownload(consumer, consumer.ListFilesInFolder("drive/sharedWithMe", new[] { ".mpp" }).Single(item => item.Name == "Team").Id);
        }

        [Fact]
        public void OneDrive_ExpiredToken_IsNotOk()
        {
            var consumer = SignedInOneDrive();
            consumer.token.access_token = "expired";
            // TokenIsOk has to reject a token the server never issued.
            Assert.False(consumer.TokenIsOk());
        }

        private SharepointConsumer SignedInSharePoint()
        {
            var consumer = new SharepointConsumer();
            // The trailing slash given here is gone from the root id that
            // SharePoint_SignsIn_SavesListsDownloads expects.
            consumer.SetAuthorizeUri(server.BaseUrl + "/sites/team/");
            var cookies = new CookieContainer();
            using (var client = new HttpClient(new HttpClientHandler() { CookieContainer = cookies }))
                client.GetAsync(consumer.config.authorizeUri + "/_layouts/15/landing.aspx").Wait();
            var site = cookies.GetCookies(new Uri(consumer.config.authorizeUri));
            consumer.FedAuth = site["FedAuth"];
            consumer.rtFa = site["rtFa"];
            return consumer;
        }

        [Fact]
        public void SharePoint_SignsIn_SavesListsDownloads()
        {
            var consumer = SignedInSharePoint();
            Assert.True(consumer.TokenIsOk());
            Assert.Equal(SharepointConsumer.Versions.Server, consumer.Version);
            var root = consumer.getRootFolderId();
            Assert.Equal("/sites/team", root);
            SaveListDownload(consumer, root);
        }

        [Fact]
        public void SharePoint_WithoutSession_IsNotOk_AndMissingFileIsRefused()
        {
            // The object initializer sets authorizeUri on the consumer's existing config; with no
            // cookies set, TokenIsOk must fail.
            Assert.False(new SharepointConsumer() { config = { authorizeUri = server.BaseUrl + "/sites/team" } }.TokenIsOk());
            var consumer = SignedInSharePoint();
            var e = Assert.Throws<WebException>(() => consumer.GetDocument("/sites/team/missing.mpp"));
            // The status is read by casting the exception's Response to HttpWebResponse.
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
        }

        private ProjectConsumer SignedInProjectOnline()
        {
            var site = new Uri(server.BaseUrl + "/sites/pwa");
            var cookies = new CookieContainer();
            using (var client = new HttpClient(new HttpClientHandler() { CookieContainer = cookies }))
                client.GetAsync(site + "/_layouts/15/landing.aspx").Wait();
            // Project Online takes the whole cookie header string for the site rather than
            // separate cookies.
            return new ProjectConsumer(site, cookies.GetCookieHeader(site)) { lang = new Lang() };
        }

        /// <summary>
        /// Data/project.xml: "Office Move" with the summary "Planning" over "Survey" and "Layout",
        /// and the milestone "Move" after "Layout".
        /// </summary>
        private static Stream ProjectXml()
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml"));
        }

        [Fact]
        public void ProjectOnline_PublishesListsReadsBackAndReplaces()
        {
            var consumer = SignedInProjectOnline();
            Assert.Equal("Project Server", consumer.PickerName);

            var created = consumer.SaveCreateDocument(ProjectXml(), "Office Move.mpp");
            // The created project is named without the ".mpp" extension of the file name it was
            // saved under.
            Assert.Equal("Office Move", created.Name);
            // Project Online is listed with a null folder and a null filter.
            Assert.Contains(consumer.ListFilesInFolder(null, null), item => item.Id == created.Id);

            var data = consumer.GetDocument(created);
            Assert.Equal("Office Move", data.cloudItem.Name);
            var file = new MPPFile(new Lang(), false, null, false, false);
            file.ImportFromXML(data.fileStream);
            // Tasks whose IsNull is set are left out before names are compared.
            var names = file.AllTasks.Cast<Task>().Where(t => !t.IsNull).Select(t => t.Name).ToList();
            Assert.Contains("Survey", names);
            var planning = file.AllTasks.Cast<Task>().Single(t => t.Name == "Planning");
            // The summary's children must come back in their original order, not only be present.
            Assert.Equal(new[] { "Survey", "Layout" }, planning.ChildTasks.Cast<Task>().Select(t => t.Name));
            var move = file.AllTasks.Cast<Task>().Single(t => t.Name == "Move");
            Assert.Contains(move.Predecessors, r => r.RelTask.Name == "Layout");

            var replaced = consumer.SaveOverwriteDocument(ProjectXml(), created.Id);
            Assert.Equal("Office Move", replaced.Name);
            // Assert.Single proves the overwrite replaced the project instead of adding a second
            // "Office Move".
            Assert.Single(consumer.ListFilesInFolder(null, null), item => item.Name == "Office Move");
        }

        [Fact]
        public void ProjectOnline_SummaryTaskReadsBackWithItsDates()
        {
            var consumer = SignedInProjectOnline();
            var created = consumer.SaveCreateDocument(ProjectXml(), "Summary Dates.mpp");

            var file = new MPPFile(new Lang(), false, null, false, false);
            file.ImportFromXML(consumer.GetDocument(created).fileStream);
            var planning = file.AllTasks.Cast<Task>().Single(t => t.Name == "Planning");
            // 3 March 2025 is a Monday, so 08:00 on the 3rd to 17:00 on the 11th spans 7 working
            // days; at 8 hours each that gives the 56 hours checked below.
            Assert.Equal(new DateTime(2025, 3, 3, 8, 0, 0), planning.Start.Date);
            Assert.Equal(new DateTime(2025, 3, 11, 17, 0, 0), planning.Finish.Date);
            Assert.Equal(TimeSpan.FromHours(56), planning.Duration.Span());
            Assert.Equal(0, (int)planning.ConstraintType.Type);
        }

        [Fact]
        public void ProjectOnline_NoteReadsBackAsItsPlainTextAfterTwoSaves()
        {
            var consumer = SignedInProjectOnline();
            var file = new MPPFile(new Lang(), false, null, false, false);
            file.ImportFromXML(ProjectXml());
            // The note is set on a task loaded from the XML and then saved as mpp, so the create
            // sends the app's own output rather than the XML file.
            file.AllTasks.Cast<Task>().Single(t => t.Name == "Survey").SetField(FieldConstants.TASK_NOTES, "Measure the rooms");
            string contentType;
            var created = consumer.SaveCreateDocument(file.Save("mpp", out contentType), "Notes.mpp");

            // Two download-and-overwrite round trips must leave the note as its plain text, with
            // nothing added on each pass.
            for (int save = 0; save < 2; save++)
            {
                file = new MPPFile(new Lang(), false, null, false, false);
                file.ImportFromXML(consumer.GetDocument(created).fileStream);
                consumer.SaveOverwriteDocument(file.Save("mpp", out contentType), created.Id);
            }
            file = new MPPFile(new Lang(), false, null, false, false);
            file.ImportFromXML(consumer.GetDocument(created).fileStream);
            Assert.Equal("Measure the rooms", file.AllTasks.Cast<Task>().Single(t => t.Name == "Survey").NotesText);
        }

        [Fact]
        public void ProjectOnline_MissingProject_IsReportedAsDeletedOrMoved()
        {
            var e = Assert.Throws<Exception>(() => SignedInProjectOnline().GetDocument("Missing.mpp"));
            // The exact message text is asserted, so changing that wording breaks this test.
            Assert.Equal("File was deleted or moved.", e.Message);
        }

        /// <summary>
        /// The new() constraint lets one helper build and sign in any consumer with a parameterless
        /// constructor.
        /// </summary>
        private static T SignedIn<T>(string authorizeUri, string tokenUri) where T : CloudStorageConsumer, new()
        {
            var consumer = new T();
            SignIn(consumer, authorizeUri, tokenUri);
            return consumer;
        }

        [Fact]
        public void GoogleDrive_SignsIn_SavesListsDownloads()
        {
            var consumer = SignedIn<GoogleDriveConsumer>("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token");
            Assert.True(consumer.TokenIsOk());
            SaveListDownload(consumer, consumer.getRootFolderId());
        }

        [Fact]
        public void GoogleDrive_ExpiredToken_IsNotOk_AndListingIsRefused()
        {
            var consumer = new GoogleDriveConsumer();
            consumer.token.access_token = "expired";
            Assert.False(consumer.TokenIsOk());
            // Listing with a token the server rejects must raise HttpRequestException, not return
            // an empty list.
            var e = Assert.Throws<HttpRequestException>(() => consumer.ListFilesInFolder("root", new[] { ".mpp" }));
            Assert.Equal(HttpStatusCode.Unauthorized, e.StatusCode);
        }

        [Fact]
        public void Dropbox_SignsIn_SavesListsDownloads()
        {
            var consumer = SignedIn<DropboxConsumer>("https://www.dropbox.com/oauth2/authorize", "https://api.dropbox.com/oauth2/token");
            Assert.True(consumer.TokenIsOk());
            SaveListDownload(consumer, consumer.getRootFolderId());

            // A share link's mppFile parameter, unescaped as the app does, opens the same file.
            var saved = consumer.SaveCreateDocument(new MemoryStream(Encoding.UTF8.GetBytes("shared")), "shared plan.mpp");
            // The share parameter comes back escaped and is unescaped here as the app does; the
            // scheme is then checked in lower case.
            var param = Uri.UnescapeDataString(CloudStorageConsumer.GenerateShareUrlParam(saved));
            Assert.StartsWith("dropbox://", param.ToLower());
            Assert.Equal("shared", Read(consumer.GetDocument(consumer.GetCloudItemFromParam(param)).fileStream));
        }

        [Fact]
        public void Dropbox_MissingFile_IsRefused()
        {
            var consumer = SignedIn<DropboxConsumer>("https://www.dropbox.com/oauth2/authorize", "https://api.dropbox.com/oauth2/token");
            var e = Assert.Throws<HttpRequestException>(() => consumer.GetDocument("/missing.mpp"));
            // A missing Dropbox path is reported as 409 Conflict, not 404.
            Assert.Equal(HttpStatusCode.Conflict, e.StatusCode);
        }

        [Fact]
        public void Box_SignsIn_SavesListsDownloads()
        {
            var consumer = SignedIn<BoxConsumer>("https://www.box.com/api/oauth2/authorize", "https://www.box.com/api/oauth2/token");
            Assert.True(consumer.TokenIsOk());
            SaveListDownload(consumer, consumer.getRootFolderId());
        }

        [Fact]
        public void Box_ExpiredToken_IsNotOk()
        {
            // Box, like Google Drive above, gets a token it never signed in for, so TokenIsOk must
            // fail.
            var consumer = new BoxConsumer();
            consumer.token.access_token = "expired";
            Assert.False(consumer.TokenIsOk());
        }
    }
}
