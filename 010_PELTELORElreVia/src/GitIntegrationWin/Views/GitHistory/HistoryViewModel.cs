using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory.UiModel;

namespace PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory
{
    /// <summary>
    /// The history table built from the history model; the same table model is kept and refilled.
    /// </summary>
    public class HistoryViewModel
    {
        public GitHistoryTreeTableModel GitHistoryModel { get; } = new GitHistoryTreeTableModel();

        /// <summary>The number of lanes the graph needs.</summary>
        public int BranchesCount => GitHistoryModel.LaneCount;

        public void UpdateViewModel(HistoryModel model)
        {
            GitHistoryModel.UpdateGitHistory(model.GitHistoryGraph);
        }
    }
}
