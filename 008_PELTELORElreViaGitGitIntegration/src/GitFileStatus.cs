/*
 * A flag set describing a file's status. Bits 0 to 4 are index changes, bits 7 to 12 are
 * working-tree changes and unreadability, then come Ignored and Conflicted, so one value can
 * combine an index bit with a working-tree bit. Unaltered is 0, so test for it with equality:
 * HasFlag(Unaltered) is true for every value.
 */
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The status flags of a file, as Git reports them.
    /// </summary>
    [Flags]
    public enum GitFileStatus
    {
        [ReleasedEnumMember]
        Unaltered = 0,
        [ReleasedEnumMember]
        NewInIndex = 1 << 0,
        [ReleasedEnumMember]
        ModifiedInIndex = 1 << 1,
        [ReleasedEnumMember]
        DeletedFromIndex = 1 << 2,
        [ReleasedEnumMember]
        RenamedInIndex = 1 << 3,
        [ReleasedEnumMember]
        TypeChangeInIndex = 1 << 4,
        [ReleasedEnumMember]
        NewInWorkdir = 1 << 7,
        [ReleasedEnumMember]
        ModifiedInWorkdir = 1 << 8,
        [ReleasedEnumMember]
        DeletedFromWorkdir = 1 << 9,
        [ReleasedEnumMember]
        TypeChangeInWorkdir = 1 << 10,
        [ReleasedEnumMember]
        RenamedInWorkdir = 1 << 11,
        [ReleasedEnumMember]
        Unreadable = 1 << 12,
        [ReleasedEnumMember]
        Ignored = 1 << 14,
        [ReleasedEnumMember]
        Conflicted = 1 << 15,
        /// <summary>
        /// 1 &lt;&lt; 31 sets the sign bit of int, so Nonexistent equals int.MinValue, a negative
        /// number.
        /// </summary>
        [ReleasedEnumMember]
        Nonexistent = 1 << 31,
    }
}
