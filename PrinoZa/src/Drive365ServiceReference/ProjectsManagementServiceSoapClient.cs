/*
 * Declares the SOAP contract and wire types of a projects management web service, and a client
 * that runs each operation as a task and reports the outcome through an event. Each public client
 * method starts a call on the WCF channel and passes the task to ResultCompletedEventArgs.Raise,
 * which fires the matching Completed event when the task ends. Callers subscribe first and then
 * call. The address and binding both follow CloudServiceUrls.Map, so a set override redirects the
 * client.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Xml.Serialization;

namespace PrinoZa.Drive365ServiceReference
{
    /// <summary>
    /// An item of the Drive 365 organisation storage as the SOAP service sends it.
    /// </summary>
    [XmlType(Namespace = ProjectsManagementServiceSoapClient.Namespace)]
    public class CloudItem
    {
        /// <summary>
        /// The Order values fix the element sequence the XmlSerializer reads and writes; once any
        /// member has an Order, every serialized member needs one, so a new property must get the
        /// next number.
        /// </summary>
        [XmlElement(Order = 0)]
        public string Id { get; set; }
        [XmlElement(Order = 1)]
        public string UniqueId { get; set; }
        [XmlElement(Order = 2)]
        public string Name { get; set; }
        [XmlElement(Order = 3)]
        public bool isFolder { get; set; }
        [XmlElement(Order = 4)]
        public string fileVersion { get; set; }
        [XmlElement(Order = 5)]
        public string lastEdited { get; set; }
        /// <summary>
        /// Nullable with IsNullable, so an element sent as nil becomes null instead of failing the
        /// read; PrinoZa.CloudItem, a separate type, has a plain DateTime here, so copying across
        /// needs a value for null.
        /// </summary>
        [XmlElement(Order = 6, IsNullable = true)]
        public DateTime? LastEditedDate { get; set; }
    }

    /// <summary>
    /// A downloaded document: its metadata and its bytes.
    /// </summary>
    [XmlType(Namespace = ProjectsManagementServiceSoapClient.Namespace)]
    public class CloudFileData
    {
        [XmlElement(Order = 0)]
        public CloudItem cloudItem { get; set; }
        /// <summary>
        /// The bytes travel as base64 text inside the XML, about a third larger than the file,
        /// which is why CreateBinding lifts the size limits.
        /// </summary>
        [XmlElement(Order = 1, DataType = "base64Binary")]
        public byte[] fileByteArray { get; set; }
    }

    /// <summary>
    /// Wraps the overwrite result in a named response element, so the interface returns this
    /// wrapper and the client's SaveOverwriteDocumentAsync unwraps SaveOverwriteDocumentResult.
    /// </summary>
    [MessageContract(WrapperName = "SaveOverwriteDocumentResponse", WrapperNamespace = ProjectsManagementServiceSoapClient.Namespace)]
    public class SaveOverwriteDocumentResponse
    {
        [MessageBodyMember(Namespace = ProjectsManagementServiceSoapClient.Namespace, Order = 0)]
        public CloudItem SaveOverwriteDocumentResult;
    }

    /// <summary>
    /// XmlSerializerFormat makes WCF use the XmlSerializer, so the Xml attributes on the types
    /// above decide the wire format; ReplyAction "*" accepts a reply of any action.
    /// </summary>
    [ServiceContract(Namespace = ProjectsManagementServiceSoapClient.Namespace, ConfigurationName = "Drive365ServiceReference.ProjectsManagementServiceSoap")]
    [XmlSerializerFormat]
    public interface ProjectsManagementServiceSoap
    {
        /// <summary>
        /// Each Action is the namespace followed by the operation name, the SOAPAction header the
        /// service dispatches on.
        /// </summary>
        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "ListFilesInOrganizationFolder", ReplyAction = "*")]
        System.Threading.Tasks.Task<CloudItem[]> ListFilesInOrganizationFolderAsync(string email, string token, bool useBetaVersion, string folderId);

        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "GetRootFolderId", ReplyAction = "*")]
        System.Threading.Tasks.Task<string> GetRootFolderIdAsync(string email, string token, bool useBetaVersion);

        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "SaveOverwriteDocument", ReplyAction = "*")]
        System.Threading.Tasks.Task<SaveOverwriteDocumentResponse> SaveOverwriteDocumentAsync(SaveOverwriteDocumentRequest request);

        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "SaveCreateDocumentOrg", ReplyAction = "*")]
        System.Threading.Tasks.Task<CloudItem> SaveCreateDocumentOrgAsync(string email, string token, bool useBetaVersion, [XmlElement(DataType = "base64Binary")] byte[] content, string fileName, string contentType, string folderId);

        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "GetFileMetadataAsCloudItem", ReplyAction = "*")]
        System.Threading.Tasks.Task<CloudItem> GetFileMetadataAsCloudItemAsync(string email, string token, bool useBetaVersion, string fileId);

        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "GetDocument", ReplyAction = "*")]
        System.Threading.Tasks.Task<CloudFileData> GetDocumentAsync(string email, string token, bool useBetaVersion, string fileId);

        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "DeleteFile", ReplyAction = "*")]
        System.Threading.Tasks.Task<bool> DeleteFileAsync(string email, string token, bool useBetaVersion, string fileId);

        [OperationContract(Action = ProjectsManagementServiceSoapClient.Namespace + "RenameProject", ReplyAction = "*")]
        System.Threading.Tasks.Task<bool> RenameProjectAsync(string email, string token, bool useBetaVersion, string fileId, string newName);
    }

    /// <summary>
    /// Completion of an event-based call; reading Result rethrows the call's error.
    /// </summary>
    public class ResultCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly T result;

        public ResultCompletedEventArgs(T result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            this.result = result;
        }

        public T Result
        {
            get
            {
                // Throws InvalidOperationException for a cancelled call and
                // TargetInvocationException wrapping Error for a failed one, so handlers should
                // check Error and Cancelled before reading Result.
                RaiseExceptionIfNecessary();
                return result;
            }
        }

        /// <summary>
        /// Raises the completion through handler once the task ends.
        /// </summary>
        internal static void Raise(object sender, System.Threading.Tasks.Task<T> call, Func<EventHandler<ResultCompletedEventArgs<T>>> handler)
        {
            // The handler is fetched when the task ends, not when the call starts, and with no
            // subscriber nothing happens. A faulted task gives default(T) and the first inner
            // exception as Error; a cancelled one gives Cancelled true and no Error. The
            // continuation is not marshalled to the caller's synchronization context, so handlers
            // may run on a pool thread.
            call.ContinueWith(t => handler()?.Invoke(sender, new ResultCompletedEventArgs<T>(
                t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? t.Result : default(T),
                t.Exception?.InnerException, t.IsCanceled, null)));
        }
    }

    /// <summary>
    /// SOAP client of the Drive 365 projects management service. Its default address is the beta
    /// service; Drive365Consumer swaps the path segment for the live one.
    /// </summary>
    public class ProjectsManagementServiceSoapClient : ClientBase<ProjectsManagementServiceSoap>
    {
        /// <summary>
        /// XML namespace of the types and messages and prefix of every SOAPAction; the online users
        /// client reuses it.
        /// </summary>
        public const string Namespace = "https://www.service-host.example/drive365service/";

        public ProjectsManagementServiceSoapClient()
            : base(CreateBinding(DefaultAddress), new EndpointAddress(DefaultAddress))
        {
        }

        public static string DefaultAddress
        {
            get { return CloudServiceUrls.Map("https://www.cloud-docs.example/drive365beta/ProjectsManagementService.asmx"); }
        }

        internal static BasicHttpBinding CreateBinding(string address)
        {
            // Transport security only for https addresses, since Transport mode rejects a plain
            // http address such as a local override.
            var binding = new BasicHttpBinding(address.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            // The defaults cap received messages at 65536 bytes, too small for base64 documents;
            // in buffered transfer mode MaxBufferSize must equal MaxReceivedMessageSize.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            return binding;
        }

        /// <summary>
        /// Concurrent calls of the same operation all report through the same event, with no user
        /// state to tell them apart.
        /// </summary>
        public event EventHandler<ResultCompletedEventArgs<CloudItem[]>> ListFilesInOrganizationFolderCompleted;
        public event EventHandler<ResultCompletedEventArgs<string>> GetRootFolderIdCompleted;
        public event EventHandler<ResultCompletedEventArgs<CloudItem>> SaveOverwriteDocumentCompleted;
        public event EventHandler<ResultCompletedEventArgs<CloudItem>> SaveCreateDocumentOrgCompleted;
        public event EventHandler<ResultCompletedEventArgs<CloudItem>> GetFileMetadataAsCloudItemCompleted;
        public event EventHandler<ResultCompletedEventArgs<CloudFileData>> GetDocumentCompleted;
        public event EventHandler<ResultCompletedEventArgs<bool>> DeleteFileCompleted;
        public event EventHandler<ResultCompletedEventArgs<bool>> RenameProjectCompleted;

        /// <summary>
        /// Returns at once; the outcome arrives only through
        /// ListFilesInOrganizationFolderCompleted.
        /// </summary>
        public void ListFilesInOrganizationFolderAsync(string email, string token, bool useBetaVersion, string folderId)
        {
            ResultCompletedEventArgs<CloudItem[]>.Raise(this, Channel.ListFilesInOrganizationFolderAsync(email, token, useBetaVersion, folderId), () => ListFilesInOrganizationFolderCompleted);
        }

        public void GetRootFolderIdAsync(string email, string token, bool useBetaVersion)
        {
            ResultCompletedEventArgs<string>.Raise(this, Channel.GetRootFolderIdAsync(email, token, useBetaVersion), () => GetRootFolderIdCompleted);
        }

        public void SaveOverwriteDocumentAsync(string email, string token, bool useBetaVersion, byte[] content, string fileId, string contentType)
        {
            // Unwraps the response message; if the call fails, reading t.Result throws, so this
            // continuation fails too and the completion reports an error.
            var call = Channel.SaveOverwriteDocumentAsync(new SaveOverwriteDocumentRequest(email, token, useBetaVersion, content, fileId, contentType))
                .ContinueWith(t => t.Result.SaveOverwriteDocumentResult);
            ResultCompletedEventArgs<CloudItem>.Raise(this, call, () => SaveOverwriteDocumentCompleted);
        }

        public void SaveCreateDocumentOrgAsync(string email, string token, bool useBetaVersion, byte[] content, string fileName, string contentType, string folderId)
        {
            ResultCompletedEventArgs<CloudItem>.Raise(this, Channel.SaveCreateDocumentOrgAsync(email, token, useBetaVersion, content, fileName, contentType, folderId), () => SaveCreateDocumentOrgCompleted);
        }

        public void GetFileMetadataAsCloudItemAsync(string email, string token, bool useBetaVersion, string fileId)
        {
            ResultCompletedEventArgs<CloudItem>.Raise(this, Channel.GetFileMetadataAsCloudItemAsync(email, token, useBetaVersion, fileId), () => GetFileMetadataAsCloudItemCompleted);
        }

        public void GetDocumentAsync(string email, string token, bool useBetaVersion, string fileId)
        {
            ResultCompletedEventArgs<CloudFileData>.Raise(this, Channel.GetDocumentAsync(email, token, useBetaVersion, fileId), () => GetDocumentCompleted);
        }

        public void DeleteFileAsync(string email, string token, bool useBetaVersion, string fileId)
        {
            ResultCompletedEventArgs<bool>.Raise(this, Channel.DeleteFileAsync(email, token, useBetaVersion, fileId), () => DeleteFileCompleted);
        }

        public void RenameProjectAsync(string email, string token, bool useBetaVersion, string fileId, string newName)
        {
            ResultCompletedEventArgs<bool>.Raise(this, Channel.RenameProjectAsync(email, token, useBetaVersion, fileId, newName), () => RenameProjectCompleted);
        }
    }
}
