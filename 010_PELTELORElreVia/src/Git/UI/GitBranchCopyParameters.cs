/*
 * Dialog for copying a branch. The base class supplies the branch list, and this class adds a text
 * box for the copy's name and two check boxes for overwriting and checking out. OK is enabled only
 * when a branch is chosen and the name is not blank, and this is rechecked whenever the selection
 * or the name changes.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Dialog of the branch copy: the branch, the name of the copy, force and checkout.</summary>
    public class GitBranchCopyParameters : AbstractGitBranchParameters
    {
        private readonly TextBox m_newBranchNameTextBox;
        private readonly CheckBox m_forceCheckBox;
        private readonly CheckBox m_checkoutCheckBox;

        public GitBranchCopyParameters()
            : base(Strings.Commands_Git_Branch_Copy)
        {
            m_newBranchNameTextBox = AddRow("New branch name:", new TextBox());
            m_forceCheckBox = AddRow(null, new CheckBox { Text = "Overwrite an existing branch of that name", AutoSize = true });
            m_checkoutCheckBox = AddRow(null, new CheckBox { Text = "Check out the new branch", AutoSize = true });
            // Without this handler, typing a name would not update OK; the base handler covers
            // only the branch selection.
            m_newBranchNameTextBox.TextChanged += (sender, e) => UpdateOkButton();
            // Run once so OK starts disabled, since no branch or name is set yet.
            UpdateOkButton();
        }

        public GitBranchInfo OldBranch => Branch;

        public string NewBranchName => m_newBranchNameTextBox.Text;

        public bool Force => m_forceCheckBox.Checked;

        public bool CheckoutBranch => m_checkoutCheckBox.Checked;

        public override bool ValidateParameters()
        {
            // A name of only spaces counts as missing, though NewBranchName still returns the text
            // untrimmed.
            return base.ValidateParameters() && !string.IsNullOrWhiteSpace(NewBranchName);
        }
    }
}
