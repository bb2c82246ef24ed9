/*
 * Keeps a set of ids registered with an online-users SOAP service. Ids are added and sent as
 * connect requests, either every 30 seconds through an AsyncTimer or once when the timer is off,
 * and removed ids get a background disconnect. Each service call builds a fresh client and starts
 * the async call on a pool task. It then blocks up to 30 seconds on a ManualResetEvent that the
 * completion handler sets through TryGetExceptionAndSetResetEvent, and rethrows any exception
 * captured there. Every call except GetConnectedUser dereferences Credentials and sends this
 * instance's guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static PrinoZa.Drive365Consumer;
using PrinoZa.OnlineUsersServiceReference;
using PrinoZa.Utils;

namespace PrinoZa
{
    public class Drive365OnlineUsersClient
    {
        /// <summary>
        /// Static, so it is shared by every instance; CreateClient reads it each time a client is
        /// built.
        /// </summary>
        public static bool UseBetaService = true;

        /// <summary>
        /// Generated once per instance, so every connect, check and disconnect from one instance
        /// carries the same value.
        /// </summary>
        private readonly string _guid;

        private readonly bool _useTimer;
        private AsyncTimer _timer;
        /// <summary>
        /// Timer callbacks copy this set with ToList on each tick, so a tick works on the ids
        /// present when it starts.
        /// </summary>
        private HashSet<string> _mppIds = new HashSet<string>();

        public Drive365OnlineUsersClient(bool useTimer = true)
        {
            _useTimer = useTimer;
            _guid = Guid.NewGuid().ToString();
        }

        public bool HasMppIds()
        {
            return _mppIds.Any();
        }

        public Drive365Credentials Credentials { get; set; }

        private OnlineUsersServiceSoapClient CreateClient()
        {
            var client = new OnlineUsersServiceSoapClient();

            if (!UseBetaService)
            {
                // Only the substring "drive365beta" of the configured address is replaced; an
                // address without it is left unchanged.
                client.Endpoint.Address = new System.ServiceModel.EndpointAddress(client.Endpoint.Address.ToString().Replace("drive365beta", "drive365service"));
            }
            return client;
        }

        public void SendConnectingRequests(string mppId)
        {
            // The old timer is disposed first so its schedule does not keep running beside the new
            // one. The new timer has due time 0, so the added id is sent at once and then every
            // 30000 ms. Adding an id already in the set leaves the set unchanged but still
            // restarts the timer.
            if (_useTimer)_timer?.Dispose();
            _mppIds.Add(mppId);
            if (_useTimer)_timer = new AsyncTimer(() => Task.Run(() =>
            {
                ConnectRequest(_mppIds.ToList());
            }), 0, 30000);
            else SendConnectRequestsNow();
        }

        public void SendConnectRequestsNow()
        {
            Task.Run(() =>
            {
                ConnectRequest(_mppIds.ToList());
            });
        }

        public void StopSendingRequests(HashSet<string> mppIds)
        {
            if (_useTimer) _timer?.Dispose();

            // The copy gives the background disconnect its own list. When ids remain, the new
            // timer waits 30000 ms before its first tick, so the remaining ids are not resent
            // right away.
            var cloneList = mppIds.Select(item => item).ToList();
            _mppIds.ExceptWith(mppIds);

            if (_mppIds.Any())
            {
                if (_useTimer)
                    _timer = new AsyncTimer(() => Task.Run(() =>
                    {
                        ConnectRequest(_mppIds.ToList());
                    }), 30000, 30000);
                else SendConnectRequestsNow();
            }

            //Disconnect list of MPP ids
            Task.Run(() =>
            {
                try
                {
                    // Disconnect rethrows inside its loop, so a failure for one id ends the loop
                    // and later ids in the list get no disconnect; the exception is then dropped
                    // here.
                    Disconnect(cloneList);
                }
                catch (Exception)
                {
                }
            });
        }

        public void StopSendingRequestsAndDisconnect()
        {
            if (_useTimer)_timer?.Dispose();

            // The set is copied and then replaced before the background disconnect starts, so an
            // id sent after this call is neither dropped nor disconnected.
            var mppIdsCopy = _mppIds.Select(item => item).ToList();
            _mppIds = new HashSet<string>();
            Task.Run(() =>
            {
                try
                {
                    Disconnect(mppIdsCopy);
                }
                catch (Exception)
                {
                }
            });
        }

        #region The methods from both service and communication.

        /// <summary>
        /// If no completion arrives within 30 seconds, the wait result is ignored and "" is
        /// returned without error.
        /// </summary>
        public string GetConnectedUser(string mppId)
        {
            var client = CreateClient();
            var evt = new ManualResetEvent(false);
            var result = "";
            Exception innerException = null;

            client.GetConnectedUserCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () => { result = args.Result; }, evt);
            };

            Task.Run(() => { client.GetConnectedUserAsync(mppId); });
            evt.WaitOne(30000);

            if (innerException != null) throw innerException;
            return result;
        }

        /// <summary>
        /// On a 30 second timeout this returns false, the same as a refusal from the service.
        /// </summary>
        public bool CanConnect(string mppId)
        {
            var client = CreateClient();
            var evt = new ManualResetEvent(false);
            var result = false;
            Exception innerException = null;

            client.CanConnectCompleted += (sender, args) =>
            {
                TryGetExceptionAndSetResetEvent(ref innerException, () => { result = args.Result; }, evt);
            };

            Task.Run(() => { client.CanConnectAsync(Credentials.Email, Credentials.Token, mppId, _guid); });
            evt.WaitOne(30000);

            if (innerException != null) throw innerException;
            return result;
        }

        // Connect request
        private void ConnectRequest(List<string> mppIds)
        {
            // Each id's exception is swallowed so one failure does not stop the rest. Each id may
            // block up to 30 seconds, so three ids can take up to 90 seconds, longer than the
            // timer period.
            foreach (var mppId in mppIds)
            {
                try
                {
                    var client = CreateClient();
                    var evt = new ManualResetEvent(false);
                    var result = false;
                    Exception innerException = null;

                    client.ConnectRequestCompleted += (sender, args) =>
                    {
                        TryGetExceptionAndSetResetEvent(ref innerException, () => { result = args.Result; }, evt);
                    };

                    Task.Run(() => { client.ConnectRequestAsync(Credentials.Email, Credentials.Token, mppId, _guid); });
                    evt.WaitOne(30000);

                    if (innerException != null) throw innerException;
                }
                catch (Exception)
                {
                }
            }
        }

        private void Disconnect(List<string> mppIds)
        {
            foreach (var mppId in mppIds)
            {
                {
                    var client = CreateClient();
                    var evt = new ManualResetEvent(false);
                    Exception innerException = null;

                    client.DisconnectCompleted += (sender, args) =>
                    {
                        TryGetExceptionAndSetResetEvent(ref innerException, () => { }, evt);
                    };

                    Task.Run(() => { client.DisconnectAsync(Credentials.Email, Credentials.Token, mppId, _guid); });
                    evt.WaitOne(30000);

                    if (innerException != null) throw innerException;
                }
            }
        }

        /// <summary>
        /// The exception slot is cleared, the action runs, and any exception it throws is stored.
        /// The event is set in finally so the waiting caller is released even when the action
        /// fails.
        /// </summary>
        private void TryGetExceptionAndSetResetEvent(ref Exception result, Action action, ManualResetEvent evt)
        {
            result = null;
            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                result = ex;
            }
            finally
            {
                evt.Set();
            }
        }

        #endregion
    }
}
