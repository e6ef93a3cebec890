namespace PELTELOR.ElreVia.Git.UI
{
    partial class GitRemoteRenameParameters
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GitRemoteRenameParameters));
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_remoteOldNameLabel = new System.Windows.Forms.Label();
            this.m_remoteNameComboBox = new System.Windows.Forms.ComboBox();
            this.m_remoteNewNameLabel = new System.Windows.Forms.Label();
            this.m_remoteNewNameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_remoteOldNameLabel
            // 
            resources.ApplyResources(this.m_remoteOldNameLabel, "m_remoteOldNameLabel");
            this.m_remoteOldNameLabel.Name = "m_remoteOldNameLabel";
            // 
            // m_remoteNameComboBox
            // 
            resources.ApplyResources(this.m_remoteNameComboBox, "m_remoteNameComboBox");
            this.m_remoteNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_remoteNameComboBox.FormattingEnabled = true;
            this.m_remoteNameComboBox.Name = "m_remoteNameComboBox";
            this.m_remoteNameComboBox.SelectedIndexChanged += new System.EventHandler(this.m_remoteNameComboBox_SelectedIndexChanged);
            // 
            // m_remoteNewNameLabel
            // 
            resources.ApplyResources(this.m_remoteNewNameLabel, "m_remoteNewNameLabel");
            this.m_remoteNewNameLabel.Name = "m_remoteNewNameLabel";
            // 
            // m_remoteNewNameTextBox
            // 
            resources.ApplyResources(this.m_remoteNewNameTextBox, "m_remoteNewNameTextBox");
            this.m_remoteNewNameTextBox.Name = "m_remoteNewNameTextBox";
            this.m_remoteNewNameTextBox.TextChanged += new System.EventHandler(this.m_remoteNewNameTextBox_TextChanged);
            // 
            // GitRemoteRenameParameters
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_remoteNewNameTextBox);
            this.Controls.Add(this.m_remoteNewNameLabel);
            this.Controls.Add(this.m_remoteNameComboBox);
            this.Controls.Add(this.m_remoteOldNameLabel);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GitRemoteRenameParameters";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
        private System.Windows.Forms.Label m_remoteOldNameLabel;
        private System.Windows.Forms.ComboBox m_remoteNameComboBox;
        private System.Windows.Forms.Label m_remoteNewNameLabel;
        private System.Windows.Forms.TextBox m_remoteNewNameTextBox;
    }
}
