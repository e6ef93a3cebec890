namespace PELTELOR.ElreVia.Git.Services
{
    using System;
    using System.IO;

    using global::LibGit2Sharp;

    /// <summary>
    /// The git attributes file service.
    /// <para>All files are merged with the ours merge strategy.</para>
    /// <para>Meta and object files are treated as binaries.</para>
    /// </summary>
    public class GitAttributesService : GitFilesService
    {
        /// <summary>
        /// The Git attributes major version number
        /// </summary>
        public const int GIT_ATTRIBUTES_MAJOR_VERSION = 1;

        /// <summary>
        /// The Git attributes minor version number
        /// </summary>
        public const int GIT_ATTRIBUTES_MINOR_VERSION = 0;

        /// <summary>
        /// The Git attributes build number
        /// </summary>
        public const int GIT_ATTRIBUTES_BUILD_NUMBER = 0;

        /// <summary>
        /// The Git attributes revision number
        /// </summary>
        public const int GIT_ATTRIBUTES_REVISION_NUMBER = 0;

        /// <summary>
        /// The current Git attributes version
        /// </summary>
        public static readonly System.Version CURRENT_GIT_ATTRIBUTES_VERSION = new System.Version(
            GIT_ATTRIBUTES_MAJOR_VERSION,
            GIT_ATTRIBUTES_MINOR_VERSION,
            GIT_ATTRIBUTES_BUILD_NUMBER,
            GIT_ATTRIBUTES_REVISION_NUMBER);

        /// <summary>
        /// The Git attributes object GUID
        /// </summary>
        public static readonly Guid GIT_ATTRIBUTES_OBJECT_GUID = new Guid("FA18E9E7-44D3-454E-B724-AC188E583424");

        /// <summary>
        /// The GIT_ATTRIBUTES file name
        /// </summary>
        public const string GIT_ATTRIBUTES_FILE_NAME = ".gitattributes";

        /// <summary>
        /// The ours merge driver configuration key.
        /// </summary>
        public const string DUMMY_OURS_MERGE_STRATEGY_CONFIG_KEY = "merge.ours.driver";

        /// <summary>
        /// The content of the GIT_ATTRIBUTES file
        /// </summary>
        public const string GIT_ATTRIBUTES_FILE_CONTENT =
            "\r\n" +
            "\r\n" +
            "# not try to merge files when they have conflicts, but rather use our side of the merge over others.\r\n" +
            "* merge=ours\r\n" +
            "\r\n" +
            "# tread these files as binaries\r\n" +
            "*.meta -text -diff\r\n" +
            "*.object -text -diff\r\n";

        /// <summary>
        /// Defines the ours merge driver in the local repository configuration if it is not defined yet.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public static void DefineDummyOursMergeStrategy(Repository repository)
        {
            // Already set to true, so the configuration is not written again. A missing key reads
            // as false and leads to the write below.
            if (repository.Config.GetValueOrDefault(DUMMY_OURS_MERGE_STRATEGY_CONFIG_KEY, false))
            {
                return;
            }
            // Sets the driver only in the repository's local configuration, leaving global and
            // system settings alone. The attributes content assigns merge=ours to every file,
            // which relies on this driver entry.
            repository.Config.Set(DUMMY_OURS_MERGE_STRATEGY_CONFIG_KEY, true, ConfigurationLevel.Local);
        }

        /// <summary>
        /// Updates the Git attributes file (.gitattributes) in the provided directory.
        /// </summary>
        /// <param name="sDirectoryPath">The file path.</param>
        public static void UpdateGitAttributesFile(string sDirectoryPath)
        {
            // Passes the attributes version along with the content so the base class can compare
            // it with the file on disk.
            UpdateGitFile(
                sDirectoryPath,
                GIT_ATTRIBUTES_FILE_NAME,
                GIT_ATTRIBUTES_FILE_CONTENT,
                CURRENT_GIT_ATTRIBUTES_VERSION);
        }

        /// <summary>
        /// Deletes a Git attributes file (.gitattributes).
        /// </summary>
        /// <param name="sDirectoryPath">The directory path.</param>
        public static void DeleteGitAttributesFile(string sDirectoryPath)
        {
            // Only the attributes file is deleted; any ignore file in the directory is left alone.
            DeleteGitFile(sDirectoryPath, GIT_ATTRIBUTES_FILE_NAME);
        }

        /// <summary>
        /// Writes attribute from the stream to the provided file path and directory.
        /// </summary>
        /// <param name="stream">The stream that will be copied.</param>
        /// <param name="sDirectoryPath">The file path.</param>
        public static void ArchiveGitAttributesFile(Stream stream, string sDirectoryPath)
        {
            // Copies the stream into the attributes file of the given directory; the base class
            // does the actual write.
            ArchiveGitFile(stream, sDirectoryPath, GIT_ATTRIBUTES_FILE_NAME);
        }

        /// <summary>
        /// Restores the git attributes file.
        /// </summary>
        /// <param name="stream">The stream that will be copied.</param>
        /// <param name="sDirectoryPath">The file path.</param>
        public static void RestoreGitAttributesFile(Stream stream, string sDirectoryPath)
        {
            // Mirrors ArchiveGitAttributesFile, restoring the attributes file from the stream.
            RestoreGitFile(stream, sDirectoryPath, GIT_ATTRIBUTES_FILE_NAME);
        }
    }
}
