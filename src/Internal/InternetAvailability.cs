using System.Net;

namespace LCAutoInvestor.Internal
{
    /// <summary>
    /// Helper class to handle checks for internet connectivity.
    /// </summary>
    public class InternetAvailability
    {
        /// <summary>
        /// Opens a simple stream to see if the supplied host is available.
        /// </summary>
        /// <param name="url">Class http host, and path</param>
        /// <returns>bool False if it cannot be connected to.</returns>
        public static bool IsHostAvailable(string url)
        {
            // Any failure, including a malformed URL, counts as unavailable.
            try
            {
                // Opening the response stream is enough. Nothing is read and it is disposed at
                // once.
                using (var client = new WebClient())
                using (client.OpenRead(url))
                    return true;
            }
            catch
            {
                // Ignore any exceptions, because we are just testing basic connection.
                return false;
            }
        }
    }
}
