using System;
using System.Runtime.InteropServices;
using PELTELOR.ElreVia.Host;

namespace PELTELOR.ElreVia.GitIntegrationWin.Credentials.WincredAPI
{
    /// <summary>The kinds of credentials of the Windows credential store.</summary>
    public enum CredType : uint
    {
        Generic = 1,
    }

    /// <summary>A credential as the Windows credential store hands it over (CREDENTIALW).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CREDENTIAL
    {
        public uint Flags;
        public CredType Type;
        public IntPtr TargetName;
        public IntPtr Comment;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
        public uint CredentialBlobSize;
        public IntPtr CredentialBlob;
        public uint Persist;
        public uint AttributeCount;
        public IntPtr Attributes;
        public IntPtr TargetAlias;
        public IntPtr UserName;
    }

    /// <summary>
    /// The calls of the Windows credential store (advapi32 CredRead/CredWrite/CredDelete/CredFree).
    /// This machine has no Windows credential store: they reach the host's store, which keeps the
    /// credentials in a file of the user's and takes the same calls.
    /// </summary>
    public static class WinCredWrapper
    {
        public const int ERROR_NOT_FOUND = CredentialStore.ERROR_NOT_FOUND;

        /// <summary>A handle to a credential the store handed out; freed with CredFree.</summary>
        private sealed class ReadCredentialHandle : CredSafeHandle
        {
            public ReadCredentialHandle(IntPtr credential)
            {
                SetHandle(credential);
            }
        }

        public static bool CredRead(string target, CredType type, int reservedFlag, out CredSafeHandle credential)
        {
            bool bRead = CredentialStore.CredRead(target, (int)type, reservedFlag, out IntPtr credentialPtr);
            credential = new ReadCredentialHandle(credentialPtr);
            return bRead;
        }

        public static bool CredWrite(ref CREDENTIAL credential, uint flags)
        {
            IntPtr credentialPtr = Marshal.AllocHGlobal(Marshal.SizeOf(credential));
            try
            {
                Marshal.StructureToPtr(credential, credentialPtr, false);
                return CredentialStore.CredWrite(credentialPtr, flags);
            }
            finally
            {
                Marshal.FreeHGlobal(credentialPtr);
            }
        }

        public static bool CredDelete(string target, CredType type, int flags)
        {
            return CredentialStore.CredDelete(target, (int)type, flags);
        }

        public static void CredFree(IntPtr buffer)
        {
            CredentialStore.CredFree(buffer);
        }

        /// <summary>The Win32 error code of the last failed call.</summary>
        public static int GetLastError()
        {
            return CredentialStore.LastError;
        }
    }
}
