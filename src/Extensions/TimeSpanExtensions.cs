/*
 * Formats a TimeSpan as readable text, such as "1 hours, 5 seconds", leaving out zero parts.
 */
using System;

namespace LCAutoInvestor.Extensions
{
    public static class TimeSpanExtensions
    {
        public static string ToReadableString(this TimeSpan span)
        {
            // The plural is picked from the signed value, so exactly 1 is singular.
            string minuteString = span.Minutes > 1 ? "minutes" : "minute";
            string secondString = span.Seconds > 1 ? "seconds" : "second";

            // Duration decides which parts appear, but the printed numbers come from the signed
            // span. Days and hours always use plural words.
            string formatted = string.Format("{0}{1}{2}{3}",
                span.Duration().Days > 0 ? string.Format("{0:0} days, ", span.Days) : string.Empty,
                span.Duration().Hours > 0 ? string.Format("{0:0} hours, ", span.Hours) : string.Empty,
                span.Duration().Minutes > 0 ? string.Format("{0:0} {1}, ", span.Minutes, minuteString) : string.Empty,
                span.Duration().Seconds > 0 ? string.Format("{0:0} {1}", span.Seconds, secondString) : string.Empty);

            // Drops the separator left when seconds are zero, so exactly 2 minutes gives "2
            // minutes".
            if (formatted.EndsWith(", ")) formatted = formatted.Substring(0, formatted.Length - 2);

            // A span under one second has no parts and reads "0 seconds".
            if (string.IsNullOrEmpty(formatted)) formatted = "0 seconds";

            return formatted;
        }
    }
}
