using PELTELOR.ElreVia.Git.GitIntegration;
using LibGit2Sharp;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// Provides functionality to translate an <see cref="MergeStatus"/> to a <see cref="GitMergeStatus"/>.
    /// </summary>
    public static class GitMergeStatusTranslator
    {
        #region Methods

        /// <summary>
        /// Translates the specified merge status.
        /// </summary>
        /// <param name="mergeStatus">The merge status.</param>
        /// <returns>The matching <see cref="GitMergeStatus"/>.</returns>
        public static GitMergeStatus Translate(MergeStatus mergeStatus)
        {
            // Each library status maps one-to-one onto the tool's status of the same name.
            switch (mergeStatus)
            {
                case MergeStatus.NonFastForward:
                    return GitMergeStatus.NonFastForward;
                case MergeStatus.FastForward:
                    return GitMergeStatus.FastForward;
                case MergeStatus.UpToDate:
                    return GitMergeStatus.UpToDate;
                case MergeStatus.Conflicts:
                    return GitMergeStatus.Conflicts;
                default:
                    // Any other value raises the tool's GitException with GIT_ERROR.
                    GitIntegration.GitException.ThrowException($"mergeStatus: '{mergeStatus}' is ivalid.", null, GitErrorCode.GIT_ERROR);
                    // Needed only to satisfy the compiler, as the call above is not known to it to
                    // always throw.
                    return GitMergeStatus.UpToDate;
            }
        }

        #endregion
    }
}
