/*
 * Commits only what is already staged. HasChangesToCommit looks at index changes alone,
 * ImplicitAddAll stays false, and GitCommit calls the integration's plain commit with the values
 * from the dialog. After the commit it writes two entries to the Git message category, a fixed
 * text and a log message built from the returned commit, while the base class marks the project
 * dirty.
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
    /// <summary>
    /// Command ‘Commit’ in the submenu ‘Git’ 
    /// </summary>
    [TypeGuid("{45532CAC-CFC3-46F3-B127-378DA691F2D7}")]
    public class GitCommitCommand : AbstractGitCommitCommand
    {
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitCommitCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override Icon SmallIcon { get { return Resources.Ico_Operation_Commit; } }

        private static readonly string[] BATCH_COMMAND = { "Git", "Commit" };
        public override string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        public override bool HasChangesToCommit(int nProjectHandle)
        {
            // Only staged index changes count here, so unstaged edits alone leave this false.
            return APEnvironment.GitIntegration.HasIndexChanges(nProjectHandle);
        }

        public override void GitCommit(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEmptyCommits)
        {
            var progressCB = (APEnvironment.Engine as IEngine).StartLengthyOperation();
            try
            {
                // Finish runs in the finally block, so the progress display ends even if the
                // commit throws; in that case neither message is written.
                var gitCommit = APEnvironment.GitIntegration.GitCommit(nProjectHandle, sCommitMessage, sUserName, sUserEmail, bAllowEmptyCommits, progressCB);
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, "git commit"));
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
