/*
 * Holds the user's preferences and keeps them as indented JSON in a folder under the user's
 * application data directory. Properties marked JsonIgnore, such as account details, balances,
 * credentials and the log level objects, live only in memory, while the rest round-trip through
 * Load and Save. A static dirty flag shared by all instances controls Save: callers mark changes
 * with SetDirtyState, and Save writes only when the flag is set or the caller overrides it. Before
 * writing, Save drops filters flagged as deleted and copies three settings back from the file
 * already on disk, so values edited by hand there survive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using LoanFilterControl;
using Newtonsoft.Json;
using NLog;

namespace LCAutoInvestor
{
    public class AppSettings
    {
        private const string DefaultFilename = "settings.json";
        /// <summary>
        /// Static, so one flag covers every AppSettings instance; Load clears it when it reads a
        /// file, and Save clears it after writing.
        /// </summary>
        private static bool _isDirty;

        [JsonIgnore]
        public static string Version { get; set; }
        [JsonIgnore]
        public static int InstanceId { get; set; }

        #region My properties

        [JsonIgnore]
        public int UserId { get; set; }
        [JsonIgnore]
        public string UserKey { get; set; }

        [JsonIgnore]
        public string Username { get; set; }

        [JsonIgnore]
        public string Password { get; set; }

        [JsonIgnore]
        public double? CashAvailable { get; set; }

        [JsonIgnore]
        public double? PrincipalReceivable { get; set; }

        [JsonIgnore]
        public double? BuyPrincipalOutstanding { get; set; }

        [JsonIgnore]
        public double? NetAverageReturn { get; set; }

        [JsonIgnore]
        public double? InterestFlexPaid { get; set; }

        [JsonIgnore]
        public double? GrossInterestReceived { get; set; }

        /// <summary>
        /// A missing value counts as zero: gross 120 with flex paid unknown gives 120, while gross
        /// 120 and flex paid 10 give 110.
        /// </summary>
        [JsonIgnore]
        public double? NetInterestReceived => (GrossInterestReceived ?? 0) - (InterestFlexPaid ?? 0);

        [JsonIgnore]
        public string LcUsername { get; set; }

        [JsonIgnore]
        public string MemberType { get; set; }

        /// <summary>
        /// The constructor sets this to true, and a file without this key keeps that default
        /// because Load ignores missing members.
        /// </summary>
        public bool RecieveEmailNotifications { get; set; }

        public bool IncludeLoanDetailsInEmailNotifications { get; set; }

        public bool NotifyOnDisconnect { get; set; }

        public string NotificationToName { get; set; }

        public string NotificationEmailAddress { get; set; }


        public bool ReceiveAvailableCashNotifications { get; set; }

        public int AvailableCashNotificationThreshold { get; set; }

        public List<FilterOptions> Filters { get; set; }

        public bool SaveCredentials { get; set; }

        public bool ApplicationLogging { get; set; }

        public bool RunInTestMode { get; set; }

        public bool SendAnonymousUsageData { get; set; }

        public bool AllocateForFundingRemaining { get; set; }

        public bool BuyIfFilterExceedsAvailableFunds { get; set; }

        public bool LaunchOnLogin { get; set; } = false;

        [JsonIgnore]
        public LogLevel AppLogLevel { get; set; }

        /// <summary>
        /// This is the serialized string form of AppLogLevel. Only trace or debug, in any letter
        /// case, are kept; any other value, such as "Warn", becomes Info. Load skips null JSON
        /// values, so a file never passes null to this setter.
        /// </summary>
        public string LogLevel
        {
            get => AppLogLevel.Name;
            set
            {
                switch (value.ToLower())
                {
                    case "trace":
                        AppLogLevel = NLog.LogLevel.Trace;
                        break;
                    case "debug":
                        AppLogLevel = NLog.LogLevel.Debug;
                        break;
                    default:
                        AppLogLevel = NLog.LogLevel.Info;
                        break;
                }
            }
        }

        [JsonIgnore]
        public LogLevel AppActivityLogLevel { get; set; }

        /// <summary>
        /// Uses the same mapping as LogLevel, here for the activity log level.
        /// </summary>
        public string ActivityLogLevel
        {
            get => AppActivityLogLevel.Name;
            set
            {
                switch (value.ToLower())
                {
                    case "trace":
                        AppActivityLogLevel = NLog.LogLevel.Trace;
                        break;
                    case "debug":
                        AppActivityLogLevel = NLog.LogLevel.Debug;
                        break;
                    default:
                        AppActivityLogLevel = NLog.LogLevel.Info;
                        break;
                }
            }
        }

        public bool MinimiseToSystemTray { get; set; }

        #endregion

        #region new

        /// <summary>
        /// This value, LogLevel and DisableSleepPeriod are read back from disk by
        /// HandleUndocumentedFeatures on every Save, so the file's values replace any in-memory
        /// changes to them.
        /// </summary>
        public int? FixedLoanRecheckPeriod { get; set; }

        public bool DisableSleepPeriod { get; set; }
        #endregion

        #region Undocumented features
        public enum NotificationType
        {
            Email
        }

        #endregion

        /// <summary>
        /// Supplies the defaults used when no file exists or a key is absent: an empty filter list,
        /// email notifications on, and both log levels at Info.
        /// </summary>
        public AppSettings()
        {
            Filters = new List<FilterOptions>();
            RecieveEmailNotifications = true;

            AppLogLevel = NLog.LogLevel.Info;
            AppActivityLogLevel = NLog.LogLevel.Info;
        }

        public void Save(string filename = DefaultFilename, bool overrideIsDirty = false)
        {
            // Returns without touching the disk when nothing has marked a change, unless
            // overrideIsDirty forces the write.
            if (!overrideIsDirty && !_isDirty)
            {
                return;
            }

            // Removes deleted filters from the list itself, not only from the output, so they are
            // also gone from memory after Save.
            Filters.RemoveAll(f => f.IsDeleted);

            filename = GetFullFilename(filename);

            // Must run before the write, because it reads the existing file that WriteAllText
            // replaces.
            HandleUndocumentedFeatures(filename);

            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            File.WriteAllText(filename, JsonConvert.SerializeObject(this, Formatting.Indented));

            _isDirty = false;
        }

        /// <summary>
        /// If no file exists, returns a fresh default instance without clearing the dirty flag.
        /// Otherwise, keys missing from the file keep their constructor defaults and null values
        /// are skipped.
        /// </summary>
        public static AppSettings Load(string filename = DefaultFilename)
        {
            filename = GetFullFilename(filename);
            if (!File.Exists(filename))
            {
                return new AppSettings();
            }

            var jsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            var settingsJson = File.Exists(filename) ? JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(filename), jsonSerializerSettings) : new AppSettings();

            _isDirty = false;
            return settingsJson;
        }

        /// <summary>
        /// Opens the settings file in Notepad when it exists and does nothing otherwise.
        /// </summary>
        public void OpenFile(string filename = DefaultFilename)
        {
            filename = GetFullFilename(filename);
            if (File.Exists(filename))
            {
                Process.Start("notepad.exe", filename);
            }
        }

        public void SetDirtyState(bool isDirty)
        {
            _isDirty = isDirty;
        }

        public bool IsDirty()
        {
            return _isDirty;
        }

        /// <summary>
        /// When no file exists, a fresh instance supplies the values: no recheck period, Info log
        /// level, and the sleep period enabled.
        /// </summary>
        private void HandleUndocumentedFeatures(string filename)
        {
            // This ensures these settings are not overwritten
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            var settingsJson = File.Exists(filename) ? JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(filename), jsonSerializerSettings) : new AppSettings();

            FixedLoanRecheckPeriod = settingsJson.FixedLoanRecheckPeriod;
            LogLevel = settingsJson.LogLevel;
            DisableSleepPeriod = settingsJson.DisableSleepPeriod;
        }

        /// <summary>
        /// Resolves the name under the per-user application data folder, so the default becomes
        /// "Lending Crowd Auto Investor\settings.json" there. If an absolute path is passed,
        /// Path.Combine returns that path in place of the base.
        /// </summary>
        private static string GetFullFilename(string filename)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Lending Crowd Auto Investor",
                filename);
        }
    }
}
