/*
 * Holds a collection of branches and shows it in a tree-table as one flat list of root nodes, one
 * per branch, across nine columns. The constructor registers the columns: the first three as
 * centred check boxes and the rest as left-aligned text. UpdateGitBranchInfos stores a new
 * collection and recounts local and remote branches, but it does not rebuild the rows. A later
 * call to FilterBranches fills the underlying model again from the stored collection, keeping only
 * the kinds of branch the caller asks for.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Views.Branch;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    public class GitBranchTreeTableModel : AbstractTreeTableModel
    {
        /// <summary>
        /// The numeric values also serve as column positions, because
        /// GitBranchTreeTableNode.GetValue(int) casts a column number straight to this enum. The
        /// values must therefore match the order in which the constructor adds the columns.
        /// </summary>
        public enum ColumsIndex
        {
            IsCurrentRepositoryHeadIndex = 0,
            IsRemote = 1,
            IsTracking = 2,
            FriendlyName = 3,
            CanonicalName = 4,
            RemoteName = 5,
            UpstreamBranchCanonicalName = 6,
            TrackedBranchFriendlyName = 7,
            TrackedBranchCanonicalName = 8,
        }

        private GitBranchInfoCollection m_gitBranchInfoCollection;
        private int localBranchesCount;
        private int remoteBranchesCount;
        private readonly IDictionary<ColumsIndex, string> m_columns;
        public GitBranchInfoCollection GitBranchInfos { get => m_gitBranchInfoCollection; }

        /// <summary>
        /// Counts both kinds in one pass and then overwrites both fields, so a null collection
        /// gives 0 and 0. For example, three local branches and two remote ones give
        /// LocalBranchesCount 3 and RemoteBranchesCount 2.
        /// </summary>
        public void SetCounter()
        {
            int localBranches = 0;
            int remoteBranches = 0;
            if (m_gitBranchInfoCollection != null)
            {
                foreach (GitBranchInfo gitBranchInfo in m_gitBranchInfoCollection)
                {
                    if (gitBranchInfo.IsRemote)
                    {
                        remoteBranches++;
                    }
                    else
                    {
                        localBranches++;
                    }
                }
            }

            this.localBranchesCount = localBranches;
            this.remoteBranchesCount = remoteBranches;
        }

        public int LocalBranchesCount => this.localBranchesCount;

        public int RemoteBranchesCount => this.remoteBranchesCount;

        public GitBranchTreeTableModel()
        {
            m_columns = new Dictionary<ColumsIndex, string>
            {
                { ColumsIndex.IsCurrentRepositoryHeadIndex, BranchStrings.UI_BranchView_Column_Current },
                { ColumsIndex.IsRemote, BranchStrings.UI_BranchView_Column_Remote },
                { ColumsIndex.IsTracking, BranchStrings.UI_BranchView_Column_Tracking },
                { ColumsIndex.FriendlyName, BranchStrings.UI_BranchView_Column_FriendlyName },
                { ColumsIndex.CanonicalName, BranchStrings.UI_BranchView_Column_CanonicalName },
                { ColumsIndex.RemoteName, BranchStrings.UI_BranchView_Column_RemoteName },
                { ColumsIndex.UpstreamBranchCanonicalName, BranchStrings.UI_BranchView_Column_UpstreamCanonicalName },
                { ColumsIndex.TrackedBranchFriendlyName, BranchStrings.UI_BranchView_Column_TrackedFriendlyName },
                { ColumsIndex.TrackedBranchCanonicalName,  BranchStrings.UI_BranchView_Column_TrackedCanonicalName }
            };

            // The keys were inserted in enum order, and columns are added in the order the keys
            // are visited. This is how each column's position lines up with the ColumsIndex value
            // that the nodes read.
            foreach (ColumsIndex index in m_columns.Keys)
            {
                // The three flag columns are edited and shown as check boxes, and the six name
                // columns as text.
                if (index == ColumsIndex.IsCurrentRepositoryHeadIndex || index == ColumsIndex.IsRemote || index == ColumsIndex.IsTracking)
                {
                    UnderlyingModel.AddColumn(
                        m_columns[index],
                        HorizontalAlignment.Center,
                        CheckBoxTreeTableViewRenderer.CheckBox,
                        CheckBoxTreeTableViewEditor.CheckBox,
                        false);
                }
                else
                {
                    UnderlyingModel.AddColumn(
                        m_columns[index],
                        HorizontalAlignment.Left,
                        LabelTreeTableViewRenderer.NormalString,
                        TextBoxTreeTableViewEditor.TextBox,
                        false);
                }
            }
        }

        /// <summary>
        /// Clears the existing root nodes first, so calling this again replaces the rows instead of
        /// adding to them. Passing false for both flags leaves the view empty, and so does a null
        /// collection. For example, with three local and two remote branches, (true, false) adds
        /// three rows.
        /// </summary>
        public void FilterBranches(bool bShowLocal, bool bShowRemotes)
        {
            UnderlyingModel.ClearRootNodes();
            if (m_gitBranchInfoCollection != null)
            {
                foreach (GitBranchInfo branchInfo in m_gitBranchInfoCollection)
                {
                    // && binds more tightly than ||, so this reads as (a remote branch and remotes
                    // are shown) or (a local branch and local branches are shown).
                    if (branchInfo.IsRemote && bShowRemotes || !branchInfo.IsRemote && bShowLocal)
                    {
                        UnderlyingModel.AddRootNode(GitBranchTreeTableNode.CreateGitBranchTreeTableNode(branchInfo));
                    }
                }
            }
        }

        /// <summary>
        /// The counters are refreshed at once, but the visible rows stay as they were until
        /// FilterBranches is called.
        /// </summary>
        public void UpdateGitBranchInfos(GitBranchInfoCollection gitBranchInfos)
        {
            m_gitBranchInfoCollection = gitBranchInfos;
            SetCounter();
        }
    }
}
