using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.Infos;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>
    /// Dialog-Window to set rename parameters of a remote.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    public partial class GitRemoteRenameParameters : AbstractGitRemoteParameters
    {
        /// <summary>
        /// Default-Constructor.
        /// </summary>
        public GitRemoteRenameParameters()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the combo box passed in already exists.
            FinalizeInitialization(m_remoteNameComboBox);
        }

        /// <summary>
        /// Ensures that the entered parameters are valid.
        /// </summary>
        /// <returns>Returns <c>true</c> if parameters are valid, otherwise <c>false</c>.</returns>
        internal override bool ValidateParameters()
        {
            // The base check runs first. A new name that is empty or only whitespace keeps the
            // dialog invalid, and the handlers below then keep OK disabled.
            return base.ValidateParameters() && ! string.IsNullOrWhiteSpace(m_remoteNewNameTextBox.Text);
        }

        /// <summary>
        /// Returns information about the old remote.
        /// </summary>
        internal GitRemoteInfo OldRemote
        {
            // Null when nothing is selected. The cast expects every item in the list to be a
            // GitRemoteInfo.
            get { return (GitRemoteInfo)m_remoteNameComboBox.SelectedItem; }
        }

        /// <summary>
        /// Returns the name of the old remote.
        /// </summary>
        internal string OldRemoteName
        {
            // Returns an empty string instead of null when no remote is selected, so callers
            // always get a string.
            get { return OldRemote != null ? OldRemote.Name : string.Empty; }
        }

        /// <summary>
        /// Returns the new name of the remote.
        /// </summary>
        internal string NewRemoteName
        {
            get { return m_remoteNewNameTextBox.Text; }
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
            m_okButton.Enabled = ValidateParameters();
        }

        /// <summary>
        /// Both the selection and the new name feed the same validation, so OK stays enabled only
        /// while both pass.
        /// </summary>
        private void m_remoteNewNameTextBox_TextChanged(object sender, EventArgs e)
        {
            m_okButton.Enabled = ValidateParameters();
        }
    }
}
