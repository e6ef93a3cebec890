using PELTELOR.ElreVia.Git.GitIntegration;
using LibGit2Sharp;
using System;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// A representation of a <see cref="GitMergeResult"/>.
    /// </summary>
    public class GitMergeResult : IGitMergeResult
    {
        #region Fields

        private readonly MergeResult m_mergeResult;
        private readonly GitCommit m_gitCommit;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Both parameterless and copy constructors leave the fields null, so GitMergeStatus would
        /// throw on an instance built through them.
        /// </summary>
        private GitMergeResult()
        {
            // needed for copy
        }

        private GitMergeResult(GitMergeResult gitMergeResult)
        {
            // needed for copy
        }

        /// <summary>
        /// The only constructor that fills the fields; reached through CreateGitMergeResult.
        /// </summary>
        private GitMergeResult(MergeResult mergeResult, GitCommit gitCommit)
        {
            m_mergeResult = mergeResult;
            m_gitCommit = gitCommit;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the merge status.
        /// </summary>
        public GitMergeStatus GitMergeStatus
        {
            // Translated on every read; an unmapped library status throws from the translator
            // instead of returning a value.
            get { return GitMergeStatusTranslator.Translate(m_mergeResult.Status); }
        }

        /// <summary>
        /// Gets the <see cref="IGitCommit"/>.
        /// </summary>
        public IGitCommit GitCommit
        {
            get { return m_gitCommit; }
        }

        /// <summary>
        /// Gets value indicating if has conflicts.
        /// </summary>
        public bool HasConflicts
        {
            // Inherits the translator's exception for unknown statuses, so reading this can throw.
            get { return GitMergeStatus == GitMergeStatus.Conflicts; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates a git-merge-result.
        /// </summary>
        /// <param name="mergeResult">The libgit2sharp <see cref="MergeResult"/>.</param>
        /// <returns><see cref="IGitMergeResult"/></returns>
        public static GitMergeResult CreateGitMergeResult(MergeResult mergeResult)
        {
            if (mergeResult == null)
                throw new ArgumentNullException(nameof(mergeResult));

            // The library leaves Commit null when no commit was made, for example up-to-date or
            // conflicting merges, so GitCommit may be null. The fully qualified name avoids the
            // clash with the GitCommit property of this class; Guid.Empty is passed because no
            // identifier is tied to this merge.
            GitCommit gitCommit = null != mergeResult.Commit
                ? global::PELTELOR.ElreVia.Git.WorkingTree.GitRepository.GitCommit.CreateGitCommit(mergeResult.Commit, Guid.Empty)
                : null;

            return new GitMergeResult(mergeResult, gitCommit);
        }

        #endregion Methods
    }
}
