using System;

namespace LCAutoInvestor.Internal
{
    public class CurrentTimeProvider : IDateTimeProvider
    {
        public DateTime Now()
        {
            // Converts local clock time to New Zealand time. The id also covers New Zealand
            // daylight saving.
            return TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("New Zealand Standard Time"));
        }

        public DateTime Today()
        {
            // Midnight of the current New Zealand date.
            return Now().Date;
        }
    }

    /// <summary>
    /// Helper class to check and convert various measures of time.
    /// </summary>
    public static class ScheduleHelper
    {
        private static IDateTimeProvider timeProvider;
        /// <summary>
        /// Lazily defaults to the New Zealand clock. Assigning another provider, such as a fixed
        /// clock, replaces it.
        /// </summary>
        public static IDateTimeProvider TimeProvider
        {
            get => timeProvider ?? (timeProvider = new CurrentTimeProvider());
            set => timeProvider = value;
        }

        /// <summary>
        /// Checks to see if the user is within operational/active hours.
        /// </summary>
        public static (bool sleepPeriodActive, TimeSpan timeUntilWakeup) CheckOperationalHours(AppSettings settings)
        {
            if (settings.DisableSleepPeriod) return (sleepPeriodActive: false, new TimeSpan());

            var currentTime = TimeProvider.Now().TimeOfDay;
            var wakeupTime = new TimeSpan(6, 0, 0);
            var sleepTime = new TimeSpan(1, 0, 0);

            // Sleep window is strictly between 01:00 and 06:00; exactly 01:00 or 06:00 counts as
            // awake. At 04:30 the wait is 1h30m.
            if (currentTime < wakeupTime && currentTime > sleepTime)
            {
                // Period that's outside momentarily outside operational hours
                var timeUntilWakeup = wakeupTime - currentTime;
                return (sleepPeriodActive: true, timeUntilWakeup: timeUntilWakeup);
            }

            return (sleepPeriodActive: false, new TimeSpan());
        }

        public static TimeSpan CalculateLoanRecheckInterval(AppSettings settings)
        {
            // A fixed period applies only when set and at least 60 seconds. Null or smaller values
            // fall through to the random interval.
            if (settings.FixedLoanRecheckPeriod is var recheckSeconds && recheckSeconds >= 60)
                return TimeSpan.FromSeconds(recheckSeconds.Value);

            // Uses the New Zealand hour of the time provider, as the sleep period does.
            var currentHour = TimeProvider.Now().TimeOfDay.Hours;
            int minimumMilliSeconds, maximumMilliSeconds;

            // Hours 0–7 and 19–23 take the slower range. Any time in the 18:00 hour still counts
            // as daytime.
            if (currentHour < 8 || currentHour > 18)
            {
                // After 6pm and before 8am
                minimumMilliSeconds = OperationalHours.MinRefreshPeriodEvening;
                maximumMilliSeconds = OperationalHours.MaxRefreshPeriodEvening;
            }
            else
            {
                minimumMilliSeconds = OperationalHours.MinRefreshPeriodDay;
                maximumMilliSeconds = OperationalHours.MaxRefreshPeriodDay;
            }

            // Upper bound is exclusive: 90000–179999 ms at night, 60000–89999 ms by day.
            return TimeSpan.FromMilliseconds(new Random().Next(minimumMilliSeconds, maximumMilliSeconds));
        }
    }
}
