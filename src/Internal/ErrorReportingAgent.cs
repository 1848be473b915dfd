/*
 * Turns an exception into flattened text and returns it for the caller to log. By default it also
 * emails that text to support, with the app version and instance key added at the top.
 */
using System;
using LCAutoInvestor.Extensions;
using Provance.Emailer.Emailer;

namespace LCAutoInvestor.Internal
{
    public class ErrorReportingAgent
    {
        private const string ApplicationName = "AutoInvestor-LC";
        private const string ToAddress = "errors@mailhost.example";
        private const string ToName = "AutoInvestor-LC Support";

        public static string LogException(Exception exception, bool reportException = true)
        {
            var flattenException = exception.FlattenException();

            if (reportException)
                ReportException(exception: exception, body: flattenException);

            return flattenException;
        }

        private static void ReportException(Exception exception, string body)
        {
            // For a null exception, the subject's type name and message are left empty.
            var exceptionType = exception?.GetType().Name ?? string.Empty;

            var mailTransport = new Emailer();
            body = $"Version: {AppSettings.Version}{Environment.NewLine}{Environment.NewLine}Instance Key: {AppSettings.InstanceId}{Environment.NewLine}{Environment.NewLine}{body}";
            // The returned send task is not awaited, so this returns without waiting for the email
            // to go out.
            mailTransport.CreateAndSendEmail(ToAddress, ToName, $"{ApplicationName}: {exceptionType}, {exception?.Message}", body, null, null, null, false).ConfigureAwait(false);
        }
    }
}
