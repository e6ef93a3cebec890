/*
 * Table model listing the file changes of one Git commit, with Path, Mode and Status columns and
 * one root row per tree entry change. SetGitCommit replaces all rows, and a null commit leaves the
 * table empty, just as Clear does.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.GitIntegration;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Views
{
    public class GitLogDetailsTreeTableModel : AbstractTreeTableModel
    {
        public GitLogDetailsTreeTableModel() : base()
        {
            // Column positions must match the ColumsIndex values, because
            // GitLogDetailsTreeTableNode casts the raw column index straight to that enum.
            var columnNames = new Dictionary<ColumsIndex, string>() {
            { ColumsIndex.PathIndex, "Path" },
            { ColumsIndex.ModeIndex, "Mode" },
            { ColumsIndex.StatusIndex, "Status" } };

            foreach (var index in columnNames.Keys)
            {
                UnderlyingModel.AddColumn(columnNames[index], HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            }
        }

        /// <summary>
        /// The values 0 to 2 double as column indexes.
        /// </summary>
        public enum ColumsIndex
        {
            PathIndex,
            ModeIndex,
            StatusIndex,
        }

        public void Clear()
        {
            UnderlyingModel.ClearRootNodes();
        }

        public void SetGitCommit(IGitCommit gitCommit)
        {
            UnderlyingModel.ClearRootNodes();
            if (null != gitCommit)
            {
                foreach (var itGitTreeEntryChanges in gitCommit.GetTreeEntryChangesList())
                {
                    UnderlyingModel.AddRootNode(GitLogDetailsTreeTableNode.CreateGitLogDetailsTreeTableNode(itGitTreeEntryChanges));
                }
            }
        }
    }
}
