using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The list a selection request works on: staging the unstaged entries or unstaging the staged ones.
    /// </summary>
    public enum GitSelectionVerificationOperation
    {
        [ReleasedEnumMember]
        Undefined = -1,
        [ReleasedEnumMember]
        None = 0,
        [ReleasedEnumMember]
        StageGitVirtualProjectNodes,
        [ReleasedEnumMember]
        UnstageGitVirtualProjectNodes,
        [ReleasedEnumMember]
        Revert,
    }
}
