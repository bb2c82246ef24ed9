using System;

namespace UPSClient_PCL
{
    /// <summary>
    /// Where the subscription service is reached. The clients keep their own base URL as the
    /// default; when Override is set (environment variable UPS_SERVICES, e.g.
    /// http://127.0.0.1:5090) its host replaces the default's host and the path is kept.
    /// </summary>
    public static class UpsServiceUrls
    {
        public static string Override = Environment.GetEnvironmentVariable("UPS_SERVICES");

        public static string Map(string url)
        {
            if (string.IsNullOrEmpty(Override)) return url;
            return Override.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
