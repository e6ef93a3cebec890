/*
 * A dialog for choosing one Git remote to remove from a drop-down list. The caller reads the
 * chosen remote through Remote, and the OK button follows the result of ValidateParameters each
 * time the selection changes.
 */
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.Infos;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>
    /// Dialog-Window to set remove parameters of a remote.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    public partial class GitRemoteRemoveParameters : AbstractGitRemoteParameters
    {
        /// <summary>
        /// Returns information about the selected remote.
        /// </summary>
        internal GitRemoteInfo Remote
        {
            // Items in the combo box must be GitRemoteInfo objects, or this cast throws.
            get { return (GitRemoteInfo)m_remoteNameComboBox.SelectedItem; }
        }

        /// <summary>
        /// Default-Constructor.
        /// </summary>
        public GitRemoteRemoveParameters()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because the combo box field is still null
            // until then.
            FinalizeInitialization(m_remoteNameComboBox);
        }

        private void m_remoteNameTextBox_TextChanged(object sender, EventArgs e)
        {
            m_okButton.Enabled = ValidateParameters();
        }

        private void m_remotePathTextBox_TextChanged(object sender, EventArgs e)
        {
            m_okButton.Enabled = ValidateParameters();
        }

        private void m_remoteNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The OK button state is recomputed on every selection change, so it always matches
            // the current validation result.
            m_okButton.Enabled = ValidateParameters();
        }
    }
}
