// Stand-in of the host IDE: the Windows credential store (advapi32 CredRead/CredWrite/CredDelete/CredFree),
// kept in a JSON file of the user's, with the native CREDENTIALW layout at the calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>
    /// The credential store's calls as advapi32 has them: credentials are handed over as pointers
    /// to the native CREDENTIALW structure; a failed call returns false and leaves its Win32 error
    /// code in LastError (1168 = not found).
    /// </summary>
    public static class CredentialStore
    {
        public const int ERROR_NOT_FOUND = 1168;
        public const int ERROR_INVALID_PARAMETER = 87;

        /// <summary>The native CREDENTIALW structure.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeCredential
        {
            public uint Flags;
            public uint Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public long LastWritten;
            public uint CredentialBlobSize;
            public IntPtr CredentialBlob;
            public uint Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;
        }

        private class Entry
        {
            public string Target { get; set; }
            public uint Type { get; set; }
            public string UserName { get; set; }
            public string Comment { get; set; }
            public byte[] Blob { get; set; }
            public uint Persist { get; set; }
            public long LastWritten { get; set; }
        }

        private static readonly object s_lock = new object();

        [ThreadStatic]
        private static int s_lastError;

        /// <summary>The file of the user's that holds the credentials.</summary>
        public static string FilePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElreViaHost", "credentials.json");

        /// <summary>The Win32 error code of the last failed call of this thread.</summary>
        public static int LastError => s_lastError;

        /// <summary>
        /// The reservedFlag argument is ignored in this stub, whereas advapi32's CredRead fails
        /// when it is not zero. The credential handed back here also leaves Flags, Attributes and
        /// TargetAlias zero, while advapi32 returns what was written.
        /// </summary>
        public static bool CredRead(string target, int type, int reservedFlag, out IntPtr credential)
        {
            credential = IntPtr.Zero;
            Entry entry;
            lock (s_lock)
            {
                entry = Load().FirstOrDefault(e => e.Target == target && e.Type == type);
            }
            if (entry == null)
            {
                return Fail(ERROR_NOT_FOUND);
            }
            var native = new NativeCredential
            {
                Type = entry.Type,
                TargetName = Marshal.StringToHGlobalUni(entry.Target),
                Comment = Marshal.StringToHGlobalUni(entry.Comment),
                LastWritten = entry.LastWritten,
                CredentialBlobSize = (uint)entry.Blob.Length,
                CredentialBlob = Marshal.AllocHGlobal(entry.Blob.Length),
                Persist = entry.Persist,
                UserName = Marshal.StringToHGlobalUni(entry.UserName),
            };
            Marshal.Copy(entry.Blob, 0, native.CredentialBlob, entry.Blob.Length);
            credential = Marshal.AllocHGlobal(Marshal.SizeOf<NativeCredential>());
            Marshal.StructureToPtr(native, credential, false);
            return true;
        }

        /// <summary>
        /// The flags argument is ignored in this stub, so CRED_PRESERVE_CREDENTIAL_BLOB has no
        /// effect, and Attributes and TargetAlias are not stored. advapi32 honours the flag and
        /// keeps both.
        /// </summary>
        public static bool CredWrite(IntPtr credential, uint flags)
        {
            if (credential == IntPtr.Zero)
            {
                return Fail(ERROR_INVALID_PARAMETER);
            }
            var native = Marshal.PtrToStructure<NativeCredential>(credential);
            var blob = new byte[native.CredentialBlobSize];
            if (native.CredentialBlob != IntPtr.Zero)
            {
                Marshal.Copy(native.CredentialBlob, blob, 0, blob.Length);
            }
            var entry = new Entry
            {
                Target = Marshal.PtrToStringUni(native.TargetName),
                Type = native.Type,
                UserName = Marshal.PtrToStringUni(native.UserName),
                Comment = Marshal.PtrToStringUni(native.Comment),
                Blob = blob,
                Persist = native.Persist,
                LastWritten = DateTime.UtcNow.ToFileTimeUtc(),
            };
            if (string.IsNullOrEmpty(entry.Target))
            {
                return Fail(ERROR_INVALID_PARAMETER);
            }
            lock (s_lock)
            {
                List<Entry> entries = Load();
                entries.RemoveAll(e => e.Target == entry.Target && e.Type == entry.Type);
                entries.Add(entry);
                Save(entries);
            }
            return true;
        }

        public static bool CredDelete(string target, int type, int flags)
        {
            lock (s_lock)
            {
                List<Entry> entries = Load();
                if (entries.RemoveAll(e => e.Target == target && e.Type == type) == 0)
                {
                    return Fail(ERROR_NOT_FOUND);
                }
                Save(entries);
            }
            return true;
        }

        /// <summary>Frees a credential that CredRead handed out.</summary>
        public static void CredFree(IntPtr buffer)
        {
            if (buffer == IntPtr.Zero)
            {
                return;
            }
            var native = Marshal.PtrToStructure<NativeCredential>(buffer);
            // Each string and the blob are separate allocations in this stub, so only this stub's
            // CredFree can release them. advapi32 hands out a single block, which its CredFree
            // frees whole.
            foreach (IntPtr part in new[] { native.TargetName, native.Comment, native.CredentialBlob, native.UserName })
            {
                Marshal.FreeHGlobal(part);
            }
            Marshal.FreeHGlobal(buffer);
        }

        private static bool Fail(int errorCode)
        {
            s_lastError = errorCode;
            return false;
        }

        private static List<Entry> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<List<Entry>>(File.ReadAllText(FilePath)) ?? new List<Entry>()
                : new List<Entry>();
        }

        private static void Save(List<Entry> entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries, Formatting.Indented));
        }
    }
}
