/*
 * Wraps a single LibGit2Sharp commit together with a caller-supplied Guid. It exposes the commit's
 * SHA, author, date and messages as strings, plus the list of file changes the commit introduces.
 * Instances are made by CreateGitCommit, which refuses a null commit. Even so, the string
 * properties fall back to empty strings, and the date to the current time, whenever the commit is
 * null. GetTreeEntryChangesList diffs the commit's tree against each parent's tree and wraps every
 * changed entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ElreVia.Git.GitIntegration;
using LibGit2Sharp;

using System.Globalization;


namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    #region GitCommit

    /// <summary> 
    /// Member of the implementation of IGitCommit
    /// <see cref="WorkingTree.GitRepository.GitCommit"/> 
    /// </summary> 
    public sealed class GitCommit : IGitCommit
    {

        /// <summary>
        /// Defaults to Guid.Empty; GitCommitLog.Add(commit) passes that same value when no Guid is
        /// given.
        /// </summary>
        private readonly Guid m_objectGuid = Guid.Empty;
        private readonly LibGit2Sharp.Commit m_commit;
        public const string RFC2822_FORMAT = "ddd dd MMM HH:mm:ss yyyy K";  //Tue 21 Nov 09:15:18 2006 +0100

        #region public properties

        public LibGit2Sharp.Commit Commit => m_commit;
        public Guid ObjectGuid => m_objectGuid;

        public string ShaString => ((null != m_commit) ? m_commit.Sha : string.Empty);

        /// <summary>
        /// Joins the author's name and email, with the email placed in angle brackets after a
        /// space.
        /// </summary>
        public string AuthorString => ((null != m_commit) ? m_commit.Author.Name + " <" + m_commit.Author.Email + ">" : string.Empty);

        /// <summary>
        /// Formats the author date, not the committer date, with the invariant culture, so day and
        /// month names do not depend on the thread culture.
        /// </summary>
        public string DateString => ((null != m_commit) ? DateTimeOffset.ToString(RFC2822_FORMAT, CultureInfo.InvariantCulture) : string.Empty);

        public string MessageShortString => ((null != m_commit) ? m_commit.MessageShort : string.Empty);

        public string MessageString => ((null != m_commit) ? m_commit.Message : string.Empty);

        /// <summary>
        /// Author timestamp. With no commit it returns the current time, so the value changes
        /// between reads.
        /// </summary>
        public DateTimeOffset DateTimeOffset => ((null != m_commit) ? m_commit.Author.When : DateTimeOffset.Now);

        #endregion public properties

        #region public methods

        public IList<IGitTreeEntryChanges> GetTreeEntryChangesList()
        {
            IList<IGitTreeEntryChanges> gitTreeEntryChangesList = new List<IGitTreeEntryChanges>();

            if (null != m_commit)
            {
                // The diff API lives on the repository, reached through the commit's
                // IBelongToARepository link.
                IRepository repository = ((IBelongToARepository)m_commit).Repository;
                if (0 < m_commit.Parents.Count())
                {
                    // A merge commit is diffed against each parent separately. A file that differs
                    // from both parents is therefore listed once per parent, each entry tagged
                    // with that parent's SHA.
                    foreach (Commit parent in m_commit.Parents)
                    {
                        TreeChanges changedFiles = repository.Diff.Compare<TreeChanges>(parent.Tree, m_commit.Tree);
                        foreach (TreeEntryChanges treeEntryChanges in changedFiles)
                        {
                            IGitTreeEntryChanges gitTreeEntryChanges = GitTreeEntryChanges.CreateGitTreeEntryChanges(treeEntryChanges, parent.Sha, null);
                            gitTreeEntryChangesList.Add(gitTreeEntryChanges);
                        }
                    }
                }
                else
                {
                    // A root commit has no parent tree, so null is passed as the old tree. These
                    // entries carry no parent SHA.
                    TreeChanges changedFiles = repository.Diff.Compare<TreeChanges>(null, m_commit.Tree);
                    foreach (TreeEntryChanges treeEntryChanges in changedFiles)
                    {
                        IGitTreeEntryChanges gitTreeEntryChanges = GitTreeEntryChanges.CreateGitTreeEntryChanges(treeEntryChanges, null, null);
                        gitTreeEntryChangesList.Add(gitTreeEntryChanges);
                    }
                }
            }

            // Returns an empty list, never null, when there is nothing to report.
            return gitTreeEntryChangesList;
        }

        #endregion public methods

        #region constructors
        private GitCommit()
        {

        }

        private GitCommit(GitCommit gitCommit)
        {

        }

        private GitCommit(LibGit2Sharp.Commit commit, Guid objectGuid)
        {
            m_commit = commit;
            m_objectGuid = objectGuid;
        }

        public static GitCommit CreateGitCommit(LibGit2Sharp.Commit commit, Guid objectGuid)
        {
            if (null == commit)
                throw new ArgumentNullException("commit");
            return new GitCommit(commit, objectGuid);
        }

        #endregion constructors
    }

    #endregion GitCommit

}
