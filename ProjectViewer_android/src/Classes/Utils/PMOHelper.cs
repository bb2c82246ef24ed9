/*
 * Queries and manages the online-user state of a cloud project through a shared client on
 * AppActivity. SendOpenedExclusively always disconnects any earlier session before it may start a
 * new one. A static flag on AppActivity records whether exclusive-mode requests are running, so
 * that Disconnect stops them at most once.
 */
using PrinoZa;

namespace ProjectViewer_android.Classes.Utils
{
    internal class PMOHelper
    {
        public enum ProjectStatus
        {
            NotSet,
            BeingModifiedByOthers,
            OpenedExclusively
        }

        public static ProjectStatus GetProjectStatus(Drive365Consumer consumer, CloudItem cloudItem, out string user)
        {
            user = null;

            // The client is a shared instance, so credentials are assigned before each use.
            AppActivity.Drive365OnlineUsersClientInstance.Credentials = consumer.Credentials;
            // If the connection is refused, the item is already held. The connected user then
            // decides which status is returned.
            if (!AppActivity.Drive365OnlineUsersClientInstance.CanConnect(cloudItem.Id))
            {

                user = AppActivity.Drive365OnlineUsersClientInstance.GetConnectedUser(cloudItem.Id);

                // Only one fixed account name counts as others modifying; any other user means
                // exclusive opening.
                if (user == "taskupdate@updates.example")
                    return ProjectStatus.BeingModifiedByOthers;
                else
                    return ProjectStatus.OpenedExclusively;
            }

            return ProjectStatus.NotSet;
        }

        public static void SendOpenedExclusively(Drive365Consumer consumer, string mppId)
        {
            // Any previous exclusive session is stopped first, so requests are never sent for two
            // projects at once.
            Disconnect();
            if (AppActivity.IsProjectPlan365)
            {
                AppActivity.Drive365OnlineUsersClientInstance.Credentials = consumer.Credentials;

                AppActivity.Drive365OnlineUsersClientInstance.SendConnectingRequests(mppId);

                AppActivity.ExclusiveModeConnectionWasSent = true;
            }
        }

        public static void Disconnect()
        {
            // The flag keeps repeated calls from stopping the client again.
            if (AppActivity.ExclusiveModeConnectionWasSent)
            {
                AppActivity.Drive365OnlineUsersClientInstance.StopSendingRequestsAndDisconnect();
                AppActivity.ExclusiveModeConnectionWasSent = false;
            }
        }
    }
}
