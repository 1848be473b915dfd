/*
 * Runs a polling loop against the lending platform's REST API. The loop signs in, reads open loan
 * listings, checks each new loan against the user's enabled filters and places buy orders,
 * reporting progress to an optional main form and by email. Start drives everything: it honours
 * the sleep schedule, signs in through Login and ParseLoginResult when validSession is false, then
 * passes listings through ParseLoans, EvaluateLoan, CheckLoanAgainstFilter and BuyLoan before
 * sleeping until the next check. Every call after sign-in goes through DoSecureRequest, which
 * needs validSession true and connectionStatus Online and attaches the session cookies. A one-shot
 * keep-alive timer refreshes the LcAuth cookie between polls, and failures clear validSession so
 * the next pass signs in again.
 */
using LCAutoInvestor.Extensions;
using LCAutoInvestor.Internal.Instrumentation;
using LCAutoInvestor.Internal.Loan;
using LCAutoInvestor.Internal.PlatformHost;
using LoanFilterControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Provance.Emailer.Emailer;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LCAutoInvestor.Internal
{
    /// <summary>
    /// Polling agent that interfaces with the LendingCrowd platform REST API 
    /// </summary>
    public class LendingCrowdAgent : IDisposable, ILendingCrowdAgent
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keep-alive delay and default retry wait in milliseconds (60 s); also the divisor that
        /// turns retry waits into minutes for the activity log.
        /// </summary>
        private const int KeepAliveInterval = 60000;
        private readonly IPlatformHost platformHost;
        public RestClient RestClient;
        /// <summary>
        /// Session cookie taken from the /home page; DoSecureRequest attaches it to every request,
        /// so it must be set before any secure call.
        /// </summary>
        public RestResponseCookie LcCookie;
        /// <summary>
        /// Auth cookie set after sign-in and replaced by each successful keep-alive ping; requests
        /// go out without it while it is null.
        /// </summary>
        public RestResponseCookie LcAuthCookie;
        /// <summary>
        /// Ids of loans bought, already held or not investable; ParseLoans skips them. Kept in
        /// memory only, for the life of this agent.
        /// </summary>
        public readonly List<int> AlreadyInvestedLoans = new List<int>();
        /// <summary>
        /// Ids bought in test mode; ParseLoans skips these silently so a test purchase is not
        /// repeated on every poll.
        /// </summary>
        public readonly List<int> AlreadyInvestedTestLoans = new List<int>();
        /// <summary>
        /// Ids that failed the applicable filters; ParseLoans skips them, so a loan is judged only
        /// once per agent even if the filters change later.
        /// </summary>
        public readonly List<int> IneligibleLoans = new List<int>();
        /// <summary>
        /// Static, so it is shared by every agent instance; set from the sign-in response and
        /// placed in most investment routes.
        /// </summary>
        public static int InvestmentAccountId;

        private readonly AppSettings appSettings;
        private readonly MainForm form;
        /// <summary>
        /// The token given to Start; the sleep loops and the keep-alive ping poll it.
        /// </summary>
        private CancellationToken cts;
        /// <summary>
        /// Ids of loans actually bought; when the caller passes a list, the same list object
        /// receives them.
        /// </summary>
        private readonly List<int> newLoans;
        /// <summary>
        /// True between a successful sign-in and the next failure; DisableKeepAliveTimer and
        /// DoSecureRequest clear it, which makes Start sign in again.
        /// </summary>
        private bool validSession;
        /// <summary>
        /// One-shot timer (period -1); each successful ping re-arms it, so pings stop as soon as
        /// one fails.
        /// </summary>
        private System.Threading.Timer keepaliveTimer;
        /// <summary>
        /// Set before failures are raised so HandleError can pick a message, icon and retry delay;
        /// DoSecureRequest refuses to run unless it is Online.
        /// </summary>
        private ConnectionStatus connectionStatus;

        /// <summary>
        /// mainForm may be null: every UI helper below uses a null-conditional call, so the agent
        /// can run without a form. A missing host falls back to a LendingCrowdHost built with null.
        /// </summary>
        public LendingCrowdAgent(AppSettings appSettings, MainForm mainForm, List<int> newLoans = null, IPlatformHost platformHost = null)
        {
            this.platformHost = platformHost ?? new LendingCrowdHost(null);
            this.appSettings = appSettings;
            this.form = mainForm;
            this.newLoans = newLoans ?? new List<int>();
            this.connectionStatus = ConnectionStatus.Unknown;
        }

        /// <summary>
        /// Starts the polling agent
        /// </summary>
        public async Task Start(CancellationToken token)
        {
            // The interval is announced only when it is 60 seconds or more.
            if (this.appSettings.FixedLoanRecheckPeriod >= 60)
            {
                this.UpdateActivityLog(LogLevel.Info, $"Loan recheck interval set to {this.appSettings.FixedLoanRecheckPeriod} seconds");
            }

            this.cts = token;

            // Throws at once if the token is already cancelled, before any sign-in is attempted.
            this.cts.ThrowIfCancellationRequested();

            while (!this.cts.IsCancellationRequested)
            {
                try
                {
                    // Handle app operational hours first
                    var (shouldSleep, sleepTimeSpan) = ScheduleHelper.CheckOperationalHours(this.appSettings);
                    // DisableSleepPeriod overrides the schedule, so the agent keeps polling
                    // through hours it would otherwise sleep.
                    if (shouldSleep && !this.appSettings.DisableSleepPeriod)
                    {
                        var restartWhen = $"Sleeping: Scheduled to restart at {DateTime.Now.Add(sleepTimeSpan)}";
                        LogDetails(LogLevel.Debug, $"Sleeping {sleepTimeSpan.ToReadableString()}");
                        UpdateActivityLog(LogLevel.Info, restartWhen);
                        SetStatusText(restartWhen);
                        SetStatusIcon(Status.Unknown);

                        // Stops keep-alive pings during the sleep; this also clears validSession,
                        // so the first pass after waking signs in again.
                        DisableKeepAliveTimer();

                        // Ends early when the agent is cancelled, which then leaves the loop.
                        if (this.cts.WaitHandle.WaitOne(sleepTimeSpan)) continue;

                        // After a full sleep the update check runs on the form's UI thread; its
                        // task is not awaited.
                        this.form?.Invoke(new MethodInvoker(() =>
                        {
                            this.form.CheckForUpdates(false, true).ConfigureAwait(false);
                        }));

                        continue;
                    }

                    // Login returns null when the host can't be reached (status NoInternet) and a
                    // tuple with a null response for rejected credentials; both go through
                    // HandleError, which waits before the loop retries.
                    if (!validSession)
                    {
                        var loginResult = Login();

                        if (loginResult == null)
                        {
                            HandleError();
                            continue;
                        }

                        if (loginResult.Item1 == null)
                        {
                            SetStatusText(loginResult.Item2);
                            // Overrides the Offline set by Login so HandleError shows the
                            // login-failed message with a 60-second retry.
                            connectionStatus = ConnectionStatus.LoginFailed;
                            HandleError();
                            continue;
                        }

                        // Account details are read without the cash threshold check, so signing in
                        // never sends a low-balance email.
                        ParseLoginResult(loginResult.Item1);

                        GetInvestmentAccountDetails(false);
                        ReadLoanNoteCounts();
                    }

                    SetStatusIcon(Status.Online);
                    SetSystemTrayIcon(true);
                    SetStatusText("Connected: Checking for available loans");
                    UpdateActivityLog(LogLevel.Info, "Checking for available loans");

                    // Only the first page of 25 listings is read on each pass.
                    var loanResponse = DoSecureRequest(Method.GET, $"/investment/readloanlistings?investmentAccountId={InvestmentAccountId}&page=1&pageSize=25");
                    if (loanResponse.StatusCode != HttpStatusCode.OK)
                    {
                        // DoSecureRequest has already cleared validSession for this non-OK
                        // response, so the next pass signs in again whichever branch follows.
                        LogDetails(LogLevel.Error, "Reading available loans failed", loanResponse);

                        // Status 0 with this message means no HTTP response came back. An
                        // unreachable host waits 300000 ms, shown as 5 minutes (300000 / 60000);
                        // otherwise the wait is 120000 ms, shown as 2 minutes.
                        if (loanResponse.StatusCode == 0 && loanResponse.ErrorMessage == "Unable to connect to the remote server")
                        {
                            string text;
                            int recheckInterval;

                            if (!InternetAvailability.IsHostAvailable(this.platformHost.HostUrl))
                            {
                                text = "Unable to establish connection to host";
                                recheckInterval = 300000;
                            }
                            else
                            {
                                text = $"Unexpected error during login";
                                recheckInterval = 120000;
                            }

                            SetStatusText($"Disconnected: {text}");
                            UpdateActivityLog(LogLevel.Info, $"Disconnected: {text}, trying again in {recheckInterval / KeepAliveInterval} minutes");
                            SetStatusIcon(Status.Error);

                            // Blocks this thread for the whole wait; cancellation is seen only
                            // when the loop condition is checked afterwards.
                            Thread.Sleep(recheckInterval);
                            continue;
                        }

                        connectionStatus = ConnectionStatus.BadResponse;
                        HandleError();
                        continue;
                    }

                    // An expiry notice can arrive with status OK; clearing validSession forces a
                    // fresh sign-in on the next pass without HandleError's wait.
                    if (loanResponse.Content.Contains("session may have expired"))
                    {
                        SetStatusIcon(Status.Unknown);
                        UpdateActivityLog(LogLevel.Debug, "Session has expired");
                        validSession = false;
                        continue;
                    }

                    // The body is expected to be JSON with obj.totalRecordCount and obj.list;
                    // another shape throws into the general catch below.
                    var jsonResponse = JsonConvert.DeserializeObject<JObject>(loanResponse.Content);

                    if ((int)jsonResponse["obj"]["totalRecordCount"] == 0)
                    {
                        UpdateActivityLog(LogLevel.Debug, "No loans available");
                    }
                    else
                    {
                        ParseLoans(jsonResponse);
                    }

                    // With this version string the loop ends after a single pass.
                    if (AppSettings.Version == "DEBUG")
                    {
                        break;
                    }

                    Sleep();
                }
                catch (OperationCanceledException error)
                {
                    // Disposing here signs out and stops the keep-alive timer; the loop condition
                    // then ends polling when the token is cancelled.
                    LogDetails(LogLevel.Info, "Received cancellation token, exiting");
                    var message = ErrorReportingAgent.LogException(error, false);
                    LogDetails(LogLevel.Error, message);
                    this.Dispose();
                }
                catch (Exception error)
                {
                    // Any other failure, including those from ThrowServiceException, is reported
                    // according to connectionStatus as the failing step left it, and the loop
                    // retries after HandleError's wait.
                    HandleError(error);
                }
            }

            // The disconnect email is sent only when the loop ended without cancellation and both
            // notification settings are on; its task is not awaited.
            if (!cts.IsCancellationRequested && this.appSettings.RecieveEmailNotifications && this.appSettings.NotifyOnDisconnect)
            {
                new Emailer().CreateAndSendEmail(this.appSettings.NotificationEmailAddress, this.appSettings.NotificationToName, $"Northwind-LC: Lending Crowd Auto Investor application has unexpectedly disconnected", $"The application has experienced an unexpected error and is now disconnected. It needs to be re connected manually.").ConfigureAwait(false);
            }

            UpdateActivityLog(LogLevel.Debug, "Polling agent ended.");
        }

        /// <summary>
        /// Reports a failure and blocks for a retry delay chosen from connectionStatus. Disabling
        /// the keep-alive first also clears validSession, so the next loop pass signs in again.
        /// Maintenance and no-internet wait 300000 ms (5 minutes); every other case waits
        /// KeepAliveInterval, 60000 ms. Only the default case logs the exception, so it is recorded
        /// just for statuses not listed, such as Offline or Online.
        /// </summary>
        private void HandleError(Exception exception = null)
        {
            DisableKeepAliveTimer();

            var recheckInterval = KeepAliveInterval;
            string errorMessage;
            switch (this.connectionStatus)
            {
                case ConnectionStatus.HostDownForMaintenance:
                    recheckInterval = 300000;
                    SetStatusIcon(Status.Unknown);
                    errorMessage = $"Disconnected: Site is undergoing maintenance, retrying at {TimeOfDay(recheckInterval)}";
                    break;
                case ConnectionStatus.NoInternet:
                    recheckInterval = 300000;
                    SetStatusIcon(Status.Error);
                    errorMessage = $"Disconnected: Unable to establish Internect connection, retrying at {TimeOfDay(recheckInterval)}";
                    break;
                case ConnectionStatus.Unknown:
                case ConnectionStatus.InvalidSession:
                case ConnectionStatus.BadResponse:
                    SetStatusIcon(Status.Error);
                    errorMessage = $"Disconnected: Invalid session following bad response from server, retrying at {TimeOfDay(recheckInterval)}";
                    break;
                case ConnectionStatus.LoginFailed:
                    SetStatusIcon(Status.Offline);
                    errorMessage = $"Disconnected: Login failed, retrying at {TimeOfDay(recheckInterval)}";
                    break;
                default:
                    SetStatusIcon(Status.Error);
                    errorMessage = $"Disconnected: Unexpected interruption to connection";
                    if (exception != null)
                    {
                        var errorMessageFull = ErrorReportingAgent.LogException(exception);
                        LogDetails(LogLevel.Error, errorMessageFull);
                        UpdateActivityLog(LogLevel.Info, $"Unexpected interruption to connection; {exception.Message}");
                    }

                    SetStatusText($"{errorMessage}: Retrying connection at {TimeOfDay(recheckInterval)}");
                    break;
            }
            SetSystemTrayIcon(false);

            UpdateActivityLog(LogLevel.Info, $"Retrying connection at {TimeOfDay(recheckInterval)}");
            SetStatusText($"{errorMessage}");

            // Blocks the polling thread; Start resumes only after this returns.
            Thread.Sleep(recheckInterval);
        }

        private void SetStatusText(string message)
        {
            // Marshals the label update onto the form's UI thread; Invoke blocks until the form
            // has handled it.
            this.form?.Invoke(new MethodInvoker(() => { this.form.UpdateStatusLabel(message); }));
        }

        /// <summary>
        /// Formats the clock time the given delay from now as H:mm:ss with an unpadded hour; a
        /// 300000 ms delay at 9:58:07 gives 10:03:07.
        /// </summary>
        private static string TimeOfDay(int milliseconds)
        {
            var recheckTime = DateTime.Now.AddMilliseconds(milliseconds).TimeOfDay;
            return $"{recheckTime.Hours}:{recheckTime.Minutes:00}:{recheckTime.Seconds:00}";
        }

        /// <summary>
        /// Starts a fresh session: checks the host is reachable, takes the Lc cookie from /home,
        /// then posts the credentials through DoSecureRequest. Returns null when the host is
        /// unreachable, (null, message) when the platform answers status fail, and (response, null)
        /// on success; other failures throw through ThrowServiceException, which sets
        /// connectionStatus for HandleError.
        /// </summary>
        private Tuple<IRestResponse, string> Login()
        {
            if (!InternetAvailability.IsHostAvailable(this.platformHost.HostUrl))
            {
                connectionStatus = ConnectionStatus.NoInternet;
                return null;
            }

            SetStatusIcon(Status.Unknown);
            UpdateActivityLog(LogLevel.Info, "Signing in...");
            SetStatusText("Signing in...");

            // Clears the cookies of any earlier session and builds a new client so nothing from it
            // is reused.
            LcCookie = null;
            LcAuthCookie = null;
            RestClient = new RestClient(this.platformHost.HostUrl);

            var request = new RestRequest("/home");

            var response = RestClient.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                ThrowServiceException(ConnectionStatus.Offline, $"Unexpected response from host, StatusCode {response.StatusCode}");
            }
            
            // DoSecureRequest attaches this cookie unconditionally, so sign-in cannot go on
            // without it. A missing cookie with the maintenance text in the page raises
            // HostDownForMaintenance; otherwise Offline.
            LcCookie = response.Cookies.FirstOrDefault(c => c.Name == "Lc");
            if (LcCookie == null)
            {
                if (response.Content.Contains("doing a bit of maintenance"))
                {
                    ThrowServiceException(ConnectionStatus.HostDownForMaintenance, "Site is undergoing maintenance");
                }

                ThrowServiceException(ConnectionStatus.Offline, "LcAuth cookie cannot be null");
            }

            // Set before the sign-in post because DoSecureRequest refuses to run unless the
            // session is valid and the status is Online.
            connectionStatus = ConnectionStatus.Online;
            validSession = true;

            response = DoSecureRequest(Method.POST, "/user/signin/", new {
                username = appSettings.Username,
                Password = appSettings.Password
            });

            // A non-OK reply throws with status Offline, which HandleError treats in its default
            // case.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                LogDetails(LogLevel.Error, "Login failed, unable to connect to host");

                if (appSettings.ApplicationLogging)
                {
                    Logger.Log(LogLevel.Error, "Loging failed:");
                    Logger.Log(LogLevel.Error, response.Content);
                }

                ThrowServiceException(ConnectionStatus.Offline, "Login failed, unable to connect to host");
            }

            var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);

            // An obj.status of fail, in any letter case, means rejected credentials; this is
            // returned rather than thrown so Start can show the message.
            var statusResult = jsonResponse["obj"]["status"].ToString().ToLower();
            if (statusResult == "fail")
            {
                UpdateActivityLog(LogLevel.Info, $"Incorrect username or password");
                SetStatusIcon(Status.Error);
                connectionStatus = ConnectionStatus.Offline;

                return new Tuple<IRestResponse, string>(null, "Incorrect username or password");
            }

            LcAuthCookie = response.Cookies.FirstOrDefault(c => c.Name == "LcAuth");

            validSession = true;
            SetStatusIcon(Status.Online);
            SetStatusText("Connected");
            UpdateActivityLog(LogLevel.Info, $"Sign in succeeded");

            if (appSettings.SendAnonymousUsageData)
            {
                InstrumentationAgent.LogConnection("Automatic").ConfigureAwait(false);
            }

            // The first keep-alive ping fires 60 seconds after sign-in.
            EnableKeepAliveTimer();

            return new Tuple<IRestResponse, string>(response, null);
        }

        /// <summary>
        /// Takes the sign-in response as dynamic, copies the account and user identifiers into
        /// InvestmentAccountId and the app settings, then reads the member details from the route
        /// matching the member type. MemberType must be individual or institutionalinvestor in any
        /// letter case; anything else throws, which Start handles as a failure and retries. The
        /// second response is only logged before the form refreshes the user details.
        /// </summary>
        private void ParseLoginResult(dynamic response)
        {
            var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
            LogDetails(LogLevel.Trace, jsonResponse);

            // Account settings
            InvestmentAccountId = (int)jsonResponse["obj"]["investmentAccountId"].Value;
            this.appSettings.UserId = (int)jsonResponse["obj"]["userId"].Value;
            this.appSettings.UserKey = (string)jsonResponse["obj"]["userKey"].Value;
            this.appSettings.LcUsername = (string)jsonResponse["obj"]["userName"].Value;
            this.appSettings.MemberType = (string)jsonResponse["obj"]["userMemberType"].Value;

            string readAccountDetailsRoute;
            switch (this.appSettings.MemberType.ToLower())
            {
                case "individual":
                    readAccountDetailsRoute = "readindividual";
                    break;
                case "institutionalinvestor":
                    readAccountDetailsRoute = "readinstitution";
                    break;
                default:
                    throw new Exception($"Unrecognised MemberType: {this.appSettings.MemberType}");
            }

            // Reassigns the dynamic parameter to the details response.
            response = DoSecureRequest(Method.GET, $"/user/{readAccountDetailsRoute}/{this.appSettings.UserId}");

            if (response.StatusCode != HttpStatusCode.OK)
            {
                LogDetails(LogLevel.Error, $"Failed to request GET /user/{readAccountDetailsRoute}/{this.appSettings.UserId}", response);
                throw new Exception("Failed to get user account details");
            }

            jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
            LogDetails(LogLevel.Trace, jsonResponse);

            UpdateActivityLog(LogLevel.Debug, $"Logged in as '{this.appSettings.LcUsername}'");
            form?.Invoke(new MethodInvoker(() => { form.UpdateUserDetails(); }));
        }

        /// <summary>
        /// Reads up to 50 loan notes with status UnderOffer from the first page and hands them to
        /// the form. Any failure, including a non-JSON body, is logged and swallowed so polling
        /// goes on without the list.
        /// </summary>
        private void ReadLoanNoteCounts()
        {
            try
            {
                var response = DoSecureRequest(Method.GET, $"/investment/readloannotes?investmentAccountId={InvestmentAccountId}&loanNoteStatusEnum=UnderOffer&page=1&pageSize=50");
                var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
                LogDetails(LogLevel.Trace, jsonResponse);

                // Rate and amount go through JsonHelpers.ConvertJsonToDouble, which receives the
                // cast as a delegate rather than as a value.
                var loanNotes = jsonResponse["obj"]["list"].Select(listObject => new LoanNote
                {
                    Id = (int) listObject["id"],
                    Key = (string) listObject["key"],
                    CreatedDateTime = (DateTime) listObject["createdDateTime"],
                    LoanGradeName = (string) listObject["loanGradeName"],
                    LoanApplicantType = (string) listObject["loanApplicantTypeEnum"],
                    LoanTerm = (string) listObject["loanTermEnum"],
                    Rate = JsonHelpers.ConvertJsonToDouble(() => (double)listObject["rate"]),
                    LoanAmount = JsonHelpers.ConvertJsonToDouble(() => (double)listObject["amount"])
                }).ToList();

                this.form?.Invoke(new MethodInvoker(() => this.form.UpdateLoanNotes(loanNotes)));
            }
            catch (Exception exception)
            {
                var errorMessage = ErrorReportingAgent.LogException(exception);
                LogDetails(LogLevel.Error, errorMessage);
                UpdateActivityLog(LogLevel.Info, $"Unable to read available loans, continuing");
            }
        }

        /// <summary>
        /// Reads the investment account details and updates the App Settings.
        /// </summary>
        public void GetInvestmentAccountDetails(bool checkAvailableCashThreshold = true)
        {
            // Does nothing without a valid session. Failures below set BadResponse and go through
            // HandleError, which blocks for 60 seconds and clears the session; the exception never
            // reaches the caller.
            if (!validSession) return;

            try
            {
                var response =
                    DoSecureRequest(Method.GET, $"/investment/readinvestmentaccount/{InvestmentAccountId}");
                
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LogDetails(LogLevel.Error, $"Failed to request GET /investment/readinvestmentaccount/{InvestmentAccountId}", response);
                    throw new Exception("Failed to get investment account details");
                }

                var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
                LogDetails(LogLevel.Trace, jsonResponse);

                // Account settings
                this.appSettings.CashAvailable = JsonHelpers.ConvertJsonToDouble(() => (double)jsonResponse["obj"]["glCash"]);
                this.appSettings.PrincipalReceivable = JsonHelpers.ConvertJsonToDouble(() => (double)jsonResponse["obj"]["glPrincipalReceivable"]);
                this.appSettings.BuyPrincipalOutstanding = JsonHelpers.ConvertJsonToDouble(() => (double)jsonResponse["obj"]["glBuyPrincipalReceivablePending"]);
                this.appSettings.NetAverageReturn =  JsonHelpers.ConvertJsonToDouble(() => (double)jsonResponse["obj"]["nar"]);
                this.appSettings.InterestFlexPaid = JsonHelpers.ConvertJsonToDouble(() => (double)jsonResponse["obj"]["glFlex"]);
                this.appSettings.GrossInterestReceived = JsonHelpers.ConvertJsonToDouble(() => (double)jsonResponse["obj"]["glInterest"]);
                form?.Invoke(new MethodInvoker(() => { form.UpdateUserAccountDetails(); }));

                // Only callers that leave the flag true can trigger the low-balance email:
                // ParseLoans does after a buy, while sign-in and CheckLoanAgainstFilter pass
                // false. With a threshold of 100 and 80 cash, an email goes out on each such call
                // while the balance stays below.
                if (checkAvailableCashThreshold && this.appSettings.ReceiveAvailableCashNotifications)
                {
                    if (this.appSettings.CashAvailable < this.appSettings.AvailableCashNotificationThreshold)
                    {
                        new Emailer().CreateAndSendEmail(this.appSettings.NotificationEmailAddress, this.appSettings.NotificationToName, $"Lending Crowd: Available Cash threshold warning", $"Your Lending Crowd balance has dropped below your threshold of ${this.appSettings.AvailableCashNotificationThreshold}. Current balance {this.appSettings.CashAvailable:C}").ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                this.connectionStatus = ConnectionStatus.BadResponse;
                HandleError(exception);
            }
        }

        /// <summary>
        /// Fetches the full listing, then tries, in order, each enabled, undeleted filter whose
        /// grade matches or is "*". The first filter that passes sets the amount and triggers the
        /// buy, whose result is returned. A failing filter marks the loan ineligible, but the next
        /// filter is still tried. If no filter passes or none applies, the loan is marked
        /// ineligible and false is returned.
        /// </summary>
        public bool EvaluateLoan(LoanNote loan)
        {
            UpdateActivityLog(LogLevel.Info, $"Checking loan {loan.Key}...");

            // Must read all amounts for the loan, read all amounts for loan then filter, before buying
            var fullLoanDetails = GetFullLoanDetails(loan);
            // Null means the listing could not be read, for example after a sell-out; the loan is
            // not marked ineligible, so it is tried again on the next poll.
            if (fullLoanDetails == null) return false;

            foreach (var filter in appSettings.Filters.Where(f => (f.Grade == fullLoanDetails.LoanGradeName || f.Grade == "*") && !f.IsDisabled && !f.IsDeleted))
            {
                UpdateActivityLog(LogLevel.Info,$"Checking loan against filter '{FilterTitle(filter)}'");
                var checkresult = CheckLoanAgainstFilter(fullLoanDetails, filter);
                if (!checkresult.Item1)
                {
                    UpdateActivityLog(LogLevel.Info, checkresult.Item2);
                    LogDetails(LogLevel.Info, $"Skipping loan {loan.Key}, does not meet lending critiera");
                    AddIneligibleLoan(loan);
                    continue;
                }

                fullLoanDetails.MyInvestment = (double)checkresult.Item3;

                // Blocks on the async buy with .Result, so an exception inside it arrives wrapped
                // in an AggregateException.
                return BuyLoan(fullLoanDetails, filter).Result;
            }

            AddIneligibleLoan(loan);

            UpdateActivityLog(LogLevel.Info, "No action taken");

            return false;
        }

        /// <summary>
        /// Returns (passed, reason, amount). Hard requirements come first and fail with amount 0.
        /// The amount starts at InitialInvestment and adds the property security, death cover and
        /// age bonuses that apply. It is then capped to funding remaining and available cash when
        /// the settings allow, and rounded down to a multiple of 50. Example: 100 initial + 50
        /// property security + 25 death cover = 175; with 500 remaining and 1000 cash it stays 175
        /// and rounds to 150.
        /// </summary>
        public Tuple<bool, string, decimal> CheckLoanAgainstFilter(LoanNote loan, FilterOptions filter)
        {
            var investmentAmount = filter.InitialInvestment;

            if (filter.IsDisabled)
            {
                return new Tuple<bool, string, decimal>(false, $"Filter '{FilterTitle(filter)}' is disabled", 0);
            }

            if (filter.Term != loan.LoanTerm && filter.Term != "*")
            {
                return new Tuple<bool, string, decimal>(false, $"Loan LoanTerm doesn't meet filter option '{filter.Term}'.", 0);
            }

            if (filter.Type != loan.Type && filter.Type != "*")
            {
                return new Tuple<bool, string, decimal>(false, $"Loan Type doesn't meet filter option '{filter.Type}'.", 0);
            }

            if (filter.RequirePropertySecurity && !loan.HasPropertySecurity)
            {
                return new Tuple<bool, string, decimal>(false, "Loan doesn't meet filter requirement: Property Security.", 0);
            }

            if (filter.RequireDeathCover && !loan.LoanRepaymentInsurance)
            {
                return new Tuple<bool, string, decimal>(false, "Loan doesn't meet filter requirement: Death Cover.", 0);
            }

            // Credit history rejects only one case, filter Excellent with loan Good; every other
            // value on either side passes. The spouse check below follows the same rule.
            if (filter.CreditRatingHistory != "All" && (loan.CreditHistory == "Good" && filter.CreditRatingHistory == "Excellent"))
            {
                return new Tuple<bool, string, decimal>(false, $"Loan Credit History doesnt meet filter option '{filter.CreditRatingHistory}'.", 0);
            }

            if (filter.SpouseCreditRatingHistory != "All" && (loan.SpouseCreditHistory == "Good" && filter.SpouseCreditRatingHistory == "Excellent"))
            {
                return new Tuple<bool, string, decimal>(false, "Loan doesn't meet filter requirement: Spouse Credit Rating History.", 0);
            }


            if (filter.PropertySecurity > 0 && loan.HasPropertySecurity)
            {
                investmentAmount += filter.PropertySecurity;
                LogDetails(LogLevel.Debug, $"Including Property Security for ${filter.PropertySecurity}");
            }

            if (filter.DeathCoverInvestment > 0 && loan.LoanRepaymentInsurance)
            {
                investmentAmount += filter.DeathCoverInvestment;
                LogDetails(LogLevel.Debug, $"Including Death Cover for ${filter.DeathCoverInvestment}");
            }

            // The age bonus applies when the loan's Age is at most the filter's Age: a filter Age
            // of 5 adds AgeInvestment for a loan of Age 5 but not 6.
            if (filter.Age >= loan.Age)
            {
                investmentAmount += filter.AgeInvestment;
                LogDetails(LogLevel.Debug, $"Including additional investment for ${filter.AgeInvestment}, for meeting Age requirements.");
            }

            // Refreshes CashAvailable just before the cash comparison; if that read fails,
            // HandleError blocks for 60 seconds and the older value is used.
            GetInvestmentAccountDetails(false);

            // Capping to funding remaining comes before capping to cash, so the smaller of the two
            // wins when both are allowed.
            if (investmentAmount > loan.FundingRemaining)
            {
                if (!appSettings.AllocateForFundingRemaining)
                {
                    return new Tuple<bool, string, decimal>(false, $"BUY order value (${investmentAmount}) exceeds the remaining Funding Available for this loan. Application is not configured to pro rata for available funding.", 0);
                }

                investmentAmount = (double)loan.FundingRemaining;
            }

            // With 175 wanted, 120 cash and BuyIfFilterExceedsAvailableFunds on, the amount
            // becomes 120 and then rounds down to 100.
            if (investmentAmount > appSettings.CashAvailable)
            {
                if (!appSettings.BuyIfFilterExceedsAvailableFunds)
                {
                    return new Tuple<bool, string, decimal>(false, $"Filter investment amount ${investmentAmount} exceeds available cash, ${appSettings.CashAvailable}.", 0);
                }

                investmentAmount = (double)appSettings.CashAvailable;
            }

            // Checked before rounding: 40 is rejected here, and anything from 50 up rounds to at
            // least 50.
            if (investmentAmount < 50)
            {
                return new Tuple<bool, string, decimal>(false, $"Failed to calculate minimum loan note investment of $50 with filter '{FilterTitle(filter)}'.", 0);
            }
            
            investmentAmount -= (investmentAmount % 50);
            return new Tuple<bool, string, decimal>(true, $"Loan filter '{FilterTitle(filter)}' satisfied for loan {loan.Key} for ${investmentAmount}", (decimal)investmentAmount);
        }

        /// <summary>
        /// Tags test-mode filters so activity-log messages show that no real order is placed.
        /// </summary>
        private static string FilterTitle(FilterOptions filter)
        {
            return filter.IsTestMode ? $"{filter.Title} [TEST MODE]" : filter.Title;
        }
        
        /// <summary>
        /// Places the buy for loan.MyInvestment unless the app or the filter is in test mode, in
        /// which case only the test list records the id. A successful real buy records the id in
        /// newLoans and AlreadyInvestedLoans. Both paths then send the optional email, log the
        /// order, optionally report usage and return true; only a non-OK buy response returns
        /// false.
        /// </summary>
        public async Task<bool> BuyLoan(LoanNote loan, FilterOptions filter)
        {
            var comment = $"Initiating BUY order for loan {loan.Id} for ${loan.MyInvestment}";
            var isInTestMode = (this.appSettings.RunInTestMode || filter.IsTestMode);
            if (isInTestMode) comment = $"[TEST MODE] {comment}";

            UpdateActivityLog(LogLevel.Info, comment);

            if (!isInTestMode)
            {
                var response = DoSecureRequest(Method.POST, $"/investment/buy/", new {
                    investmentAccountId = InvestmentAccountId,
                    loanNoteId = loan.Id,
                    amount = loan.MyInvestment
                });
                
                // A failed buy returns without recording the loan, so it can be tried again on a
                // later poll. Its body need not be JSON, so it is parsed only after this check.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    if (this.appSettings.ApplicationLogging)
                    {
                        UpdateActivityLog(LogLevel.Error, $"Error buying loan {loan.Key}");
                        Logger.Log(LogLevel.Error, response);
                    }

                    return false;
                }

                // Parsed only for logging; a non-JSON body with status OK throws here before the
                // id is recorded.
                var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
                LogDetails(LogLevel.Trace, jsonResponse);

                this.newLoans.Add(loan.Id);

                // The Contains check keeps this list free of duplicates.
                if (!this.AlreadyInvestedLoans.Contains(loan.Id))
                {
                    this.AlreadyInvestedLoans.Add(loan.Id);
                }
            }
            else
            {
                this.AlreadyInvestedTestLoans.Add(loan.Id);
            }

            // A term such as "36Months" becomes "36 months": it is lower-cased, "months" is
            // removed and the word is added back.
            var buyStr = $"ID: {loan.Id} | Grade: {loan.LoanGradeName} | LoanTerm: {loan.LoanTerm.ToLower().Replace("months", "")} months | Rate: {loan.Rate}% | Amount: ${loan.MyInvestment}";

            // Notify by email
            if (this.appSettings.RecieveEmailNotifications)
            {
                var emailSubject = (isInTestMode == false) ? "Lending Crowd: Auto Investment Complete" : "Lending Crowd: Auto Investment Complete [TEST MODE]";
                var emailBody = buyStr;

                if (this.appSettings.IncludeLoanDetailsInEmailNotifications)
                {
                    emailBody = LoanNoteHelper.FormatLoanDetails(loan, this.appSettings.UserKey);
                }

                // Unlike the other emails this one is awaited, so BuyLoan, and EvaluateLoan
                // blocking on it, finish only after sending.
                await new Emailer().CreateAndSendEmail(this.appSettings.NotificationEmailAddress, this.appSettings.NotificationToName, emailSubject, emailBody).ConfigureAwait(true);
            }

            UpdateActivityLog(LogLevel.Info, "BUY order processed:", true);
            UpdateActivityLog(LogLevel.Info, buyStr, true);

            if (appSettings.SendAnonymousUsageData)
            {
                await InstrumentationAgent.LogBuyOrder(loan.Key, loan.Id, loan.LoanGradeName, loan.LoanAmount, loan.LoanTerm, loan.MyInvestment);
            }

            return true;
        }

        /// <summary>
        /// Walks obj.list in order, skipping loans already handled and evaluating the rest, and
        /// returns true when at least one buy succeeded. Test buys are skipped silently. Known
        /// investments and loans showing an existing MyInvestment are recorded and skipped, and
        /// ineligible ids are skipped too. Loans that cannot be invested in are recorded as
        /// invested so they are never checked again.
        /// </summary>
        public bool ParseLoans(dynamic jsonResponse)
        {
            LogDetails(LogLevel.Debug, jsonResponse);
            
            var newLoansAvailable = false;
            foreach (var loanObject in jsonResponse["obj"]["list"])
            {
                var loan = ((JObject)loanObject).GetLoanNoteSimple();

                if (AlreadyInvestedTestLoans.Contains(loan.Id)) continue;

                if (AlreadyInvestedLoans.Contains(loan.Id))
                {
                    UpdateActivityLog(LogLevel.Info, $"Skipping loan {loan.Key}, already invested");
                    continue;
                }
                // A positive MyInvestment in the listing means money is already placed on this
                // loan, so it is recorded and skipped.
                if (loan.MyInvestment > 0)
                {
                    if (!AlreadyInvestedLoans.Contains(loan.Id))
                    {
                        AlreadyInvestedLoans.Add(loan.Id);
                        UpdateActivityLog(LogLevel.Info, $"Skipping loan {loan.Key}, already invested");
                        continue;
                    }
                }

                if (IneligibleLoans.Contains(loan.Id))
                {
                    LogDetails(LogLevel.Debug, $"Skipping loan {loan.Key}, doesn't match any filters");
                    continue;
                }

                if (!loan.CanInvest)
                {
                    UpdateActivityLog(LogLevel.Debug, $"Skipping loan {loan.Key}, unexpected guard condition");
                    if (!AlreadyInvestedLoans.Contains(loan.Id))
                    {
                        AlreadyInvestedLoans.Add(loan.Id);
                    }
                    continue;
                }

                if (EvaluateLoan(loan))
                {
                    if (!newLoansAvailable)
                    {
                        newLoansAvailable = true;
                    }
                }
            }

            // After any buy, waits 5 seconds before refreshing balances and loan notes; this
            // refresh also runs the low-cash email check.
            if (newLoansAvailable)
            {
                Thread.Sleep(5000);
                GetInvestmentAccountDetails();
                ReadLoanNoteCounts();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads one listing by id and maps it with GetLoanNoteFull. Returns null on a non-OK
        /// status or any exception; the exception path reports it as a possible sell-out.
        /// </summary>
        private LoanNote GetFullLoanDetails(LoanNote loan)
        {
            try
            {
                var response = DoSecureRequest(Method.GET, $"investment/readloanlisting?investmentAccountId={InvestmentAccountId}&loanId={loan.Id}");
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LogDetails(LogLevel.Error, $"Failed to read full loan details");
                    LogDetails(LogLevel.Error, response.Content);
                    return null;
                }

                var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
                Logger.Log(LogLevel.Debug, jsonResponse);

                return jsonResponse.GetLoanNoteFull();
            }
            catch (Exception exception)
            {
                var errorMessage = ErrorReportingAgent.LogException(exception);
                LogDetails(LogLevel.Error, errorMessage);
                UpdateActivityLog(LogLevel.Info, $"Unable to parse loan, it may have sold out");
            }

            return null;
        }

        /// <summary>
        /// Waits out the recheck interval one second at a time so cancellation is noticed within
        /// about a second. Fractional seconds round up: 90.5 seconds gives 91 one-second waits
        /// (90.5, 89.5, ... 0.5).
        /// </summary>
        private void Sleep()
        {
            SetStatusText("Connected");
            
            var timeSpan = ScheduleHelper.CalculateLoanRecheckInterval(this.appSettings);
            var secondsToWait = timeSpan.TotalSeconds;
            
            UpdateActivityLog(LogLevel.Debug, $"Sleeping {timeSpan.ToReadableString()}");

            while (secondsToWait > 0)
            {
                if (cts.IsCancellationRequested) break;

                Thread.Sleep(1000);
                secondsToWait--;
            }
        }

        /// <summary>
        /// Sends a ping to platform API to keep the session alive and prevent sign outs for a time being.
        /// </summary>
        private void SendKeepAlivePing()
        {
            try
            {
                // Runs on a thread-pool thread from the timer, alongside Start's loop, and shares
                // validSession, connectionStatus and the cookies with it.
                if (cts.IsCancellationRequested) return;

                var response = DoSecureRequest(Method.GET, $"/home/keepalive?placeholder={TicksSinceEpoch()}");
                // A failed ping clears validSession and sets BadResponse; the timer is not
                // re-armed, so pings stop until the next sign-in.
                if (response == null || response.StatusCode != HttpStatusCode.OK)
                {
                    LogDetails(LogLevel.Error, $"Keepalive ping failed: Invalid session");
                    DisableKeepAliveTimer();

                    connectionStatus = ConnectionStatus.BadResponse;
                    return;
                }

                // An OK reply without cookies sets Unknown and stops pings; Start signs in again
                // on its next pass.
                if (!response.Cookies.Any())
                {
                    LogDetails(LogLevel.Error, $"Keepalive response LcAuth cookie not found, restarting session");
                    LogDetails(LogLevel.Error, $"{response.Content}");

                    DisableKeepAliveTimer();

                    connectionStatus = ConnectionStatus.Unknown;
                    return;
                }

                LogDetails(LogLevel.Trace, "Received new LcAuth cookie");
                // If cookies arrive but none is named LcAuth, this becomes null and later requests
                // go without it.
                LcAuthCookie = response.Cookies.FirstOrDefault(c => c.Name == "LcAuth");
                
                // Re-arms the one-shot timer, so the next ping comes 60 seconds after this one
                // succeeds.
                this.keepaliveTimer.Change(KeepAliveInterval, -1);
            }
            catch (Exception exception)
            {
                // The timer is not re-armed on this path, so pings stop until the next sign-in.
                LogDetails(LogLevel.Error, "Error sending keep alive ping.");

                var errorMessage = ErrorReportingAgent.LogException(exception);
                LogDetails(LogLevel.Error, errorMessage);
            }
        }

        /// <summary>
        /// Returns milliseconds since the Unix epoch; it gives each keepalive URL a different query
        /// value.
        /// </summary>
        private static long TicksSinceEpoch()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary>
        /// Signs the current session out.
        /// </summary>
        private void SignOut()
        {
            // Goes through DoSecureRequest, so it needs a valid session; errors are logged, not
            // thrown, so Dispose and DoSecureRequest's abort path can call it.
            try
            {
                UpdateActivityLog(LogLevel.Info, "Signing out...");
                SetStatusIcon(Status.Unknown);

                var response = DoSecureRequest(Method.POST, "/user/signout/");
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LogDetails(LogLevel.Error, "Signout failed", response);
                    SetStatusIcon(Status.Error);
                }
                else
                {
                    SetStatusIcon(Status.Offline);
                }

                SetSystemTrayIcon(false);
                UpdateActivityLog(LogLevel.Info, "Sign out complete");
            }
            catch (Exception exception)
            {
                LogDetails(LogLevel.Error, "Error during signout.");

                var errorMessage = ErrorReportingAgent.LogException(exception, false);
                LogDetails(LogLevel.Error, errorMessage);
            }
        }

        /// <summary>
        /// Sends one request with the session cookies and platform headers. Throws when
        /// validSession is false; when connectionStatus is not Online it first stops the keep-alive
        /// and signs out, then throws with BadResponse. A non-OK or empty reply is still returned,
        /// but validSession is cleared so Start signs in again on its next pass.
        /// </summary>
        public IRestResponse DoSecureRequest(Method method, string route, dynamic body = null)
        {
            if (!validSession) ThrowServiceException(ConnectionStatus.InvalidSession, "Cannot process request, invalid session");
            if (this.connectionStatus != ConnectionStatus.Online)
            {
                DisableKeepAliveTimer();
                SignOut();
                ThrowServiceException(ConnectionStatus.BadResponse, "Attempted secure request without valid session. Aborting session");
            }

            LogDetails(LogLevel.Trace, $"{method}  {route}");
            var request = new RestRequest(route, method);
            // LcCookie must be set; Login ensures this before the first secure call.
            request.AddCookie(LcCookie.Name, LcCookie.Value);
            if (LcAuthCookie != null)
            {
                request.AddCookie(LcAuthCookie.Name, LcAuthCookie.Value);
            }
            request.AddHeader("accept", "application/json, text/plain, */*");
            request.AddHeader("X-Lc-App", "true");
            // The X-Lc-Rvt value comes from the platform host, not from any response.
            request.AddHeader("X-Lc-Rvt", this.platformHost.XLcRvtHeader);
            request.AddHeader("cache-control", "no-cache");

            // See https://github.com/restsharp/RestSharp/blob/master/RestSharp.Tests/SerializationTests.cs
            request.RequestFormat = DataFormat.Json;
            if (body != null)
            {
                request.AddBody(body);
            }

            var response = RestClient.Execute(request);
            // A ContentLength of 0 counts as failure even with status OK.
            if (response.StatusCode != HttpStatusCode.OK || response.ContentLength == 0)
            {
                LogDetails(LogLevel.Error, "Error processing request, aborting session.");
                validSession = false;
            }

            return response;
        }

        /// <summary>
        /// Writes to the application log only when logging is on and the level is at least
        /// AppLogLevel; a given response body is logged at the same level.
        /// </summary>
        private void LogDetails(LogLevel logLevel, string message, IRestResponse response = null)
        {
            if (!appSettings.ApplicationLogging || logLevel < appSettings.AppLogLevel) return;

            Logger.Log(logLevel, message);
            if (response != null)
            {
                Logger.Log(logLevel, response.Content);
            }
        }

        private void LogDetails(LogLevel logLevel, JObject jsonResponse)
        {
            if (!appSettings.ApplicationLogging || logLevel < appSettings.AppLogLevel) return;

            Logger.Log(logLevel, jsonResponse);
        }
        
        private void SetSystemTrayIcon(bool enabled)
        {
            // Unlike the other form helpers, this call is not marshalled with Invoke.
            this.form?.SetSystemTrayIcon(enabled);
        }

        private void SetStatusIcon(Status index)
        {
            // The Status value is used as an index into the form's image list, so the enum order
            // must match the image order.
            this.form?.Invoke(new MethodInvoker(() => { form.statusIcon.Image = form.imageList.Images[(int)index]; }));
        }

        /// <summary>
        /// Always passes the message to LogDetails, which applies its own filter; the form skips
        /// only Debug messages, and only when ActivityLogLevel is Info.
        /// </summary>
        public void UpdateActivityLog(LogLevel logLevel, string message, bool bold = false)
        {
            LogDetails(logLevel, message);

            if (logLevel.Name == "Debug" && appSettings.ActivityLogLevel == "Info")
            {
                return;
            }

            this.form?.Invoke(new MethodInvoker(() => { this.form.UpdateActivityLog($"[{logLevel.Name}] {message}", bold); }));
        }

        private void AddIneligibleLoan(LoanNote loan)
        {
            if (!IneligibleLoans.Contains(loan.Id))
            {
                IneligibleLoans.Add(loan.Id);
            }
        }

        /// <summary>
        /// Must run after validSession is set, or it throws. Creates the one-shot timer on first
        /// use and re-arms it on later sign-ins, so the first ping comes 60 seconds after each
        /// sign-in.
        /// </summary>
        private void EnableKeepAliveTimer()
        {
            LogDetails(LogLevel.Trace, $"Keepalive timer: Initialising...");
            if (!validSession)
            {
                throw new Exception("Cannot enable keepalive timer without a valid session");
            }

            if (keepaliveTimer == null)
            {
                keepaliveTimer = new System.Threading.Timer(t => { SendKeepAlivePing(); }, null, KeepAliveInterval, -1);
            }
            else
            {
                keepaliveTimer.Change(KeepAliveInterval, -1);
            }

            LogDetails(LogLevel.Trace, $"Keepalive timer: Enabled");
        }

        /// <summary>
        /// Stopping pings is tied to ending the session: validSession is cleared even when no timer
        /// exists, and callers rely on that to force a new sign-in. Errors from Change, such as on
        /// a disposed timer, are ignored.
        /// </summary>
        private void DisableKeepAliveTimer()
        {
            LogDetails(LogLevel.Trace, $"Disabling keepalive timer...");

            validSession = false;
            
            try
            {
                keepaliveTimer?.Change(-1, -1);
            }
            catch (Exception) { }

            LogDetails(LogLevel.Trace, $"Keepalive timer: Disabled");
        }

        /// <summary>
        /// SignOut runs before DisableKeepAliveTimer because it needs validSession still true to
        /// send its request; the timer is disposed last.
        /// </summary>
        public void Dispose()
        {
            UpdateActivityLog(LogLevel.Info, "Disposing polling agent");

            SignOut();
            DisableKeepAliveTimer();

            keepaliveTimer?.Dispose();
        }
        
        /// <summary>
        /// Records the status before throwing so the catch in Start hands HandleError the matching
        /// case. It always throws, so code after a call runs only when the call is skipped.
        /// </summary>
        private void ThrowServiceException(ConnectionStatus status, string errorMessage)
        {
            this.connectionStatus = status;
            throw new Exception(errorMessage);
        }
    }
}
