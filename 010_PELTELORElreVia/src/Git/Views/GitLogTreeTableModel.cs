/*
 * Table model for the commit log, with Message, Author and Date columns and one root row per
 * commit info. UpdateGitCommit replaces all rows with those from the list, Clear removes them, and
 * SetTreeTableNode replaces them with a single given node.
 */
using PELTELOR.ElreVia.Controls.Controls;
using System.Collections.Generic;
using System.Windows.Forms;


namespace PELTELOR.ElreVia.Git.Views
{
    public class GitLogTreeTableModel : AbstractTreeTableModel
    {
        public GitLogTreeTableModel() : base()
        {
            // Column positions must match the ColumsIndex values, because GitLogTreeTableNode
            // casts the raw column index straight to that enum.
            var columnNames = new Dictionary<ColumsIndex, string>() {
            { ColumsIndex.MessageShortIndex, "Message" },
            { ColumsIndex.AuthorIndex, "Author"},
            { ColumsIndex.DateIndex, "Date" } };

            foreach (var index in columnNames.Keys)
            {
                UnderlyingModel.AddColumn(columnNames[index], HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            }
        }

        public enum ColumsIndex
        {
            MessageShortIndex,
            AuthorIndex,
            DateIndex,
        }

        public void Clear()
        {
            UnderlyingModel.ClearRootNodes();
        }

        /// <summary>
        /// Rows appear in the list's enumeration order, after all previous rows are removed.
        /// </summary>
        public void UpdateGitCommit(Infos.GitCommitInfoList gitCommitInfoList)
        {
            UnderlyingModel.ClearRootNodes();
            foreach (var itGitCommitInfo in gitCommitInfoList)
            {
                UnderlyingModel.AddRootNode(GitLogTreeTableNode.CreateGitLogTreeTableNode(itGitCommitInfo));
            }
        }

        /// <summary>
        /// Accepts any node type, not only GitLogTreeTableNode.
        /// </summary>
        public void SetTreeTableNode(ITreeTableNode node)
        {
            UnderlyingModel.ClearRootNodes();
            UnderlyingModel.AddRootNode(node);
        }
    }
}
