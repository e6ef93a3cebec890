using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Base of the dialogs of the branch commands: the branch to work on, from a list.</summary>
    public abstract class AbstractGitBranchParameters : ParametersDialog
    {
        protected readonly ComboBox m_branchComboBox = CreateBranchComboBox();

        protected AbstractGitBranchParameters(string sCaption)
        {
            Text = sCaption;
            AddRow("Branch:", m_branchComboBox);
            m_branchComboBox.SelectedIndexChanged += (sender, e) => UpdateOkButton();
        }

        /// <summary>The chosen branch, null when none.</summary>
        public virtual GitBranchInfo Branch => m_branchComboBox.SelectedItem as GitBranchInfo;

        public void SetSelectableGitBranchesList(List<GitBranchInfo> gitBranchInfoList)
        {
            SetItems(m_branchComboBox, gitBranchInfoList);
            UpdateOkButton();
        }

        /// <summary>Selects the branch of that canonical name when the list holds it.</summary>
        public void PreselectGitBranch(string sCanonicalName)
        {
            Preselect<GitBranchInfo>(m_branchComboBox, branch => branch.CanonicalName == sCanonicalName);
        }

        /// <summary>Whether the parameters are complete, i.e. OK may be pressed.</summary>
        public virtual bool ValidateParameters()
        {
            return Branch != null;
        }

        protected void UpdateOkButton()
        {
            EnableOkButton(ValidateParameters());
        }

        protected static ComboBox CreateBranchComboBox()
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(GitBranchInfo.FriendlyName) };
        }
    }
}
