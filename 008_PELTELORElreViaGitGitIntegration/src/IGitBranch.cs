/*
 * A read-only view of a local or remote branch: its names, whether it is the head, and its
 * tracking link. TrackedBranch returns the tracked branch as another IGitBranch, next to
 * UpstreamBranchCanonicalName.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// A local or remote Git branch.
    /// </summary>
    [ReleasedInterface]
    public interface IGitBranch
    {
        string CanonicalName { get; }

        string FriendlyName { get; }

        string RemoteName { get; }

        string UpstreamBranchCanonicalName { get; }

        bool IsCurrentRepositoryHead { get; }

        bool IsRemote { get; }

        bool IsTracking { get; }

        IGitBranch TrackedBranch { get; }
    }
}
