using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.GitIntegrationWin.Credentials.WincredAPI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.GitIntegrationWin.UI;
using System.Linq;

namespace PELTELOR.ElreVia.GitIntegrationWin.Credentials
{
    /// <summary>
    /// Service to manage and store user credentials in a Windows credential store in a secure manner. 
    /// </summary>

    #region snippet_CredentialService
    [TypeGuid("AE617768-4180-4EF4-B44E-1579C3128B43")]
    [SystemInterface("PELTELOR.ElreVia.GitIntegrationWin.Credentials.CredentialService")]
    public class CredentialService : ISystemInstanceRequiresInitialization
    {
        /// <summary>Repository instance that enables CRUD operations for Windows credentials.</summary>
        public CredentialRepository CredRepo { get; }
        /// <summary>Stores last request for credentials with a uri as a key and data as a value.</summary>
        public Dictionary<string, DateTimeOffset> LastUserPassRequest { get; set; }
        /// <summary>Time in seconds in which credential requests are considered wrong.</summary>
        public const uint TIME_DIFF_BETWEEN_REQUESTS = 2;
        
        /// <summary>Initialize service for data storage and retrieval.</summary>
        public CredentialService()
        {
            LastUserPassRequest = new Dictionary<string, DateTimeOffset>();
            this.CredRepo = new CredentialRepository();
        }

        public void OnAllSystemInstancesAvailable()
        {
            APEnvironment.GitIntegration.RegisterHandleCredentialsMethod(ProvideCredentials);
        }


        /// <summary>
        /// Method for requesting credentials from the Windows credential storage or the user. 
        /// Used to create new authentication
        /// </summary>
        /// <param name="uri"> URI of remote repository </param>
        /// <param name="usernameFromUri"> Username from URI, if supplied </param>
        ICredential ProvideCredentials(string uri, string usernameFromUri)
        {
            // This is read before the prompt logic runs, because deleting a rejected login is only
            // offered when one exists.
            bool stored = CredRepo.ReadCredential(uri) != null;
            CheckForPossiblyIncorrectStoredLoginData(uri, stored);

            // If the timestamp is not refreshed, a second request within two seconds for the same
            // uri is treated as a rejected login.
            Credential cred = GetCredentialsForURI(uri, usernameFromUri);
            // A cancelled prompt records no time, so asking again right after a cancel raises no
            // warning.
            if (cred != null)
            {
                if (LastUserPassRequest.ContainsKey(uri))
                {
                    LastUserPassRequest[uri] = DateTimeOffset.Now;
                }
                else
                {
                    LastUserPassRequest.Add(uri, DateTimeOffset.Now);
                }
            }
            
            return cred;
        }

        /// <summary>Query the service for possible incorrect credential login data. If stored flag is set, the entry can be deleted by the user.</summary>
        /// <param name="uri">Name of the stored credential identified by uri+protocol.</param>
        /// <param name="stored">Flag indicates whether credential is stored in a Windows credential store.</param>
        public void CheckForPossiblyIncorrectStoredLoginData(String uri, bool stored)
        {
            // Example: a login supplied at 10.0 s and requested again at 11.5 s gives 1.5 < 2, so
            // it counts as rejected.
            if (RecentlyRequested(uri))
            {
                if (stored)
                {
                    switch (APEnvironment.MessageService.MultipleChoicePrompt(
                        string.Format(CredentialStrings.UI_Credential_Possibly_Incorrect_Stored_Message, uri, "\n"),
                        new string[] { CredentialStrings.UI_Credential_Delete_Incorrect_Stored_Yes, CredentialStrings.UI_Credential_Delete_Incorrect_Stored_No },
                        0, true,
                        CredentialStrings.UI_Credential_Possibly_Incorrect_Stored_Key))
                    {
                        // The stored entry and its timestamp are both removed, so the next lookup
                        // misses the store and prompts the user.
                        case 0 :
                            CredRepo.DeleteCredential(uri);
                            LastUserPassRequest.Remove(uri);
                            break;
                        // Minus one means the prompt was dismissed. The throw stops
                        // ProvideCredentials before any prompt or store lookup runs.
                        case -1 :
                            GitCredentialException.ThrowCredentialException("User aborted credential prompt", 0);
                            break;
                        // Any other choice keeps the stored login, and the caller will supply it
                        // again.
                        default :
                            return;
                    }
                }
                else
                {
                    // With nothing stored, the user only gets a notice, and the prompt that
                    // follows lets them enter the login again.
                    APEnvironment.MessageService.Information(CredentialStrings.UI_Credential_Possibly_Incorrect_Message, CredentialStrings.UI_Credential_Possibly_Incorrect_Key);
                }
            }
        }

        /// <summary>Query the service for last time of called a credential with the operation. </summary>
        /// <param name="uri">Name of the stored credential identified by uri+protocol.</param>
        /// <returns><c>true</c>: There was a credential request called recently, 
        /// <c>false</c>: There was no credential request called recently </returns>
        public bool RecentlyRequested(string uri)
        {
            if (LastUserPassRequest.TryGetValue(uri, out DateTimeOffset lastRequest))
            {
                // DateTimeOffset.Now follows the local clock, so a clock change between requests
                // can distort this difference.
                var timeDif = DateTimeOffset.Now - lastRequest;
                if (timeDif.TotalSeconds < TIME_DIFF_BETWEEN_REQUESTS)
                {
                    return true;
                }
            }
            return false;
        }
        

        /// <summary>
        /// Gets the login and password from the Windows credential store or prompts the user for them.
        /// </summary>
        /// <returns>An object containg the user's username and password.</returns>
        private Credential GetCredentialsForURI(string uri, string usernameFromUri = null)
        {

            Credential cred; 
            // A stored login always wins over the uri username; the prompt only appears when
            // nothing is stored.
            cred = CredRepo.ReadCredential(uri);


            if (cred != null)
            {
                return cred;
            }

            // Prompt user for input of username password. Return null if prompt was cancelled.
            Tuple<Credential, bool> credTuple;
            credTuple = CredentialPrompt.ShowPrompt(uri, usernameFromUri: usernameFromUri);
            if (credTuple == null)
            {
                return null;
            }
            
            // Item2 is the save checkbox. The login is returned either way, but only persisted
            // when it is set.
            if (credTuple.Item2)
            {
                CredRepo.AddOrUpdateCredential(credTuple.Item1);
            }
            return credTuple?.Item1;
        }
        #endregion
    }
}
