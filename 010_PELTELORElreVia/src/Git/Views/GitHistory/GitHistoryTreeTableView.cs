using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    /// <summary>The commit table of the history view: one commit selected at a time.</summary>
    public class GitHistoryTreeTableView : TreeTableView
    {
        public GitHistoryTreeTableView()
        {
            AutoScaleMode = AutoScaleMode.Font;
            MultiSelect = false;
            Name = "GitHistoryTreeTableView";
        }
    }
}
