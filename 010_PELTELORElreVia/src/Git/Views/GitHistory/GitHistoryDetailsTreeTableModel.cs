/*
 * Table model for the changed entries of one commit. A TreeTableColumnTypes object maps the view's
 * column indices to ColumnType values. Each node asks GetColumnType per cell, so the same node
 * code serves whichever optional columns are shown. SetGitCommit rebuilds the rows, one root node
 * per change, each with a back reference to this model. Name, Path and Status are added in the
 * constructor; PhysicalPath and ParentSha are shown and hidden on request.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Views.GitHistory.TreeTableRenderer;
using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    /// <summary>
    /// The changed entries of the selected commit: object (with its type's icon), path and status,
    /// coloured by the kind of change; on demand the file path and, for a merge, the parent each
    /// change is against.
    /// </summary>
    public class GitHistoryDetailsTreeTableModel : AbstractTreeTableModel
    {
        public enum ColumnType
        {
            /// <summary>
            /// None is given to the column set's constructor; a node returns an empty string for a
            /// column of this type.
            /// </summary>
            None,
            Name,
            Path,
            PhysicalPath,
            Status,
            ParentSha,
        }

        private readonly TreeTableColumnTypes<ColumnType> m_columns;

        public GitHistoryDetailsTreeTableModel()
        {
            m_columns = new TreeTableColumnTypes<ColumnType>(UnderlyingModel, ColumnType.None);
            // The Name column uses the icon renderer because the node returns an IconLabel for it.
            m_columns.Add(ColumnType.Name, GitHistoryStrings.UI_History_Details_Column_Name, HorizontalAlignment.Left, ColoredIconLabelTreeTableRenderer.Singleton, TextBoxTreeTableViewEditor.TextBox);
            m_columns.Add(ColumnType.Path, GitHistoryStrings.UI_History_Details_Column_Path, HorizontalAlignment.Left, ColoredLabelTreeTableRenderer.Singleton, TextBoxTreeTableViewEditor.TextBox);
            m_columns.Add(ColumnType.Status, GitHistoryStrings.UI_History_Details_Column_Status, HorizontalAlignment.Left, ColoredLabelTreeTableRenderer.Singleton, TextBoxTreeTableViewEditor.TextBox);
        }

        public ColumnType GetColumnType(int nColumnIndex) => m_columns.GetColumnType(nColumnIndex);

        public void Clear()
        {
            UnderlyingModel.ClearRootNodes();
        }

        /// <summary>Rows anew from the commit's changes; none for a null commit.</summary>
        public void SetGitCommit(IGitHistoryCommit gitHistoryCommit)
        {
            // Cleared first so rows of an earlier commit do not remain.
            UnderlyingModel.ClearRootNodes();
            if (gitHistoryCommit != null)
            {
                // The rows follow the order of the commit's change list.
                foreach (IGitTreeEntryChanges gitTreeEntryChanges in gitHistoryCommit.GetTreeEntryChangesList())
                {
                    UnderlyingModel.AddRootNode(GitHistoryDetailsTreeTableNode.CreateGitHistoryDetailsTreeTableNode(gitTreeEntryChanges, this));
                }
            }
        }

        /// <summary>
        /// The node returns the change's ParentSha for this column.
        /// </summary>
        public void ShowParentSha() => m_columns.Show(ColumnType.ParentSha, ColumnType.Status, GitHistoryStrings.UI_History_Details_Column_ParentSha, ColoredLabelTreeTableRenderer.Singleton);

        public void HideParentSha() => m_columns.Hide(ColumnType.ParentSha);

        /// <summary>
        /// The node returns the raw Path for this column.
        /// </summary>
        public void ShowPhysicalPath() => m_columns.Show(ColumnType.PhysicalPath, ColumnType.Path, GitHistoryStrings.UI_History_Details_Column_PhysicalPath, ColoredLabelTreeTableRenderer.Singleton);

        public void HidePhysicalPath() => m_columns.Hide(ColumnType.PhysicalPath);
    }
}
