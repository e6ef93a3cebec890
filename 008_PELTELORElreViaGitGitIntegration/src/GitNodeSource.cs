using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Where a Git node was read from.
    /// </summary>
    public enum GitNodeSource
    {
        [ReleasedEnumMember]
        None,
        [ReleasedEnumMember]
        History,
        [ReleasedEnumMember]
        Commit,
        [ReleasedEnumMember]
        Head,
        [ReleasedEnumMember]
        Index,
        [ReleasedEnumMember]
        Working,
    }
}
