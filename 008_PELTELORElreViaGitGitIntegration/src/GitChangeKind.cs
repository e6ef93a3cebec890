/*
 * Tells how one entry differs between two trees. Unlike GitFileStatus it is not a flag set, so a
 * value holds one kind rather than combined bits. Unmodified is first, so it is the default value
 * 0.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// How an entry changed between two trees.
    /// </summary>
    public enum GitChangeKind
    {
        [ReleasedEnumMember]
        Unmodified,
        [ReleasedEnumMember]
        Added,
        [ReleasedEnumMember]
        Deleted,
        [ReleasedEnumMember]
        Modified,
        [ReleasedEnumMember]
        Renamed,
        [ReleasedEnumMember]
        Copied,
        [ReleasedEnumMember]
        Ignored,
        [ReleasedEnumMember]
        Untracked,
        [ReleasedEnumMember]
        TypeChanged,
        [ReleasedEnumMember]
        Unreadable,
        [ReleasedEnumMember]
        Conflicted,
    }
}
