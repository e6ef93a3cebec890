/*
 * Outcome kinds of a merge, read through IGitMergeResult.GitMergeStatus. UpToDate is the default
 * value 0.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The outcome of a merge.
    /// </summary>
    public enum GitMergeStatus
    {
        [ReleasedEnumMember]
        UpToDate,
        [ReleasedEnumMember]
        FastForward,
        [ReleasedEnumMember]
        NonFastForward,
        [ReleasedEnumMember]
        Conflicts,
    }
}
