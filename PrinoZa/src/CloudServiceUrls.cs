using System;

namespace PrinoZa
{
    /// <summary>
    /// Where the cloud services are reached. The consumers keep their own addresses as defaults;
    /// when Override is set (environment variable PRINOZA_CLOUD_SERVICES, e.g.
    /// http://127.0.0.1:5080) every service host is replaced by it and only the path is kept.
    /// </summary>
    public static class CloudServiceUrls
    {
        public static string Override = Environment.GetEnvironmentVariable("PRINOZA_CLOUD_SERVICES");

        public static string Map(string url)
        {
            if (string.IsNullOrEmpty(Override)) return url;
            return Override.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
