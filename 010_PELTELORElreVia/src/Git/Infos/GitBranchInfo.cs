/*
 * Takes a snapshot of a core branch for the UI. The private constructor copies names and flags
 * from IGitBranch once, along with four values of its tracked branch when there is one, so later
 * changes to the branch are not seen. CreateGitBranchInfo is the only way to create an instance
 * and maps a null branch to null. GitBranchInfoCollection builds a read-only list from a core
 * branch collection by passing each branch through that factory.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Infos
{
    /// <summary>What the UI shows of a branch, read once from the core's branch.</summary>
    public class GitBranchInfo
    {
        private GitBranchInfo(IGitBranch gitBranch)
        {
            CanonicalName = gitBranch.CanonicalName;
            FriendlyName = gitBranch.FriendlyName;
            RemoteName = gitBranch.RemoteName;
            IsRemote = gitBranch.IsRemote;
            IsTracking = gitBranch.IsTracking;
            IsCurrentRepositoryHead = gitBranch.IsCurrentRepositoryHead;
            UpstreamBranchCanonicalName = gitBranch.UpstreamBranchCanonicalName;
            // TrackedBranch is read once into a local; when it is null, all four TrackedBranch*
            // properties stay null or false.
            IGitBranch trackedBranch = gitBranch.TrackedBranch;
            if (trackedBranch != null)
            {
                TrackedBranchCanonicalName = trackedBranch.CanonicalName;
                TrackedBranchFriendlyName = trackedBranch.FriendlyName;
                TrackedBranchRemoteName = trackedBranch.RemoteName;
                TrackedBranchIsTracking = trackedBranch.IsTracking;
            }
        }

        /// <summary>Null for a null branch.</summary>
        public static GitBranchInfo CreateGitBranchInfo(IGitBranch gitBranch)
        {
            // Null passes through, so a collection built from a branch collection that holds null
            // also holds null.
            return gitBranch == null ? null : new GitBranchInfo(gitBranch);
        }

        public string CanonicalName { get; }

        /// <summary>
        /// Feeds DisplayName: the current branch main tracking origin/main shows as "* main -&gt;
        /// origin/main", a non-current branch without tracking as "  dev".
        /// </summary>
        public string FriendlyName { get; }

        /// <summary>As `git branch` lists it: the current branch marked with '*', a tracked branch after '->'.</summary>
        public string DisplayName => (IsCurrentRepositoryHead ? "* " : "  ") + FriendlyName + (TrackedBranchFriendlyName != null ? " -> " + TrackedBranchFriendlyName : string.Empty);

        public string RemoteName { get; }

        public bool IsRemote { get; }

        public bool IsTracking { get; }

        public bool IsCurrentRepositoryHead { get; }

        public string UpstreamBranchCanonicalName { get; }

        public string TrackedBranchCanonicalName { get; }

        public string TrackedBranchFriendlyName { get; }

        public string TrackedBranchRemoteName { get; }

        public bool TrackedBranchIsTracking { get; }
    }

    public class GitBranchInfoCollection : ReadOnlyCollection<GitBranchInfo>
    {
        /// <summary>
        /// ToList copies the mapped sequence once, so the core collection is enumerated only at
        /// construction.
        /// </summary>
        private GitBranchInfoCollection(IEnumerable<GitBranchInfo> branches)
            : base(branches.ToList())
        {
        }

        public static GitBranchInfoCollection CreateGitBranchInfoCollection(IGitBranchCollection gitBranchCollection)
        {
            // The method group passes each branch through CreateGitBranchInfo.
            return new GitBranchInfoCollection(gitBranchCollection.Select(GitBranchInfo.CreateGitBranchInfo));
        }
    }
}
