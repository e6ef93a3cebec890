/*
 * Wraps one LibGit2Sharp status entry as a value that holds a translated file status, the file
 * path and a node, all set only in the constructor. Instances come only from the two static
 * factories. Those factories run the LibGit2Sharp state through GitFileStatusTranslatorService and
 * differ only in the boolean they pass. The coarser GitObjectStatus is never stored; it is
 * recomputed from the flags on each read by a fixed-priority lookup. Equality and hashing use
 * status and path alone.
 */
using System;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    public sealed class GitStatusEntry : IGitStatusEntry, IEquatable<GitStatusEntry>
    {
        public GitFileStatus ObjectFileStatus { get; private set; }
        public string ObjectFilePath { get; private set; }
        /// <summary>
        /// Derived on every access, so it cannot drift from ObjectFileStatus.
        /// </summary>
        public GitObjectStatus GitObjectStatus
        {
            get
            {
                return TranslateGitFileStatusToGitObjectStatus(ObjectFileStatus);
            }
        }
        /// <summary>
        /// Carried along with the entry but ignored by Equals and GetHashCode.
        /// </summary>
        public IGitNode GitNode { get; private set; }

        private GitStatusEntry()
        {
        }

        private GitStatusEntry(GitStatusEntry gitStatusEntry)
        {
        }

        /// <summary>
        /// The only constructor that assigns state; both factories go through it.
        /// </summary>
        private GitStatusEntry(GitFileStatus gitFileStatus, string objectFilePath, IGitNode gitNode)
        {
            ObjectFileStatus = gitFileStatus;
            ObjectFilePath = objectFilePath;
            GitNode = gitNode;
        }

        /// <summary>
        /// Compares the raw flag value and the path with ordinal string equality, so two entries
        /// for the same path and status are equal whatever their GitNode.
        /// </summary>
        public bool Equals(GitStatusEntry other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ObjectFileStatus.Equals(other.ObjectFileStatus)
                && ObjectFilePath.Equals(other.ObjectFilePath);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The class is sealed, so this admits only GitStatusEntry instances before the cast.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as GitStatusEntry);
        }

        /// <summary>
        /// Hashes the derived GitObjectStatus rather than the raw flags; because that value is a
        /// function of ObjectFileStatus, entries equal under Equals still hash alike. With
        /// component hashes a and b this is 8993 + 23a + b, wrapping on overflow in an unchecked
        /// context.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + GitObjectStatus.GetHashCode();
            hash = (hash * 23) + ObjectFilePath.GetHashCode();
            return hash;
        }

        /// <summary>
        /// The static object.Equals returns true for two nulls and false when only one side is
        /// null. Otherwise it calls the overridden Equals.
        /// </summary>
        public static bool operator ==(GitStatusEntry left, GitStatusEntry right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(GitStatusEntry left, GitStatusEntry right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Nonexistent is matched by exact equality. Any other value is tested flag by flag and the
        /// first hit wins: index flags first, then working-directory flags, then Unreadable,
        /// Ignored, Conflicted and Unaltered. For example, a value carrying both ModifiedInIndex
        /// and ModifiedInWorkdir yields ModifiedInIndex.
        /// </summary>
        public static GitObjectStatus TranslateGitFileStatusToGitObjectStatus(GitFileStatus objectFileStatus)
        {
            if (GitFileStatus.Nonexistent == objectFileStatus)
            {
                return GitObjectStatus.Invalid;
            }
            else
            {
                // Fallback returned at the end of the chain when none of the tested flags is set.
                GitObjectStatus result = GitObjectStatus.Unaltered;
                if (objectFileStatus.HasFlag(GitFileStatus.NewInIndex))
                {
                    return GitObjectStatus.NewInIndex;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.ModifiedInIndex))
                {
                    return GitObjectStatus.ModifiedInIndex;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.DeletedFromIndex))
                {
                    return GitObjectStatus.DeletedFromIndex;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.RenamedInIndex))
                {
                    return GitObjectStatus.RenamedInIndex;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.TypeChangeInIndex))
                {
                    return GitObjectStatus.TypeChangeInIndex;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.NewInWorkdir))
                {
                    return GitObjectStatus.NewInWorkdir;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.ModifiedInWorkdir))
                {
                    return GitObjectStatus.ModifiedInWorkdir;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.DeletedFromWorkdir))
                {
                    return GitObjectStatus.DeletedFromWorkdir;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.TypeChangeInWorkdir))
                {
                    return GitObjectStatus.TypeChangeInWorkdir;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.RenamedInWorkdir))
                {
                    return GitObjectStatus.RenamedInWorkdir;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.Unreadable))
                {
                    return GitObjectStatus.Unreadable;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.Ignored))
                {
                    return GitObjectStatus.Ignored;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.Conflicted))
                {
                    return GitObjectStatus.Conflicted;
                }
                else if (objectFileStatus.HasFlag(GitFileStatus.Unaltered))
                {
                    return GitObjectStatus.Unaltered;
                }
                else
                { 
                    return result;
                }
            }
        }

        /// <summary>
        /// Passes true to the translator; the working-tree factory below is identical except that
        /// it passes false.
        /// </summary>
        public static GitStatusEntry CreateGitIndexStatusEntry(
            LibGit2Sharp.StatusEntry objectFileStatusEntry, 
            IGitNode gitNode)
        {
            return new GitStatusEntry(
                GitFileStatusTranslatorService.Translate(
                    objectFileStatusEntry.State, true),
                objectFileStatusEntry.FilePath,
                gitNode);
        }

        /// <summary>
        /// Same as the index factory but translates the state with false.
        /// </summary>
        public static GitStatusEntry CreateGitWorkingTreeStatusEntry(LibGit2Sharp.StatusEntry objectFileStatusEntry, IGitNode gitNode)
        {
            return new GitStatusEntry(
                GitFileStatusTranslatorService.Translate(
                    objectFileStatusEntry.State, false),
                objectFileStatusEntry.FilePath,
                gitNode);
        }
    }
}
