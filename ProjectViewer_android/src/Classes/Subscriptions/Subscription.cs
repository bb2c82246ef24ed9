/*
 * Describes a subscription tier with its start and finish dates and a trial flag, built either
 * directly or from a UPSClient_PCL subscription response. The response constructor maps the
 * response type and status codes onto Types, and any inactive, unrecognized or already-finished
 * subscription falls back to Free. Name gives a display label and RemainingDays and Expired are
 * computed from FinishDate at the moment they are read, with different day-counting rules for
 * universal and other builds.
 */
using ValdeTra;
using System;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class Subscription
    {
        public enum Providers
        {
            Google,
            UniversalPlatform
        }

        public enum Types
        {
            Free,
            AdvancedView,
            Editor
        }

        public string Name { 
            get
            {
                switch (Type)
                {
                    case Types.Free:
                        if (AppActivity.IsUniversal)
                        {
                            // Universal builds show the Free tier as a trial; other builds show it
                            // as the free viewer.
                            return "Trial";
                        }
                        return "Free Viewer";
                    case Types.AdvancedView:
                        return Trial ? "Advanced Viewer (Trial)" : "Advanced Viewer";
                    case Types.Editor:
                        return Trial ? "Complete Editor (Trial)" : "Complete Editor";
                    default:
                        // Reached only for values outside the three declared members.
                        return "";
                }
            }
        }

        public Types Type { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime FinishDate { get; private set; }

        public bool Trial { get; private set; }

        public bool Expired
        {
            get
            {
                // Zero counts as expired, so under the universal rule the subscription expires on
                // its finish date itself.
                return RemainingDays <= 0;
            }
            
        }

        public int RemainingDays 
        {
            get
            {
                if (AppActivity.IsUniversal)
                {
                    // Counts whole calendar days: a finish at 09:00 tomorrow gives 1, and a finish
                    // later today gives 0.
                    return (FinishDate.Date - DateTime.Today).Days;
                }
                // Rounds partial days up: 1.2 days left gives 2, and 0.3 days left gives 1, while
                // 0.5 days past the finish gives 0.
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

        public Subscription(UPSClient_PCL.SubscriptionResponse upsSubResponse)
        {
            // FinishDate is nullable here; a null date makes the comparison false, so the
            // subscription becomes Free.
            if (upsSubResponse.SubscriptionType.Equals("PVU") 
                && upsSubResponse.SubscriptionStatus.Equals("Active") 
                && upsSubResponse.FinishDate > DateTime.Now)
            {
                Type = Types.AdvancedView;
            }
            else if (upsSubResponse.SubscriptionType.Equals("HPU") 
                && upsSubResponse.SubscriptionStatus.Equals("Active") 
                && upsSubResponse.FinishDate > DateTime.Now)
            {
                Type = Types.Editor;
            }
            else
            {
                Type = Types.Free;
            }

            // Trial is copied regardless of the chosen type, so a Free result can still carry
            // Trial true.
            Trial = upsSubResponse.IsTrial;
            StartDate = upsSubResponse.StartDate ?? DateTime.MinValue;
            // A missing finish date becomes DateTime.MinValue, which makes RemainingDays hugely
            // negative and Expired true.
            FinishDate = upsSubResponse.FinishDate ?? DateTime.MinValue;
            
        }
    }
}
