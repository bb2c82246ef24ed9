/*
 * Keeps the team's global settings in one static property, which RefreshSettingsAsync fills with a
 * GlobalClient request. HasSettings is true only once a non-null result has been stored.
 */
using System.Threading.Tasks;
using UPSClient_PCL;
using UPSClient_PCL.Models;

namespace Velvario.GlobalTemplate.Standard
{
    /// <summary>
    ///     The team's global settings, fetched from the subscription service once signed in.
    /// </summary>
    public static class Global
    {
        public static SettingsResponse Settings { get; private set; }

        public static bool HasSettings
        {
            get { return Settings != null; }
        }

        public static async Task RefreshSettingsAsync(string email, string token)
        {
            // Without both an email and a token, nothing is fetched and the settings kept so far
            // stay.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(token))
                return;
            Settings = await new GlobalClient().GetSettingsAsync(new SettingsRequest { Email = email, Token = token });
        }
    }
}
