/*
 * Holds the one Git project setting that the settings view shows, the storage path, and compares
 * instances by that path alone. Update copies the path from any IGitProjectSettings source and
 * falls back to an empty string when the source is null.
 */
namespace PELTELOR.ElreVia.Git.Views.ProjectSettings {
    using PELTELOR.ElreVia.Git.GitIntegration;
    using System;

    public sealed class GitProjectSettingsModel : IEquatable<GitProjectSettingsModel>, IGitProjectSettings, IEquatable<IGitProjectSettings> {
        /// <summary>
        /// Only another GitProjectSettingsModel can be equal here; any other implementation casts
        /// to null and so yields false.
        /// </summary>
        public bool Equals(IGitProjectSettings other) {
            return Equals(other as GitProjectSettingsModel);
        }

        public bool Equals(GitProjectSettingsModel other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return this.GitProjectStoragePath.Equals(other.GitProjectStoragePath);
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (this.GetType() != obj.GetType()) {
                return false;
            }

            return this.Equals(obj as GitProjectSettingsModel);
        }

        public override int GetHashCode() {
            unchecked {
                // Example: 17 * 23 gives 391, which is added to the path's hash; unchecked lets
                // the sum wrap instead of throwing on overflow.
                return 17 * 23 + this.GitProjectStoragePath.GetHashCode();
            }
        }

        public void Update(IGitProjectSettings gitProjectSettings) {
            GitProjectStoragePath = gitProjectSettings == null ? string.Empty : gitProjectSettings.GitProjectStoragePath;
        }

        public string GitProjectStoragePath { get; private set; } = string.Empty;
    }
}
