/*
 * Declares the SOAP contract of an online users service and an event-based client for it, built
 * like the projects management client: same namespace, same CreateBinding rules and
 * ResultCompletedEventArgs.Raise to fire each Completed event when its task ends. Callers
 * subscribe to an event and then start the call, which returns at once.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using PrinoZa.Drive365ServiceReference;

namespace PrinoZa.OnlineUsersServiceReference
{
    [ServiceContract(Namespace = OnlineUsersServiceSoapClient.Namespace, ConfigurationName = "OnlineUsersServiceReference.OnlineUsersServiceSoap")]
    [XmlSerializerFormat]
    public interface OnlineUsersServiceSoap
    {
        /// <summary>
        /// Takes only the project id, with no email or token, unlike the other three operations.
        /// </summary>
        [OperationContract(Action = OnlineUsersServiceSoapClient.Namespace + "GetConnectedUser", ReplyAction = "*")]
        System.Threading.Tasks.Task<string> GetConnectedUserAsync(string mppId);

        [OperationContract(Action = OnlineUsersServiceSoapClient.Namespace + "CanConnect", ReplyAction = "*")]
        System.Threading.Tasks.Task<bool> CanConnectAsync(string email, string token, string mppId, string guid);

        [OperationContract(Action = OnlineUsersServiceSoapClient.Namespace + "ConnectRequest", ReplyAction = "*")]
        System.Threading.Tasks.Task<bool> ConnectRequestAsync(string email, string token, string mppId, string guid);

        [OperationContract(Action = OnlineUsersServiceSoapClient.Namespace + "Disconnect", ReplyAction = "*")]
        System.Threading.Tasks.Task DisconnectAsync(string email, string token, string mppId, string guid);
    }

    /// <summary>
    /// SOAP client of the Drive 365 online users service, which tells who has a project open.
    /// Its default address is the beta service; Drive365OnlineUsersClient swaps the path segment
    /// for the live one.
    /// </summary>
    public class OnlineUsersServiceSoapClient : ClientBase<OnlineUsersServiceSoap>
    {
        /// <summary>
        /// Shares the projects management namespace, so both services' SOAPActions begin with the
        /// same prefix.
        /// </summary>
        public const string Namespace = ProjectsManagementServiceSoapClient.Namespace;

        /// <summary>
        /// Uses the same binding builder, so an http override turns off transport security here as
        /// well.
        /// </summary>
        public OnlineUsersServiceSoapClient()
            : base(ProjectsManagementServiceSoapClient.CreateBinding(DefaultAddress), new EndpointAddress(DefaultAddress))
        {
        }

        public static string DefaultAddress
        {
            get { return CloudServiceUrls.Map("https://www.cloud-docs.example/drive365beta/OnlineUsersService.asmx"); }
        }

        public event EventHandler<ResultCompletedEventArgs<string>> GetConnectedUserCompleted;
        public event EventHandler<ResultCompletedEventArgs<bool>> CanConnectCompleted;
        public event EventHandler<ResultCompletedEventArgs<bool>> ConnectRequestCompleted;
        /// <summary>
        /// The only event without a result value, since Disconnect returns none.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> DisconnectCompleted;

        public void GetConnectedUserAsync(string mppId)
        {
            ResultCompletedEventArgs<string>.Raise(this, Channel.GetConnectedUserAsync(mppId), () => GetConnectedUserCompleted);
        }

        public void CanConnectAsync(string email, string token, string mppId, string guid)
        {
            ResultCompletedEventArgs<bool>.Raise(this, Channel.CanConnectAsync(email, token, mppId, guid), () => CanConnectCompleted);
        }

        public void ConnectRequestAsync(string email, string token, string mppId, string guid)
        {
            ResultCompletedEventArgs<bool>.Raise(this, Channel.ConnectRequestAsync(email, token, mppId, guid), () => ConnectRequestCompleted);
        }

        public void DisconnectAsync(string email, string token, string mppId, string guid)
        {
            // Mirrors Raise without a result: the event is read when the task ends, a fault's
            // first inner exception becomes Error, cancellation sets Cancelled, and with no
            // subscriber nothing happens; handlers may run on a pool thread.
            Channel.DisconnectAsync(email, token, mppId, guid).ContinueWith(t =>
                DisconnectCompleted?.Invoke(this, new AsyncCompletedEventArgs(t.Exception?.InnerException, t.IsCanceled, null)));
        }
    }
}
