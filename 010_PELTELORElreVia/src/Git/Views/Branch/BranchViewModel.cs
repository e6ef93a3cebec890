namespace PELTELOR.ElreVia.Git.Views.Branch
{
    /// <summary>
    /// MVC Model class for the git branch view.
    /// Based on the class <see cref="BranchModel"/> which is filled with information from the git source control.
    /// </summary>
    public class BranchViewModel
    {
        private readonly GitBranchTreeTableModel m_gitBranchTreeTableModel;

        public BranchViewModel()
        {
            m_gitBranchTreeTableModel = new GitBranchTreeTableModel();
        }

        public GitBranchTreeTableModel GitBranchModel
        {
            get
            {
                return m_gitBranchTreeTableModel;
            }
        }

        /// <summary>
        /// Both counts are taken from the tree table and stay unchanged until UpdateViewModel is
        /// called again.
        /// </summary>
        public int LocalBranchesCount => m_gitBranchTreeTableModel.LocalBranchesCount;

        public int RemoteBranchesCount => m_gitBranchTreeTableModel.RemoteBranchesCount;

        /// <summary>
        /// Rebuilds the tree table from the model's branch list, so the local and remote counts
        /// hold only after this has run.
        /// </summary>
        public void UpdateViewModel(BranchModel model)
        {
            m_gitBranchTreeTableModel.UpdateGitBranchInfos(model.GitBranches);
        }
    }
}
