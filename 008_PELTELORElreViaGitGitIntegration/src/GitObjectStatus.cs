using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The state of an object's file in the index or the working tree.
    /// </summary>
    public enum GitObjectStatus
    {
        [ReleasedEnumMember]
        Invalid,
        [ReleasedEnumMember]
        Unaltered,
        [ReleasedEnumMember]
        NewInIndex,
        [ReleasedEnumMember]
        ModifiedInIndex,
        [ReleasedEnumMember]
        DeletedFromIndex,
        [ReleasedEnumMember]
        RenamedInIndex,
        [ReleasedEnumMember]
        TypeChangeInIndex,
        [ReleasedEnumMember]
        NewInWorkdir,
        [ReleasedEnumMember]
        ModifiedInWorkdir,
        [ReleasedEnumMember]
        DeletedFromWorkdir,
        [ReleasedEnumMember]
        TypeChangeInWorkdir,
        [ReleasedEnumMember]
        RenamedInWorkdir,
        [ReleasedEnumMember]
        Unreadable,
        [ReleasedEnumMember]
        Ignored,
        [ReleasedEnumMember]
        Conflicted,
        [ReleasedEnumMember]
        Nonexistent,
        /// <summary>The object is transient: it has no file.</summary>
        [ReleasedEnumMember]
        Transient,
        /// <summary>The status is being read; it is not known yet.</summary>
        [ReleasedEnumMember]
        Suspended,
        /// <summary>A project one of whose objects has a change.</summary>
        [ReleasedEnumMember]
        HasChanges,
    }
}
