using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>
    /// Dialog of the checkout: a branch from the list, or a typed name for a new branch; a hint
    /// tells what the checkout of the name will do.
    /// </summary>
    public class GitCheckoutBranchParameters : AbstractGitBranchParameters
    {
        private readonly CheckBox m_forceCheckBox;
        private readonly Label m_infoLabel;
        private List<GitBranchInfo> m_availableBranches = new List<GitBranchInfo>();

        public GitCheckoutBranchParameters()
            : base(Strings.Commands_Git_Branch_Checkout)
        {
            m_branchComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            m_forceCheckBox = AddRow(null, new CheckBox { Text = "Force (discard local changes)", AutoSize = true });
            m_infoLabel = AddRow(null, new Label { AutoSize = true, MaximumSize = new System.Drawing.Size(420, 0) });
            m_branchComboBox.TextChanged += (sender, e) => UpdateOkButton();
            UpdateOkButton();
        }

        /// <summary>The typed name (a new branch when it names none of the list).</summary>
        public string BranchName => m_branchComboBox.Text;

        public bool Force => m_forceCheckBox.Checked;

        /// <summary>The branch of the list that the typed name names, null for a new name.</summary>
        public override GitBranchInfo Branch => FindBranch(m_branchComboBox.Items.OfType<GitBranchInfo>());

        /// <summary>All branches of the repository, to tell a taken name from a new one.</summary>
        public void SetAvailableGitBranchInfoList(List<GitBranchInfo> gitBranchInfoList)
        {
            m_availableBranches = gitBranchInfoList;
            UpdateOkButton();
        }

        public override bool ValidateParameters()
        {
            string sName = BranchName?.Trim();
            GitBranchInfo selectable = Branch;
            bool bTaken = selectable == null && FindBranch(m_availableBranches) != null;
            if (m_infoLabel != null)
            {
                m_infoLabel.Text = string.IsNullOrEmpty(sName) ? Strings.Commands_Git_Branch_Checkout_InfoNameMandatory
                    : bTaken ? Strings.Commands_Git_Branch_Checkout_InfoNameTaken
                    : selectable?.IsRemote == true ? string.Format(Strings.Commands_Git_Branch_Checkout_InfoTrackedRemote, selectable.FriendlyName)
                    : selectable != null ? string.Empty
                    : m_availableBranches.Any(branch => branch.IsRemote && sName.StartsWith(branch.RemoteName + "/")) ? string.Format(Strings.Commands_Git_Branch_Checkout_InfoUntrackedRemote, sName)
                    : Strings.Commands_Git_Branch_Checkout_InfoNewBranch;
            }
            return !string.IsNullOrEmpty(sName) && !bTaken;
        }

        private GitBranchInfo FindBranch(IEnumerable<GitBranchInfo> branches)
        {
            string sName = BranchName?.Trim();
            return string.IsNullOrEmpty(sName) ? null : branches.FirstOrDefault(branch => branch.FriendlyName == sName || branch.CanonicalName == sName);
        }
    }
}
