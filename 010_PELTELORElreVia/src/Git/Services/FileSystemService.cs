using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO.Compression;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Services
{
    /// <summary>
    /// Path checks, zip handling, directory copy and delete, and conversions between paths and file
    /// URIs.
    /// </summary>
    public static class FileSystemService
    {
        private const string GIT_REPOSITORY_FOLDER = ".git";

        #region Path Validation
        
        /// <summary>
        /// One character class built from the platform's invalid path characters, escaped so none
        /// of them act as regex syntax.
        /// </summary>
        private static readonly Regex CONTAINS_AN_INVALID_PATH_CHARACTER =
            new Regex("[" + Regex.Escape(new string(Path.GetInvalidPathChars())) + "]");

        private static readonly Regex CONTAINS_AN_INVALID_FILE_NAME_CHARACTER =
            new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");
        
        public static bool ContainsInvalidPathCharacters(string sPath)
        {
            return CONTAINS_AN_INVALID_PATH_CHARACTER.IsMatch(sPath);
        }

        public static bool ContainsInvalidFileNameCharacters(string fileName)
        {
            return CONTAINS_AN_INVALID_FILE_NAME_CHARACTER.IsMatch(fileName);
        }

        /// <summary>
        /// True when FileInfo accepts the path; the file does not have to exist. A null path throws
        /// ArgumentNullException, which is not caught here.
        /// </summary>
        public static bool IsValidPathFileInfo(string sPath)
        {
            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(sPath);
            }
            catch (ArgumentException ) { }
            catch (PathTooLongException ) { }
            catch (NotSupportedException ) { }

            return fileInfo != null;
        }

        /// <summary>
        /// Short-circuits on null or empty first, so the later checks never see a null path.
        /// </summary>
        public static bool IsValidPath(string sPath)
        {
            return (!string.IsNullOrEmpty(sPath))
                && (!ContainsInvalidPathCharacters(sPath))
                && IsValidPathFileInfo(sPath);
        }

        public static bool IsValidWorkingTreeDirectory(string sPath)
        {
            if (! IsValidPath(sPath))
            {
                // Note: This includes paths that are no fully qualified absolute paths !
                return false;
            }

            // Starts empty so a failed GetFullPath leads to the false return below.
            string thePath = string.Empty;
            try
            {
                // this is necessary, because Uri.CheckSchemeName(scheme) uses
                // the path's first token (with ':') as scheme.
                thePath = Path.GetFullPath(sPath);
            } catch { }

            if (string.IsNullOrEmpty(thePath))
            {
                return false;
            }

            // Es ist ein Ordner, wenn das \ am Ende steht - in diesem Falle nicht überprüfen, denn der Dateiname bildet sich dann aus der letzten Ordnerangabe (e.g. .EXE)
            string[] checkStrings = { @"\", "/" };
            // A trailing separator marks a folder, so its last segment is not checked for an
            // extension.
            if (checkStrings.Any(x => thePath.EndsWith(x)))
            {
                return true;
            }

            // thePath is no directory:
            return string.IsNullOrWhiteSpace(Path.GetExtension(thePath));
        }


        /// <summary>
        /// Reports invalid characters by catching whatever CheckForInvalidPathChars throws, so any
        /// other exception from it also counts as invalid.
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
        /// Compares whole segments, so ".git" matches "C:\\a\\.git\\b" but not "C:\\a\\.gitx"; the
        /// comparison is case-sensitive.
        /// </summary>
        public static bool PathContainsSpecificFolder(string path, string folder)
        {
            // Allows both \ and /
            // path.Contains(folder) won't work because \.git\ will also return true for e.g. computer\.git\otherfolder
            string[] folders = path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar },
                                          StringSplitOptions.RemoveEmptyEntries);

            return folders.Contains(folder);
        }

        /// <summary>
        /// Checks run in order and the first failing one decides the result; any exception becomes
        /// Unknown instead of escaping.
        /// </summary>
        public static ValidationResult IsValidGitProjectStoragePath(string gitProjectStoragePath)
        {
            ValidationResult validationResult = ValidationResult.OK;

            try
            {
                if (string.IsNullOrWhiteSpace(gitProjectStoragePath))
                {
                    validationResult = ValidationResult.PathIncomplete;
                }
                else if (PathContainsInvalidPathChars(gitProjectStoragePath))
                {
                    validationResult = ValidationResult.SyntaxError;
                }
                else if (!LongPath.IsPathRooted(gitProjectStoragePath))
                {
                    validationResult = ValidationResult.PathNotRooted;
                }
                // Path is a file, not a directory.
                else if (LongPathFile.Exists(gitProjectStoragePath))
                {
                    validationResult = ValidationResult.FileAlreadyExisting;
                }
                // Git project storage Path is not a valid rooted path
                else if (!IsValidRootedPath(gitProjectStoragePath))
                {
                    validationResult = ValidationResult.PathNotRooted;
                }
                else if (ContainsTooLongFolderNames(gitProjectStoragePath) || 
                    ContainsInvalidCharacters(gitProjectStoragePath, allowSingleDot: false, allowDoubleDot: false))
                {
                    validationResult = ValidationResult.SyntaxError;
                }
                // Path contains a '.git' folder.
                else if (PathContainsSpecificFolder(gitProjectStoragePath, GIT_REPOSITORY_FOLDER))
                {
                    validationResult = ValidationResult.GitRepositoryFolder;
                }
            }
            catch
            {
                validationResult = ValidationResult.Unknown;
            }
            
            return validationResult;
        }

        /// <summary>
        /// Adds to the storage path checks that an existing folder must be empty; a folder that
        /// does not exist yet passes.
        /// </summary>
        public static ValidationResult IsValidEmptyGitProjectStoragePath(string gitProjectStoragePath)
        {
            ValidationResult validationResult = IsValidGitProjectStoragePath(gitProjectStoragePath);
            
            if (validationResult == ValidationResult.OK)
            {
                try
                {
                    // Path is an existing (non-file) folder.
                    if (LongPathDirectory.Exists(gitProjectStoragePath) && 
                        LongPathDirectory.EnumerateFileSystemEntries(gitProjectStoragePath, null, SearchOption.TopDirectoryOnly).Any())
                    {
                        validationResult = ValidationResult.DirectoryNotEmpty;
                    }
                }
                catch
                {
                    validationResult = ValidationResult.Unknown;
                }
            }

            return validationResult;
        }
        #endregion

        #region Archiving
        /// <summary>
        /// The source must be an existing directory; the zip path only has to be syntactically
        /// valid, and ZipFile throws if that file already exists.
        /// </summary>
        public static void CreateZipArchive(string sPath, string sZipPath)
        {
            if (!IsValidPath(sPath) || !Directory.Exists(sPath))
            {
                throw new ArgumentException("sPath: " + "'" + sPath + "'" + " is not a valid path.");
            }

            if (!IsValidPath(sZipPath))
            {
                throw new ArgumentException("sZipPath: " + "'" + sZipPath + "'" + " is not a valid path.");
            }

            // add folder content to zip-file:
            ZipFile.CreateFromDirectory(sPath, sZipPath);
        }

        /// <summary>
        /// Both the target directory and the archive must already exist; ZipFile throws if an entry
        /// would overwrite an existing file.
        /// </summary>
        public static void ExtractZipArchive(string sZipPath, string sPath)
        {
            if (!IsValidPath(sPath) || !Directory.Exists(sPath))
            {
                throw new ArgumentException("sPath: " + "'" + sPath + "'" + " is not a valid path.");
            }

            if (!IsValidPath(sZipPath) || !AuthFile.Exists(sZipPath))
            {
                throw new ArgumentException("sZipPath: " + "'" + sZipPath + "'" + " is not a valid path.");
            }

            ZipFile.ExtractToDirectory(sZipPath, sPath);
        }
        #endregion

        #region File and Directory Handling

        /// <summary>
        /// Relative paths are resolved against the current directory before deleting; blank input
        /// returns without doing anything.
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

            // Failures are ignored, so some files may remain afterwards; keepRootDir empties the
            // folder but keeps the folder itself.
            LongPathDirectory.Delete(sTargetDir, true /*recursive*/, true /*remove readonly attributes*/, true /*ignore failure*/, keepRootDir);
        }

        public static bool IsDirectoryEmpty(string sPath)
        {
            return !Directory.EnumerateFileSystemEntries(sPath).Any();
        }

        #endregion

        #region Paths

        public static string UnifyPathSeparatorToWindows(string sPath)
        {
            return sPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }

        public static string UnifyPathSeparatorToUnix(string sPath)
        {
            return sPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Directories are created first so every file copy below has an existing target folder.
        /// </summary>
        public static void CopyDirectory(string sSourcePath, string sDestinationPath)
        {
            sSourcePath = Path.GetFullPath(sSourcePath);
            sDestinationPath = Path.GetFullPath(sDestinationPath);

            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sSourcePath, "*", SearchOption.AllDirectories))
            {
                // Only the leading source path is swapped, never later occurrences of it.
                string dirPathDestination = Path.Combine(sDestinationPath, dirPath.Substring(sSourcePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                if (!Directory.Exists(dirPathDestination))
                {
                    Directory.CreateDirectory(dirPathDestination);
                }
            }

            //Copy all the files & Replaces any files with the same name
            foreach (string path in Directory.GetFiles(sSourcePath, "*", SearchOption.AllDirectories))
            {
                string destinationFilePath = Path.Combine(sDestinationPath, path.Substring(sSourcePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                // The last argument overwrites files that already exist at the destination.
                AuthFile.Copy(path, destinationFilePath, true);
            }
        }

        /// <summary>
        /// The trailing separator makes the base count as a folder; without it MakeRelativeUri
        /// treats its last segment as a file and drops it. E.g. "C:\\a\\b\\c.txt" against "C:\\a"
        /// gives "b\\c.txt".
        /// </summary>
        public static string MakeRelative(string path, string basePath)
        {
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath = basePath + Path.DirectorySeparatorChar.ToString();
            }

            Uri baseUri = CreateFileUri(basePath);
            Uri dirUri = CreateFileUri(path);
            // Unescaping turns "%20" and similar back into the original characters.
            return Uri.UnescapeDataString(baseUri.MakeRelativeUri(dirUri).ToString().Replace('/', Path.DirectorySeparatorChar));
        }


        /// <summary>
        /// Walks up with GetDirectoryName until it returns null or empty; for "C:\\a\\b" that is
        /// "C:\\", and for a relative "a\\b" it is "a".
        /// </summary>
        public static string GetRootFolder(string path)
        {
            while (true)
            {
                string temp = Path.GetDirectoryName(path);
                if (String.IsNullOrEmpty(temp))
                    break;
                path = temp;
            }
            return path;
        }     
        
        public static Uri CreateFileUri(string filePath)
        {
            bool isRooted = LongPath.IsPathRooted(filePath);
            var uriKind = isRooted ? UriKind.Absolute : UriKind.Relative;

            if (isRooted && !filePath.StartsWith(Uri.UriSchemeFile, StringComparison.InvariantCultureIgnoreCase))
            {
                return new Uri(Uri.UriSchemeFile + Uri.SchemeDelimiter + filePath, uriKind);
            }
            return new Uri(filePath, uriKind);
        }

        public static string GetFilePath(Uri uri)
        {
            string filepath = string.Empty;
            try
            {
                // Only for URI representing local files filepath != uri.OriginalString.
                // Throws InvalidOperationException if uri.IsAbsoluteUri == false.
                if (!uri.IsFile)
                {
                    throw new ArgumentException(@"Not a file URI", "uri");
                }

                filepath = uri.LocalPath;
            }
            catch (InvalidOperationException)
            {
                // in that case for a relative path uri.OriginalString is the prefect file path:
                filepath = uri.OriginalString;
            }

            return filepath;
        }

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
        /// Splits a given path into the pieces the consists.
        /// e.g. splitting up "C:\\Data\\FOLDER\\FILE.txt" will yield the following string[]: "Data", "FOLDER", "FILE.txt"
        /// </summary>
        /// <param name="path">Path to split</param>
        /// <returns>String[] which contains all pieces (each piece contains anything that is not a slash or backslash)</returns>
        public static string[] SplitPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new string[0];
            }

            char[] splitter = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string[] pieces = path.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            return pieces;
        }

        /// <summary>
        /// Removes the drive or network share from a path.
        /// e.g. input: C:\\Data\\FOLDER\\FILE.txt will yield the following output: "Data\\FOLDER\\FILE.txt"
        /// </summary>
        /// <param name="path">Path from which the root should be removed</param>
        /// <returns>Path without root</returns>
        public static string RemoveDriveOrNetworkShareFromPath(string path)
        {
            // Throws if the path has no root information to measure, and returns the path
            // unchanged when the root is empty.
            return path.Substring(Path.GetPathRoot(path).Length);
        }

        /// <summary>
        /// Checks if a given path contains any invalid characters (in any of its tokens/elements; GetInvalidFileNameChars essentially).
        /// e.g. 1. C:\Temp\invalid~<folder²³/oops.txt => true
        /// e.g. 2. C:\Temp\clean-folder\foo.txt => false
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns>True if path contains invalid characters; false otherwise</returns>
        public static bool ContainsInvalidCharacters(string path, bool allowSingleDot = true, bool allowDoubleDot = true)
        {
            // does the path contain path chars
            if (ContainsInvalidPathCharacters(path))
            {
                return true;
            }

            // iterate over every part of the path and check below criteria:
            foreach (string pathPart in SplitPath(RemoveDriveOrNetworkShareFromPath(path)))
            {
                //e.g. fail on Path.GetInvalidFileNameChars
                if (ContainsInvalidFileNameCharacters(pathPart))
                {
                    return true;
                }

                // check single dot - this isn't captures by GetInvalidFileNameChars:
                if (!allowSingleDot && String.Equals(pathPart, "."))
                {
                    return true;
                }

                // check double dot / parent dir - this isn't captures by GetInvalidFileNameChars:
                if (!allowDoubleDot && String.Equals(pathPart, ".."))
                {
                    return true;
                }
            }

            // Path does not contain anything we don't want it to contain, return positively:
            return false;
        }

        /// <summary>
        /// Checks whether a given path contains "too long" tokens. e.g. C:\Path\TOO-LONG-SOMETHING\foo would return true
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns>True if path contains too long tokens; false otherwise</returns>
        public static bool ContainsTooLongFolderNames(string path)
        {
            // split path into parts:
            foreach (var pathPart in SplitPath(path))
            {
                // path to long?
                if (pathPart.Length >= 256)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsValidRootedPath(string path)
        {
            // e.g. what about file://something?
            Uri uri;
            // Only URIs that parse as absolute and use the file scheme pass, so http and other
            // schemes are rejected.
            return Uri.TryCreate(path, UriKind.Absolute, out uri) && null != uri && uri.IsFile;
        }

        #endregion

        public static class ProjectFileExtension
        {
            public const string PROJECT = ".project";
            public const string LIBRARY = ".library";
        }

        /// <summary>
        /// Returns SyntaxError right away for bad characters; the remaining checks run in order and
        /// the first failure decides the result.
        /// </summary>
        public static ValidationResult IsValidProjectFilePath(string projectFilePath)
        {
            ValidationResult validationResult = ValidationResult.OK;

            try
            {
                // e.g. invalid characters (https://msdn.microsoft.com/en-us/library/system.io.path.getinvalidpathchars%28v=vs.110%29.aspx)
                if (ContainsInvalidPathCharacters(projectFilePath) || !IsValidPathFileInfo(projectFilePath))
                {
                    return ValidationResult.SyntaxError;
                }

                // get data about path:
                string projectDirectory = string.IsNullOrWhiteSpace(projectFilePath) ? string.Empty : LongPath.GetDirectoryName(projectFilePath);
                string projectFileName = string.IsNullOrWhiteSpace(projectFilePath) ? string.Empty : LongPath.GetFileName(projectFilePath);
                string projectFileExtension = Path.GetExtension(projectFileName);

                // syntax checks:
                if (string.IsNullOrWhiteSpace(projectFilePath) ||
                    string.IsNullOrWhiteSpace(projectDirectory) ||
                    string.IsNullOrWhiteSpace(projectFileName) ||
                    string.IsNullOrWhiteSpace(projectFileExtension))
                {
                    validationResult = ValidationResult.PathIncomplete;
                }
                // no rooted path at all - either no filename and/or project folder
                else if (!LongPath.IsPathRooted(projectFilePath))
                {
                    validationResult = ValidationResult.PathNotRooted;
                }
                // project directory doesn't exist
                else if (!LongPathDirectory.Exists(projectDirectory))
                {
                    validationResult = ValidationResult.PathNotExisting;
                }
                // project file already exists, so user can't create a new file with used filename
                else if (LongPathFile.Exists(projectFilePath))
                {
                    validationResult = ValidationResult.FileAlreadyExisting;
                }
                // project file extension is invalid
                else if (!IsValidProjectFileExtension(projectFileExtension))
                {
                    validationResult = ValidationResult.WrongFileExtension;
                }
            }
            catch
            {
                validationResult = ValidationResult.Unknown;
            }
            
            return validationResult;
        }

        private static bool IsValidProjectFileExtension(string projectFileExtension)
        {
            // The comparison is case-sensitive, so ".PROJECT" is rejected.
            return projectFileExtension == ProjectFileExtension.PROJECT
                || projectFileExtension == ProjectFileExtension.LIBRARY;
        }

        public enum ValidationResult
        {
            OK,
            SyntaxError,
            PathIncomplete,
            PathNotRooted,
            PathNotExisting,
            FileAlreadyExisting,
            DirectoryNotEmpty,
            WrongFileExtension,
            GitRepositoryFolder,
            Unknown
        }
    }
}
