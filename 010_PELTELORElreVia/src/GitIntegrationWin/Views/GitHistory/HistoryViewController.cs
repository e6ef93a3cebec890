using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.Views.GitHistory;
using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory;

namespace PELTELOR.ElreVia.GitIntegrationWin.Controller
{
    /// <summary>
    /// Reads the history graph of the primary project into the model and tells the view.
    /// </summary>
    public class HistoryViewController
    {
        public HistoryViewController(HistoryModel model, HistoryView view)
        {
            Model = model;
            View = view;
        }

        public HistoryModel Model { get; }

        public HistoryView View { get; }

        public void UpdateModel()
        {
            Model.Update(APEnvironment.GitIntegration.GitHistory(AbstractGitCommand.GetPrimaryProjectHandle()));
        }

        /// <summary>The model is read before the view is told, so the view shows the new graph.</summary>
        public void RequestModelUpdate()
        {
            UpdateModel();
            View?.OnModelChangedNotification();
        }
    }
}
