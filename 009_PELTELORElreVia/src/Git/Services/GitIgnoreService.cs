namespace PELTELOR.ElreVia.Git.Services
{
    using System;
    using System.IO;

    /// <summary>
    /// The git ignore file service.
    /// </summary>
    public class GitIgnoreService : GitFilesService
    {
        /// <summary>
        /// The git ignore major version number
        /// </summary>
        public const int GIT_IGNORE_MAJOR_VERSION = 1;

        /// <summary>
        /// The git ignore minor version number
        /// </summary>
        public const int GIT_IGNORE_MINOR_VERSION = 0;

        /// <summary>
        /// The git ignore build number
        /// </summary>
        public const int GIT_IGNORE_BUILD_NUMBER = 0;

        /// <summary>
        /// The git ignore revision number
        /// </summary>
        public const int GIT_IGNORE_REVISION_NUMBER = 0;

        /// <summary>
        /// The current gitignore version
        /// </summary>
        public static readonly Version CURRENT_GIT_IGNORE_VERSION = new Version(
            GIT_IGNORE_MAJOR_VERSION,
            GIT_IGNORE_MINOR_VERSION,
            GIT_IGNORE_BUILD_NUMBER,
            GIT_IGNORE_REVISION_NUMBER);

        /// <summary>
        /// The Git ignore object GUID
        /// </summary>
        public static readonly Guid GIT_IGNORE_OBJECT_GUID = new Guid("47DEE33C-3B2B-4E83-96EA-2961147744EF");

        /// <summary>
        /// The GIT_IGNORE file name
        /// </summary>
        public const string GIT_IGNORE_FILE_NAME = ".gitignore";

        /// <summary>
        /// The content of the GIT_IGNORE file
        /// </summary>
        public const string GIT_IGNORE_FILE_CONTENT =
            "\r\n" +
            "# Ignore everything\r\n" +
            "/*\r\n" +
            "\r\n" +
            "# Do not ignore .gitignore files\r\n" +
            "!.gitignore\r\n" +
            "!*/.gitignore\r\n" +
            "\r\n" +
            "# Do not ignore .gitattributes files\r\n" +
            "!.gitattributes\r\n" +
            "!*/.gitattributes\r\n" +
            "\r\n" +
            "# Do not ignore .gitkeep files\r\n" +
            "!.gitkeep\r\n" +
            "!*/.gitkeep\r\n" +
            "\r\n" +
            "# Do not ignore the directory /{0}\r\n" +
            "!{0}/\r\n" +
            "\r\n" +
            "# Ignore *.ours and *.theirs files in \r\n" +
            "{0}/**/*.ours\r\n" +
            "{0}/**/*.theirs\r\n" +
            "\r\n" +
            "# Ignore .apsession\r\n" +
            ".apsession\r\n";
        /// <summary>
        /// Writes a Git ignore file (.gitignore) to ignore all files that are not objects in the provided directory.
        /// </summary>
        /// <param name="sDirectoryPath">The directory path.</param>
        public static void UpdateGitIgnoreFile(string sDirectoryPath)
        {
            // Puts the working tree subdirectory into each "{0}" slot, so that directory stays
            // tracked while its *.ours and *.theirs files stay ignored. The template has no other
            // braces, so string.Format accepts it.
            string currentGitIgnoreFileContent = string.Format(GIT_IGNORE_FILE_CONTENT, WORKING_TREE_REPOSITORY_SUBDIRECTORY);
            // The ignore version is passed along with the content so the base class can compare it
            // with the file on disk.
            UpdateGitFile(sDirectoryPath, GIT_IGNORE_FILE_NAME, currentGitIgnoreFileContent, CURRENT_GIT_IGNORE_VERSION);
        }

        /// <summary>
        /// Deletes a Git ignore file (.gitignore).
        /// </summary>
        /// <param name="sDirectoryPath">The directory path.</param>
        public static void DeleteGitIgnoreFile(string sDirectoryPath)
        {
            // Only the ignore file is deleted; the attributes file stays.
            DeleteGitFile(sDirectoryPath, GIT_IGNORE_FILE_NAME);
        }

        /// <summary>
        /// Writes ignore from the stream to the provided file path and directory.
        /// </summary>
        /// <param name="stream">The stream that will be copied.</param>
        /// <param name="sDirectoryPath">The file path.</param>
        public static void ArchiveGitIgnoreFile(Stream stream, string sDirectoryPath)
        {
            // Copies the stream into the ignore file of the given directory; the base class does
            // the actual write.
            ArchiveGitFile(stream, sDirectoryPath, GIT_IGNORE_FILE_NAME);
        }

        /// <summary>
        /// Restores the git ignore file.
        /// </summary>
        /// <param name="stream">The stream that will be copied.</param>
        /// <param name="sDirectoryPath">The file path.</param>
        public static void RestoreGitIgnoreFile(Stream stream, string sDirectoryPath)
        {
            // Mirrors ArchiveGitIgnoreFile, restoring the ignore file from the stream.
            RestoreGitFile(stream, sDirectoryPath, GIT_IGNORE_FILE_NAME);
        }
    }
}
