/*
 * Wraps a single GitBranchInfo as one row of the branch tree-table and answers requests for its
 * cells by column. The table asks through the int overload, which maps the column number onto
 * ColumsIndex and passes it to the typed overload. The typed overload returns the matching branch
 * property. Every constructor is private, so instances are created only through
 * CreateGitBranchTreeTableNode.
 */
using System;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    public class GitBranchTreeTableNode : AbstractGitTreeTableNode
    {
        private readonly GitBranchInfo m_gitBranchInfo;
        public GitBranchInfo GitBranchInfo { get => m_gitBranchInfo;  }

        private GitBranchTreeTableNode() { }

        private GitBranchTreeTableNode(GitBranchTreeTableNode node) { }

        private GitBranchTreeTableNode(GitBranchInfo gitBranchInfo)
        {
            m_gitBranchInfo = gitBranchInfo;
        }

        public object GetValue(GitBranchTreeTableModel.ColumsIndex columnIndex)
        {
            // A node without branch data shows an empty string in every column, including the
            // check-box columns.
            if (m_gitBranchInfo == null)
            {
                return string.Empty;
            }

            switch (columnIndex)
            {
                // The three flag columns return boxed bools, and the other columns return the
                // branch's string properties.
                case GitBranchTreeTableModel.ColumsIndex.IsCurrentRepositoryHeadIndex:
                    return m_gitBranchInfo.IsCurrentRepositoryHead;
                case GitBranchTreeTableModel.ColumsIndex.IsRemote:
                    return m_gitBranchInfo.IsRemote;
                case GitBranchTreeTableModel.ColumsIndex.IsTracking:
                    return m_gitBranchInfo.IsTracking;
                case GitBranchTreeTableModel.ColumsIndex.FriendlyName:
                    return m_gitBranchInfo.FriendlyName;
                case GitBranchTreeTableModel.ColumsIndex.CanonicalName:
                    return m_gitBranchInfo.CanonicalName;
                case GitBranchTreeTableModel.ColumsIndex.RemoteName:
                    return m_gitBranchInfo.RemoteName;
                case GitBranchTreeTableModel.ColumsIndex.UpstreamBranchCanonicalName:
                    return m_gitBranchInfo.UpstreamBranchCanonicalName;
                case GitBranchTreeTableModel.ColumsIndex.TrackedBranchFriendlyName:
                    return m_gitBranchInfo.TrackedBranchFriendlyName;
                case GitBranchTreeTableModel.ColumsIndex.TrackedBranchCanonicalName:
                    return m_gitBranchInfo.TrackedBranchCanonicalName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Column numbers outside 0 to 8 give string.Empty. The ?? also turns a null property value
        /// into string.Empty, so a cell never receives null; for example, if RemoteName is null,
        /// column 5 returns an empty string.
        /// </summary>
        public override object GetValue(int nColumnIndex) => (Enum.IsDefined(
                                                         typeof(GitBranchTreeTableModel.ColumsIndex), nColumnIndex)
                                                        ? GetValue((GitBranchTreeTableModel.ColumsIndex)nColumnIndex)
                                                        : string.Empty) ?? string.Empty;

        /// <summary>
        /// This is the only way to create a node, so every node carries the branch it was built
        /// from.
        /// </summary>
        public static GitBranchTreeTableNode CreateGitBranchTreeTableNode(GitBranchInfo gitBranchInfo)
        {
            return new GitBranchTreeTableNode(gitBranchInfo);
        }
    }
}
