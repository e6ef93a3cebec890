using System;
using System.Runtime.InteropServices;
using System.Text;
using PELTELOR.ElreVia.GitIntegrationWin.Credentials.WincredAPI;

namespace PELTELOR.ElreVia.GitIntegrationWin.Credentials
{
    /// <summary>
    /// Reads, stores and deletes the logins of remote repositories in the credential store, one
    /// generic credential per URI; the password is the credential's blob.
    /// </summary>
    public class CredentialRepository
    {
        /// <summary>CRED_PERSIST_LOCAL_MACHINE: the credential outlives the logon session.</summary>
        private const uint CRED_PERSIST_LOCAL_MACHINE = 2;

        /// <summary>The stored login of the URI, null when there is none.</summary>
        public Credential ReadCredential(string uri)
        {
            if (!WinCredWrapper.CredRead(uri, CredType.Generic, 0, out CredSafeHandle credentialHandle))
            {
                int nError = WinCredWrapper.GetLastError();
                if (nError == WinCredWrapper.ERROR_NOT_FOUND)
                {
                    return null;
                }
                GitCredentialException.ThrowCredentialException($"Reading the login of '{uri}' failed", nError);
            }
            using (credentialHandle)
            {
                CREDENTIAL credential = credentialHandle.GetCredential();
                string sPassword = Marshal.PtrToStringUni(credential.CredentialBlob, (int)credential.CredentialBlobSize / 2);
                return new Credential(credential.Type, Marshal.PtrToStringUni(credential.TargetName), Marshal.PtrToStringUni(credential.UserName), sPassword, Marshal.PtrToStringUni(credential.Comment));
            }
        }

        /// <summary>Stores the login under its URI, replacing a stored one.</summary>
        public void AddOrUpdateCredential(Credential credential)
        {
            byte[] passwordBytes = Encoding.Unicode.GetBytes(credential.Password ?? string.Empty);
            var nativeCredential = new CREDENTIAL
            {
                Type = credential.CredentialType,
                TargetName = Marshal.StringToCoTaskMemUni(credential.Uri),
                Comment = Marshal.StringToCoTaskMemUni(credential.Comment),
                UserName = Marshal.StringToCoTaskMemUni(credential.Username),
                CredentialBlobSize = (uint)passwordBytes.Length,
                CredentialBlob = Marshal.AllocCoTaskMem(passwordBytes.Length),
                Persist = CRED_PERSIST_LOCAL_MACHINE,
            };
            try
            {
                Marshal.Copy(passwordBytes, 0, nativeCredential.CredentialBlob, passwordBytes.Length);
                if (!WinCredWrapper.CredWrite(ref nativeCredential, 0))
                {
                    GitCredentialException.ThrowCredentialException($"Storing the login of '{credential.Uri}' failed", WinCredWrapper.GetLastError());
                }
            }
            finally
            {
                foreach (IntPtr memory in new[] { nativeCredential.TargetName, nativeCredential.Comment, nativeCredential.UserName, nativeCredential.CredentialBlob })
                {
                    Marshal.FreeCoTaskMem(memory);
                }
            }
        }

        /// <summary>Deletes the stored login of the URI; nothing happens when there is none.</summary>
        public void DeleteCredential(string uri)
        {
            if (!WinCredWrapper.CredDelete(uri, CredType.Generic, 0) && WinCredWrapper.GetLastError() != WinCredWrapper.ERROR_NOT_FOUND)
            {
                GitCredentialException.ThrowCredentialException($"Deleting the login of '{uri}' failed", WinCredWrapper.GetLastError());
            }
        }
    }
}
