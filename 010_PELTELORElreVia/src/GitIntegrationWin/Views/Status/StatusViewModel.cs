/*
 * Holds the staged and unstaged tree-table models along with head branch and head tip data, copied
 * in from a StatusModel by UpdateViewModel. The change properties walk the tree models lazily,
 * each time they are enumerated. The head properties turn missing data into display strings.
 */
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Views.Status;
using PELTELOR.ElreVia.Git.Views.Status.TreeTableModels;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.GitIntegrationWin.Views.Status
{
    public class StatusViewModel
    {
        private readonly StagedChangesTreeTableModel _stagedChangesModel;
        private readonly UnstagedChangesTreeTableModel _unstagedChangesModel;

        private GitBranchInfo m_gitHeadBranch;
        private GitCommitInfo m_gitHeadTip;

        public StatusViewModel()
        {
            _stagedChangesModel = new StagedChangesTreeTableModel();
            _unstagedChangesModel = new UnstagedChangesTreeTableModel();
        }

        public StagedChangesTreeTableModel StagedChangesModel
        {
            get { return _stagedChangesModel; }
        }

        public UnstagedChangesTreeTableModel UnstagedChangesModel
        {
            get { return _unstagedChangesModel; }
        }

        public IEnumerable<GitObjectStatusInfo> StagedChanges
        {
            // enumerating...
            get { return GetChangesFromModel(_stagedChangesModel); }
        }

        public IEnumerable<GitObjectStatusInfo> StagedChangesSelection
        {
            // enumerating...
            get { return GetChangesFromModel(_stagedChangesModel, true); }
        }

        public IEnumerable<GitObjectStatusInfo> UnstagedChanges
        {
            // enumerating...
            get { return GetChangesFromModel(_unstagedChangesModel); }
        }

        public IEnumerable<GitObjectStatusInfo> UnstagedChangesSelection
        {
            // enumerating...
            get { return GetChangesFromModel(_unstagedChangesModel, true); }
        }

        /// <summary>
        /// Falls back to the "none" display string when there is no branch info or its friendly
        /// name is null.
        /// </summary>
        public string HeadBranchName
        {
            get { return m_gitHeadBranch?.FriendlyName ?? StatusStrings.UI_Status_View_HeadInfo_None; }
        }

        public string HeadBranchTrackedBranch
        {
            get { return m_gitHeadBranch?.TrackedBranchFriendlyName; }
        }

        /// <summary>
        /// Gives the first seven characters of the tip SHA, or the "none" string when there is no
        /// tip or its SHA is null or empty.
        /// </summary>
        public string HeadTipSha
        {
            get
            {
                var sha = m_gitHeadTip?.ShaString;

                if (string.IsNullOrEmpty(sha))
                {
                    return StatusStrings.UI_Status_View_HeadInfo_None;
                }

                return sha.Substring(0, 7);
            }
        }

        /// <summary>
        /// Formats the tip as "message (author)", or gives an empty string when there is no tip
        /// commit.
        /// </summary>
        public string HeadTipCommitMessage
        {
            get
            {
                if (null != m_gitHeadTip?.GitCommit)
                {
                    return m_gitHeadTip.MessageShortString + " (" + m_gitHeadTip.AuthorString + ")";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Deferred iterator: it reads the model's current state on each enumeration. It visits
        /// only direct children of the sentinel and skips children that are not
        /// AbstractChangesTreeTableNode. With onlySelected set, it yields just the selected nodes.
        /// </summary>
        private static IEnumerable<GitObjectStatusInfo> GetChangesFromModel(AbstractChangesTreeTableModel model, bool onlySelected = false)
        {
            for (var nodeIndex = 0; nodeIndex < model.Sentinel.ChildCount; nodeIndex++)
            {
                if (!(model.Sentinel.GetChild(nodeIndex) is AbstractChangesTreeTableNode modelNode))
                {
                    continue;
                }

                if (!onlySelected || modelNode.IsSelected)
                {
                    yield return modelNode.GetGitObjectStatusInfo;
                }
            }
        }

        /// <summary>
        /// Both tree models get their status entries first; the head fields are then replaced
        /// outright, null values included.
        /// </summary>
        internal void UpdateViewModel(StatusModel model)
        {
            StagedChangesModel.UpdateGitRepositoryStatus(model.StagedChanges);
            UnstagedChangesModel.UpdateGitRepositoryStatus(model.UnstagedChanges);
            m_gitHeadBranch = model.GitHeadBranch;
            m_gitHeadTip = model.GitHeadTip;
        }
    }
}
