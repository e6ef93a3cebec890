using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Dialog of the merge: the branch to merge into the current one.</summary>
    public class GitMergeBranchParameters : AbstractGitBranchParameters
    {
        public GitMergeBranchParameters()
            : base(Strings.Commands_Git_Branch_Merge)
        {
            UpdateOkButton();
        }
    }
}
