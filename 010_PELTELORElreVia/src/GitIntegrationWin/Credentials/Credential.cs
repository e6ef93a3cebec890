using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitIntegrationWin.Credentials.WincredAPI;

namespace PELTELOR.ElreVia.GitIntegrationWin.Credentials
{
    /// <summary>
    /// Windows-specific implementation of an authentication and connection interface 
    /// that is used by Git to connect an application to remote repositories. 
    /// For further information please check <see cref="PELTELOR.ElreVia.Git.GitIntegration.ICredential"/>
    /// </summary>

    #region snippet_Credential
    public class Credential : ICredential
    {
        #region snippet_Explicit
        /// <summary>
        /// The values are set once in the constructor and never change afterwards.
        /// </summary>
        public CredType CredentialType { get; }
        public string Uri { get; }
        public string Username { get; }
        public string Password { get; } 
        public string Comment { get; }
        #endregion

        /// <summary>
        /// No argument is checked, so null or empty values pass through unchanged; the service
        /// returns stored and prompted logins as they come.
        /// </summary>
        public Credential(CredType credentialType, string uri, string username, string password, string comment) 
        {
            this.CredentialType = credentialType;
            this.Uri = uri;
            this.Username = username;
            // The password is kept here as a plain string for the life of the object.
            this.Password = password;            
            this.Comment = comment;
        }
    }
    #endregion

}
