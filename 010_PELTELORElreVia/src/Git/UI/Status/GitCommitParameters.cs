/*
 * Collects the commit message, the author's name and e-mail and the empty-commit option, and keeps
 * OK disabled while one is missing. The caller sets the starting values through
 * PresetCommitParameters, which also records whether there are changes and runs the first
 * validation. The constructor does not validate, so until that call the OK button keeps the state
 * the base layout gave it. After that, each edit of a text box or the check box reruns
 * ValidateParameters, which shows the first problem in the red label.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI.Status
{
    /// <summary>
    /// Dialog of the commit: message, user name and e-mail, and whether a commit without changes
    /// is allowed; it tells which branch is committed to and what is missing.
    /// </summary>
    public class GitCommitParameters : ParametersDialog
    {
        private readonly Label m_branchLabel;
        private readonly TextBox m_commitMessageTextBox;
        private readonly TextBox m_userNameTextBox;
        private readonly TextBox m_userEmailTextBox;
        private readonly CheckBox m_allowEmptyCommitsCheckBox;
        private readonly Label m_errorLabel;
        /// <summary>
        /// Set only by PresetCommitParameters and false until then, so without a preset a commit is
        /// allowed only with the check box ticked.
        /// </summary>
        private bool m_bHasChanges;

        public GitCommitParameters()
        {
            Text = Strings.Commands_Git_Commit_Dlg_Title_Commit;
            m_branchLabel = AddRow(null, new Label { AutoSize = true });
            // AcceptsReturn lets Enter insert a line break into the message instead of pressing
            // the OK button.
            m_commitMessageTextBox = AddRow("Message:", new TextBox { Multiline = true, Height = 100, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true });
            AddRow(null, new Label { Text = Strings.UI_Dialog_CommitParameters_UserIdentification, AutoSize = true });
            m_userNameTextBox = AddRow("User name:", new TextBox());
            m_userEmailTextBox = AddRow("E-mail:", new TextBox());
            m_allowEmptyCommitsCheckBox = AddRow(null, new CheckBox { Text = "Allow a commit without changes", AutoSize = true });
            m_errorLabel = AddRow(null, new Label { AutoSize = true, ForeColor = System.Drawing.Color.Red });
            foreach (Control control in new Control[] { m_commitMessageTextBox, m_userNameTextBox, m_userEmailTextBox })
            {
                // Each of the three text boxes revalidates on every change of its text.
                control.TextChanged += (sender, e) => EnableOkButton(ValidateParameters());
            }
            m_allowEmptyCommitsCheckBox.CheckedChanged += (sender, e) => EnableOkButton(ValidateParameters());
        }

        public string CommitMessage => m_commitMessageTextBox.Text;

        public string CommitUserName => m_userNameTextBox.Text;

        public string CommitUserEmail => m_userEmailTextBox.Text;

        public bool AllowEmptyCommits => m_allowEmptyCommitsCheckBox.Checked;

        /// <summary>
        /// The values the dialog opens with. sBranch null: the first commit of the repository;
        /// bImplicitAddAll: all changes are added before the commit; a merge's message comes preset.
        /// </summary>
        public void PresetCommitParameters(bool bHasChanges, bool bImplicitAddAll, string sBranch, string sUserName, string sUserEmail, string sCommitMessage, bool bIsMerge)
        {
            // Stored before the text boxes are filled, because filling them raises TextChanged and
            // validates with this value.
            m_bHasChanges = bHasChanges;
            Text = bImplicitAddAll ? Strings.Commands_Git_Commit_Dlg_Title_Commit_Complete : Strings.Commands_Git_Commit_Dlg_Title_Commit;
            // A null branch shows the first-commit text; e.g. "main" is formatted into the
            // committing-to-branch text.
            m_branchLabel.Text = sBranch == null ? Strings.Commands_Git_Commit_Dlg_Info_Initial_Commit : string.Format(Strings.Commands_Git_Commit_Dlg_Info_Committing_To_Branch_0, sBranch);
            m_userNameTextBox.Text = sUserName;
            m_userEmailTextBox.Text = sUserEmail;
            m_commitMessageTextBox.Text = sCommitMessage;
            // Needed when setting the texts raised no TextChanged, for example when an empty box
            // is set to empty again.
            EnableOkButton(ValidateParameters());
        }

        private bool ValidateParameters()
        {
            // The order decides which error is shown: message, user name, e-mail, then changes.
            // With all three filled but no changes and the box unticked, the no-changes error
            // appears; ticking the box clears it.
            string sError = string.IsNullOrWhiteSpace(CommitMessage) ? Strings.Commands_Git_Commit_Dlg_Error_No_CommitMsg
                : string.IsNullOrWhiteSpace(CommitUserName) ? Strings.Commands_Git_Commit_Dlg_Error_No_Username
                : string.IsNullOrWhiteSpace(CommitUserEmail) ? Strings.Commands_Git_Commit_Dlg_Error_No_Email
                : !m_bHasChanges && !AllowEmptyCommits ? Strings.Commands_Git_Commit_Dlg_Error_No_Changes
                : string.Empty;
            m_errorLabel.Text = sError;
            return sError.Length == 0;
        }
    }
}
