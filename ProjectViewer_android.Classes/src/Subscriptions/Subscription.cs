/*
 * An immutable record of one subscription: its type, start and finish dates and trial flag.
 * RemainingDays is derived from the current clock, and Expired depends on RemainingDays. It can be
 * built directly or from a platform SubscriptionResponse, which maps the platform's type code and
 * status onto the Types enum.
 */
using System;
using Android.Content;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using UPSClient_PCL;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class Subscription
    {
        public enum Types
        {
            Free = 0,
            AdvancedView = 1,
            Editor = 2
        }

        public enum Providers
        {
            Google = 0,
            UniversalPlatform = 1
        }

        public string Name
        {
            get
            {
                if (Type == Types.Free)
                    return AppActivity.IsUniversal ? "Trial" : "Free Viewer";
                else if (Type == Types.AdvancedView)
                    return (!Trial) ? "Advanced Viewer" : "Advanced Viewer (Trial)";
                else if (Type == Types.Editor)
                    return (!Trial) ? "Complete Editor" : "Complete Editor (Trial)";

                // Any value outside the three defined types gets an empty name.
                return "";
            }
        }

        public Types Type { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime FinishDate { get; private set; }

        public bool Trial { get; private set; }

        public bool Expired => RemainingDays <= 0;

        public int RemainingDays
        {
            get
            {
                // Universal builds count whole calendar days: a finish date tomorrow at any hour
                // gives 1, and today gives 0, so the subscription is already Expired. Other builds
                // round the fractional days up: 0.3 days left gives 1, while 2 hours past the
                // finish gives -0.08, which becomes 0, so Expired.
                if (AppActivity.IsUniversal)
                    return (FinishDate.Date - DateTime.Today).Days;
                else
                    return (int)Math.Ceiling((FinishDate - DateTime.Now).TotalDays);
            }
        }

        public Subscription(Types type, DateTime startDate, DateTime finishDate, bool trial = false)
        {
            Type = type;
            StartDate = startDate;
            FinishDate = finishDate;
            Trial = trial;
        }

        public Subscription(SubscriptionResponse upsSubResponse)
        {
            // A paid type is chosen only when the status is "Active" and the finish date is in the
            // future. A null FinishDate makes the lifted comparison false, which yields Free.
            if (upsSubResponse.SubscriptionType.Equals("PVU") && upsSubResponse.SubscriptionStatus.Equals("Active") && upsSubResponse.FinishDate > DateTime.Now)
                Type = Types.AdvancedView;
            else if (upsSubResponse.SubscriptionType.Equals("HPU") && upsSubResponse.SubscriptionStatus.Equals("Active") && upsSubResponse.FinishDate > DateTime.Now)
                Type = Types.Editor;
            else
                Type = Types.Free;

            Trial = upsSubResponse.IsTrial;
            // Missing dates become DateTime.MinValue, the same "unset" marker that
            // SubscriptionsManager.Check tests for.
            StartDate = upsSubResponse.StartDate ?? DateTime.MinValue;
            FinishDate = upsSubResponse.FinishDate ?? DateTime.MinValue;
        }
    }
}
