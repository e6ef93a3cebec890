// Stand-in of the host IDE: long-path file system helpers (PELTELOR.ElreVia.Utilities), plain over System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace PELTELOR.ElreVia.Utilities
{
    public static class LongPath
    {
        public static string Combine(params string[] paths) => Path.Combine(paths);

        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public static string GetFileName(string path) => Path.GetFileName(path);

        public static bool IsPathRooted(string path) => Path.IsPathRooted(path);

        public static void CheckForInvalidPathChars(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                throw new ArgumentException($"The path '{path}' contains invalid characters.", nameof(path));
            }
        }
    }

    public static class LongPathDirectory
    {
        public static bool Exists(string path) => Directory.Exists(path);

        public static void CreateDirectory(string path, bool createParents, bool throwIfExists)
        {
            if (throwIfExists && Directory.Exists(path))
            {
                throw new IOException($"The directory '{path}' exists.");
            }
            if (!createParents && !Directory.Exists(Path.GetDirectoryName(path)))
            {
                throw new DirectoryNotFoundException($"The parent of '{path}' does not exist.");
            }
            Directory.CreateDirectory(path);
        }

        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.EnumerateFiles(path, searchPattern, searchOption);
        }

        public static IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern = null, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.EnumerateFileSystemEntries(path, searchPattern ?? "*", searchOption);
        }

        /// <summary>Deletes a directory; recursive, clearing read-only attributes, ignoring failures, keeping the root on request.</summary>
        public static void Delete(string path, bool recursive, bool removeReadOnly, bool ignoreFailure, bool keepRootDir)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    if (ignoreFailure)
                    {
                        return;
                    }
                    throw new DirectoryNotFoundException($"The directory '{path}' does not exist.");
                }
                if (removeReadOnly)
                {
                    foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                }
                if (keepRootDir)
                {
                    foreach (string file in Directory.GetFiles(path))
                    {
                        File.Delete(file);
                    }
                    foreach (string dir in Directory.GetDirectories(path))
                    {
                        Directory.Delete(dir, recursive);
                    }
                }
                else
                {
                    Directory.Delete(path, recursive);
                }
            }
            catch (Exception) when (ignoreFailure)
            {
            }
        }

        /// <summary>Like Delete, but tries again up to the given number of times.</summary>
        public static void DeleteStubbornly(string path, bool recursive, bool removeReadOnly, bool ignoreNonExisting, bool keepRootDir, int retries)
        {
            if (ignoreNonExisting && !Directory.Exists(path))
            {
                return;
            }
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Delete(path, recursive, true, false, keepRootDir);
                    return;
                }
                catch (IOException) when (attempt < retries)
                {
                    Thread.Sleep(50);
                }
                catch (UnauthorizedAccessException) when (attempt < retries)
                {
                    Thread.Sleep(50);
                }
            }
        }
    }

    public static class LongPathFile
    {
        public static bool Exists(string path) => File.Exists(path);

        /// <summary>An existing file is opened for reading only, so that several readers (threads) can read it at once.</summary>
        public static FileStream Open(string path, FileMode mode) => new FileStream(path, mode, mode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read);

        public static FileStream Open(string path, FileMode mode, FileAccess access) => new FileStream(path, mode, access);

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => new FileStream(path, mode, access, share);

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize)
            => new FileStream(path, mode, access, share, bufferSize);

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options)
            => new FileStream(path, mode, access, share, bufferSize, options);

        public static void Copy(string source, string destination, bool overwrite) => File.Copy(source, destination, overwrite);

        public static void Delete(string path) => File.Delete(path);

        /// <summary>Deletes a file, clearing a read-only attribute first on request; a missing file is ignored on request.</summary>
        public static void Delete(string path, bool removeReadOnly, bool ignoreNonExisting)
        {
            if (ignoreNonExisting && !File.Exists(path))
            {
                return;
            }
            if (removeReadOnly && File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
            File.Delete(path);
        }

        /// <summary>Deletes a file if it exists and reports whether it is gone.</summary>
        public static bool SafeDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static FileAttributes GetAttributes(string path) => File.GetAttributes(path);

        public static void SetAttributes(string path, FileAttributes attributes) => File.SetAttributes(path, attributes);
    }

    /// <summary>File access as the signed-in user (plain file access here).</summary>
    public static class AuthFile
    {
        public static FileStream OpenRead(string path) => File.OpenRead(path);

        public static FileStream OpenWrite(string path) => File.OpenWrite(path);

        public static bool Exists(string path) => File.Exists(path);

        public static void Delete(string path) => File.Delete(path);

        public static void Copy(string source, string destination, bool overwrite) => File.Copy(source, destination, overwrite);
    }
}
