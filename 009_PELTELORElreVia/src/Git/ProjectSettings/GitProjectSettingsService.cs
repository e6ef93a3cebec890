using PELTELOR.ElreVia.Utilities;
using ELREVIA.Git.GitArchive;
using System.IO;
using System.Text;

namespace PELTELOR.ElreVia.Git.ProjectSettings
{
    /// <summary>
    /// Can be used to read git project settings from and write git project settings to the project as auxiliary file.
    /// </summary>
    public static class GitProjectSettingsService
    {
        #region consts

        /// <summary>
        /// The name of the auxiliary file that contains the git project settings.
        /// </summary>
        public const string AUXILIARY_FILE_ENTRY_NAME = "GitProjectSettings";
        #endregion

        #region private

        /// <summary>
        /// Serializes the settings with the environment's JSON archive writer using UTF-8, starting
        /// at the stream's current position; the caller owns the stream and disposes it.
        /// </summary>
        private static void SaveToStream(GitProjectSettings gitProjectSettings, Stream stream)
        {
            var jsonSerializer = APEnvironment.CreateJsonMultipleObjectArchiveWriter();
            jsonSerializer.Initialize(stream, Encoding.UTF8);
            jsonSerializer.Save(gitProjectSettings);
        }

        internal static void SaveToFile(GitProjectSettings gitProjectSettings, string fullFilePath)
        {
            // FileMode.Create truncates an existing file, so an older and longer settings file
            // leaves no trailing bytes behind.
            using (var stream = LongPathFile.Open(fullFilePath, FileMode.Create))
            {
                SaveToStream(gitProjectSettings, stream);
            }
        }

        /// <summary>
        /// Save the specified <paramref name="gitProjectSettings"/> as an auxiliary git
        /// project settings file inside the project.
        /// This overrides any existing git project settings file.
        /// Other auxiliary files are not affected.
        /// The project will be marked dirty after perfoming this operation.
        /// </summary>
        /// <param name="gitProjectSettings">
        /// The <see cref="GitProjectSettings"/> to be serialized as an auxiliary file.
        /// </param>
        /// <param name="projectHandle">
        /// The handle of the project where to serialize <paramref name="gitProjectSettings"/>.
        /// </param>
        public static void SaveToAuxiliaryFileEntry(GitProjectSettings gitProjectSettings, int projectHandle)
        {
            //save nothing if an entry with equal settings already exists
            if (EqualsExistingGitProjectSettings(projectHandle, gitProjectSettings))
            {
                return;
            }

            using (var memoryStream = new Utilities.ChunkedMemoryStream())
            {
                // The position is already zero on a new stream; setting it here states where
                // serialization starts.
                memoryStream.Position = 0;

                SaveToStream(gitProjectSettings, memoryStream);
                memoryStream.Flush();
                // The stream is rewound after writing so that PutAuxiliaryFileEntry reads the
                // serialized settings from the beginning and not from the end.
                memoryStream.Position = 0;

                //save as auxiliary file
                APEnvironment.ObjectMgr.PutAuxiliaryFileEntry(projectHandle, AUXILIARY_FILE_ENTRY_NAME, memoryStream);
            }
            // Runs only after the entry has been written. If serialization or the put throws, the
            // project is not marked dirty.
            SetProjectDirty(projectHandle);
        }

        /// <summary>
        /// A missing entry always counts as unequal, so the first save for a project always writes.
        /// Otherwise the stored settings are deserialized and compared with Equals. If the stored
        /// entry cannot be read as GitProjectSettings, ReadFromAuxiliaryFileEntry returns null and
        /// the Equals call throws.
        /// </summary>
        internal static bool EqualsExistingGitProjectSettings(int projectHandleForExistingObject, GitProjectSettings otherObject)
        {
            return HasAuxiliaryFileEntry(projectHandleForExistingObject) &&
                        (ReadFromAuxiliaryFileEntry(projectHandleForExistingObject).Equals(otherObject));
        }

        private static void SetProjectDirty(int projectHandle)
        {
            // A handle with no matching project is skipped silently by the null-conditional call.
            APEnvironment.Engine.Projects.GetProjectByHandle(projectHandle)?.SetDirty();
        }

