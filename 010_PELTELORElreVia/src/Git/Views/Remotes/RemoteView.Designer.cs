namespace PELTELOR.ElreVia.Git.Views.Remotes {
    partial class RemoteView {
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // The publisher outlives the view, so its subscriptions go with the view.
            if (disposing) {
                this.UnsubscribeFromObservables();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::PELTELOR.ElreVia.Git.Views.Remotes.RemoteView));
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_ttvGitRemote = new global::PELTELOR.ElreVia.Git.Views.Remotes.GitRemoteTreeTableView();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_tsbtnAddRemote = new System.Windows.Forms.ToolStripButton();
            this.m_tsbtnRemoveRemote = new System.Windows.Forms.ToolStripButton();
            this.m_tsbtnRenameRemote = new System.Windows.Forms.ToolStripButton();
            this.m_tsbtnSetUrlRemote = new System.Windows.Forms.ToolStripButton();
            this.m_toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.m_tsbtnFetch = new System.Windows.Forms.ToolStripButton();
            this.m_tsbtnRefresh = new System.Windows.Forms.ToolStripButton();
            this.m_tableLayoutPanel.SuspendLayout();
            this.m_toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.m_ttvGitRemote, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_toolStrip, 0, 0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            // 
            // m_ttvGitRemote
            // 
            this.m_ttvGitRemote.AllowColumnReorder = false;
            resources.ApplyResources(this.m_ttvGitRemote, "m_ttvGitRemote");
            this.m_ttvGitRemote.AutoRestoreSelection = false;
            this.m_ttvGitRemote.BackColor = System.Drawing.SystemColors.Window;
            this.m_ttvGitRemote.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_ttvGitRemote.DoNotShrinkColumnsAutomatically = true;
            this.m_ttvGitRemote.ForceFocusOnClick = false;
            this.m_ttvGitRemote.GridLines = false;
            this.m_ttvGitRemote.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.m_ttvGitRemote.HideSelection = false;
            this.m_ttvGitRemote.ImmediateEdit = false;
            this.m_ttvGitRemote.Indent = 20;
            this.m_ttvGitRemote.KeepColumnWidthsAdjusted = true;
            this.m_ttvGitRemote.Model = null;
            this.m_ttvGitRemote.MultiSelect = false;
            this.m_ttvGitRemote.Name = "m_ttvGitRemote";
            this.m_ttvGitRemote.NoSearchStrings = false;
            this.m_ttvGitRemote.OnlyWhenFocused = false;
            this.m_ttvGitRemote.OpenEditOnDblClk = false;
            this.m_ttvGitRemote.ReadOnly = false;
            this.m_ttvGitRemote.Scrollable = true;
            this.m_ttvGitRemote.ShowLines = true;
            this.m_ttvGitRemote.ShowPlusMinus = false;
            this.m_ttvGitRemote.ShowRootLines = false;
            this.m_ttvGitRemote.ToggleOnDblClk = false;
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tsbtnAddRemote,
            this.m_tsbtnRemoveRemote,
            this.m_tsbtnRenameRemote,
            this.m_tsbtnSetUrlRemote,
            this.m_toolStripSeparator,
            this.m_tsbtnFetch,
            this.m_tsbtnRefresh});
            resources.ApplyResources(this.m_toolStrip, "m_toolStrip");
            this.m_toolStrip.Name = "m_toolStrip";
            // 
            // m_tsbtnAddRemote
            // 
            this.m_tsbtnAddRemote.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.remote_add;
            resources.ApplyResources(this.m_tsbtnAddRemote, "m_tsbtnAddRemote");
            this.m_tsbtnAddRemote.Name = "m_tsbtnAddRemote";
            // 
            // m_tsbtnRemoveRemote
            // 
            resources.ApplyResources(this.m_tsbtnRemoveRemote, "m_tsbtnRemoveRemote");
            this.m_tsbtnRemoveRemote.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.remote_delete;
            this.m_tsbtnRemoveRemote.Name = "m_tsbtnRemoveRemote";
            // 
            // m_tsbtnRenameRemote
            // 
            resources.ApplyResources(this.m_tsbtnRenameRemote, "m_tsbtnRenameRemote");
            this.m_tsbtnRenameRemote.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.remote_rename;
            this.m_tsbtnRenameRemote.Name = "m_tsbtnRenameRemote";
            // 
            // m_tsbtnSetUrlRemote
            // 
            this.m_tsbtnSetUrlRemote.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.remote_set_url;
            resources.ApplyResources(this.m_tsbtnSetUrlRemote, "m_tsbtnSetUrlRemote");
            this.m_tsbtnSetUrlRemote.Name = "m_tsbtnSetUrlRemote";
            // 
            // m_toolStripSeparator
            // 
            this.m_toolStripSeparator.Name = "m_toolStripSeparator";
            resources.ApplyResources(this.m_toolStripSeparator, "m_toolStripSeparator");
            // 
            // m_tsbtnFetch
            // 
            resources.ApplyResources(this.m_tsbtnFetch, "m_tsbtnFetch");
            this.m_tsbtnFetch.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.remote_fetch;
            this.m_tsbtnFetch.Name = "m_tsbtnFetch";
            // 
            // m_tsbtnRefresh
            // 
            this.m_tsbtnRefresh.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.m_tsbtnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tsbtnRefresh.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.refresh_view;
            resources.ApplyResources(this.m_tsbtnRefresh, "m_tsbtnRefresh");
            this.m_tsbtnRefresh.Name = "m_tsbtnRefresh";
            this.m_tsbtnRefresh.Click += new System.EventHandler(this.OnRefreshClick);
            // 
            // RemoteView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Name = "RemoteView";
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private GitRemoteTreeTableView m_ttvGitRemote;
        private System.Windows.Forms.ToolStrip m_toolStrip;
        private System.Windows.Forms.ToolStripButton m_tsbtnAddRemote;
        private System.Windows.Forms.ToolStripButton m_tsbtnRemoveRemote;
        private System.Windows.Forms.ToolStripButton m_tsbtnRenameRemote;
        private System.Windows.Forms.ToolStripSeparator m_toolStripSeparator;
        private System.Windows.Forms.ToolStripButton m_tsbtnFetch;
        private System.Windows.Forms.ToolStripButton m_tsbtnSetUrlRemote;
        private System.Windows.Forms.ToolStripButton m_tsbtnRefresh;
    }
}
