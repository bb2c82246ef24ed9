using System;

namespace AlveTra.Collaborative_Gantt_Chart
{
    /// <summary>
    /// Where the collaboration hub is reached. CollaborationManager keeps its own address as the
    /// default; when Override is set (environment variable COLLABORATION_HUB, e.g.
    /// http://127.0.0.1:5100) its host replaces the default's host and the path is kept.
    /// </summary>
    public static class CollaborationHubUrls
    {
        public static string Override = Environment.GetEnvironmentVariable("COLLABORATION_HUB");

        public static string Map(string url)
        {
            if (string.IsNullOrEmpty(Override)) return url;
            return Override.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
