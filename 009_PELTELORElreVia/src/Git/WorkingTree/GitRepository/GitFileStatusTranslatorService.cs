/*
 * Maps a LibGit2Sharp FileStatus flag set to a single GitFileStatus value by testing flags in a
 * fixed order and returning the first one set. With indexOnly true, the index flags are tested
 * first, and if none of them is set the method falls through to the working-tree checks. A value
 * with none of the tested flags maps to Unaltered.
 */
using System;

using PELTELOR.ElreVia.Git.GitIntegration;
using LibGit2Sharp;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    #region GitFileStatusTranslatorService

    public static class GitFileStatusTranslatorService
    {
        public static GitFileStatus Translate(FileStatus fileStatus, bool indexOnly = false)
        {
            // Nonexistent is handled before any flag test and returned directly.
            if (FileStatus.Nonexistent == fileStatus)
                return GitFileStatus.Nonexistent;

            // the indexOnly parameter defines whether fileStatus refers to the working tree or the index
            if (indexOnly)
            {
                // file status of the Index
                if (fileStatus.HasFlag(FileStatus.NewInIndex))
                {
                    // Order decides mixed statuses: NewInIndex|ModifiedInWorkdir gives NewInIndex
                    // when indexOnly is true and ModifiedInWorkdir when it is false.
                    return GitFileStatus.NewInIndex;
                }
                if (fileStatus.HasFlag(FileStatus.ModifiedInIndex))
                {
                    return GitFileStatus.ModifiedInIndex;
                }
                if (fileStatus.HasFlag(FileStatus.DeletedFromIndex))
                {
                    return GitFileStatus.DeletedFromIndex;
                }
                if (fileStatus.HasFlag(FileStatus.RenamedInIndex))
                {
                    return GitFileStatus.RenamedInIndex;
                }
                if (fileStatus.HasFlag(FileStatus.TypeChangeInIndex))
                {
                    return GitFileStatus.TypeChangeInIndex;
                }
            }

            // file status of the WorkingTreeDirectory
            if (fileStatus.HasFlag(FileStatus.NewInWorkdir))
            {
                // With indexOnly false, index flags are never tested, so a status holding only
                // ModifiedInIndex maps to Unaltered.
                return GitFileStatus.NewInWorkdir;
            }
            if (fileStatus.HasFlag(FileStatus.ModifiedInWorkdir))
            {
                return GitFileStatus.ModifiedInWorkdir;
            }
            if (fileStatus.HasFlag(FileStatus.DeletedFromWorkdir))
            {
                return GitFileStatus.DeletedFromWorkdir;
            }
            if (fileStatus.HasFlag(FileStatus.TypeChangeInWorkdir))
            {
                return GitFileStatus.TypeChangeInWorkdir;
            }
            if (fileStatus.HasFlag(FileStatus.RenamedInWorkdir))
            {
                return GitFileStatus.RenamedInWorkdir;
            }
            if (fileStatus.HasFlag(FileStatus.Unreadable))
            {
                return GitFileStatus.Unreadable;
            }
            if (fileStatus.HasFlag(FileStatus.Ignored))
            {
                return GitFileStatus.Ignored;
            }
            if (fileStatus.HasFlag(FileStatus.Conflicted))
            {
                return GitFileStatus.Conflicted;
            }

            // Reached for a status with no flags and for any flag combination not tested above.
            return GitFileStatus.Unaltered;
        }
    }

    #endregion GitFileStatusTranslatorService
}
