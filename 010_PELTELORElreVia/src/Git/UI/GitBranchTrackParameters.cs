/*
 * Dialog for making a local branch track a remote branch: it adds a second branch list, built like
 * the base's, for the branch to track. OK is enabled only when both the local and the remote
 * branch are chosen, rechecked when either selection changes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Dialog of the tracking: the local branch and the remote branch it is to track.</summary>
    public class GitBranchTrackParameters : AbstractGitBranchParameters
    {
        /// <summary>
        /// Built by the base's CreateBranchComboBox, so it shows FriendlyName and accepts no typed
        /// text.
        /// </summary>
        private readonly ComboBox m_remoteBranchComboBox = CreateBranchComboBox();

        public GitBranchTrackParameters()
            : base(Strings.Commands_Git_Branch_Track)
        {
            AddRow("Remote branch:", m_remoteBranchComboBox);
            m_remoteBranchComboBox.SelectedIndexChanged += (sender, e) => UpdateOkButton();
            UpdateOkButton();
        }

        public GitBranchInfo TrackedBranch => m_remoteBranchComboBox.SelectedItem as GitBranchInfo;

        public void SetRemoteBranchInfoList(List<GitBranchInfo> remoteBranchInfoList)
        {
            // Does not refresh OK itself; only the selection-changed handler does.
            SetItems(m_remoteBranchComboBox, remoteBranchInfoList);
        }

        public void PreselectRemoteBranch(string sCanonicalName)
        {
            // Matches by canonical name, exact and case-sensitive.
            Preselect<GitBranchInfo>(m_remoteBranchComboBox, branch => branch.CanonicalName == sCanonicalName);
        }

        public override bool ValidateParameters()
        {
            return base.ValidateParameters() && TrackedBranch != null;
        }
    }
}
