/*
 * Static helpers that check, compare and transform file-system paths, and that copy, zip, extract
 * and delete directories for the Git integration. Validation works in layers. Cheap string checks
 * such as emptiness and invalid characters come first, then structural checks through the LongPath
 * helpers and Uri parsing. The validation methods that return ValidationResult report the first
 * failing check instead of throwing, and they map unexpected exceptions to Unknown.
 * IsValidEmptyGitProjectStoragePath builds on IsValidGitProjectStoragePath, and the zip helpers
 * use IsValidPath as a guard. Conversion between path strings and file URIs is shared by
 * MakeRelative, GetFilePath and GetFileName.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Services
{
    public static class FileSystemService
    {
        /// <summary>
        /// Extensions accepted for project files; IsValidProjectFileExtension matches them exactly
        /// and case-sensitively, so .PROJECT is rejected.
        /// </summary>
        public static class ProjectFileExtension
        {
            public const string PROJECT = ".project";
            public const string LIBRARY = ".library";
        }

        /// <summary>
        /// The result of project file validation.
        /// </summary>
        public enum ValidationResult
        {
            /// <summary>
            /// The project file is OK.
            /// </summary>
            OK,

            /// <summary>
            /// There is a syntax error.
            /// </summary>
            SyntaxError,

            /// <summary>
            /// The path is not complete.
            /// </summary>
            PathIncomplete,

            /// <summary>
            /// The path is not rooted.
            /// </summary>
            PathNotRooted,

            /// <summary>
            /// The path does not exist.
            /// </summary>
            PathNotExisting,

            /// <summary>
            /// A file already exists.
            /// </summary>
            FileAlreadyExisting,

            /// <summary>
            /// Directory not empty.
            /// </summary>
            DirectoryNotEmpty,

            /// <summary>
            /// Wrong file extension.
            /// </summary>
            WrongFileExtension,

            /// <summary>
            /// The path contains a git repository folder.
            /// </summary>
            GitRepositoryFolder,

            /// <summary>
            /// Unknown error.
            /// </summary>
            Unknown
        }
        
        /// <summary>
        /// Folder name that IsValidGitProjectStoragePath refuses as any whole segment of a storage
        /// path, matched case-sensitively.
        /// </summary>
        private const string GIT_REPOSITORY_FOLDER = @".git";

        /// <summary>
        /// Character class built from the platform's invalid path characters, escaped before being
        /// placed in brackets; one such character anywhere in the string is a match.
        /// </summary>
        private static readonly Regex CONTAINS_AN_INVALID_PATH_CHARACTER
            = new Regex("[" + Regex.Escape(new string(Path.GetInvalidPathChars())) + "]");

        /// <summary>
        /// The invalid file-name set also contains the directory separators, so
        /// ContainsInvalidCharacters applies it per segment and never to a whole path.
        /// </summary>
        private static readonly Regex CONTAINS_AN_INVALID_FILE_NAME_CHARACTER
            = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");

        /// <summary>
        /// Regex.IsMatch throws for null, so IsValidPath tests for null or empty before calling
        /// this.
        /// </summary>
        public static bool ContainsInvalidPathCharacters(string sPath)
        {
            return CONTAINS_AN_INVALID_PATH_CHARACTER.IsMatch(sPath);
        }

        public static bool ContainsInvalidFileNameCharacters(string fileName)
        {
            return CONTAINS_AN_INVALID_FILE_NAME_CHARACTER.IsMatch(fileName);
        }

        /// <summary>
        /// Only FileInfo construction is tried, which does not touch the disk, so existence is not
        /// checked. Null raises ArgumentNullException, which the ArgumentException handler catches,
        /// so null yields false. Exceptions other than the three caught here reach the caller.
        /// </summary>
        public static bool IsValidPathFileInfo(string sPath)
        {
            FileInfo thePathInfo = null;
            try
            {
                thePathInfo = new FileInfo(sPath);
            }
            catch (ArgumentException)
            {
            }
            catch (PathTooLongException)
            {
            }
            catch (NotSupportedException)
            {
            }
            return null != thePathInfo;
        }

        /// <summary>
        /// The short-circuit order keeps null and empty strings away from the regex and FileInfo
        /// checks.
        /// </summary>
        public static bool IsValidPath(string sPath)
        {
            return !string.IsNullOrEmpty(sPath)
                && !ContainsInvalidPathCharacters(sPath)
                && IsValidPathFileInfo(sPath);
        }

        /// <summary>
        /// Decides by shape alone, not existence: a normalized path ending in a separator is a
        /// directory; otherwise it must have no extension. C:\repo\ and C:\repo pass, C:\repo\a.txt
        /// fails.
        /// </summary>
        public static bool IsValidWorkingTreeDirectory(string sPath)
        {
            if (!IsValidPath(sPath))
            {
                return false;
            }

            // if a path has invalid sub paths Path.GetFullPath throws an exception like System.IO.PathTooLongException
            // in that case we can only assume that it is no working tree directory
            var fullPath = string.Empty;
            try
            {
                fullPath = Path.GetFullPath(sPath);
            }
            catch
            {
                // just ignore failing path normalization
            }
            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }

            // Both separator styles are checked, so either trailing form counts as a directory.
            if (new[] { @"\", "/" }.Any(x => fullPath.EndsWith(x)))
            {
                return true;
            }

            // A dot in the last segment makes the extension non-empty, so a folder such as repo.v2
            // is rejected here.
            return string.IsNullOrWhiteSpace(Path.GetExtension(fullPath));
        }

        /// <summary>
        /// Any exception from LongPath.CheckForInvalidPathChars, whatever its reason, is reported
        /// as invalid characters.
        /// </summary>
        public static bool PathContainsInvalidPathChars(string path)
        {
            try
            {
                LongPath.CheckForInvalidPathChars(path);
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Compares whole segments split on both separators, with empty entries dropped.
        /// C:\a\.git\b contains .git, but C:\a\.github does not. The match is ordinal and
        /// case-sensitive.
        /// </summary>
        public static bool PathContainsSpecificFolder(string path, string folder)
        {
            var folderNames = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar },
                StringSplitOptions.RemoveEmptyEntries);
            return folderNames.Contains(folder);
        }

        /// <summary>
        /// The path must be non-blank and free of invalid characters. It must be rooted and not an
        /// existing file. It must parse as an absolute file URI and have no segment of 256 or more
        /// characters. It may have no invalid name characters, no . or .. segment and no .git
        /// segment. Checks run in that order and only the first failure is returned. A path that
        /// does not exist yet passes.
        /// </summary>
        public static ValidationResult IsValidGitProjectStoragePath(string gitProjectStoragePath)
        {
            var result = ValidationResult.OK;

            try
            {
                if (string.IsNullOrWhiteSpace(gitProjectStoragePath))
                {
                    result = ValidationResult.PathIncomplete;
                }
                else if (PathContainsInvalidPathChars(gitProjectStoragePath))
                {
                    result = ValidationResult.SyntaxError;
                }
                else if (!LongPath.IsPathRooted(gitProjectStoragePath))
                {
                    result = ValidationResult.PathNotRooted;
                }
                else if (LongPathFile.Exists(gitProjectStoragePath))
                {
                    result = ValidationResult.FileAlreadyExisting;
                }
                else if (!IsValidRootedPath(gitProjectStoragePath))
                {
                    result = ValidationResult.PathNotRooted;
                }
                else if (ContainsTooLongFolderNames(gitProjectStoragePath) || ContainsInvalidCharacters(gitProjectStoragePath, false, false))
                {
                    result = ValidationResult.SyntaxError;
                }
                else if (PathContainsSpecificFolder(gitProjectStoragePath, GIT_REPOSITORY_FOLDER))
                {
                    result = ValidationResult.GitRepositoryFolder;
                }
            }
            catch
            {
                // Any exception thrown by the checks above becomes Unknown instead of reaching the
                // caller.
                result = ValidationResult.Unknown;
            }

            return result;
        }

        /// <summary>
        /// Adds one rule to IsValidGitProjectStoragePath: an existing directory must have no
        /// entries, while a missing directory is still OK. The rule is only checked when the base
        /// result is OK.
        /// </summary>
        public static ValidationResult IsValidEmptyGitProjectStoragePath(string gitProjectStoragePath)
        {
            var result = IsValidGitProjectStoragePath(gitProjectStoragePath);
            if (result == ValidationResult.OK)
            {
                try
                {
                    // Only an existing directory is enumerated, and Any stops at the first entry
                    // found.
                    if (LongPathDirectory.Exists(gitProjectStoragePath)
                        && LongPathDirectory.EnumerateFileSystemEntries(gitProjectStoragePath).Any())
                    {
                        result = ValidationResult.DirectoryNotEmpty;
                    }
                }
                catch
                {
                    result = ValidationResult.Unknown;
                }
            }
            return result;
        }

        /// <summary>
        /// The source must be a valid, existing directory and the archive path must be
        /// syntactically valid. ZipFile.CreateFromDirectory throws if the archive file already
        /// exists.
        /// </summary>
        public static void CreateZipArchive(string sPath, string sZipPath)
        {
            if (!IsValidPath(sPath) || !Directory.Exists(sPath))
            {
                throw new ArgumentException("sPath: '" + sPath + "' is not a valid path.");
            }

            if (!IsValidPath(sZipPath))
            {
                throw new ArgumentException("sZipPath: '" + sZipPath + "' is not a valid path.");
            }

            ZipFile.CreateFromDirectory(sPath, sZipPath);
        }

        /// <summary>
        /// The target folder must exist and the archive must pass AuthFile.Exists.
        /// ZipFile.ExtractToDirectory throws if an extracted entry would overwrite an existing
        /// file.
        /// </summary>
        public static void ExtractZipArchive(string sZipPath, string sPath)
        {
            if (!IsValidPath(sPath) || !Directory.Exists(sPath))
            {
                throw new ArgumentException("sPath: '" + sPath + "' is not a valid path.");
            }

            if (!IsValidPath(sZipPath) || !AuthFile.Exists(sZipPath))
            {
                throw new ArgumentException("sZipPath: '" + sZipPath + "' is not a valid path.");
            }

            ZipFile.ExtractToDirectory(sZipPath, sPath);
        }

        /// <summary>
        /// Blank input returns without effect. A relative path is resolved against the current
        /// directory before deletion, and keepRootDir is passed on to LongPathDirectory.Delete.
        /// </summary>
        public static void DeleteDirectoryRecursive(string sTargetDir, bool keepRootDir = false)
        {
            if (string.IsNullOrWhiteSpace(sTargetDir))
            {
                return;
            }

            if (!LongPath.IsPathRooted(sTargetDir))
            {
                sTargetDir = Path.GetFullPath(sTargetDir);
            }

            LongPathDirectory.Delete(sTargetDir, true, true, true, keepRootDir);
        }

        /// <summary>
        /// Unlike the LongPath helpers, this uses Directory directly, which throws
        /// DirectoryNotFoundException for a missing folder.
        /// </summary>
        public static bool IsDirectoryEmpty(string sPath)
        {
            return !Directory.EnumerateFileSystemEntries(sPath).Any();
        }

        /// <summary>
        /// On Windows every / becomes \; where both separator constants are the same character, the
        /// string comes back unchanged.
        /// </summary>
        public static string UnifyPathSeparatorToWindows(string sPath)
        {
            return sPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }

        public static string UnifyPathSeparatorToUnix(string sPath)
        {
            return sPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// This method copies a directory and all nested subdirectories with files from sSourcePath to sDestinationPath.
        /// </summary>
        /// <param name="sSourcePath">The directory to copy from.</param>
        /// <param name="sDestinationPath">The directory to copy to.</param>
        public static void CopyDirectory(string sSourcePath, string sDestinationPath)
        {
            // Both paths are normalized so that the code below maps the source prefix onto
            // the destination consistently.
            sSourcePath = Path.GetFullPath(sSourcePath);
            sDestinationPath = Path.GetFullPath(sDestinationPath);

            // Directories are created before files are copied, so every target folder exists.
            // Only the source prefix is rewritten, never later occurrences of the source text.
            foreach (var directoryPath in Directory.GetDirectories(sSourcePath, "*",
                SearchOption.AllDirectories))
            {
                // With source C:\src and directory C:\src\a\b, the suffix \a\b is trimmed to a\b,
                // giving D:\dst\a\b. Without the trim, Path.Combine would return the rooted suffix
                // alone.
                var destinationDirectoryPath = Path.Combine(sDestinationPath, directoryPath.Substring(sSourcePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                if (!Directory.Exists(destinationDirectoryPath))
                {
                    Directory.CreateDirectory(destinationDirectoryPath);
                }
            }

            foreach (var filePath in Directory.GetFiles(sSourcePath, "*",
                SearchOption.AllDirectories))
            {
                var destinationFilePath = Path.Combine(sDestinationPath, filePath.Substring(sSourcePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                AuthFile.Copy(filePath, destinationFilePath, true);
            }
        }

        /// <summary>
        /// Both paths are turned into file URIs and Uri.MakeRelativeUri takes the difference. The
        /// result is then given native separators and unescaped. Base C:\repo and path
        /// C:\repo\src\a.object give src\a.object.
        /// </summary>
        public static string MakeRelative(string path, string basePath)
        {
            var baseUri = basePath;

            // Root path can't have a single slash at the end removed, we build a Uri out of it.
            if (!baseUri.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // Without the trailing separator, MakeRelativeUri treats the last folder as a file
                // name, and the example above would give repo\src\a.object.
                baseUri += Path.DirectorySeparatorChar;
            }

            var uriFolder = CreateFileUri(baseUri);
            var uriName = CreateFileUri(path);

            var relativeUri = uriFolder.MakeRelativeUri(uriName);
            // Unescaping turns sequences such as %20 back into spaces after the separators are
            // swapped.
            return Uri.UnescapeDataString(relativeUri.ToString().Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Walks up with Path.GetDirectoryName until it returns null or empty, which happens at a
        /// root or at a bare name. C:\a\b\c.txt steps through C:\a\b and C:\a to C:\, and a
        /// relative a\b ends at a.
        /// </summary>
        public static string GetRootFolder(string path)
        {
            while (true)
            {
                var parent = Path.GetDirectoryName(path);
                if (string.IsNullOrEmpty(parent))
                {
                    break;
                }

                path = parent;
            }
            return path;
        }

        public static Uri CreateFileUri(string filePath)
        {
            var isPathRooted = LongPath.IsPathRooted(filePath);
            var uriKind = isPathRooted ? UriKind.Absolute : UriKind.Relative;
            if (isPathRooted && !filePath.StartsWith(Uri.UriSchemeFile, StringComparison.InvariantCultureIgnoreCase))
            {
                // Addresses CD-112489 with respect to invalid backslash characters in file paths
                return new Uri(Uri.UriSchemeFile + Uri.SchemeDelimiter + filePath, uriKind);
            }
            return new Uri(filePath, uriKind);
        }

        /// <summary>
        /// Reading IsFile or LocalPath on a relative URI raises InvalidOperationException, and then
        /// the original string is returned. The ArgumentException for an absolute non-file URI is
        /// not caught here and reaches the caller.
        /// </summary>
        public static string GetFilePath(Uri uri)
        {
            var result = string.Empty;
            try
            {
                if (!uri.IsFile)
                {
                    throw new ArgumentException("Not a file URI", nameof(uri));
                }

                result = uri.LocalPath;
            }
            catch (InvalidOperationException)
            {
                // Addresses CD-133059 "Both scheme and port number must be specified for this operation" exception
                result = uri.OriginalString;
            }
            return result;
        }

        /// <summary>
        /// Any failure, including the non-file ArgumentException from GetFilePath, falls back to
        /// the whole URI string instead of a name.
        /// </summary>
        public static string GetFileName(Uri uri)
        {
            try
            {
                return LongPath.GetFileName(GetFilePath(uri));
            }
            catch
            {
                return uri.ToString();
            }
        }

        /// <summary>
        /// Null or empty gives an empty array. Leading or doubled separators leave no empty
        /// segments, so \a\\b gives a and b.
        /// </summary>
        public static string[] SplitPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new string[0];
            }
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            return path.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string RemoveDriveOrNetworkShareFromPath(string path)
        {
            // Drops whatever Path.GetPathRoot reports as the root, so C:\x\y becomes x\y.
            return path.Substring(Path.GetPathRoot(path).Length);
        }

        /// <summary>
        /// The root is removed before splitting so that the colon in C: is not tested against the
        /// file-name characters, which include it. Dot segments are allowed unless the flags say
        /// otherwise.
        /// </summary>
        public static bool ContainsInvalidCharacters(string path, bool allowSingleDot = true, bool allowDoubleDot = true)
        {
            if (ContainsInvalidPathCharacters(path))
            {
                return true;
            }
            var folders = SplitPath(RemoveDriveOrNetworkShareFromPath(path));
            foreach (var folder in folders)
            {
                if (ContainsInvalidFileNameCharacters(folder)
                   || !allowSingleDot && String.Equals(folder, ".")
                   || !allowDoubleDot && String.Equals(folder, ".."))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The limit applies to each segment separately, not to the whole path; a 256-character
        /// folder name already counts as too long.
        /// </summary>
        public static bool ContainsTooLongFolderNames(string path)
        {
            var folders = SplitPath(path);
            foreach (var folder in folders)
            {
                if (folder.Length >= 256)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Relies on Uri parsing alone: only strings that parse as absolute URIs with the file
        /// scheme pass, such as C:\x.
        /// </summary>
        public static bool IsValidRootedPath(string path)
        {
            return Uri.TryCreate(path, UriKind.Absolute, out var uri) 
                && null != uri && uri.IsFile;
        }

        /// <summary>
        /// Requires a rooted path to a file that does not exist yet, inside an existing directory,
        /// with extension .project or .library. The first failing check wins, and syntax problems
        /// are caught before all others. Null makes the regex throw and ends up Unknown, while an
        /// empty string fails the FileInfo test and gives SyntaxError.
        /// </summary>
        public static ValidationResult IsValidProjectFilePath(string projectFilePath)
        {
            var result = ValidationResult.OK;

            try
            {
                if (ContainsInvalidPathCharacters(projectFilePath) || !IsValidPathFileInfo(projectFilePath))
                {
                    return ValidationResult.SyntaxError;
                }
                var projectDirectoryPath = string.IsNullOrWhiteSpace(projectFilePath) ? string.Empty : LongPath.GetDirectoryName(projectFilePath);
                var projectFileName = string.IsNullOrWhiteSpace(projectFilePath) ? string.Empty : LongPath.GetFileName(projectFilePath);
                // The extension is taken from the file name only, so a dot in a folder does not
                // count: C:\p.v\file gives PathIncomplete.
                var projectFileExtension = Path.GetExtension(projectFileName);
                if (string.IsNullOrWhiteSpace(projectFilePath)
                    || string.IsNullOrWhiteSpace(projectDirectoryPath)
                    || string.IsNullOrWhiteSpace(projectFileName)
                    || string.IsNullOrWhiteSpace(projectFileExtension))
                {
                    result = ValidationResult.PathIncomplete;
                }
                else if (!LongPath.IsPathRooted(projectFilePath))
                {
                    result = ValidationResult.PathNotRooted;
                }
                else if (!LongPathDirectory.Exists(projectDirectoryPath))
                {
                    result = ValidationResult.PathNotExisting;
                }
                else if (LongPathFile.Exists(projectFilePath))
                {
                    result = ValidationResult.FileAlreadyExisting;
                }
                else if (!IsValidProjectFileExtension(projectFileExtension))
                { 
                    result = ValidationResult.WrongFileExtension;
                }
            }
            catch
            {
                result = ValidationResult.Unknown;
            }

            return result;
        }

        private static bool IsValidProjectFileExtension(string projectFileExtension)
        {
            switch (projectFileExtension)
            {
                case ProjectFileExtension.LIBRARY:
                case ProjectFileExtension.PROJECT:
                    return true;
                default:
                    return false;
            }
        }
    }
}
