/*
 * Stores and reads one username and password pair in Windows Credential Manager. The pair is kept
 * as a generic credential under one fixed target, so every save replaces the previous entry and
 * every read returns it.
 */
using System;
using System.Security;
using CredentialManagement;

namespace LCAutoInvestor.Internal
{
    public class SecurityAgent
    {
        private const string PasswordName = "CF6EDE50-C39E-4FCA-8DD7-A9823ACAC005";

        public void SavePassword(string username, string password)
        {
            using (var credential = new Credential())
            {
                credential.Username = username;
                credential.Password = password;
                credential.Target = PasswordName;
                credential.Type = CredentialType.Generic;
                // LocalComputer persistence keeps the credential across logons on this machine.
                credential.PersistanceType = PersistanceType.LocalComputer;
                credential.Save();
            }
        }

        public Tuple<string, string> GetPassword()
        {
            using (var credential = new Credential())
            {
                credential.Target = PasswordName;
                // Load reads the stored entry for the target into Username and Password.
                credential.Load();
                // Item1 is the username and Item2 is the password.
                return new Tuple<string, string>(credential.Username, credential.Password);
            }
        }
    }
}
