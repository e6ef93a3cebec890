/*
 * Wraps a prebuilt map from object GUID to that object's Git status entries and answers queries
 * over it: three dirtiness flags, lookups by GUID or by file path, and a flat enumeration of all
 * entries. Instances come from CreateGitRepositoryStatus, which keeps the given dictionary by
 * reference. Later changes to that dictionary therefore show up in lookups and enumeration, but
 * not in a dirtiness flag that has already been read. Path-based lookups turn the path into a GUID
 * with UtilsService.ComputeObjectGuid and then use the same dictionary key.
 */
namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.Git.Services;
    using PELTELOR.ElreVia.GitShared;

    /// <summary>
    /// The Git repository status class
    /// </summary>
    public class GitRepositoryStatus : IGitRepositoryStatus
    {
        /// <summary>
        /// Each GUID maps to a list that may hold several entries; GetIndexStatusEntry and
        /// GetWorkingTreeStatusEntry pick one entry from that list.
        /// </summary>
        private readonly IDictionary<Guid, IList<IGitStatusEntry>> _statusByGuid;

        private readonly System.Lazy<bool> m_lazyIsDirty;

        private readonly System.Lazy<bool> m_lazyIsIndexDirty;

        private readonly System.Lazy<bool> m_lazyIsWorkingTreeDirty;

        private GitRepositoryStatus()
        {
        }

        private GitRepositoryStatus(GitRepositoryStatus gitRepositoryStatus)
        {
        }

        private GitRepositoryStatus(IDictionary<Guid, IList<IGitStatusEntry>> statusByGuid)
        {
            _statusByGuid = statusByGuid;

            // Counts every entry except Ignored and Invalid, so untracked or index-only
            // changes also make the repository dirty. Evaluated once on first read; the dictionary
            // is not re-read afterwards.
            m_lazyIsDirty = new System.Lazy<bool>(() => _statusByGuid.Any(guidAndStatus => guidAndStatus.Value.Any(statusEntry => statusEntry.GitObjectStatus != GitObjectStatus.Ignored && statusEntry.GitObjectStatus != GitObjectStatus.Invalid)));

            // An entry makes the index dirty when its status is nonzero and HasIndexState reports
            // an index flag; unlike the other two flags, Ignored and Invalid are not excluded
            // here.
            m_lazyIsIndexDirty = new System.Lazy<bool>(
                () => _statusByGuid.Any(
                    guidAndStatus => guidAndStatus.Value.Any(
                        statusEntry =>
                            statusEntry.GitObjectStatus != 0
                            && statusEntry.GitObjectStatus.HasIndexState())));

            // Working-tree changes count only when the entry is neither Ignored nor Invalid,
            // matching the exclusions of IsDirty.
            m_lazyIsWorkingTreeDirty = new System.Lazy<bool>(
                () => _statusByGuid.Any(
                    guidAndStatus => guidAndStatus.Value.Any(
                        statusEntry =>
                            statusEntry.GitObjectStatus.HasWorkingTreeState()
                            && statusEntry.GitObjectStatus != GitObjectStatus.Ignored
                            && statusEntry.GitObjectStatus != GitObjectStatus.Invalid)));
        }

        /// <summary>
        /// Swaps the platform's primary separator for the alternate one, so on Windows "a\b.object"
        /// becomes "a/b.object"; where both separators are '/', the string comes back unchanged,
        /// and null or empty input is returned as given.
        /// </summary>
        public static string TranslateFilePathToGitFilePath(string sFilePath)
        {
            return !string.IsNullOrEmpty(sFilePath) ? sFilePath.Replace($"{Path.DirectorySeparatorChar}", $"{Path.AltDirectorySeparatorChar}") : sFilePath;
        }

        /// <inheritdoc/>
        public IEnumerable<string> GetObjectFilePath(Guid objectGuid)
        {
            IList<IGitStatusEntry> statusList;

            if (_statusByGuid.TryGetValue(objectGuid, out statusList))
            {
                // This is a lazy projection over the stored list, so it reflects the list's
                // contents when it is enumerated, not when it is returned.
                return statusList.Select(
                    (IGitStatusEntry statusEntry) => statusEntry.ObjectFilePath);
            }

            // An unknown GUID yields an empty sequence rather than null, so callers can enumerate
            // without checking.
            return new List<string>();
        }

        public bool IsDirty => m_lazyIsDirty.Value;

        public bool IsWorkingTreeDirty => m_lazyIsWorkingTreeDirty.Value;

        public bool IsIndexDirty => m_lazyIsIndexDirty.Value;
        /// <summary>
        /// Hashes the path to a GUID and tests only for the key; it never compares against the
        /// stored ObjectFilePath values.
        /// </summary>
        public bool Contains( string objectFilePath)
        {
            Guid guid = UtilsService.ComputeObjectGuid(objectFilePath);
            return this._statusByGuid.ContainsKey((guid));
        }

        /// <summary>
        /// True when any path stored for this GUID hashes back to a key that is present; an unknown
        /// GUID has no paths and gives false.
        /// </summary>
        public bool Contains(Guid objectGuid)
        {
            return this.GetObjectFilePath(objectGuid).Any(path => this.Contains(path));
        }

        /// <summary>
        /// Throws ArgumentException for an unknown GUID; use TryGetValue to probe without an
        /// exception.
        /// </summary>
        public IList<IGitStatusEntry> this[Guid objectGuid]
        {
            get
            {
                IList<IGitStatusEntry> gitStatusEntries = null;
                if (!this.TryGetValue(objectGuid, out gitStatusEntries))
                {
                    throw new ArgumentException($"objectGuid: '{objectGuid}' is invalid.");
                }

                return gitStatusEntries;
            }
        }

        public IGitStatusEntry GetIndexStatusEntry(Guid objectGuid)
        {
            IList<IGitStatusEntry> gitStatusEntries = null;
            this.TryGetValue(objectGuid, out gitStatusEntries);
            return gitStatusEntries.GetIndexStatus();
        }

        public IGitStatusEntry GetWorkingTreeStatusEntry(Guid objectGuid)
        {
            IList<IGitStatusEntry> gitStatusEntries = null;
            this.TryGetValue(objectGuid, out gitStatusEntries);
            return gitStatusEntries.GetWorkingTreeStatus();
        }

        public bool TryGetValue(Guid objectGuid, out IList<IGitStatusEntry> gitStatusEntries)
        {
            gitStatusEntries = null;

            return this._statusByGuid.TryGetValue(objectGuid, out gitStatusEntries);
        }

        /// <summary>
        /// On success this hands back the stored list itself as an IEnumerable, not a copy; on
        /// failure the out value is null.
        /// </summary>
        public bool TryGetValue(string objectFilePath, out IEnumerable<IGitStatusEntry> gitStatusEntries)
        {
            Guid guid = UtilsService.ComputeObjectGuid(objectFilePath);

            if (this._statusByGuid.ContainsKey(guid))
            {
                gitStatusEntries = _statusByGuid[guid];
                return true;
            }

            gitStatusEntries = null;
            return false;
        }

        public IEnumerator<IGitStatusEntry> GetEnumerator()
        {
            // Copies every entry into a new list when called, grouped by GUID in dictionary order,
            // so dictionary changes made after the call do not affect the returned enumerator.
            List<IGitStatusEntry> enumerationResult = new List<IGitStatusEntry>();
            foreach (IList<IGitStatusEntry> iGitStatusEntries in this._statusByGuid.Values)
            {
                enumerationResult.AddRange(iGitStatusEntries);
            }

            return enumerationResult.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public static GitRepositoryStatus CreateGitRepositoryStatus(IDictionary<Guid, IList<IGitStatusEntry>> statusByGuid)
        {
            return new GitRepositoryStatus(statusByGuid);
        }
    }
}
