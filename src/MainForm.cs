/*
 * Runs the main window. On load it restores saved credentials, brings the login-start registry
 * entry in line with the settings, may send a startup usage event, checks for a newer version and,
 * if asked, connects. Connecting copies the typed credentials into the shared AppSettings, builds
 * a LendingCrowdAgent bound to this form and starts it on a worker thread with a fresh
 * cancellation token. Disconnecting cancels that token, disposes the agent and sets it to null.
 * Whether agent is null is the only connection state the button and the close handler consult.
 * Settings are saved when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LCAutoInvestor.Extensions;
using LCAutoInvestor.Internal;
using LCAutoInvestor.Internal.Instrumentation;
using LCAutoInvestor.Internal.Loan;

namespace LCAutoInvestor
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// One AppSettings instance serves the whole form and is passed to each agent it creates.
        /// The credentials and the save-credentials flag written here are the values the agent and
        /// Save receive.
        /// </summary>
        private readonly AppSettings settings = AppSettings.Load();
        private readonly bool autoConnect;
        /// <summary>
        /// This is non-null exactly while connected, because Connect sets it and Disconnect clears
        /// it.
        /// </summary>
        private LendingCrowdAgent agent;
        /// <summary>
        /// Connect replaces this on each call. Disconnect cancels the source whose token went to
        /// the running agent.
        /// </summary>
        private CancellationTokenSource cancellation;

        public MainForm(bool autoConnect = false)
        {
            InitializeComponent();
            this.autoConnect = autoConnect;

            // Placeholder images, in the order of Status: Offline, Unknown, Online, Error.
            foreach (var color in new[] { Color.Gray, Color.Gold, Color.Green, Color.Red })
            {
                var square = new Bitmap(16, 16);
                using (var graphics = Graphics.FromImage(square))
                {
                    graphics.Clear(color);
                }

                imageList.Images.Add(square);
            }

            statusIcon.Image = imageList.Images[(int)Status.Offline];
            // This starts the tray icon in its disconnected look. On the constructing thread no
            // invoke is needed, so it is set directly.
            SetSystemTrayIcon(false);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            chkSaveCredentials.Checked = settings.SaveCredentials;
            if (settings.SaveCredentials)
            {
                var credentials = new SecurityAgent().GetPassword();
                txtUsername.Text = credentials.Item1;
                txtPassword.Text = credentials.Item2;
            }

            // This brings the startup entry in line with LaunchOnLogin in either direction. When
            // the two already agree, neither branch runs.
            if (settings.LaunchOnLogin && !RegistryAgent.CheckIsInRegistry())
            {
                RegistryAgent.AddApplicationToStartup(Application.ExecutablePath);
            }
            else if (!settings.LaunchOnLogin && RegistryAgent.CheckIsInRegistry())
            {
                RegistryAgent.RemoveApplicationFromStartup();
            }

            if (settings.SendAnonymousUsageData)
            {
                // The event is sent from the thread pool and is not awaited, so it does not hold
                // up the form.
                Task.Run(InstrumentationAgent.LogStartup);
            }

            // This is not awaited, so Load goes on at once. CheckForUpdates' own await resumes on
            // the UI thread, where its label and dialog are updated. With true and false, a newer
            // version found at start-up shows a dialog but adds nothing to the activity log.
            CheckForUpdates(true, false).ConfigureAwait(false);

            // This is true when the program was started with "--autoConnect true". It connects
            // with whatever the text boxes hold after the restore above, which is empty text
            // unless credentials were saved.
            if (autoConnect)
            {
                Connect();
            }
        }

        /// <summary>
        /// Tells the user when the host settings name a newer version than this one.
        /// </summary>
        public async Task CheckForUpdates(bool showDialog, bool writeToActivityLog)
        {
            var globalSettings = await Task.Run(() => new UpdateAgent().DownloadGlobalSettings());
            if (globalSettings == null
                || !Version.TryParse(globalSettings.Version, out var latestVersion)
                || !Version.TryParse(AppSettings.Version, out var currentVersion)
                || latestVersion <= currentVersion)
            {
                return;
            }

            var message = $"Version {globalSettings.Version} is available, this is version {AppSettings.Version}.";
            UpdateStatusLabel(message);
            if (writeToActivityLog)
            {
                UpdateActivityLog(message, true);
            }

            if (showDialog)
            {
                MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Unlike SetSystemTrayIcon, these update methods touch controls directly, so they have to
        /// run on the UI thread.
        /// </summary>
        public void UpdateStatusLabel(string message)
        {
            statusLabel.Text = message;
        }

        public void UpdateActivityLog(string message, bool bold)
        {
            // The caret moves to the end and SelectionFont is set before SelectedText, so the new
            // line takes the chosen weight and earlier text keeps its styling. If SelectedText
            // were set first, the font would apply to the wrong text.
            txtActivityLog.SelectionStart = txtActivityLog.TextLength;
            txtActivityLog.SelectionFont = new Font(txtActivityLog.Font, bold ? FontStyle.Bold : FontStyle.Regular);
            txtActivityLog.SelectedText = message + Environment.NewLine;
            txtActivityLog.ScrollToCaret();
        }

        public void UpdateUserDetails()
        {
            lblUser.Text = $"Signed in as {settings.LcUsername} ({settings.MemberType})";
        }

        public void UpdateUserAccountDetails()
        {
            // All seven rows are cleared and rebuilt on every call, so the view shows whatever the
            // settings held at that moment.
            lvAccount.Items.Clear();
            lvAccount.Items.Add(new ListViewItem(new[] { "Cash available", settings.CashAvailable.AsCurrency() }));
            lvAccount.Items.Add(new ListViewItem(new[] { "Principal receivable", settings.PrincipalReceivable.AsCurrency() }));
            lvAccount.Items.Add(new ListViewItem(new[] { "Buy principal outstanding", settings.BuyPrincipalOutstanding.AsCurrency() }));
            lvAccount.Items.Add(new ListViewItem(new[] { "Net average return", settings.NetAverageReturn.AsPercentage() }));
            lvAccount.Items.Add(new ListViewItem(new[] { "Interest flex paid", settings.InterestFlexPaid.AsCurrency() }));
            lvAccount.Items.Add(new ListViewItem(new[] { "Gross interest received", settings.GrossInterestReceived.AsCurrency() }));
            lvAccount.Items.Add(new ListViewItem(new[] { "Net interest received", settings.NetInterestReceived.AsCurrency() }));
        }

        public void UpdateLoanNotes(List<LoanNote> loanNotes)
        {
            lvLoanNotes.Items.Clear();
            // An empty list leaves the view empty, and a null list throws.
            foreach (var note in loanNotes)
            {
                lvLoanNotes.Items.Add(new ListViewItem(new[]
                {
                    note.Key,
                    note.CreatedDateTime.ToString("g"),
                    note.LoanGradeName,
                    LoanApplicantType.AsReadableString(note.LoanApplicantType),
                    note.TermBasic,
                    note.Rate.AsPercentage(),
                    note.LoanAmount.AsCurrency()
                }));
            }
        }

        /// <summary>
        /// Called from the agent's thread as well as this one.
        /// </summary>
        public void SetSystemTrayIcon(bool connected)
        {
            // When called off the UI thread, the method posts itself back with BeginInvoke and
            // returns at once, so the caller does not wait for the icon to change.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetSystemTrayIcon(connected)));
                return;
            }

            notifyIcon.Icon = connected ? SystemIcons.Information : SystemIcons.Application;
            notifyIcon.Text = connected ? "Lending Crowd Auto Investor: Connected" : "Lending Crowd Auto Investor: Disconnected";
        }

        private void Connect()
        {
            settings.Username = txtUsername.Text;
            settings.Password = txtPassword.Text;
            if (settings.SaveCredentials)
            {
                new SecurityAgent().SavePassword(settings.Username, settings.Password);
            }

            // Each connection gets a new source, so a token already cancelled by an earlier
            // Disconnect never reaches the new agent.
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            // The local copy keeps the lambda tied to this agent even after a later Disconnect
            // sets the field to null.
            var startedAgent = agent = new LendingCrowdAgent(settings, this);
            // Start blocks on Thread.Sleep and BuyLoan(...).Result, so it needs a worker thread.
            Task.Run(() => startedAgent.Start(token));

            btnConnect.Text = "Disconnect";
            txtUsername.Enabled = txtPassword.Enabled = false;
        }

        private void Disconnect()
        {
            // This assumes a live connection: both callers check agent != null first. Afterwards
            // agent is null again, so the next button click connects.
            cancellation.Cancel();
            agent.Dispose();
            agent = null;

            UpdateStatusLabel("Disconnected");
            btnConnect.Text = "Connect";
            txtUsername.Enabled = txtPassword.Enabled = true;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (agent == null)
            {
                Connect();
            }
            else
            {
                Disconnect();
            }
        }

        private void chkSaveCredentials_CheckedChanged(object sender, EventArgs e)
        {
            // The comparison means that setting the checkbox to the value already stored, as
            // MainForm_Load does, does not mark the settings dirty.
            if (settings.SaveCredentials != chkSaveCredentials.Checked)
            {
                settings.SaveCredentials = chkSaveCredentials.Checked;
                settings.SetDirtyState(true);
            }
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            // The in-memory settings are written before the file is opened, even when nothing is
            // marked dirty.
            settings.Save(overrideIsDirty: true);
            settings.OpenFile();
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Once hidden, the window has no taskbar entry, and double-clicking the tray icon is
            // the way back.
            if (WindowState == FormWindowState.Minimized && settings.MinimiseToSystemTray)
            {
                Hide();
            }
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            Show();
            // Show alone would leave the window minimised, so the state is also reset to Normal.
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A running agent is disconnected first, so its token is cancelled before the settings
            // are written.
            if (agent != null)
            {
                Disconnect();
            }

            settings.Save();
            // Hiding the tray icon on close keeps it from lingering in the notification area after
            // the program exits.
            notifyIcon.Visible = false;
        }
    }
}
