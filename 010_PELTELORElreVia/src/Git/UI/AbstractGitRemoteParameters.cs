using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Base of the dialogs of the remote commands: the remote to work on, from a list.</summary>
    public class AbstractGitRemoteParameters : ParametersDialog
    {
        private ComboBox m_remoteComboBox;

        /// <summary>Takes the dialog's list of remotes (after InitializeComponent).</summary>
        protected void FinalizeInitialization(ComboBox remoteComboBox)
        {
            m_remoteComboBox = remoteComboBox;
            m_remoteComboBox.DisplayMember = nameof(GitRemoteInfo.Name);
            EnableOkButton(ValidateParameters());
        }

        internal void SetGitRemoteInfoList(IEnumerable<GitRemoteInfo> gitRemoteInfos)
        {
            SetItems(m_remoteComboBox, gitRemoteInfos);
            EnableOkButton(ValidateParameters());
        }

        internal void PreselectGitRemote(string sRemoteName)
        {
            Preselect<GitRemoteInfo>(m_remoteComboBox, remote => remote.Name == sRemoteName);
        }

        /// <summary>The chosen remote, null when none.</summary>
        internal GitRemoteInfo SelectedRemote => m_remoteComboBox?.SelectedItem as GitRemoteInfo;

        /// <summary>Whether the parameters are complete: a remote is chosen.</summary>
        internal virtual bool ValidateParameters()
        {
            return SelectedRemote != null;
        }
    }
}
