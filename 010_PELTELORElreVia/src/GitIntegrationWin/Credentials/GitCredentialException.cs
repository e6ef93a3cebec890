/*
 * Creates Git exceptions for credential failures that carry a Win32 error code, stored as an inner
 * Win32Exception and added to the message. All constructors are private, so instances come only
 * from CreateCredentialException or ThrowCredentialException.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using System;

namespace PELTELOR.ElreVia.GitIntegrationWin.Credentials
{
    [Serializable]
    public class GitCredentialException : GitException
    {
        /// <summary>
        /// Only the code-taking constructor sets this. The other constructors leave it 0, so
        /// Message then ends with "Win32ErrorCode: 0".
        /// </summary>
        readonly int Win32ErrorCode;
        public override string Message => $"{base.Message}, Win32ErrorCode: {Win32ErrorCode}";

        private GitCredentialException() { }

        private GitCredentialException(string message) : base(message) { }

        private GitCredentialException(string message, Exception innerException) : base(message, innerException) { }

        private GitCredentialException(string message, int win32errorCode) : 
            base(message, new System.ComponentModel.Win32Exception(win32errorCode))
        {
            this.Win32ErrorCode = win32errorCode;
        }

        public static void ThrowCredentialException(string message, int errorCode)
        {
            throw CreateCredentialException(message, errorCode);
        }
        
        public static GitCredentialException CreateCredentialException(string message, int errorCode)
        {
            return new GitCredentialException(message, errorCode);
        }
    }
}
