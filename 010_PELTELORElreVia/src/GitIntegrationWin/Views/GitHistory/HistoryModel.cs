using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory
{
    /// <summary>The history graph of the primary project as last read; null before the first update.</summary>
    public class HistoryModel
    {
        public IGitHistoryGraph GitHistoryGraph { get; private set; }

        public void Update(IGitHistoryGraph gitHistoryGraph)
        {
            GitHistoryGraph = gitHistoryGraph;
        }
    }
}
