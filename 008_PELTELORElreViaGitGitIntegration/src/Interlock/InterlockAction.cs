/*
 * Lists the Git operations an interlock check can be asked about, from Init and Clone through
 * branch, remote and reset actions.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Interlock
{
    /// <summary>
    /// Values are implicit from zero in declaration order, so Init is 0 and RollbackWorkingTree is
    /// 27. Inserting a member anywhere but the end changes the numbers of all later members.
    /// </summary>
    public enum InterlockAction
    {
        [ReleasedEnumMember]
        Init,
        [ReleasedEnumMember]
        Resynchronize,
        [ReleasedEnumMember]
        Add,
        [ReleasedEnumMember]
        Commit,
        [ReleasedEnumMember]
        Clone,
        [ReleasedEnumMember]
        Deinit,
        [ReleasedEnumMember]
        Status,
        [ReleasedEnumMember]
        Merge,
        [ReleasedEnumMember]
        Branch,
        [ReleasedEnumMember]
        BranchCopy,
        [ReleasedEnumMember]
        BranchDelete,
        [ReleasedEnumMember]
        BranchSetUpstreamTo,
        [ReleasedEnumMember]
        BranchUnsetUpstream,
        [ReleasedEnumMember]
        BranchTrack,
        [ReleasedEnumMember]
        Checkout,
        [ReleasedEnumMember]
        Pull,
        [ReleasedEnumMember]
        Push,
        [ReleasedEnumMember]
        Remote,
        [ReleasedEnumMember]
        Fetch,
        [ReleasedEnumMember]
        RemoteAdd,
        [ReleasedEnumMember]
        RemoteRemove,
        [ReleasedEnumMember]
        RemoteRename,
        [ReleasedEnumMember]
        RemoteSetUrl,
        [ReleasedEnumMember]
        ProjectSettings,
        [ReleasedEnumMember]
        MoveRepository,
        [ReleasedEnumMember]
        ResetHard,
        [ReleasedEnumMember]
        ResetMixed,
        /// <summary>
        /// The trailing comma lets a new action be appended at the end without touching this line.
        /// </summary>
        [ReleasedEnumMember]
        RollbackWorkingTree,
    }
}
