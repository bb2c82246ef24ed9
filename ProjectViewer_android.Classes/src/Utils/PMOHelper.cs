/*
 * Tracks exclusive opening of cloud projects through the shared online-users client held on
 * AppActivity. GetProjectStatus reports whether another party holds an item. SendOpenedExclusively
 * and Disconnect start and stop the app's own connection requests, and
 * AppActivity.ExclusiveModeConnectionWasSent records whether those requests are running.
 */
using PrinoZa;
namespace ProjectViewer_android.Classes.Utils

{
    class PMOHelper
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

            // Credentials are copied from the consumer before each use because the client instance
            // is shared.
            AppActivity.Drive365OnlineUsersClientInstance.Credentials = consumer.Credentials;
            if (!AppActivity.Drive365OnlineUsersClientInstance.CanConnect(cloudItem.Id))
            {
                user = AppActivity.Drive365OnlineUsersClientInstance.GetConnectedUser(cloudItem.Id);
                // One fixed account name means BeingModifiedByOthers; any other connected user,
                // null included, means OpenedExclusively.
                if (user == "service-account@vendor.example")
                    return ProjectStatus.BeingModifiedByOthers;

                return ProjectStatus.OpenedExclusively;
            }

            return ProjectStatus.NotSet;
        }

        public static void SendOpenedExclusively(Drive365Consumer consumer, string mppId)
        {
            // Any earlier connection is stopped first, so only one item is announced at a time.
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
            if (AppActivity.ExclusiveModeConnectionWasSent)
            {
                AppActivity.Drive365OnlineUsersClientInstance.StopSendingRequestsAndDisconnect();
                AppActivity.ExclusiveModeConnectionWasSent = false;
            }
        }
    }
}
