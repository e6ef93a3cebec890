namespace PELTELOR.ElreVia.Git.UI
{
    partial class GitRemoteAddParameters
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GitRemoteAddParameters));
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_remoteNameLabel = new System.Windows.Forms.Label();
            this.m_remotePathLabel = new System.Windows.Forms.Label();
            this.m_remoteNameTextBox = new System.Windows.Forms.TextBox();
            this.m_remotePathTextBox = new System.Windows.Forms.TextBox();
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
            // m_remoteNameLabel
            // 
            resources.ApplyResources(this.m_remoteNameLabel, "m_remoteNameLabel");
            this.m_remoteNameLabel.Name = "m_remoteNameLabel";
            // 
            // m_remotePathLabel
            // 
            resources.ApplyResources(this.m_remotePathLabel, "m_remotePathLabel");
            this.m_remotePathLabel.Name = "m_remotePathLabel";
            // 
            // m_remoteNameTextBox
            // 
            resources.ApplyResources(this.m_remoteNameTextBox, "m_remoteNameTextBox");
            this.m_remoteNameTextBox.Name = "m_remoteNameTextBox";
            this.m_remoteNameTextBox.TextChanged += new System.EventHandler(this.m_remoteNameTextBox_TextChanged);
            // 
            // m_remotePathTextBox
            // 
            resources.ApplyResources(this.m_remotePathTextBox, "m_remotePathTextBox");
            this.m_remotePathTextBox.Name = "m_remotePathTextBox";
            this.m_remotePathTextBox.TextChanged += new System.EventHandler(this.m_remotePathTextBox_TextChanged);
            // 
            // GitRemoteAddParameters
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_remotePathTextBox);
            this.Controls.Add(this.m_remoteNameTextBox);
            this.Controls.Add(this.m_remoteNameLabel);
            this.Controls.Add(this.m_remotePathLabel);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GitRemoteAddParameters";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
        private System.Windows.Forms.Label m_remoteNameLabel;
        private System.Windows.Forms.Label m_remotePathLabel;
        private System.Windows.Forms.TextBox m_remoteNameTextBox;
        private System.Windows.Forms.TextBox m_remotePathTextBox;
    }
}
