/*
 * Lets the user pick one remote from a drop-down list and edit its URL. Choosing a remote copies
 * its current URL into the text box and names the remote in the caption; editing the URL only
 * revalidates. OK is enabled when the base validation passes and the URL is not blank.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Dialog of the URL setting: the remote and its new URL.</summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    public class GitRemoteSetUrlParameters : AbstractGitRemoteParameters
    {
        private readonly ComboBox m_remoteNameComboBox;
        private readonly TextBox m_remoteUrlTextBox;

        public GitRemoteSetUrlParameters()
        {
            Text = Strings.Commands_Git_Remote_Set_Url_Name;
            m_remoteNameComboBox = AddRow("Remote:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            m_remoteUrlTextBox = AddRow("URL:", new TextBox());
            AddRow(null, new Label { Text = Strings.UI_SetUrl_Warning_Message, AutoSize = true, MaximumSize = new System.Drawing.Size(420, 0) });
            // True marks a change of remote, so its URL replaces the text; the URL box passes
            // false so typed text is not overwritten.
            m_remoteNameComboBox.SelectedIndexChanged += (sender, e) => OnParametersChanged(true);
            m_remoteUrlTextBox.TextChanged += (sender, e) => OnParametersChanged(false);
            FinalizeInitialization(m_remoteNameComboBox);
        }

        internal GitRemoteInfo Remote => (GitRemoteInfo)m_remoteNameComboBox.SelectedItem;

        internal string RemoteUrl => m_remoteUrlTextBox.Text;

        internal override bool ValidateParameters()
        {
            // The base checks run first; a URL of only whitespace fails even when a remote is
            // selected.
            return base.ValidateParameters() && !string.IsNullOrWhiteSpace(RemoteUrl);
        }

        /// <summary>A newly chosen remote shows its URL for editing and names it in the caption.</summary>
        private void OnParametersChanged(bool bRemoteChanged)
        {
            if (bRemoteChanged && Remote != null)
            {
                Text = string.Format(Strings.UI_SetUrl_HeaderText, Remote.Name);
                // Setting the text raises TextChanged, which calls OnParametersChanged(false) and
                // validates once before the call below validates again.
                m_remoteUrlTextBox.Text = Remote.Url;
            }
            EnableOkButton(ValidateParameters());
        }
    }
}
