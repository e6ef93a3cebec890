using System.Windows.Forms;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>Dialog of the branch deletion: the branch and whether to delete it unmerged.</summary>
    public class GitBranchDeleteParameters : AbstractGitBranchParameters
    {
        private readonly CheckBox m_forceCheckBox;

        public GitBranchDeleteParameters()
            : base(Strings.Commands_Git_Branch_Delete)
        {
            m_forceCheckBox = AddRow(null, new CheckBox { Text = "Delete also when not merged", AutoSize = true, Checked = true });
            UpdateOkButton();
        }

        public bool Force => m_forceCheckBox.Checked;
    }
}
