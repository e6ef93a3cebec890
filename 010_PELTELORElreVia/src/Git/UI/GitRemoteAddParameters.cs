using PELTELOR.ElreVia.Core.OnlineHelp;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>
    /// Dialog-Window to set add parameters of a remote.
    /// </summary> 
    [ExcludeFromCodeCoverage]
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    public partial class GitRemoteAddParameters : Form
    {
        /// <summary>
        /// Default-Constructor.
        /// </summary>
        public GitRemoteAddParameters()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ensures that the entered parameters are valid.
        /// </summary>
        /// <returns>Returns <c>true</c> if parameters are valid, otherwise <c>false</c>.</returns>
        public bool IsOkButtonEnabled()
        {
            // Both the name and the path need a non-whitespace character. RemoteName and
            // RemotePath still return the untrimmed text.
            return !string.IsNullOrWhiteSpace(m_remoteNameTextBox.Text) &&
                !string.IsNullOrWhiteSpace(m_remotePathTextBox.Text);
        }

        /// <summary>
        /// Returns the name of the remote.
        /// </summary>
        internal string RemoteName
        {
            get { return m_remoteNameTextBox.Text; }
        }

        /// <summary>
        /// Returns or sets the path of the remote.
        /// </summary>
        internal string RemotePath
        {
            get { return m_remotePathTextBox.Text; }
            // Setting the path raises TextChanged, so the OK state is re-evaluated after a value
            // is assigned from code.
            set { m_remotePathTextBox.Text = value; }
        }

        private void m_remoteNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Either text box changing re-checks both fields. Without this, OK would reflect only
            // the last field edited.
            m_okButton.Enabled = IsOkButtonEnabled();
        }

        private void m_remotePathTextBox_TextChanged(object sender, EventArgs e)
        {
            m_okButton.Enabled = IsOkButtonEnabled();
        }
    }
}
