using System;

namespace LCAutoInvestor.Internal.PlatformHost
{
    public class LendingCrowdHost : IPlatformHost
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public string XLcRvtHeader { get; }

        public string HostUrl => Environment.GetEnvironmentVariable("LC_HOST_URL") ?? @"https://lendingcrowd.co.nz/";

        /// <summary>
        /// Constructor to Host LC
        /// </summary>
        /// <param name="xlcRvtHeader">
        /// Optional parameter, currently not used.
        /// </param>
        public LendingCrowdHost(string xlcRvtHeader = null)
        {
            // The header value is fixed here and never changes afterwards; the constructor
            // argument does not affect it.
            XLcRvtHeader = "00000000-0000-0000-0000-000000000000";
        }
    }
}
