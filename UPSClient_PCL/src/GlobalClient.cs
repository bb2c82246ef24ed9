/*
 * Exposes settings read/write and team migration calls. Each method hands a request object and a
 * fixed relative path to the inherited RequestResponse or RequestResponseAsync helper and returns
 * the typed result. The synchronous and async settings variants share the same path constants.
 */
using System;
using System.Threading.Tasks;
using UPSClient_PCL.Models;


namespace UPSClient_PCL
{
    public class GlobalClient : UPSClient
    {
        private const string GetSettingsPath = "Global/GetSettings";
        private const string SetSettingsPath = "Global/SetSettings";
        private const string MigratePath = "Global/Migrate";

        /// <summary>
        /// Both arguments go unchanged to the base constructor.
        /// </summary>
        public GlobalClient(string apiUrl = null,
            int timeOutInSeconds = 0)
            : base(apiUrl, timeOutInSeconds)
        {

        }


        public SettingsResponse GetSettings(SettingsRequest request, int timeOutInSeconds = 0)
        {
            return RequestResponse<SettingsResponse>(request, GetSettingsPath, timeOutInSeconds);
        }
        public SettingsSetResponse SetSettings(SettingsSetRequest request, int timeOutInSeconds = 0)
        {
            return RequestResponse<SettingsSetResponse>(request, SetSettingsPath, timeOutInSeconds);
        }



        public async Task<SettingsResponse> GetSettingsAsync(SettingsRequest request, int timeOutInSeconds = 0)
        {
            return await RequestResponseAsync<SettingsResponse>(request, GetSettingsPath, timeOutInSeconds);
        }
        public async Task<SettingsSetResponse> SetSettingsAsync(SettingsSetRequest request, int timeOutInSeconds = 0)
        {
            return await RequestResponseAsync<SettingsSetResponse>(request, SetSettingsPath, timeOutInSeconds);
        }

        /// <summary>
        /// Unlike the settings calls, this builds its own request, filling AppSecret from the
        /// inherited _appSecret field. It also passes 0 as the timeout instead of taking one from
        /// the caller.
        /// </summary>
        public MigrateResponse MigrateTeam(int teamId)
        {
            var req = new MigrateRequest() 
            {
                AppSecret = _appSecret, 
                TeamId = teamId 
            };

            return RequestResponse<MigrateResponse>(req, MigratePath,0);

        }
    }
}
