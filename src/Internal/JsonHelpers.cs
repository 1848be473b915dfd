/*
 * Runs a delegate that yields a nullable double and returns its value. Any exception is logged
 * without being emailed, and 0 is returned.
 */
using System;

namespace LCAutoInvestor.Internal
{
    public static class JsonHelpers
    {
        public static double ConvertJsonToDouble(Func<double?> action)
        {
            try
            {
                // A null result makes .Value throw, so null also yields 0.
                return action.Invoke().Value;
            }
            catch (Exception exception)
            {
                ErrorReportingAgent.LogException(exception, false);
                return 0;
            }
        }
    }
}
