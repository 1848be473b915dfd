/*
 * Adds, removes or checks a value under the current user's Windows Run key, so the app starts at
 * login with --autoConnect true.
 */
using Microsoft.Win32;

namespace LCAutoInvestor.Internal
{
    public class RegistryAgent
    {
        private const string CurrentVersionRun = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string KeyName = "Lending Crowd Auto Investor";

        public static void AddApplicationToStartup(string path)
        {
            // The path is wrapped in quotes so a path containing spaces stays one argument. For
            // example, C:\My App\a.exe becomes "C:\My App\a.exe" --autoConnect true.
            if (!path.StartsWith("\"")) path = "\"" + path;
            if (!path.EndsWith("\"")) path += "\"";
            
            // If the Run key cannot be opened, key is null and nothing is written.
            using (var key = Registry.CurrentUser.OpenSubKey(CurrentVersionRun, true))
                key?.SetValue(KeyName, $"{path} --autoConnect true");
        }

        public static void RemoveApplicationFromStartup()
        {
            // Passing false means no exception is thrown when the value is absent.
            using (var key = Registry.CurrentUser.OpenSubKey(CurrentVersionRun, true))
                key?.DeleteValue(KeyName, false);
        }

        public static bool CheckIsInRegistry()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(CurrentVersionRun, true))
                return key?.GetValue(KeyName) != null;
        }
    }
}
