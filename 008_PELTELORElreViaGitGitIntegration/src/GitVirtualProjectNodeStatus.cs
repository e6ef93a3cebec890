using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The state of a node of the virtual project used for selection verification.
    /// </summary>
    public enum GitVirtualProjectNodeStatus
    {
        [ReleasedEnumMember]
        Root,
        [ReleasedEnumMember]
        NotModified,
        [ReleasedEnumMember]
        Added,
        [ReleasedEnumMember]
        Modified,
        [ReleasedEnumMember]
        Missing,
        [ReleasedEnumMember]
        Untracked,
        [ReleasedEnumMember]
        Conflicted,
        [ReleasedEnumMember]
        Deleted,
        [ReleasedEnumMember]
        Ignored,
        [ReleasedEnumMember]
        Removed,
        [ReleasedEnumMember]
        Unstaged,
    }
}
