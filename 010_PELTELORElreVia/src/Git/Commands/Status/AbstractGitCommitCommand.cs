/*
 * Base for commit commands that share one two-stage flow. CreateBatchArgumentDictionary gathers
 * defaults from the repository, lets the user edit them in the commit dialog and stores the result
 * as strings in an ArgumentsDictionary. ExecuteBatch reads those strings back, hands them to the
 * abstract GitCommit and then marks the project dirty. Subclasses decide which changes count as
 * committable through HasChangesToCommit and whether the dialog is told about an implicit add of
 * all changes through ImplicitAddAll. They also decide which git operation GitCommit performs. The
 * key constants, together with the inherited project handle key, name every value passed between
 * the two stages.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.UI.Status;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Status
{
    public abstract class AbstractGitCommitCommand : AbstractGitCommand
    {
        /// <summary>
        /// Being public, these keys are visible to code that builds or reads a commit dictionary
        /// outside this class; every value behind them is stored as a string.
        /// </summary>
        public const string COMMIT_MESSAGE_KEY = "CommitMessage";
        public const string COMMIT_USER_NAME_KEY = "CommitUserName";
        public const string COMMIT_USER_EMAIL_KEY = "CommitUserEmail";
        public const string ALLOW_EMPTY_COMMITS_KEY = "AllowEmptyCommits";

        public override string Name { get { return Strings.Commands_Git_Commit_Name; } }

        public override string Description { get { return Strings.Commands_Git_Commit_Description; } }

        public override bool Enabled { get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Commit); } }

        /// <summary>
        /// Its result is passed to the dialog as bHasUncommittedChanges; each subclass chooses
        /// which repository state counts.
        /// </summary>
        public abstract bool HasChangesToCommit(int nProjectHandle);

        /// <summary>
        /// Batch command commit
        /// </summary>
        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
        {
            var sCommitMessage = string.Empty;

            var projHandle = ValidatePrimaryProject();
            var bHasUncommittedChanges = HasChangesToCommit(projHandle);

            //preset commit message when resolving a merge 
            var isMergeCommit = APEnvironment.GitIntegration.GetCurrentGitOperation(projHandle) == CurrentGitOperation.Merge;
            // While a merge is in progress, git's merge commit message is used as the starting
            // text shown in the dialog.
            if (isMergeCommit)
            {
                sCommitMessage = APEnvironment.GitIntegration.GetMergeCommitMessage(projHandle);
            }

            // Identity defaults come from the repository's git configuration and may be changed in
            // the dialog.
            var sUserName = APEnvironment.GitIntegration.GitConfigUserName(projHandle);
            var sUserEmail = APEnvironment.GitIntegration.GitConfigUserEmail(projHandle);
            // Empty commits start disabled; only the dialog can turn them on.
            var bAllowEmptyCommits = false;

            var currentBranchInfo = GetCurrentBranch(projHandle);
            var sCurrentBranchName = (currentBranchInfo == null) ? null : currentBranchInfo.CanonicalName;

            // The four ref values are overwritten only when the dialog is confirmed; on cancel
            // this method returns null, which ExecuteBatch treats as nothing to do.
            if (GetParametersFromDialog(bHasUncommittedChanges, ImplicitAddAll, sCurrentBranchName, ref sCommitMessage, ref sUserName, ref sUserEmail, ref bAllowEmptyCommits, isMergeCommit))
            {
                // The boolean goes in as True or False through Convert.ToString and is parsed back
                // with Convert.ToBoolean in ExecuteBatch.
                var dict = new ArgumentsDictionary {
                    {PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(projHandle)},
                    {ALLOW_EMPTY_COMMITS_KEY, Convert.ToString(bAllowEmptyCommits)},
                    {COMMIT_MESSAGE_KEY, sCommitMessage},
                    {COMMIT_USER_NAME_KEY, sUserName},
                    {COMMIT_USER_EMAIL_KEY, sUserEmail }
                };
                return dict;
            }
            return null;
        }

        /// <summary>
        /// Git Commit from a batch command
        /// </summary>
        /// <param name="argumentsDictionary">The arguments dictionary.</param>
        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }

            var nProjectHandle = TryGetProjectHandle(argumentsDictionary);

            string sCommitMessage;
            // Each missing key falls back to a neutral value, an empty string or false for empty
            // commits, so a hand-built dictionary may leave any of them out.
            if (!argumentsDictionary.TryGetValue(COMMIT_MESSAGE_KEY, out sCommitMessage))
            {
                sCommitMessage = string.Empty;
            }

            var bAllowEmptyCommits = false;
            string value;
            if (argumentsDictionary.TryGetValue(ALLOW_EMPTY_COMMITS_KEY, out value))
            {
                // Convert.ToBoolean accepts true or false in any letter case and gives false for
                // null; any other text throws FormatException.
                bAllowEmptyCommits = Convert.ToBoolean(value);
            }

            string sUserName;
            if (!argumentsDictionary.TryGetValue(COMMIT_USER_NAME_KEY, out sUserName))
            {
                sUserName = string.Empty;
            }

            string sUserEmail;
            if (!argumentsDictionary.TryGetValue(COMMIT_USER_EMAIL_KEY, out sUserEmail))
            {
                sUserEmail = string.Empty;
            }

            // The project is marked dirty only after GitCommit returns; if the commit throws, the
            // flag is not set.
            GitCommit(nProjectHandle, sCommitMessage, sUserName, sUserEmail, bAllowEmptyCommits);
            SetProjectDirty(nProjectHandle);
        }

        /// <summary>
        /// Forwarded to the commit dialog; the variant that commits all uncommitted changes
        /// overrides it to true.
        /// </summary>
        public virtual bool ImplicitAddAll { get { return false; } }

        /// <summary>
        /// Implementations run the actual git operation and receive the dictionary values
        /// unchanged.
        /// </summary>
        public abstract void GitCommit(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEmptyCommits);

        /// <summary>
        /// Presets the dialog with the current values and the merge flag; only on OK are the
        /// message, identity and empty-commit flag copied back, and only then is true returned.
        /// </summary>
        protected static bool GetParametersFromDialog(bool bHasUncommittedChanges, bool bImplicitAddAll, string sCurrentBranchName, ref string sCommitMessage, ref string sUserName, ref string sUserEmail, ref bool bAllowEmptyCommits, bool isMergeCommit)
        {
            bool result = false;

            using (var frm = new GitCommitParameters())
            {
                frm.PresetCommitParameters(bHasUncommittedChanges, bImplicitAddAll, sCurrentBranchName, sUserName, sUserEmail, sCommitMessage, isMergeCommit);
                if (frm.ShowDialog(APEnvironment.FrameForm) == System.Windows.Forms.DialogResult.OK)
                {
                    sCommitMessage = frm.CommitMessage;
                    sUserName = frm.CommitUserName;
                    sUserEmail = frm.CommitUserEmail;
                    bAllowEmptyCommits = frm.AllowEmptyCommits;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Commit commands are visible whether or not they are invoked from a context menu.
        /// </summary>
        public override bool IsVisible(bool bContextMenu)
        {
            return true;
        }
    }
}
