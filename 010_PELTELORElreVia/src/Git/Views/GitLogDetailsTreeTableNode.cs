/*
 * Row for one changed tree entry in the commit details table, wrapping an IGitTreeEntryChanges
 * given to the static factory. The public GetValue checks a raw column index against ColumsIndex
 * and maps 0, 1 and 2 to the entry's path, mode and status strings. Any other index, or a null
 * entry, yields an empty string.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using System;

namespace PELTELOR.ElreVia.Git.Views
{
    public class GitLogDetailsTreeTableNode : AbstractGitTreeTableNode
    {
        #region members

        private readonly IGitTreeEntryChanges m_gitTreeEntryChanges;

        #endregion

        private GitLogDetailsTreeTableNode(IGitTreeEntryChanges gitTreeEntryChanges)
        {
            m_gitTreeEntryChanges = gitTreeEntryChanges;
        }

        private string GetValue(GitLogDetailsTreeTableModel.ColumsIndex nColumnIndex)
        {
            if (null == m_gitTreeEntryChanges)
            {
                return string.Empty;
            }
            switch (nColumnIndex)
            {
                case GitLogDetailsTreeTableModel.ColumsIndex.PathIndex:
                    return m_gitTreeEntryChanges.Path;
                case GitLogDetailsTreeTableModel.ColumsIndex.ModeIndex:
                    return m_gitTreeEntryChanges.ModeString;
                case GitLogDetailsTreeTableModel.ColumsIndex.StatusIndex:
                    return m_gitTreeEntryChanges.StatusString;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Enum.IsDefined with an int checks numeric membership, e.g. 2 returns the status string,
        /// while 3 or -1 return an empty string.
        /// </summary>
        public override object GetValue(int nColumnIndex)
        {
            if (Enum.IsDefined(typeof(GitLogDetailsTreeTableModel.ColumsIndex), nColumnIndex))
            {
                return GetValue((GitLogDetailsTreeTableModel.ColumsIndex)nColumnIndex);
            }
            return String.Empty;
        }

        /// <summary>
        /// The only way to build a node, since the constructor is private; a null argument is
        /// accepted and produces a row of empty cells.
        /// </summary>
        public static GitLogDetailsTreeTableNode CreateGitLogDetailsTreeTableNode(IGitTreeEntryChanges gitTreeEntryChanges)
        {
            return new GitLogDetailsTreeTableNode(gitTreeEntryChanges);
        }
    }
}
