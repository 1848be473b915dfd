/*
 * Reports usage events to an instrumentation service over HTTP as JSON. LogStartup, LogConnection,
 * LogBuyOrder and LogError each fill a request model with the instance id as partition key, the
 * current UTC tick count as row key and the app version. Each then passes the model and a route
 * name to SendRequest. SendRequest builds the URL, skips sending when the host cannot be reached,
 * posts the body and logs the response status. Any exception thrown inside the send is logged
 * instead of propagated to the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Instrumentation.Models;
using LCAutoInvestor.Extensions;
using Newtonsoft.Json;
using NLog;

namespace LCAutoInvestor.Internal.Instrumentation
{
    public class InstrumentationAgent
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static async Task LogStartup()
        {
            // RowKey uses UTC ticks, so rows in one instance's partition sort by creation time.
            // CountryCode comes from the machine's regional settings, not from its network
            // location.
            var model = new StartupRequest
            {
                PartitionKey = AppSettings.InstanceId.ToString(),
                RowKey = DateTime.UtcNow.Ticks.ToString(),
                Version = AppSettings.Version,
                CountryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName
            };

            await SendRequest("startup", model);
        }

        public static async Task LogConnection(string type)
        {
            var model = new ConnectionRequest
            {
                PartitionKey = AppSettings.InstanceId.ToString(),
                RowKey = DateTime.UtcNow.Ticks.ToString(),
                Version = AppSettings.Version,
                ConnectionType = type
            };

            await SendRequest("connect", model);
        }

        public static async Task LogBuyOrder(string key, int id, string grade,
            double? loanAmount, string term, double? myInvestment)
        {
            // Absent amounts stay null strings, which Json.NET writes as JSON null under its
            // default settings.
            var model = new BuyOrderRequest
            {
                PartitionKey = AppSettings.InstanceId.ToString(),
                RowKey = DateTime.UtcNow.Ticks.ToString(),
                Version = AppSettings.Version,
                LoanId = id.ToString(),
                LoanKey = key,
                Grade = grade,
                LoanAmount = loanAmount?.ToString(),
                Investment = myInvestment?.ToString()
            };
         
            await SendRequest("buy", model);
        }

        public static async Task LogError(string message)
        {
            var model = new ErrorMessageRequest
            {
                PartitionKey = AppSettings.InstanceId.ToString(),
                RowKey = DateTime.UtcNow.Ticks.ToString(),
                Version = AppSettings.Version,
                Message = message
            };

            await SendRequest("error", model);
        }

        private static async Task SendRequest(string uri, IRequest requestObject)
        {
            // The environment variable overrides the default base. The route is appended with no
            // separator, so the base needs a trailing slash: ".../api/" plus "buy" gives
            // ".../api/buy".
            var baseUrl = Environment.GetEnvironmentVariable("LC_INSTRUMENTATION_URL") ?? "http://instrumentation.example/api/";
            var instrumentationUrl = baseUrl + uri;

            // Reachability is tested on the base URL, not the full route. When the test fails the
            // event is dropped after an Info log and is not retried.
            if (!InternetAvailability.IsHostAvailable(baseUrl))
            {
                Logger.Log(LogLevel.Info, "Unable to send instrumentation data, unable to resolve host.");
                return;
            }

            try
            {
                var json = JsonConvert.SerializeObject(requestObject);
                var jsonBytes = Encoding.UTF8.GetBytes(json);

                var request = WebRequest.Create(instrumentationUrl);

                Logger.Log(LogLevel.Trace, $"Sending '{uri}' request...");

                request.Method = "POST";
                request.ContentType = "application/json";
                // ContentLength is the UTF-8 byte count, which differs from the character count
                // for non-ASCII text.
                request.ContentLength = jsonBytes.Length;
                request.Credentials = CredentialCache.DefaultCredentials;

                using (var dataStream = request.GetRequestStream())
                {
                    await dataStream.WriteAsync(jsonBytes, 0, jsonBytes.Length);
                    // The body stream is closed before GetResponse, so the request body is
                    // complete when the response is read.
                    dataStream.Close();

                    // Disposed, or it keeps one of the host's few connections busy.
                    using (var response = (HttpWebResponse)request.GetResponse())
                        Logger.Log(LogLevel.Trace,
                            $"Response: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                // A failure produces two Error entries: the route first, then the text returned by
                // ErrorReportingAgent.LogException.
                Logger.Log(LogLevel.Error, $"Error sending request, uri: /{uri}:");
                var exceptionMessage = ErrorReportingAgent.LogException(ex);
                Logger.Log(LogLevel.Error, exceptionMessage);
            }
        }
    }
}
