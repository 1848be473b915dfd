/*
 * Flattens an exception and its chain of inner exceptions into one string for logging.
 */
using System;
using System.Text;

namespace LCAutoInvestor.Extensions
{
    public static class ExceptionExtensions
    {
        public static string FlattenException(this Exception exception)
        {
            var builder = new StringBuilder();

            // Walks from outermost to innermost, and each level adds its message line and then its
            // stack trace line.
            while (exception != null)
            {
                builder.AppendLine(exception.Message);
                builder.AppendLine(exception.StackTrace);

                exception = exception.InnerException;
            }

            return builder.ToString();
        }
    }
}
