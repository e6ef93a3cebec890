/*
 * Commits all uncommitted changes, not only those already staged. It reports changes through
 * HasUncommittedChanges, returns true from ImplicitAddAll and calls the integration's
 * GitCommitComplete. Results are logged the same way as a plain commit: a fixed text plus a log
 * message built from the returned commit.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Status
{
    [TypeGuid("{3EF11D72-0547-4502-9CFA-F61329ABABDD}")]
    public class GitCommitCompleteCommand : AbstractGitCommitCommand
    {
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitCommitCompleteCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name { get { return Strings.Commands_Git_Commit_Complete_Name; } }

        public override string Description { get { return Strings.Commands_Git_Commit_Complete_Description; } }

        public override Icon SmallIcon { get { return Resources.Ico_Operation_CommitComplete; } }

        private static readonly string[] BATCH_COMMAND = { "Git", "Commit", "Complete" };
        public override string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        public override bool HasChangesToCommit(int nProjectHandle)
        {
            // Counts any uncommitted change, staged or not, in line with ImplicitAddAll being
            // true.
            return APEnvironment.GitIntegration.HasUncommittedChanges(nProjectHandle);
        }

        /// <summary>
        /// The base class passes this to the commit dialog as bImplicitAddAll.
        /// </summary>
        public override bool ImplicitAddAll { get { return true; } }

        public override void GitCommit(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEmptyCommits)
        {
            var progressCB = (APEnvironment.Engine as IEngine).StartLengthyOperation();
            try
            {
                // The progress callback goes to the integration and is finished in the finally
                // block even when the commit fails, in which case neither message is written.
                var gitCommit = APEnvironment.GitIntegration.GitCommitComplete(nProjectHandle, sCommitMessage, sUserName, sUserEmail, bAllowEmptyCommits, progressCB);
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, "git commit complete"));
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitLogMessage.CreateGitLogMessage(nProjectHandle, gitCommit));
            }
            finally
            {
                if (progressCB != null)
                {
                    progressCB.Finish();
                }
            }
        }
    }
}
