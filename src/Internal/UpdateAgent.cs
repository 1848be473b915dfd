/*
 * Downloads the host settings JSON and deserializes it into GlobalSettings. The URL comes from the
 * LC_HOST_SETTINGS_URL environment variable, or a fixed default when that is unset. On any failure
 * it logs the exception without emailing, records an instrumentation error and returns null, so
 * callers must handle a null result.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using LCAutoInvestor.Internal.Instrumentation;
using Newtonsoft.Json;

namespace LCAutoInvestor.Internal
{
    public class UpdateAgent
    {
        /// <summary>
        /// The environment variable is read again on every access.
        /// </summary>
        private static string HostSettingsUrl => Environment.GetEnvironmentVariable("LC_HOST_SETTINGS_URL") ?? "https://settings.example/files/hostsettings.json";

        public async Task<GlobalSettings> DownloadGlobalSettings()
        {
            try
            {
                var client = new WebClient();
                using (var stream = client.OpenRead(HostSettingsUrl))
                    return DeserializeFromStream<GlobalSettings>(stream);
            }
            catch (Exception exception)
            {
                ErrorReportingAgent.LogException(exception, false);
                // Awaiting happens only on this failure path; a successful download returns
                // without awaiting.
                await InstrumentationAgent.LogError($"DownloadGlobalSettings: Unable to resolve host {HostSettingsUrl}");
                return null;
            }
        }

        private static T DeserializeFromStream<T>(Stream stream)
        {
            var serializer = new JsonSerializer();
            // Disposing the readers also closes the downloaded stream.
            using (var streamReader = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(streamReader))
                return serializer.Deserialize<T>(jsonTextReader);
        }
    }
}
