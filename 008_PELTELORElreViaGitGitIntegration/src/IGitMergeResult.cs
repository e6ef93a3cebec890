using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The outcome of a merge or pull.
    /// </summary>
    [ReleasedInterface]
    public interface IGitMergeResult
    {
        GitMergeStatus GitMergeStatus { get; }

        IGitCommit GitCommit { get; }

        bool HasConflicts { get; }
    }
}
