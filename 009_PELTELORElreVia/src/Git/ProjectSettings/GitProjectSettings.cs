/*
 * Holds the one Git setting a project keeps, its storage path, as a serializable, duplicable
 * object. Equality and the hash code both depend only on that path. The parameterless constructor
 * chains with an empty string, so a default instance equals any other instance whose path is
 * empty.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.ProjectSettings
{
    [TypeGuid("{B8D6CF0C-AADD-4A6F-B2E2-59584303929C}")]
    [StorageVersion("1.0.0.0")]
    public sealed class GitProjectSettings : GenericObject2, IEquatable<GitProjectSettings>, IGitProjectSettings
    {
        public GitProjectSettings() : this(string.Empty)
        {
        }

        public GitProjectSettings(string gitProjectStoragePath)
        {
            GitProjectStoragePath = gitProjectStoragePath;
        }

        [DefaultSerialization("GitProjectStoragePath")]
        [StorageVersion("1.0.0.0")]
        [DefaultDuplication(DuplicationMethod.Deep)]
        public string GitProjectStoragePath { get; private set; }

        public bool Equals(IGitProjectSettings other)
        {
            // A settings object of another implementing type becomes null through the cast and so
            // compares unequal.
            return Equals(other as GitProjectSettings);
        }

        public bool Equals(GitProjectSettings other)
        {
            if (null == other)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // string.Equals is ordinal and case-sensitive, so C:\Repo and C:\repo are different
            // settings.
            return GitProjectStoragePath.Equals(other.GitProjectStoragePath);
        }

        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            // An object of any other runtime type is unequal before the typed comparison runs.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as GitProjectSettings);
        }

        public override int GetHashCode()
        {
            // The constant part is the same for every instance, so the hash varies only with the
            // path, which matches the path-based Equals.
            return unchecked(17 * 23) + GitProjectStoragePath.GetHashCode();
        }
    }
}
