/*
 * Merges a chosen branch into the current one of a project, in two stages driven by the command
 * infrastructure. CreateBatchArgumentDictionary runs interactively: it resolves the primary
 * project and lets InitializeParameters or the parameters dialog choose the branch. It then asks
 * the user to confirm and packs the project handle and branch name into an ArgumentsDictionary.
 * ExecuteBatch later takes only that dictionary, looks the branch up again, runs the merge under a
 * lengthy-operation progress callback, logs the merge status and marks the project dirty. A null
 * dictionary from the first stage stands for a cancel and makes ExecuteBatch do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands
{
    //Git Merge branch uses ElreVia Commands infrastructure
    [TypeGuid("{FDC99ADA-356B-407B-B036-E2EFDFEF03DF}")]
    public class GitMergeBranchCommand : AbstractGitBranchCommand
    {
        /// <summary>
        /// Read by reflection on every access from the TypeGuid attribute declared on this class
        /// itself (inherit is false), taking the first match.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitMergeBranchCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name { get { return Strings.Commands_Git_Branch_Merge; } }
        public override Icon SmallIcon { get { return Resources.Ico_MergeBranch; } }
        public override string[] BatchCommand { get { return BATCH_COMMAND; } }
        /// <summary>
        /// Re-evaluated on every read, so AcceptsBranch, which uses it, reflects the interlock
        /// state for merging at the moment it is asked.
        /// </summary>
        public override bool Enabled { get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Merge); } }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }
            var nProjectHandle = TryGetProjectHandle(argumentsDictionary);

            string sBranchName;
            // A missing branch key becomes an empty name and goes through the same lookup and null
            // check as any other name.
            if (!argumentsDictionary.TryGetValue(BRANCH_NAME_KEY, out sBranchName))
            {
                sBranchName = string.Empty;
            }

            var branch = APEnvironment.GitIntegration.GitBranch(nProjectHandle)[sBranchName];
            if (branch == null)
            {
                throw new InvalidOperationException("sBranchName: '" + sBranchName + "' does not exist.");
            }
            // From here on the canonical name is used for both the merge and the log text,
            // whatever form the name had in the arguments.
            sBranchName = branch.CanonicalName;

            // Finish is called in the finally block, so the progress indication ends even when the
            // merge or the logging throws; a null callback is tolerated.
            var progressCB = (APEnvironment.Engine as IEngine).StartLengthyOperation();
            try
            {
                var mergeResult = APEnvironment.GitIntegration.GitMergeBranch(nProjectHandle, sBranchName, progressCB);
                // The log line combines the canonical branch name with the status reported by the
                // merge result; the project is marked dirty only if the merge returned without
                // throwing.
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, string.Format("git merge '{0}': {1}", sBranchName, mergeResult.GitMergeStatus)));
                SetProjectDirty(nProjectHandle);
            }
            finally
            {
                if (progressCB != null)
                {
                    progressCB.Finish();
                }
            }
        }

        public override bool AcceptsBranch(Infos.GitBranchInfo branchInfo)
        {
            // Offers merging only for a given branch that is not the repository's current HEAD,
            // and only while the interlock allows merging.
            return branchInfo != null && branchInfo.IsCurrentRepositoryHead == false && Enabled;
        }

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, Infos.GitBranchInfo preselectedBranch)
        {
            var projHandle = ValidatePrimaryProject();
            // A branch preselected by the caller supplies the initial name; it stays null when
            // none is given.
            var sBranchName = preselectedBranch?.CanonicalName;
            if (GetParametersFromDialog(projHandle, ref sBranchName))
            {
                // Catches a dialog confirmed with no branch selected, which
                // GetParametersFromDialog turns into an empty string.
                if (string.IsNullOrWhiteSpace(sBranchName))
                {
                    throw new InvalidOperationException("sBranchName: '" + sBranchName + "' is invalid.");
                }

                // The confirmation names the chosen branch and the current branch, which is null
                // if none is found; the key MergeBranchPrompt goes to the message service with it,
                // and any result other than OK cancels by returning null.
                if (APEnvironment.MessageService.Prompt(string.Format(Strings.Commands_Git_Branch_Merge_Prompt, sBranchName, GetCurrentBranch(projHandle)?.CanonicalName), PromptChoice.OKCancel, PromptResult.Cancel, "MergeBranchPrompt") != PromptResult.OK)
                {
                    return null;
                }

                // The handle is stored as text under the shared project key, where
                // TryGetProjectHandle reads it back in ExecuteBatch.
                return new ArgumentsDictionary {
                    { PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(projHandle) },
                    { BRANCH_NAME_KEY, sBranchName }
                };
            }
            return null;
        }

        /// <summary>
        /// Show the Dialog unless the parameters are already initialized
        /// </summary>
        protected bool GetParametersFromDialog(int nProjectHandle, ref string sBranchName)
        {
            // When InitializeParameters reports the parameters as already set, the dialog is
            // created but never shown, and sBranchName keeps its incoming value.
            bool result = false;

            using (var frm = new GitMergeBranchParameters())
            {
                result = InitializeParameters(nProjectHandle, sBranchName, frm);

                // On OK the chosen branch replaces sBranchName; on cancel the result stays false
                // and the caller returns null.
                if (result == false && frm.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
                {
                    var branch = frm.Branch;
                    sBranchName = (branch == null) ? string.Empty : branch.CanonicalName;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Word path under which this command is reachable as a batch command.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = { "Git", "Merge", "Branch" };
    }
}
