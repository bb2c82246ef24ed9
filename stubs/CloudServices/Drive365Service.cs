// Stand-in for the Drive 365 services that Drive365Consumer and Drive365OnlineUsersClient call:
// the REST download (api/GetDocument), the SOAP ProjectsManagementService (organisation folder
// listing, root id, create, overwrite, metadata, download, delete, rename) and the SOAP
// OnlineUsersService (who has a project open). Served under /drive365beta/ and
// /drive365service/ alike. Any signed-in UPS user (a non-empty email and token) is accepted.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private const string Drive365Namespace = "https://www.service-host.example/drive365service/";
        private static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace D365 = Drive365Namespace;

        /// <summary>
        /// Open projects: project id to (email, client guid).
        /// </summary>
        private readonly ConcurrentDictionary<string, (string Email, string Guid)> connectedUsers = new ConcurrentDictionary<string, (string, string)>();

        private void Drive365(Call call)
        {
            var store = StoreOf("drive365", "org-root");
            if (call.Path.EndsWith("/api/GetDocument"))
            {
                var request = call.BodyJson;
                if (string.IsNullOrEmpty(request["Email"]?.ToString()) || string.IsNullOrEmpty(request["Token"]?.ToString()))
                    throw new UnauthorizedException();
                call.Bytes(store.Read(store.Rel(request["FileId"].ToString())), "application/octet-stream");
                return;
            }
            if (!call.Path.EndsWith(".asmx")) throw new NotFoundException();

            var operation = XDocument.Parse(call.BodyText).Root.Element(SoapNs + "Body").Elements().First();
            string Arg(string name) => operation.Element(D365 + name)?.Value;
            try
            {
                XElement result;
                if (call.Path.EndsWith("/OnlineUsersService.asmx"))
                    result = OnlineUsers(operation.Name.LocalName, Arg);
                else
                {
                    if (string.IsNullOrEmpty(Arg("email")) || string.IsNullOrEmpty(Arg("token")))
                        throw new SoapFault("The user is not signed in.");
                    result = ProjectsManagement(store, operation.Name.LocalName, Arg);
                }
                Soap(call, new XElement(D365 + (operation.Name.LocalName + "Response"), result), 200);
            }
            catch (Exception e) when (e is SoapFault || e is NotFoundException)
            {
                var message = e is SoapFault ? e.Message : "The file was not found.";
                Soap(call, new XElement(SoapNs + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", message)), 500);
            }
        }

        private XElement ProjectsManagement(Store store, string operation, Func<string, string> arg)
        {
            XElement Result(params object[] content) => new XElement(D365 + (operation + "Result"), content);
            string rel;
            switch (operation)
            {
                case "GetRootFolderId":
                    return Result(store.Id(""));
                case "ListFilesInOrganizationFolder":
                    return Result(store.Children(store.Rel(arg("folderId"))).Select(c => Drive365Item(store, c, "CloudItem")));
                case "GetFileMetadataAsCloudItem":
                    rel = store.Rel(arg("fileId"));
                    if (!store.Exists(rel)) throw new NotFoundException();
                    return Result(Drive365Item(store, rel, null).Elements());
                case "GetDocument":
                    rel = store.Rel(arg("fileId"));
                    var bytes = store.Read(rel);
                    return Result(Drive365Item(store, rel, "cloudItem"), new XElement(D365 + "fileByteArray", Convert.ToBase64String(bytes)));
                case "SaveCreateDocumentOrg":
                    var folder = store.Rel(arg("folderId") ?? store.Id(""));
                    lock (fileLock)
                    {
                        if (!store.IsFolder(folder)) throw new NotFoundException();
                        rel = Store.Child(folder, store.FreeName(folder, arg("fileName")));
                        store.Write(rel, Convert.FromBase64String(arg("content") ?? ""));
                    }
                    return Result(Drive365Item(store, rel, null).Elements());
                case "SaveOverwriteDocument":
                    rel = store.Rel(arg("fileId"));
                    lock (fileLock)
                    {
                        if (!store.Exists(rel)) throw new NotFoundException();
                        store.Write(rel, Convert.FromBase64String(arg("content") ?? ""));
                    }
                    return Result(Drive365Item(store, rel, null).Elements());
                case "DeleteFile":
                    lock (fileLock) store.Delete(store.Rel(arg("fileId")));
                    return Result("true");
                case "RenameProject":
                    rel = store.Rel(arg("fileId"));
                    var renamed = Store.Child(store.Parent(rel), arg("newName"));
                    lock (fileLock)
                    {
                        if (!store.Exists(rel) || store.Exists(renamed)) return Result("false");
                        System.IO.File.Move(store.Full(rel), store.Full(renamed));
                    }
                    return Result("true");
                default:
                    throw new SoapFault("Unknown operation " + operation);
            }
        }

        /// <summary>
        /// One user may hold a project at a time; the same client may connect again.
        /// </summary>
        private XElement OnlineUsers(string operation, Func<string, string> arg)
        {
            XElement Result(object content) => new XElement(D365 + (operation + "Result"), content);
            var mppId = arg("mppId");
            var guid = arg("guid");
            switch (operation)
            {
                case "GetConnectedUser":
                    return Result(connectedUsers.TryGetValue(mppId, out var user) ? user.Email : "");
                case "CanConnect":
                    return Result(!connectedUsers.TryGetValue(mppId, out var holder) || holder.Guid == guid ? "true" : "false");
                case "ConnectRequest":
                    var taken = connectedUsers.GetOrAdd(mppId, (arg("email"), guid));
                    return Result(taken.Guid == guid ? "true" : "false");
                case "Disconnect":
                    if (connectedUsers.TryGetValue(mppId, out var current) && current.Guid == guid)
                        connectedUsers.TryRemove(mppId, out _);
                    return null;
                default:
                    throw new SoapFault("Unknown operation " + operation);
            }
        }

        private static XElement Drive365Item(Store store, string rel, string elementName)
        {
            var modified = store.Modified(rel);
            return new XElement(D365 + (elementName ?? "CloudItem"),
                new XElement(D365 + "Id", store.Id(rel)),
                new XElement(D365 + "UniqueId", store.Id(rel)),
                new XElement(D365 + "Name", store.Name(rel)),
                new XElement(D365 + "isFolder", store.IsFolder(rel) ? "true" : "false"),
                new XElement(D365 + "fileVersion", modified.Ticks.ToString()),
                new XElement(D365 + "lastEdited", Iso(modified)),
                new XElement(D365 + "LastEditedDate", Iso(modified)));
        }

        private static void Soap(Call call, XElement body, int status)
        {
            var envelope = new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs), new XElement(SoapNs + "Body", body));
            call.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting), status, "text/xml; charset=utf-8");
        }

        private class SoapFault : Exception
        {
            public SoapFault(string message) : base(message) { }
        }
    }
}
