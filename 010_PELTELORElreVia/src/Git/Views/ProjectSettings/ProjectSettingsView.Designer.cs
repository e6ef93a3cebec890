namespace PELTELOR.ElreVia.Git.Views.ProjectSettings {
    partial class ProjectSettingsView {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::PELTELOR.ElreVia.Git.Views.ProjectSettings.ProjectSettingsView));
            this.m_projectStoragePathLabel = new System.Windows.Forms.Label();
            this.m_projectStoragePathTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_projectStoragePathLabel
            // 
            resources.ApplyResources(this.m_projectStoragePathLabel, "m_projectStoragePathLabel");
            this.m_projectStoragePathLabel.Name = "m_projectStoragePathLabel";
            // 
            // m_projectStoragePathTextBox
            // 
            resources.ApplyResources(this.m_projectStoragePathTextBox, "m_projectStoragePathTextBox");
            this.m_projectStoragePathTextBox.Name = "m_projectStoragePathTextBox";
            this.m_projectStoragePathTextBox.ReadOnly = true;
            // 
            // ProjectSettingsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_projectStoragePathTextBox);
            this.Controls.Add(this.m_projectStoragePathLabel);
            this.Name = "ProjectSettingsView";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_projectStoragePathLabel;
        private System.Windows.Forms.TextBox m_projectStoragePathTextBox;
    }
}
