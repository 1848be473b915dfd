// Stand-in: a small working replacement for the CredentialManagement library (the Windows
// Credential Manager), which no registry serves. Each credential is kept by its Target in a file
// under the user's application data folder, protected for the current user with ProtectedData.
using System;
using System.IO;
using System.Security.Cryptography;

namespace CredentialManagement
{
    public enum CredentialType
    {
        Generic
    }

    public enum PersistanceType
    {
        LocalComputer
    }

    public class Credential : IDisposable
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Target { get; set; }

        public CredentialType Type { get; set; }

        public PersistanceType PersistanceType { get; set; }

        public bool Save()
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Username ?? string.Empty);
                writer.Write(Password ?? string.Empty);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllBytes(FileName, ProtectedData.Protect(stream.ToArray(), null, DataProtectionScope.CurrentUser));
            return true;
        }

        public bool Load()
        {
            if (!File.Exists(FileName))
            {
                return false;
            }

            var data = ProtectedData.Unprotect(File.ReadAllBytes(FileName), null, DataProtectionScope.CurrentUser);
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                Username = reader.ReadString();
                Password = reader.ReadString();
            }

            return true;
        }

        public void Dispose()
        {
            Password = null;
        }

        private string FileName => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CredentialManagement", Target);
    }
}
