using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Views.Status;

namespace PELTELOR.ElreVia.Git.Views.Status.TreeTableModels
{
    /// <summary>
    /// A change list of the status view: one root row per status entry, with a check box, the
    /// status icon, the object, optionally its physical path, and the status text. Nodes ask for
    /// their column's meaning by index, so the column order lives only here.
    /// </summary>
    public abstract class AbstractChangesTreeTableModel : AbstractTreeTableModel
    {
        public enum ColumnType
        {
            None,
            ObjectName,
            ObjectPhysicalPath,
            ObjectStatus,
            WorkingTreeStatusIcons,
            IndexStatusIcons,
            Selection,
        }

        private readonly TreeTableColumnTypes<ColumnType> m_columns;

        protected AbstractChangesTreeTableModel(ColumnType statusIconsColumn, bool bIndex)
        {
            m_columns = new TreeTableColumnTypes<ColumnType>(UnderlyingModel, ColumnType.None);
            m_columns.Add(ColumnType.Selection, string.Empty, HorizontalAlignment.Center, CheckBoxTreeTableViewRenderer.CheckBox, CheckBoxTreeTableViewEditor.CheckBox);
            m_columns.Add(statusIconsColumn,
                bIndex ? StatusStrings.UI_Status_View_Change_Column_IndexStatus : StatusStrings.UI_Status_View_Change_Column_WorkingTreeStatus,
                HorizontalAlignment.Center, GitObjectStatusTreeTableRenderer.GetIconRenderer(bIndex), null);
            m_columns.Add(ColumnType.ObjectName, StatusStrings.UI_Status_View_Change_Column_Object, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox);
            m_columns.Add(ColumnType.ObjectStatus, StatusStrings.UI_Status_View_Change_Column_Details, HorizontalAlignment.Left, GitObjectStatusTreeTableRenderer.GetTextRenderer(bIndex), null);
        }

        public ColumnType GetColumnType(int nColumnIndex) => m_columns.GetColumnType(nColumnIndex);

        /// <summary>-1 when the column is not shown.</summary>
        public int GetIndexOfColumn(ColumnType columnType) => m_columns.GetIndexOfColumn(columnType);

        public void RaiseChanged(AbstractChangesTreeTableNode node) => UnderlyingModel.RaiseChanged(node);

        public IEnumerable<AbstractChangesTreeTableNode> GetNodes()
        {
            return Enumerable.Range(0, Sentinel.ChildCount).Select(i => Sentinel.GetChild(i)).OfType<AbstractChangesTreeTableNode>().ToList();
        }

        /// <summary>The physical path column comes after the object column.</summary>
        public void ShowPhysicalPath() => m_columns.Show(ColumnType.ObjectPhysicalPath, ColumnType.ObjectName, StatusStrings.UI_Status_View_Change_Column_ObjectPhysicalPath, LabelTreeTableViewRenderer.NormalString);

        public void HidePhysicalPath() => m_columns.Hide(ColumnType.ObjectPhysicalPath);

        /// <summary>One new, unselected row per entry, in the given order.</summary>
        public void UpdateGitRepositoryStatus(IList<GitObjectStatusInfo> gitObjectStatusInfos)
        {
            UnderlyingModel.ClearRootNodes();
            foreach (GitObjectStatusInfo gitObjectStatusInfo in gitObjectStatusInfos)
            {
                UnderlyingModel.AddRootNode(CreateTreeTableNode(gitObjectStatusInfo));
            }
        }

        protected abstract AbstractChangesTreeTableNode CreateTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo);
    }
}
