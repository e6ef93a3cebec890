using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.UI;

namespace PELTELOR.ElreVia.Git.Commands
{
    /// <summary>Base of the commands on a branch, which the branch view offers for its selected branch.</summary>
    public abstract class AbstractGitBranchCommand : AbstractGitCommand
    {
        public const string BRANCH_NAME_KEY = "BranchName";
        public const string FORCE_KEY = "Force";

        /// <summary>Whether the command can work on the branch (and so is offered for it).</summary>
        public virtual bool AcceptsBranch(GitBranchInfo branchInfo)
        {
            return branchInfo != null && Enabled;
        }

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
        {
            return CreateBatchArgumentDictionary(bInvokedByContextMenu, null);
        }

        /// <summary>The arguments for a run on the preselected branch (null: none); null when cancelled.</summary>
        public virtual ArgumentsDictionary CreateBatchArgumentDictionary(bool executionWithoutDialoge, GitBranchInfo preselectedBranch)
        {
            return base.CreateBatchArgumentDictionary(executionWithoutDialoge);
        }

        /// <summary>
        /// Offers the branches the command accepts in the dialog and preselects the named one.
        /// True when that branch is accepted, so the dialog need not be shown.
        /// </summary>
        protected virtual bool InitializeParameters(int nProjectHandle, string sBranchName, AbstractGitBranchParameters dialog)
        {
            dialog.SetSelectableGitBranchesList(GetBranches(nProjectHandle, AcceptsBranch));
            dialog.PreselectGitBranch(sBranchName);
            return !string.IsNullOrEmpty(sBranchName) && dialog.ValidateParameters();
        }
    }
}
