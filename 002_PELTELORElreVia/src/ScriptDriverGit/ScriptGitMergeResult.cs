/*
 * Gives scripts read-only access to the outcome of a git merge: the merge status, the resulting
 * commit wrapped for scripts, and whether conflicts occurred. Instances are made only through the
 * null-propagating factory.
 */
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public sealed class ScriptGitMergeResult : AbstractScriptGitElement
    {
        private readonly IGitMergeResult m_gitMergeResult;

        #region Constructor

        private ScriptGitMergeResult(int nProjectHandle, IGitMergeResult gitMergeResult) : base(nProjectHandle)
        {
            m_gitMergeResult = gitMergeResult;
        }
        #endregion

        public GitMergeStatus git_merge_status
        {
            get
            {
                return m_gitMergeResult.GitMergeStatus;
            }
        }

        public ScriptGitCommit git_commit
        {
            get
            {
                IGitCommit gitCommit = m_gitMergeResult.GitCommit;
                // A new commit wrapper is built on every read of this property.
                return ScriptGitCommit.CreateScriptGitCommit(ScriptProject, gitCommit);
            }
        }

        public bool has_conflicts
        {
            get
            {
                return m_gitMergeResult.HasConflicts;
            }
        }

        public override string ToString()
        {
            // The text form is only the merge status name. The commit and the conflict flag are
            // left out.
            return git_merge_status.ToString();
        }

        internal static ScriptGitMergeResult CreateScriptGitMergeResult(int nProjectHandle, IGitMergeResult gitMergeResult)
        {
            // A null merge result gives null, so scripts can test the result before reading it.
            return gitMergeResult != null ? new ScriptGitMergeResult(nProjectHandle, gitMergeResult) : null;
        }
    }
}
