/*
 * Holds the latest git status snapshot: the object status list, the head branch and the head tip,
 * all replaced together by Update. Before the first Update, the list getters return new empty
 * lists, so callers need no null checks. Every getter call builds or returns a separate list.
 */
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Views.Status
{
    public class StatusModel
    {
        private GitObjectStatusInfoList m_gitObjectStatusInfoList;

        public IList<GitObjectStatusInfo> StagedChanges
        {
            get { return m_gitObjectStatusInfoList?.StagedChanges ?? new List<GitObjectStatusInfo>(); }
        }

        public IList<GitObjectStatusInfo> UnstagedChanges
        {
            get { return m_gitObjectStatusInfoList?.UnstagedChanges ?? new List<GitObjectStatusInfo>(); }
        }

        public IList<IGitStatusEntry> GitStatusEntries
        {
            get { return m_gitObjectStatusInfoList == null ? new LList<IGitStatusEntry>() : m_gitObjectStatusInfoList.Select(si => si.GitStatusEntry).ToLList(); }
        }


        public GitBranchInfo GitHeadBranch { get; private set; }

        public GitCommitInfo GitHeadTip { get; private set; }

        public void Update(GitObjectStatusInfoList gitObjectStatusInfos, GitBranchInfo gitHeadInfo, GitCommitInfo gitHeadTipInfo)
        {
            if (gitObjectStatusInfos == null)
            {
                // Only the status list is required; the head branch and tip may be null.
                throw new System.ArgumentNullException("gitObjectStatusInfos");
            }
            m_gitObjectStatusInfoList = gitObjectStatusInfos;
            GitHeadBranch = gitHeadInfo;
            GitHeadTip = gitHeadTipInfo;
        }
    }
}
