/*
 * Row for one commit in the log table, wrapping a GitCommitInfo that the GitCommitInfo property
 * exposes. GetValue checks a raw column index against ColumsIndex and returns the short message,
 * author or date string. Out-of-range indexes and a null commit info give an empty string.
 */
using System;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.Views
{
    public class GitLogTreeTableNode : AbstractGitTreeTableNode
    {
        #region constants
        /// <summary>
        /// Longer short messages are cut to this many characters and ELLIPSIS is appended, e.g. a
        /// 150-character message shows as its first 100 characters plus "...", 103 in all.
        /// </summary>
        public const int MAX_MESSAGE_SHORT_LENTGH = 100;
        public const string ELLIPSIS = "...";
        #endregion

        #region members

        private readonly GitCommitInfo m_gitCommitInfo;

        #endregion

        #region properties

        public GitCommitInfo GitCommitInfo => m_gitCommitInfo;

        #endregion

        private GitLogTreeTableNode(GitCommitInfo gitCommitInfo)
        {
            m_gitCommitInfo = gitCommitInfo;
        }

        private string GetValue(GitLogTreeTableModel.ColumsIndex nColumnIndex)
        {
            if (null == m_gitCommitInfo)
            {
                return string.Empty;
            }
            switch (nColumnIndex)
            {
                case GitLogTreeTableModel.ColumsIndex.MessageShortIndex:
                    // A message of exactly MAX_MESSAGE_SHORT_LENTGH characters is shown whole,
                    // without the ellipsis.
                    var messageShort = m_gitCommitInfo.MessageShortString;
                    // Avoid causing a time-consuming re-painting of the tree table view
                    if (messageShort.Length > MAX_MESSAGE_SHORT_LENTGH)
                    {
                        messageShort = messageShort.Substring(0, MAX_MESSAGE_SHORT_LENTGH) + ELLIPSIS;
                    }
                    return messageShort;
                case GitLogTreeTableModel.ColumsIndex.AuthorIndex:
                    return m_gitCommitInfo.AuthorString;
                case GitLogTreeTableModel.ColumsIndex.DateIndex:
                    return m_gitCommitInfo.DateString;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Enum.IsDefined checks the numeric value, so 0 to 2 select a column and any other index
        /// returns an empty string.
        /// </summary>
        public override object GetValue(int nColumnIndex)
        {
            if (Enum.IsDefined(typeof(GitLogTreeTableModel.ColumsIndex), nColumnIndex))
            {
                return GetValue((GitLogTreeTableModel.ColumsIndex)nColumnIndex);
            }
            return string.Empty;
        }

        /// <summary>
        /// The only way to build a node, since the constructor is private.
        /// </summary>
        public static GitLogTreeTableNode CreateGitLogTreeTableNode(GitCommitInfo gitCommitInfo)
        {
            return new GitLogTreeTableNode(gitCommitInfo);
        }
    }
}
