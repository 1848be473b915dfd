/*
 * Builds a comma-separated usage line from the settings: username hash, version, filter count,
 * disabled filter count and fixed recheck period.
 */
using System;
using System.Linq;

namespace LCAutoInvestor.Internal
{
    public class UsageData
    {
        public static string GenerateUsageData(AppSettings appSettings)
        {
            var usernameHash = GetUsernameHashCode(appSettings.Username);
            var disabledFiltersCount = appSettings.Filters.Count(f => f.IsDisabled);
            // A null recheck period leaves the last field empty.
            return $"{usernameHash},{AppSettings.Version},{appSettings.Filters.Count},{disabledFiltersCount},{appSettings.FixedLoanRecheckPeriod}";
        }

        /// <summary>
        /// A null username throws here.
        /// </summary>
        public static int GetUsernameHashCode(string username) => username.GetHashCode();
    }
}
