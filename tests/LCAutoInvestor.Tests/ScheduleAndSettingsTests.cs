/*
 * Covers ScheduleHelper's sleep window and recheck interval, driven by a fixed clock. It also
 * covers how AppSettings saves, loads and reads its log level. Settings files are resolved under
 * the per-user application data folder, so the tests can check the files that Save writes.
 */
using System;
using System.IO;
using LCAutoInvestor.Internal;
using LoanFilterControl;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace LCAutoInvestor.Tests
{
    public class ScheduleAndSettingsTests
    {
        /// <summary>
        /// Lets a test pin the time that ScheduleHelper sees. Today is the date part of that fixed
        /// moment.
        /// </summary>
        private class FixedClock : IDateTimeProvider
        {
            private readonly DateTime now;
            public FixedClock(DateTime now) => this.now = now;
            public DateTime Now() => now;
            public DateTime Today() => now.Date;
        }

        /// <summary>
        /// TimeProvider is static, so it is reset after every test. Setting it to null must bring
        /// back a real clock, because the interval test calls TimeProvider.Now() without setting
        /// one.
        /// </summary>
        [TearDown]
        public void RealClock() => ScheduleHelper.TimeProvider = null;

        /// <summary>
        /// Both 01:00 and 06:00 count as awake, so the window is exclusive at each end. At 04:30
        /// the wake-up is 06:00 - 04:30 = 90 minutes away.
        /// </summary>
        [TestCase(1, 0, false, 0)]
        [TestCase(6, 0, false, 0)]
        [TestCase(4, 30, true, 90)]
        public void CheckOperationalHours_SleepsStrictlyBetween1And6(int hour, int minute, bool asleep, int minutesToWakeUp)
        {
            ScheduleHelper.TimeProvider = new FixedClock(new DateTime(2026, 12, 14, hour, minute, 0));

            var (sleepPeriodActive, timeUntilWakeup) = ScheduleHelper.CheckOperationalHours(new AppSettings());

            Assert.That(sleepPeriodActive, Is.EqualTo(asleep));
            Assert.That(timeUntilWakeup, Is.EqualTo(TimeSpan.FromMinutes(minutesToWakeUp)));
        }

        [Test]
        public void CheckOperationalHours_NeverSleepsWhenDisabled()
        {
            ScheduleHelper.TimeProvider = new FixedClock(new DateTime(2026, 12, 14, 4, 30, 0));

            // This is the same 04:30 moment as the sleeping case, so only DisableSleepPeriod can
            // account for staying awake.
            Assert.That(ScheduleHelper.CheckOperationalHours(new AppSettings { DisableSleepPeriod = true }).sleepPeriodActive, Is.False);
        }

        [Test]
        public void CalculateLoanRecheckInterval_TakesAFixedPeriodOfAtLeast60Seconds_ElseTheRangeOfTheHour()
        {
            Assert.That(ScheduleHelper.CalculateLoanRecheckInterval(new AppSettings { FixedLoanRecheckPeriod = 60 }), Is.EqualTo(TimeSpan.FromSeconds(60)));

            // The hour is read first to know which range the random interval must fall in. Before
            // 08:00 or after 18:00 the range is 90 to just under 180 seconds; otherwise it is 60
            // to just under 90.
            var hour = ScheduleHelper.TimeProvider.Now().Hour;
            var night = hour < 8 || hour > 18;
            // A fixed period of 59 is under the 60-second minimum, so it is ignored and the hourly
            // range is used instead.
            var interval = ScheduleHelper.CalculateLoanRecheckInterval(new AppSettings { FixedLoanRecheckPeriod = 59 }).TotalMilliseconds;
            Assert.That(interval, night ? Is.InRange(90000, 179999) : Is.InRange(60000, 89999));
        }

        private static string SettingsFile(string name) => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lending Crowd Auto Investor", name);

        [Test]
        public void Save_WritesOnlyWhenDirtyOrForced()
        {
            var settings = new AppSettings();
            settings.SetDirtyState(false);

            // The settings are not dirty, so Save writes nothing.
            settings.Save("clean.json");
            Assert.That(File.Exists(SettingsFile("clean.json")), Is.False);

            settings.SetDirtyState(true);
            settings.Save("clean.json");
            Assert.That(File.Exists(SettingsFile("clean.json")), Is.True);
            // A successful save clears the dirty flag.
            Assert.That(settings.IsDirty(), Is.False);

            settings.Save("forced.json", overrideIsDirty: true);
            Assert.That(File.Exists(SettingsFile("forced.json")), Is.True);
        }

        [Test]
        public void Save_CreatesTheFolderThatDoesNotExistYet()
        {
            // A fresh random folder name guarantees that the folder doesn't exist before Save
            // runs.
            var filename = Path.Combine(Guid.NewGuid().ToString("N"), "settings.json");

            new AppSettings().Save(filename, overrideIsDirty: true);

            Assert.That(File.Exists(SettingsFile(filename)), Is.True);
        }

        [Test]
        public void Save_DropsDeletedFilters_AndKeepsTheUndocumentedFeaturesOfTheFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile("features.json")));
            File.WriteAllText(SettingsFile("features.json"), "{ \"FixedLoanRecheckPeriod\": 120, \"LogLevel\": \"Debug\", \"DisableSleepPeriod\": true }");
            var settings = AppSettings.Load("features.json");
            settings.FixedLoanRecheckPeriod = 300;
            settings.LogLevel = "Trace";
            settings.DisableSleepPeriod = false;
            settings.Filters.Add(new FilterOptions { Title = "Kept" });
            settings.Filters.Add(new FilterOptions { Title = "Deleted", IsDeleted = true });

            settings.Save("features.json", overrideIsDirty: true);

            // The three values changed in memory are not written: the file keeps 120, Debug and
            // true as loaded. The deleted filter is dropped from both the file and the in-memory
            // list.
            var saved = JObject.Parse(File.ReadAllText(SettingsFile("features.json")));
            Assert.That((int)saved["FixedLoanRecheckPeriod"], Is.EqualTo(120));
            Assert.That((string)saved["LogLevel"], Is.EqualTo("Debug"));
            Assert.That((bool)saved["DisableSleepPeriod"], Is.True);
            Assert.That(saved["Filters"], Has.Count.EqualTo(1));
            Assert.That(settings.Filters, Has.Count.EqualTo(1));
        }

        [Test]
        public void Load_OfAMissingFile_GivesTheDefaults()
        {
            var settings = AppSettings.Load("missing.json");

            // A missing file yields defaults rather than an error: notifications on, Info logging
            // and no filters.
            Assert.That(settings.RecieveEmailNotifications, Is.True);
            Assert.That(settings.LogLevel, Is.EqualTo("Info"));
            Assert.That(settings.Filters, Is.Empty);
        }

        [TestCase("trace", "Trace")]
        [TestCase("DEBUG", "Debug")]
        [TestCase("Warn", "Info")]
        public void LogLevel_KnowsTraceAndDebug_AndReadsAnythingElseAsInfo(string name, string level)
        {
            // Trace and Debug are matched regardless of case, and any other name, Warn included,
            // reads as Info.
            Assert.That(new AppSettings { LogLevel = name }.AppLogLevel.Name, Is.EqualTo(level));
        }
    }
}
