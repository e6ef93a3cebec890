/*
 * Owns a pointer to a credential buffer from the Windows credential API. It frees the buffer
 * through CredFree on release and copies it into a CREDENTIAL struct on request.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.GitIntegrationWin.Credentials.WincredAPI
{
    public class CredSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public CredSafeHandle() : base(true) { }

        protected override bool ReleaseHandle()
        {
            if (!this.IsInvalid)
            {
                WinCredWrapper.CredFree(this.handle);
                this.SetHandleAsInvalid();
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Throws InvalidOperationException when the handle is zero, minus one, or already freed;
        /// otherwise returns a managed copy of the native buffer.
        /// </summary>
        public CREDENTIAL GetCredential()
        {
            if (!this.IsInvalid)
            {
                // Get the Credential from the mem location
                return (CREDENTIAL)Marshal.PtrToStructure(this.handle, typeof(CREDENTIAL));
            }
            else
            {
                throw new InvalidOperationException("Handle for Credentials is invalid");
            }
        }
    }
}
