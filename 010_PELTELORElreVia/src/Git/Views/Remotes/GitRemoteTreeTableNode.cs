/*
 * Wraps one Git remote info as a table row and answers cell values by column position, turning the
 * position into a ColumsIndex and reading the remote's name or URL.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using System;

namespace PELTELOR.ElreVia.Git.Views.Remotes
{
    public class GitRemoteTreeTableNode : AbstractGitTreeTableNode
    {
        private readonly GitRemoteInfo m_gitRemoteInfo;

        /// <summary>
        /// Both private constructors leave the remote info null, so rows built by them show empty
        /// cells; code outside the class creates rows only through CreateGitRemoteTreeTableNode.
        /// </summary>
        private GitRemoteTreeTableNode() { }
        private GitRemoteTreeTableNode(GitRemoteTreeTableNode node) { }

        private GitRemoteTreeTableNode(GitRemoteInfo gitRemoteInfo)
        {
            m_gitRemoteInfo = gitRemoteInfo;
        }

        public object GetValue(GitRemoteTreeTableModel.ColumsIndex columnIndex)
        {
            if (m_gitRemoteInfo == null)
                return string.Empty;

            switch (columnIndex)
            {
                case GitRemoteTreeTableModel.ColumsIndex.Name:
                    return m_gitRemoteInfo.Name;
                case GitRemoteTreeTableModel.ColumsIndex.Url:
                    return m_gitRemoteInfo.Url;
                default:
                    return string.Empty;
            }
        }

        public override object GetValue(int nColumnIndex)
        {
            // Positions outside the enum yield an empty string: 0 gives the name, 1 gives the URL,
            // and 2 or -1 give an empty cell.
            if (Enum.IsDefined(typeof(GitRemoteTreeTableModel.ColumsIndex), nColumnIndex))
                return GetValue((GitRemoteTreeTableModel.ColumsIndex)nColumnIndex);
            else
                return string.Empty;
        }

        public static GitRemoteTreeTableNode CreateGitRemoteTreeTableNode(GitRemoteInfo gitRemoteInfo)
        {
            return new GitRemoteTreeTableNode(gitRemoteInfo);
        }

        public GitRemoteInfo GetGitRemoteInfo => m_gitRemoteInfo;
    }
}
