/*
 * A fixed-size dialog asks the user to choose one remote from a drop-down list and then confirm or
 * cancel, and the choice is read back through Remote as a GitRemoteInfo. The combo box is handed
 * to the base class's FinalizeInitialization only after the designer has built the controls, and
 * each change of selection runs ValidateParameters again to enable or disable OK.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.UI
{
    [AssociatedOnlineHelpTopicAttribute("elrevia_git.chm::/_git_view_remotes.htm")]
    [ExcludeFromCodeCoverage]
    public class GitFetchParameters : AbstractGitRemoteParameters
    {
        private IContainer components = null;
        private Button m_okButton;
        private Button m_cancelButton;
        private ComboBox m_remoteNameComboBox;
        private Label m_remoteNameLabel;

        internal GitRemoteInfo Remote
        {
            // Returns null while nothing is selected, because casting a null SelectedItem gives
            // null.
            get { return ((GitRemoteInfo)this.m_remoteNameComboBox.SelectedItem); }
        }

        public GitFetchParameters()
        {
            InitializeComponent();

            FinalizeInitialization(m_remoteNameComboBox);
        }

        private void m_remoteNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.m_okButton.Enabled = ValidateParameters();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GitFetchParameters));
            this.m_okButton = new Button();
            this.m_cancelButton = new Button();
            this.m_remoteNameComboBox = new ComboBox();
            this.m_remoteNameLabel = new Label();
            this.SuspendLayout();
            //
            // m_okButton
            //
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = DialogResult.OK;
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.UseVisualStyleBackColor = true;
            //
            // m_cancelButton
            //
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            //
            // m_remoteNameComboBox
            //
            resources.ApplyResources(this.m_remoteNameComboBox, "m_remoteNameComboBox");
            this.m_remoteNameComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_remoteNameComboBox.FormattingEnabled = true;
            this.m_remoteNameComboBox.Name = "m_remoteNameComboBox";
            this.m_remoteNameComboBox.SelectedIndexChanged += new EventHandler(this.m_remoteNameComboBox_SelectedIndexChanged);
            //
            // m_remoteNameLabel
            //
            resources.ApplyResources(this.m_remoteNameLabel, "m_remoteNameLabel");
            this.m_remoteNameLabel.Name = "m_remoteNameLabel";
            //
            // GitFetchParameters
            //
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_remoteNameLabel);
            this.Controls.Add(this.m_remoteNameComboBox);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GitFetchParameters";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
