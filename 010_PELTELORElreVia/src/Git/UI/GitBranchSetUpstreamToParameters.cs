/*
 * Dialog for setting a branch's upstream: it adds a drop-down list of remotes to the base's branch
 * list. OK is enabled only when both a branch and a remote are chosen, rechecked when either
 * selection changes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Dialog of the upstream setting: the local branch and the remote.</summary>
    public class GitBranchSetUpstreamToParameters : AbstractGitBranchParameters
    {
        private readonly ComboBox m_remoteComboBox;

        public GitBranchSetUpstreamToParameters()
            : base(Strings.Commands_Git_Branch_SetUpstreamTo)
        {
            m_remoteComboBox = AddRow("Remote:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(GitRemoteInfo.Name) });
            m_remoteComboBox.SelectedIndexChanged += (sender, e) => UpdateOkButton();
            UpdateOkButton();
        }

        public GitRemoteInfo Remote => m_remoteComboBox.SelectedItem as GitRemoteInfo;

        /// <summary>
        /// Unlike the base's SetSelectableGitBranchesList, this does not refresh OK directly; only
        /// a selection change does.
        /// </summary>
        public void SetGitRemoteInfoList(List<GitRemoteInfo> gitRemoteInfoList)
        {
            SetItems(m_remoteComboBox, gitRemoteInfoList);
        }

        public void PreselectGitRemote(string sRemoteName)
        {
            // Matching is by exact, case-sensitive name.
            Preselect<GitRemoteInfo>(m_remoteComboBox, remote => remote.Name == sRemoteName);
        }

        public override bool ValidateParameters()
        {
            // Both checks must pass, so with an empty remote list OK stays disabled.
            return base.ValidateParameters() && Remote != null;
        }
    }
}
