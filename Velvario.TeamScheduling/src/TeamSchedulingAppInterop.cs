/*
 * Lets the app hand the team scheduling code its open project, subscription sign-in, Drive365 file
 * id, team emails, beta flag, screen refresh and work schedule panel, each as a settable static
 * delegate. Each Get or action method invokes its delegate on every call, so the app may set or
 * replace providers at any time and nothing is cached. When a delegate is unset, the answer is
 * null, an empty array or false, and an action does nothing.
 */
using System;
using ValdeTra.Mpp;

namespace Velvario.TeamScheduling
{
    /// <summary>
    ///     What the team scheduling library asks of the app: the open project, the subscription
    ///     sign-in and the team. The app sets the providers; unset ones answer "nothing".
    /// </summary>
    public static class TeamSchedulingAppInterop
    {
        public static Func<MPPFile> ProjectFileProvider { get; set; }
        public static Func<string> UpsEmailProvider { get; set; }
        public static Func<string> UpsTokenProvider { get; set; }
        public static Func<string> Drive365FileIdProvider { get; set; }
        public static Func<string[]> TeamMembersEmailProvider { get; set; }
        public static Func<bool> UseBetaServicesProvider { get; set; }
        public static Action RefreshScreenAction { get; set; }

        public static MPPFile GetProjectFile()
        {
            return ProjectFileProvider?.Invoke();
        }

        public static string GetUpsEmail()
        {
            return UpsEmailProvider?.Invoke();
        }

        public static string GetUpsToken()
        {
            return UpsTokenProvider?.Invoke();
        }

        public static string GetDrive365FileId()
        {
            return Drive365FileIdProvider?.Invoke();
        }

        public static string[] GetTeamMembersEmail()
        {
            // An unset provider, or one that returns null, yields an empty array, so callers can
            // loop over the result without a null check.
            return TeamMembersEmailProvider?.Invoke() ?? new string[0];
        }

        public static bool GetUseBetaServices()
        {
            return UseBetaServicesProvider?.Invoke() ?? false;
        }

        public static void RefreshScreen()
        {
            RefreshScreenAction?.Invoke();
        }

        /// <summary>The team member's work schedule panel the grid shows over a resource.</summary>
        public static Func<bool> WorkScheduleFloatingPanelIsVisibleProvider { get; set; }
        /// <summary>
        /// Read together with the visibility provider; the panel code can ask whether the pointer
        /// is over the panel, and when this is unset the answer is false.
        /// </summary>
        public static Func<bool> WorkScheduleFloatingPanelIsMouseOverProvider { get; set; }
        public static Action HideWorkScheduleFloatingPanelAction { get; set; }

        public static bool GetWorkScheduleFloatingPanelIsVisible()
        {
            return WorkScheduleFloatingPanelIsVisibleProvider?.Invoke() ?? false;
        }

        public static bool GetWorkScheduleFloatingPanelIsMouseOver()
        {
            return WorkScheduleFloatingPanelIsMouseOverProvider?.Invoke() ?? false;
        }

        public static void HideWorkScheduleFloatingPanel()
        {
            HideWorkScheduleFloatingPanelAction?.Invoke();
        }
    }
}
