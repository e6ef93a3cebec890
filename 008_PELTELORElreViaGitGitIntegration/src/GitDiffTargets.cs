using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// What a node is compared with.
    /// </summary>
    public enum GitDiffTargets
    {
        [ReleasedEnumMember]
        Head,
        [ReleasedEnumMember]
        Index,
        [ReleasedEnumMember]
        Working,
    }
}
