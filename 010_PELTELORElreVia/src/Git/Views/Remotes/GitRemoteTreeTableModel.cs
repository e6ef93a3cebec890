/*
 * Defines a two-column tree table of Git remotes, with a name column and a URL column. It rebuilds
 * its rows from a remote info collection, one root node per remote.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.Infos;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Views.Remotes
{
    public class GitRemoteTreeTableModel : AbstractTreeTableModel
    {
        private readonly IDictionary<ColumsIndex, string> m_columns;

        public GitRemoteTreeTableModel()
        {
            m_columns = new Dictionary<ColumsIndex, string>
            {
                { ColumsIndex.Name, "Name" },
                { ColumsIndex.Url, "URL" }
            };

            // Nodes read a column position as a ColumsIndex value, so the columns must end up in
            // enum order, with Name at position 0 and URL at position 1.
            foreach (ColumsIndex columnIndex in m_columns.Keys)
            {
                UnderlyingModel.AddColumn(m_columns[columnIndex], HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString,
                    TextBoxTreeTableViewEditor.TextBox, false);
            }
        }

        public void UpdateGitRemote(GitRemoteInfoCollection gitRemoteInfoCollection)
        {
            UnderlyingModel.ClearRootNodes();

            foreach (GitRemoteInfo gitRemoteInfo in gitRemoteInfoCollection)
            {
                UnderlyingModel.AddRootNode(GitRemoteTreeTableNode.CreateGitRemoteTreeTableNode(gitRemoteInfo));
            }
        }

        public enum ColumsIndex
        {
            Name,
            Url
        }
    }
}
