/*
 * Connects the program's cloud-storage abstraction to a Drive365 backend: listing, metadata,
 * saving, renaming and deleting go through a generated SOAP client, while downloads try a
 * JSON-over-HTTP endpoint first and fall back to SOAP. Subscription details come from a separate
 * subscription service. They are cached in SubscriptionResponse and decide whether the user counts
 * as business, viewer or editor, and whether division folders appear in listings. Most synchronous
 * operations share one pattern: register a completed-event handler, start the event-based call on
 * a pool thread, block on a ManualResetEvent for up to 30 seconds, then rethrow any exception the
 * handler captured. Credentials must be set before any remote call, because every request sends
 * their email and token along with the beta flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Net.Http;
using UPSClient_PCL;
using PrinoZa.Drive365ServiceReference;
using System.ServiceModel;
using System.IO;
using Newtonsoft.Json;

namespace PrinoZa
{
    public class Drive365Consumer : CloudStorageConsumer
    {
        /// <summary>
        /// Base addresses for the HTTP download endpoint; the constructor picks one from the
        /// useBetaService argument.
        /// </summary>
        public static string ApiDrive365Beta => CloudServiceUrls.Map("https://www.cloud-docs.example/drive365beta/");
        public static string ApiDrive365Live => CloudServiceUrls.Map("https://www.cloud-docs.example/drive365service/");
        /// <summary>
        /// Subscription service addresses for RefreshSubscriptionResponse: the local one wins when
        /// UseLocalBetaService is set, this one applies when only UseBetaService is set, and
        /// otherwise the client's default constructor is used.
        /// </summary>
        public const string ApiUpsUrl = "https://www.cloud-docs.example/upsbeta/api/";
        public const string ApiUpsLocalUrl = "http://localhost/UPS/api/";
        /// <summary>
        /// Shared by GetDocumentAsync and GetDocumentRestApi; their request paths are relative to
        /// the BaseAddress fixed in the constructor.
        /// </summary>
        private HttpClient httpClient;

        /// <summary>
        /// Cached result of the last subscription lookup. It is null until the first refresh and
        /// after SignOut, and the Is*Ok checks and the folder listing refresh it only while it is
        /// null.
        /// </summary>
        public SubscriptionResponse SubscriptionResponse;
        public Drive365Consumer(bool useBetaService = false, bool useLocalBetaService = false)
        {
            name = "Drive365";
            // Asking for the local beta service also turns on beta for the SOAP calls and the
            // subscription lookup, but the HTTP base address below follows only the useBetaService
            // argument.
            UseBetaService = useBetaService || useLocalBetaService;
            UseLocalBetaService = useLocalBetaService;

            httpClient = new HttpClient();
            if (useBetaService)
                httpClient.BaseAddress = new Uri(ApiDrive365Beta);
            else
                httpClient.BaseAddress = new Uri(ApiDrive365Live);
        }

        /// <summary>
        /// Email and token sent with every remote call; IsLoggedIn treats a null or empty value in
        /// either as signed out.
        /// </summary>
        public class Drive365Credentials
        {
            public string Email { get; set; }
            public string Token { get; set; }
        }

        public Drive365Credentials Credentials { get; set; }
        public bool UseBetaService { get; }
        public bool UseLocalBetaService { get; }

        /// <summary>
        /// Copies the service's item into the program's CloudItem and tags it with this consumer's
        /// name; a missing LastEditedDate becomes DateTime.MinValue, so the result always carries a
        /// date.
        /// </summary>
        private CloudItem CreateCloudItem(Drive365ServiceReference.CloudItem cloudItem)
        {
            var str = new CloudItem()
            {
                Name = cloudItem.Name,
                Id = cloudItem.Id,
                UniqueId = cloudItem.UniqueId,
                isFolder = cloudItem.isFolder,
                fileVersion = cloudItem.fileVersion,
                lastEdited = cloudItem.lastEdited,
                lastEditedDate = cloudItem.LastEditedDate ?? DateTime.MinValue,
                cloudConsumer = name
            };

            return str;
        }

        /// <summary>
        /// The generated client starts with its default endpoint. Outside beta mode, the text
        /// "drive365beta" in that address is replaced with "drive365service", and an address
        /// without that text is left unchanged. A new client is made for each call, so event
        /// handlers never pile up on a shared instance.
        /// </summary>
        private Drive365ServiceReference.ProjectsManagementServiceSoapClient CreateClient()
        {
            var client = new Drive365ServiceReference.ProjectsManagementServiceSoapClient();
            if(!UseBetaService)
            {
                client.Endpoint.Address = new EndpointAddress(client.Endpoint.Address.ToString().Replace("drive365beta", "drive365service"));
            }

            return client;
        }


        /// <summary>
        /// Builds one pseudo-folder per division, but only for the business subscription type; for
        /// any other type, or when no subscription could be loaded, the array is empty.
        /// </summary>
        private CloudItem[] GetDivisionFolders()
        {

            if (SubscriptionResponse == null)
            {
                RefreshSubscriptionResponse();
            }

            var list = new List<CloudItem>();
            if (IsBusinessSubscription(SubscriptionResponse))
            {
                foreach (var division in SubscriptionResponse.Divisions)
                {
                    // A division without a FolderId gets a synthetic id: Id 7 and Name North give
                    // "##DIV##7##North". ListFilesInFolder recognizes that prefix and returns no
                    // files for it.
                    list.Add(new CloudItem()
                    {
                        // Until it is a risk we will use a character combination 
                        // that is not used in GoogleApis FolderIds
                        Id = division.FolderId ?? string.Format("##DIV##{0}##{1}", division.Id, division.Name),
                        isFolder = true,
                        Name = division.Name,
                        isDivisionFolder = true
                    });
                }
            }

            return list.ToArray();
        }


        /// <summary>
        /// Division folders come first, and only when folderId is the organization folder; the
        /// service's files follow. A file is kept when its name ends with any of the given
        /// extensions, compared in lower case, so ".PDF" matches "plan.pdf". An empty extension
        /// list keeps no files.
        /// </summary>
        public override List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions)
        {
            var list = new List<CloudItem>();

            if (SubscriptionResponse == null)
            {
                RefreshSubscriptionResponse();
            }

            if (SubscriptionResponse.Drive365OrganizationFolderId == folderId)
            {
                list.AddRange(GetDivisionFolders());
            }

            //folderId = null -> the user is logged in but doesn't have any cloud item


            //folderId = "##DIV" -> the user has several divisions without projects folder specified -> he doesn't have any cloud item

            if (folderId == null || folderId.StartsWith("##DIV##"))
            {
                return list;
            }

            var client = CreateClient();
            var evt = new ManualResetEvent(false);
            Exception innerException = null;

            // Runs when the SOAP call finishes; reading args.Result rethrows a service error, and
            // TryGetExceptionAndSetResetEvent records that error and always releases the wait.
            client.ListFilesInOrganizationFolderCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    list.AddRange(args.Result.Where(item => fileExtensions.Any(fileExtension => item.Name.ToLower().EndsWith(fileExtension.ToLower()))).Select(CreateCloudItem));
                }, evt);
            };

            // Starting the event-based call on a pool thread means the completed event is not
            // queued back to the caller's synchronization context, which stays blocked in WaitOne
            // below.
            Task.Run(() => client.ListFilesInOrganizationFolderAsync(Credentials.Email, Credentials.Token, UseBetaService, folderId));

            // The WaitOne result is ignored, so after 30 seconds without a reply the method
            // returns whatever the list holds, possibly only the division folders.
            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return list;
        }


        /// <summary>
        /// True when any one of the three subscription kinds is active and unexpired.
        /// </summary>
        public bool IsSubscriptionValid(SubscriptionResponse subscriptionResponse)
        {
            return IsEditorSubscriptionValid(subscriptionResponse) || IsAdvViewerSubscriptionValid(subscriptionResponse) || IsBusinessSubscriptionValid(subscriptionResponse);
            
        }

        /// <summary>
        /// Valid means type "HPU", a status of exactly "Active" (case-sensitive) and a FinishDate
        /// not yet past in local time; a FinishDate equal to now still passes.
        /// </summary>
        public bool IsEditorSubscriptionValid(SubscriptionResponse subscriptionResponse)
        {
            if (subscriptionResponse == null) return false;
            if (subscriptionResponse.SubscriptionType != "HPU") return false;
            if (subscriptionResponse.SubscriptionStatus != "Active") return false;
            if (subscriptionResponse.FinishDate < DateTime.Now) return false;

            return true;
        }

        /// <summary>
        /// Same checks as the editor test, but for type "PVU".
        /// </summary>
        public bool IsAdvViewerSubscriptionValid(SubscriptionResponse subscriptionResponse)
        {
            if (subscriptionResponse == null) return false;
            if (subscriptionResponse.SubscriptionType != "PVU") return false;
            if (subscriptionResponse.SubscriptionStatus != "Active") return false;
            if (subscriptionResponse.FinishDate < DateTime.Now) return false;

            return true;
        }

        /// <summary>
        /// Same checks as the editor test, but for type "PMO".
        /// </summary>
        public bool IsBusinessSubscriptionValid(SubscriptionResponse subscriptionResponse)
        {
            if (subscriptionResponse == null) return false;
            if (subscriptionResponse.SubscriptionType != "PMO") return false;
            if (subscriptionResponse.SubscriptionStatus != "Active") return false;
            if (subscriptionResponse.FinishDate < DateTime.Now) return false;

            return true;
        }

        /// <summary>
        /// Checks the type only, so an expired or inactive business subscription still passes here;
        /// TokenIsOk and GetDivisionFolders rely on this looser test.
        /// </summary>
        public bool IsBusinessSubscription(SubscriptionResponse subscriptionResponse)
        {
            if (subscriptionResponse == null) return false;
            if (subscriptionResponse.SubscriptionType != "PMO") return false;

            return true;
        }

        /// <summary>
        /// Does nothing without Credentials and leaves any earlier SubscriptionResponse in place;
        /// otherwise it replaces the cache with a fresh lookup for the current email and token.
        /// </summary>
        void RefreshSubscriptionResponse()
        {
            if (Credentials == null) return;
            SubscriptionClient subscriptionClient = UseLocalBetaService ? new SubscriptionClient(ApiUpsLocalUrl) : (UseBetaService ? new SubscriptionClient(ApiUpsUrl) : new SubscriptionClient());
            SubscriptionResponse = subscriptionClient.GetSubscriptionInfo(new SubscriptionRequest()
            {
                Email = Credentials.Email,
                Token = Credentials.Token
            });
        }

        public bool IsLoggedIn()
        {
            if (Credentials == null || string.IsNullOrEmpty(Credentials.Email) ||
                string.IsNullOrEmpty(Credentials.Token)) return false;

            return true;
        }



        /// <summary>
        /// Unlike the Is*Ok methods, this always refreshes the cached subscription first, and it
        /// checks only the business type, not the status or finish date.
        /// </summary>
        public override bool TokenIsOk()
        {
            if (!IsLoggedIn()) return false;

            RefreshSubscriptionResponse();

            return IsBusinessSubscription(SubscriptionResponse);
        }


        /// <summary>
        /// Refreshes only when nothing is cached, so an older response is reused until SignOut
        /// clears it.
        /// </summary>
        public bool IsBusinessOk()
        {
            if (SubscriptionResponse == null)
            {
                RefreshSubscriptionResponse();
            }

            return IsBusinessSubscriptionValid(SubscriptionResponse);

        }


        /// <summary>
        /// Same caching rule as IsBusinessOk, checking the viewer subscription.
        /// </summary>
        public bool IsViewerOk()
        {
            if (SubscriptionResponse == null)
            {
                RefreshSubscriptionResponse();
            }

            return IsAdvViewerSubscriptionValid(SubscriptionResponse);
        }


        /// <summary>
        /// Same caching rule as IsBusinessOk, checking the editor subscription.
        /// </summary>
        public bool IsEditorOk()
        {
            if (SubscriptionResponse == null)
            {
                RefreshSubscriptionResponse();
            }

            return IsEditorSubscriptionValid(SubscriptionResponse);
        }

        /// <summary>
        /// Returns null if the service does not answer within 30 seconds, because the wait result
        /// is not checked.
        /// </summary>
        public override string getRootFolderId()
        {

            var client = CreateClient();

            string folderID = null;

            var evt = new ManualResetEvent(false);
            Exception innerException = null;

            client.GetRootFolderIdCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    folderID = args.Result;
                }, evt);
            };

            Task.Run(() => client.GetRootFolderIdAsync(Credentials.Email, Credentials.Token, UseBetaService));

            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return folderID;
        }

        /// <summary>
        /// The stream is read from its current position to the end into a byte array before upload,
        /// so the whole document is held in memory.
        /// </summary>
        public override CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null)
        {
            var client = CreateClient();

            CloudItem item = null;

            var evt = new ManualResetEvent(false);
            Exception innerException = null;

            client.SaveOverwriteDocumentCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    item = CreateCloudItem(args.Result);
                }, evt);
            };

            Task.Run(() =>
            {
                // ReadFully or the call itself can throw before any completed event exists;
                // catching here records the error and sets the event, so the caller does not wait
                // out the full 30 seconds.
                try
                {
                    client.SaveOverwriteDocumentAsync(Credentials.Email, Credentials.Token, UseBetaService, ReadFully(content), fileId, contentType);
                }
                catch (Exception e)
                {
                    innerException = e;
                    evt.Set();
                }
            });

            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return item;
        }

        /// <summary>
        /// Copies the rest of the stream, from its current position, into a new array; the input
        /// stream is left open.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }



        /// <summary>
        /// Same flow as SaveOverwriteDocument, but calls the organization create operation with the
        /// file name, content type and target folder; the last two may be null and are passed
        /// through as they are.
        /// </summary>
        public override CloudItem SaveCreateDocument(Stream content, string fileName, string contentType = null, string folderId = null)
        {
            var client = CreateClient();

            CloudItem item = null;

            var evt = new ManualResetEvent(false);
            Exception innerException = null;

            client.SaveCreateDocumentOrgCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    item = CreateCloudItem(args.Result);
                }, evt);
            };

            Task.Run(() =>
            {
                try
                {
                    client.SaveCreateDocumentOrgAsync(Credentials.Email, Credentials.Token, UseBetaService, ReadFully(content), fileName, contentType, folderId);
                }
                catch (Exception e)
                {
                    innerException = e;
                    evt.Set();
                }
            });

            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return item;
        }


        /// <summary>
        /// Fills in only the email and makes no remote call.
        /// </summary>
        public override UserData GetUser()
        {
            var user = new UserData();

            user.email = Credentials.Email;

            return user;
        }

        /// <summary>
        /// Awaits a TaskCompletionSource that the event handler completes, so there is no 30-second
        /// limit; a failure while reading args.Result surfaces as the awaited exception.
        /// </summary>
        public async Task<CloudItem> GetFileMetadataAsync(string fileId)
        {
            var client = CreateClient();

            var taskCompletionSource = new TaskCompletionSource<CloudItem>();

            client.GetFileMetadataAsCloudItemCompleted += (sender, args) =>
            {
                try
                {
                    var item = CreateCloudItem(args.Result);
                    taskCompletionSource.SetResult(item);
                }
                catch (Exception e)
                {
                    taskCompletionSource.SetException(e);
                    taskCompletionSource.TrySetResult(null);
                }


            };
            // Called directly rather than through Task.Run, because this caller awaits instead of
            // blocking a thread.
            client.GetFileMetadataAsCloudItemAsync(Credentials.Email, Credentials.Token, UseBetaService, fileId);

            var result = await taskCompletionSource.Task;

            return result;
        }

        /// <summary>
        /// Blocking counterpart of GetFileMetadataAsync with the usual 30-second wait; returns null
        /// on timeout.
        /// </summary>
        public override CloudItem GetFileMetadata(string fileId)
        {
            var client = CreateClient();

            var evt = new ManualResetEvent(false);

            CloudItem item = null;
            Exception innerException = null;

            client.GetFileMetadataAsCloudItemCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    item = CreateCloudItem(args.Result);
                }, evt);
            };

            Task.Run(() => client.GetFileMetadataAsCloudItemAsync(Credentials.Email, Credentials.Token, UseBetaService, fileId));

            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return item;
        }

        /// <summary>
        /// Any exception from the HTTP path, including its timeout, leads to one attempt through
        /// SOAP; an exception from SOAP reaches the caller.
        /// </summary>
        public override System.IO.Stream GetDocument(string fileId)
        {
            try
            {
                return GetDocumentRestApi(fileId);
            }
            catch (Exception)
            {
                return GetDocumentSoapApi(fileId);
            }

            
        }

        /// <summary>
        /// The SOAP reply carries the whole file as a byte array, which is wrapped here in a
        /// MemoryStream positioned at zero.
        /// </summary>
        private Stream GetDocumentSoapApi(string fileId)
        {
            var client = CreateClient();

            var evt = new ManualResetEvent(false);

            Stream stream = null;
            Exception innerException = null;

            client.GetDocumentCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    var file = args.Result.fileByteArray;
                    stream =  new MemoryStream(file);

                }, evt);
            };

            Task.Run(() => client.GetDocumentAsync(Credentials.Email, Credentials.Token, UseBetaService, fileId));

            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return stream;
        }

        /// <summary>
        /// Posts the request as JSON to "api/GetDocument" relative to the HttpClient base; with a
        /// base ending in "/drive365service/", the target becomes
        /// ".../drive365service/api/GetDocument". Any non-success status throws
        /// HttpRequestException from EnsureSuccessStatusCode.
        /// </summary>
        public async Task<Stream> GetDocumentAsync(string fileId)
        {
            var request = new Drive365GetStreamRequest()
            {
                Email = Credentials.Email,
                Token = Credentials.Token,
                UseBeta = UseBetaService,
                FileId = fileId
            };

            var requestContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            var result = await httpClient.PostAsync("api/GetDocument", requestContent);

            result.EnsureSuccessStatusCode();

            return await result.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Runs the HTTP request synchronously on a pool thread, so the blocking .Result calls have
        /// no synchronization context to deadlock on. A non-success status becomes an exception,
        /// which GetDocument treats as the signal to fall back to SOAP.
        /// </summary>
        private Stream GetDocumentRestApi(string fileId)
        {
            var client = CreateClient();

            var evt = new ManualResetEvent(false);

            Stream stream = null;
            Exception innerException = null;


            Task.Run(() =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    var request = new Drive365GetStreamRequest()
                    {
                        Email = Credentials.Email,
                        Token = Credentials.Token,
                        UseBeta = UseBetaService,
                        FileId = fileId
                    };

                    var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

                    var result = httpClient.PostAsync("api/GetDocument", content).Result;

                    if(!result.IsSuccessStatusCode)
                    throw new Exception("RestApi failed to get document");

                    stream = result.Content.ReadAsStreamAsync().Result;

                }, evt);
            });

            // On timeout the method throws, so GetDocument falls back in that case.
            if (!evt.WaitOne(30000))
                throw new TimeoutException("RestApi timed out getting document");
            if (innerException != null) throw innerException;

            return stream;
        }

        /// <summary>
        /// Fetches metadata and then content in two separate calls, each with its own wait and
        /// fallback rules.
        /// </summary>
        public override CloudFileData GetDocument(CloudItem item)
        {
            return new CloudFileData()
            {
                cloudItem = GetFileMetadata(item.Id),
                fileStream = GetDocument(item.Id)
            };
        }


        /// <summary>
        /// Returns the service's boolean answer, or false when no reply arrives within 30 seconds.
        /// </summary>
        public override bool DeleteFile(CloudItem item)
        {
            var client = CreateClient();

            var evt = new ManualResetEvent(false);
            bool result = false;

            Exception innerException = null;

            client.DeleteFileCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    result = args.Result;
                }, evt);
            };

            Task.Run(() => client.DeleteFileAsync(Credentials.Email, Credentials.Token, UseBetaService, item.Id));

            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return result;
        }

        /// <summary>
        /// After clearing both, the next subscription check finds nothing cached.
        /// RefreshSubscriptionResponse then leaves it null until Credentials are set again, so
        /// every Is*Ok method and TokenIsOk return false.
        /// </summary>
        public void SignOut()
        {
            Credentials = null;
            SubscriptionResponse = null;
        }

        /// <summary>
        /// Fixed address that does not depend on the beta or local flags.
        /// </summary>
        public override string GetLogOutEndpoint()
        {
			return "https://www.cloud-docs.example/ups/Account/SignOutAccount";
        }

        /// <summary>
        /// Callers pass their captured local by ref; because the lambdas hoist that local into a
        /// closure, the write here is what the waiting method reads after WaitOne. The event is set
        /// in finally, so a failing action still releases the waiter, and innerException is reset
        /// first so only this action's outcome counts.
        /// </summary>
        private void TryGetExceptionAndSetResetEvent(ref Exception innerException, Action action, ManualResetEvent evt)
        {
            innerException = null;
            try
            {
                action?.Invoke();

            }
            catch (Exception e)
            {
                innerException = e;
            }
            finally
            {
                evt.Set();
            }
        }




        /// <summary>
        /// Renames through the service's project rename operation, keyed by item.Id; returns false
        /// on timeout.
        /// </summary>
        public override bool RenameItem(CloudItem item, string newName)
        {
            var client = CreateClient();

            var evt = new ManualResetEvent(false);

            bool result = false;

            Exception innerException = null;

            client.RenameProjectCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () =>
                {
                    result = args.Result;
                }, evt);
            };

            Task.Run(() => client.RenameProjectAsync(Credentials.Email, Credentials.Token, UseBetaService, item.Id, newName));

            evt.WaitOne(30000);
            if (innerException != null) throw innerException;

            return result;
        }




        [Obsolete("It is best advised to retrieve files in a folder based manner, using ListFilesInFolder() in conjunction with GetRootFolderId()")]
        public override List<CloudItem> ListAllFiles(IEnumerable<string> fileExtensions)
        {
            throw new NotImplementedException();
        }

        public override int GetFileSize(string fileId)
        {
            throw new NotImplementedException();
        }

        public override bool HasPermissionToEditFile(string fileId)
        {
            throw new NotImplementedException();
        }

        public override List<CloudFileCollaborator> GetFileCollaborators(string fileId)
        {
            throw new NotImplementedException();
        }

        public override bool GrantCollaboratorAccess(string fileId,List<CloudFileCollaborator> list)
        {
            throw new NotImplementedException();
        }

        public override CloudItem CreateFolder(string folderName, string folderId = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// JSON body for the HTTP download; Newtonsoft serializes the properties under these same
        /// names.
        /// </summary>
        public class Drive365GetStreamRequest
        {
            public string Email { get; set; }
            public string Token { get; set; }
            public bool UseBeta { get; set; }
            public string FileId { get; set; }
        }
    }
}