        private static GitProjectSettings ReadFromStream(Stream stream)
        {
            var jsonDeserializer = APEnvironment.CreateJsonMultipleObjectArchiveReader();
            jsonDeserializer.Initialize(stream);
            // The "as" cast yields null when the archive holds some other object type, so callers
            // receive null instead of an InvalidCastException.
            return jsonDeserializer.Load() as GitProjectSettings;
        }

        /// <summary>
        /// Read a <see cref="GitProjectSettings"/> from the specified <paramref name="fullFilePath"/>.
        /// </summary>
        /// <param name="fullFilePath">
        /// The full file path to the git project settings file, where to read the
        /// <see cref="GitProjectSettings"/> from.
        /// </param>
        /// <returns>
        /// The <see cref="GitProjectSettings"/> that has been read from the file
        /// or <see langword="null"/> if the project settings cannot be read.
        /// </returns>
        internal static GitProjectSettings ReadFromFile(string fullFilePath)
        {
            GitProjectSettings result = null;
            // FileMode.Open throws when the file does not exist, so null is returned only for
            // content that is not GitProjectSettings.
            using (var stream = LongPathFile.Open(fullFilePath, FileMode.Open))
            {
                result = ReadFromStream(stream);
            }
            return result;
        }

        /// <summary>
        /// Read a <see cref="GitProjectSettings"/> from the auxiliary file in the
        /// inside the specified project.
        /// </summary>
        /// <param name="projectHandle">
        /// The handle of the project for the <see cref="GitProjectSettings"/>.
        /// </param>
        /// <returns>
        /// The <see cref="GitProjectSettings"/> for the specified <paramref name="projectHandle"/>
        /// or <see langword="null"/> when not such auxilary file exists within the project.
        /// </returns>
        public static GitProjectSettings ReadFromAuxiliaryFileEntry(int projectHandle)
        {
            GitProjectSettings result = null;
            // The existence check keeps GetAuxiliaryFileEntry from being called for a project that
            // has no settings entry. In that case null is returned.
            if (APEnvironment.ObjectMgr.ExistsAuxiliaryFileEntry(projectHandle, AUXILIARY_FILE_ENTRY_NAME))
            {
                using (var memoryStream = new Utilities.ChunkedMemoryStream())
                {
                    APEnvironment.ObjectMgr.GetAuxiliaryFileEntry(projectHandle, AUXILIARY_FILE_ENTRY_NAME, memoryStream);
                    // The stream is rewound after GetAuxiliaryFileEntry fills it, because the
                    // reader needs to start at the first byte.
                    memoryStream.Position = 0;
                    result = ReadFromStream(memoryStream);
                }
            }
            return result;
        }

        /// <summary>
        /// Removes the aux file from the specified project.
        /// </summary>
        /// <param name="projectHandle">
        /// The handle of the project to be updated for removal of the <see cref="GitProjectSettings">git project setting</see>.
        /// </param>
        public static void RemoveAuxiliaryFileEntry(int projectHandle)
        {
            if (APEnvironment.ObjectMgr.ExistsAuxiliaryFileEntry(projectHandle, AUXILIARY_FILE_ENTRY_NAME))
            {
                // Putting a null stream under the entry name is the removal step. The project is
                // marked dirty only when an entry actually existed, so removing twice has no side
                // effect.
                APEnvironment.ObjectMgr.PutAuxiliaryFileEntry(projectHandle, AUXILIARY_FILE_ENTRY_NAME, null);
                SetProjectDirty(projectHandle);
            }
        }

        /// <summary>
        /// Checks the specified project for existing <see cref="GitProjectSettings">git project settings</see>.
        /// </summary>
        /// <param name="projectHandle">The handle of the project to check for existing <see cref="GitProjectSettings">git project settings</see>.</param>
        /// <returns><see langword="true"/> iff git project settings exists for the specified <paramref name="projectHandle"/>.</returns>
        public static bool HasAuxiliaryFileEntry(int projectHandle)
        {
            return APEnvironment.ObjectMgr.ExistsAuxiliaryFileEntry(projectHandle, AUXILIARY_FILE_ENTRY_NAME);
        }

        #endregion
    }
}
