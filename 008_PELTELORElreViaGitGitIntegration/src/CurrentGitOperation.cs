/*
 * Names the multi-step operation a repository is in the middle of, with None when there is none.
 * IGitIntegration.GetCurrentGitOperation returns it. Sequences are kept apart from single reverts
 * and cherry-picks, and rebase has plain, interactive and merge forms.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The operation a repository is in the middle of.
    /// </summary>
    public enum CurrentGitOperation
    {
        [ReleasedEnumMember]
        None,
        [ReleasedEnumMember]
        Merge,
        [ReleasedEnumMember]
        Revert,
        [ReleasedEnumMember]
        RevertSequence,
        [ReleasedEnumMember]
        Cherrypick,
        [ReleasedEnumMember]
        CherrypickSequence,
        [ReleasedEnumMember]
        Bisect,
        [ReleasedEnumMember]
        Rebase,
        [ReleasedEnumMember]
        RebaseInteractive,
        [ReleasedEnumMember]
        RebaseMerge,
        [ReleasedEnumMember]
        ApplyMailbox,
        [ReleasedEnumMember]
        ApplyMailboxOrRebase,
    }
}
