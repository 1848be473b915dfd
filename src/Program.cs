using System;
using System.Reflection;
using System.Windows.Forms;

namespace LCAutoInvestor
{
    internal static class Program
    {
        /// <summary>
        /// The Run entry that RegistryAgent writes starts the program with "--autoConnect true".
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
#if DEBUG
            AppSettings.Version = "DEBUG";
#else
            AppSettings.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
#endif
            // The same machine and install path give the same id on every run.
            AppSettings.InstanceId = (Environment.MachineName + Application.ExecutablePath).GetHashCode() & int.MaxValue;

            var autoConnectIndex = Array.IndexOf(args, "--autoConnect");
            var autoConnect = autoConnectIndex >= 0 && autoConnectIndex + 1 < args.Length && bool.TryParse(args[autoConnectIndex + 1], out var value) && value;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(autoConnect));
        }
    }
}
