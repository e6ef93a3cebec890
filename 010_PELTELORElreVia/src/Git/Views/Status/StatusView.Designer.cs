namespace PELTELOR.ElreVia.Git.Views.Status
{
    partial class StatusView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The publisher outlives the view, so its subscriptions go with the view.
            if (disposing)
            {
                UnsubscribeFromObservables();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusView));
            this.m_splitContainerStatusView = new System.Windows.Forms.SplitContainer();
            this.m_grpBoxStagedChanges = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.m_btnDeSelectAllStaged = new System.Windows.Forms.Button();
            this.m_btnResetMixed = new System.Windows.Forms.Button();
            this.m_btnCommit = new System.Windows.Forms.Button();
            this.m_ttvStagedChanges = new PELTELOR.ElreVia.Git.Views.Status.StagedChangesTreeTableView();
            this.m_grpBoxUnstagedChanges = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.m_btnDeSelectAllUnstaged = new System.Windows.Forms.Button();
            this.m_btnRollbackUnstaged = new System.Windows.Forms.Button();
            this.m_ttvUnstagedChanges = new PELTELOR.ElreVia.Git.Views.Status.UnstagedChangesTreeTableView();
            this.m_btnAdd = new System.Windows.Forms.Button();
            this.m_contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_ctxResMan = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ctxResOurs = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ctxResTheirs = new System.Windows.Forms.ToolStripMenuItem();
            this.m_mainTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_tsHeader = new System.Windows.Forms.ToolStrip();
            this.m_tsbtnRefresh = new System.Windows.Forms.ToolStripButton();
            this.m_tsbtnCommitComplete = new System.Windows.Forms.ToolStripButton();
            this.m_tsbtnResetHard = new System.Windows.Forms.ToolStripButton();
            this.m_tslblState = new System.Windows.Forms.ToolStripLabel();
            this.m_tsSptrState = new System.Windows.Forms.ToolStripSeparator();
            this.m_tslblHeadBranch = new System.Windows.Forms.ToolStripLabel();
            this.m_tslinkHeadBranch = new System.Windows.Forms.ToolStripLabel();
            this.m_tslblHeadTip = new System.Windows.Forms.ToolStripLabel();
            this.m_tslinkHeadTip = new System.Windows.Forms.ToolStripLabel();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_columnMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_ctxShowPhysPath = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainerStatusView)).BeginInit();
            this.m_splitContainerStatusView.Panel1.SuspendLayout();
            this.m_splitContainerStatusView.Panel2.SuspendLayout();
            this.m_splitContainerStatusView.SuspendLayout();
            this.m_grpBoxStagedChanges.SuspendLayout();
            this.m_grpBoxUnstagedChanges.SuspendLayout();
            this.m_contextMenuStrip.SuspendLayout();
            this.m_mainTableLayout.SuspendLayout();
            this.m_tsHeader.SuspendLayout();
            this.m_columnMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_splitContainerStatusView
            // 
            resources.ApplyResources(this.m_splitContainerStatusView, "m_splitContainerStatusView");
            this.m_splitContainerStatusView.Name = "m_splitContainerStatusView";
            // 
            // m_splitContainerStatusView.Panel1
            // 
            this.m_splitContainerStatusView.Panel1.Controls.Add(this.m_grpBoxStagedChanges);
            // 
            // m_splitContainerStatusView.Panel2
            // 
            this.m_splitContainerStatusView.Panel2.Controls.Add(this.m_grpBoxUnstagedChanges);
            // 
            // m_grpBoxStagedChanges
            // 
            resources.ApplyResources(this.m_grpBoxStagedChanges, "m_grpBoxStagedChanges");
            this.m_grpBoxStagedChanges.BackColor = System.Drawing.Color.Transparent;
            this.m_grpBoxStagedChanges.Collapsible = true;
            this.m_grpBoxStagedChanges.Controls.Add(this.m_btnDeSelectAllStaged);
            this.m_grpBoxStagedChanges.Controls.Add(this.m_btnResetMixed);
            this.m_grpBoxStagedChanges.Controls.Add(this.m_btnCommit);
            this.m_grpBoxStagedChanges.Controls.Add(this.m_ttvStagedChanges);
            this.m_grpBoxStagedChanges.ExpandedHeight = 325;
            this.m_grpBoxStagedChanges.HeaderFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.m_grpBoxStagedChanges.HeaderTooltip = null;
            this.m_grpBoxStagedChanges.Name = "m_grpBoxStagedChanges";
            this.m_grpBoxStagedChanges.TabStop = true;
            this.m_grpBoxStagedChanges.AfterExpand += new System.EventHandler(this.OnGroupBoxCollapsedChange);
            this.m_grpBoxStagedChanges.AfterCollapse += new System.EventHandler(this.OnGroupBoxCollapsedChange);
            // 
            // m_btnDeSelectAllStaged
            // 
            resources.ApplyResources(this.m_btnDeSelectAllStaged, "m_btnDeSelectAllStaged");
            this.m_btnDeSelectAllStaged.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.check_all;
            this.m_btnDeSelectAllStaged.Name = "m_btnDeSelectAllStaged";
            this.m_btnDeSelectAllStaged.UseVisualStyleBackColor = true;
            this.m_btnDeSelectAllStaged.Click += new System.EventHandler(this.OnButtonToggleSelectAllStagedClick);
            // 
            // m_btnResetMixed
            // 
            this.m_btnResetMixed.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.git_reset_mixed;
            resources.ApplyResources(this.m_btnResetMixed, "m_btnResetMixed");
            this.m_btnResetMixed.Name = "m_btnResetMixed";
            this.m_btnResetMixed.UseVisualStyleBackColor = true;
            this.m_btnResetMixed.Click += new System.EventHandler(this.OnButtonResetMixedClick);
            // 
            // m_btnCommit
            // 
            this.m_btnCommit.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.git_commit;
            resources.ApplyResources(this.m_btnCommit, "m_btnCommit");
            this.m_btnCommit.Name = "m_btnCommit";
            this.m_btnCommit.UseVisualStyleBackColor = true;
            this.m_btnCommit.Click += new System.EventHandler(this.OnButtonCommitClick);
            // 
            // m_ttvStagedChanges
            // 
            this.m_ttvStagedChanges.AllowColumnReorder = false;
            resources.ApplyResources(this.m_ttvStagedChanges, "m_ttvStagedChanges");
            this.m_ttvStagedChanges.AutoRestoreSelection = false;
            this.m_ttvStagedChanges.BackColor = System.Drawing.SystemColors.Window;
            this.m_ttvStagedChanges.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_ttvStagedChanges.DoNotShrinkColumnsAutomatically = true;
            this.m_ttvStagedChanges.ForceFocusOnClick = false;
            this.m_ttvStagedChanges.GridLines = false;
            this.m_ttvStagedChanges.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.m_ttvStagedChanges.HideSelection = false;
            this.m_ttvStagedChanges.ImmediateEdit = false;
            this.m_ttvStagedChanges.Indent = 20;
            this.m_ttvStagedChanges.KeepColumnWidthsAdjusted = true;
            this.m_ttvStagedChanges.Model = null;
            this.m_ttvStagedChanges.MultiSelect = false;
            this.m_ttvStagedChanges.Name = "m_ttvStagedChanges";
            this.m_ttvStagedChanges.NoSearchStrings = false;
            this.m_ttvStagedChanges.OnlyWhenFocused = false;
            this.m_ttvStagedChanges.OpenEditOnDblClk = false;
            this.m_ttvStagedChanges.ReadOnly = false;
            this.m_ttvStagedChanges.Scrollable = true;
            this.m_ttvStagedChanges.ShowLines = true;
            this.m_ttvStagedChanges.ShowPlusMinus = false;
            this.m_ttvStagedChanges.ShowRootLines = false;
            this.m_ttvStagedChanges.ToggleOnDblClk = false;
            // 
            // m_grpBoxUnstagedChanges
            // 
            resources.ApplyResources(this.m_grpBoxUnstagedChanges, "m_grpBoxUnstagedChanges");
            this.m_grpBoxUnstagedChanges.BackColor = System.Drawing.Color.Transparent;
            this.m_grpBoxUnstagedChanges.Collapsible = true;
            this.m_grpBoxUnstagedChanges.Controls.Add(this.m_btnDeSelectAllUnstaged);
            this.m_grpBoxUnstagedChanges.Controls.Add(this.m_btnRollbackUnstaged);
            this.m_grpBoxUnstagedChanges.Controls.Add(this.m_ttvUnstagedChanges);
            this.m_grpBoxUnstagedChanges.Controls.Add(this.m_btnAdd);
            this.m_grpBoxUnstagedChanges.ExpandedHeight = 342;
            this.m_grpBoxUnstagedChanges.HeaderFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.m_grpBoxUnstagedChanges.HeaderTooltip = null;
            this.m_grpBoxUnstagedChanges.Name = "m_grpBoxUnstagedChanges";
            this.m_grpBoxUnstagedChanges.TabStop = true;
            this.m_grpBoxUnstagedChanges.AfterExpand += new System.EventHandler(this.OnGroupBoxCollapsedChange);
            this.m_grpBoxUnstagedChanges.AfterCollapse += new System.EventHandler(this.OnGroupBoxCollapsedChange);
            // 
            // m_btnDeSelectAllUnstaged
            // 
            resources.ApplyResources(this.m_btnDeSelectAllUnstaged, "m_btnDeSelectAllUnstaged");
            this.m_btnDeSelectAllUnstaged.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.check_all;
            this.m_btnDeSelectAllUnstaged.Name = "m_btnDeSelectAllUnstaged";
            this.m_btnDeSelectAllUnstaged.UseVisualStyleBackColor = true;
            this.m_btnDeSelectAllUnstaged.Click += new System.EventHandler(this.OnButtonToggleSelectAllUnstagedClick);
            // 
            // m_btnRollbackUnstaged
            // 
            this.m_btnRollbackUnstaged.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.git_clean;
            resources.ApplyResources(this.m_btnRollbackUnstaged, "m_btnRollbackUnstaged");
            this.m_btnRollbackUnstaged.Name = "m_btnRollbackUnstaged";
            this.m_btnRollbackUnstaged.UseVisualStyleBackColor = true;
            this.m_btnRollbackUnstaged.Click += new System.EventHandler(this.OnButtonRollbackUnstagedChangesClick);
            // 
            // m_ttvUnstagedChanges
            // 
            this.m_ttvUnstagedChanges.AllowColumnReorder = false;
            resources.ApplyResources(this.m_ttvUnstagedChanges, "m_ttvUnstagedChanges");
            this.m_ttvUnstagedChanges.AutoRestoreSelection = false;
            this.m_ttvUnstagedChanges.BackColor = System.Drawing.SystemColors.Window;
            this.m_ttvUnstagedChanges.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_ttvUnstagedChanges.DoNotShrinkColumnsAutomatically = true;
            this.m_ttvUnstagedChanges.ForceFocusOnClick = false;
            this.m_ttvUnstagedChanges.GridLines = false;
            this.m_ttvUnstagedChanges.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.m_ttvUnstagedChanges.HideSelection = false;
            this.m_ttvUnstagedChanges.ImmediateEdit = false;
            this.m_ttvUnstagedChanges.Indent = 20;
            this.m_ttvUnstagedChanges.KeepColumnWidthsAdjusted = true;
            this.m_ttvUnstagedChanges.Model = null;
            this.m_ttvUnstagedChanges.MultiSelect = true;
            this.m_ttvUnstagedChanges.Name = "m_ttvUnstagedChanges";
            this.m_ttvUnstagedChanges.NoSearchStrings = false;
            this.m_ttvUnstagedChanges.OnlyWhenFocused = false;
            this.m_ttvUnstagedChanges.OpenEditOnDblClk = false;
            this.m_ttvUnstagedChanges.ReadOnly = false;
            this.m_ttvUnstagedChanges.Scrollable = true;
            this.m_ttvUnstagedChanges.ShowLines = true;
            this.m_ttvUnstagedChanges.ShowPlusMinus = false;
            this.m_ttvUnstagedChanges.ShowRootLines = false;
            this.m_ttvUnstagedChanges.ToggleOnDblClk = false;
            // 
            // m_btnAdd
            // 
            this.m_btnAdd.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.git_add;
            resources.ApplyResources(this.m_btnAdd, "m_btnAdd");
            this.m_btnAdd.Name = "m_btnAdd";
            this.m_btnAdd.UseVisualStyleBackColor = true;
            this.m_btnAdd.Click += new System.EventHandler(this.OnButtonAddClick);
            // 
            // m_contextMenuStrip
            // 
            this.m_contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.m_contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ctxResMan,
            this.m_ctxResOurs,
            this.m_ctxResTheirs});
            this.m_contextMenuStrip.Name = "_contextMenuStrip";
            resources.ApplyResources(this.m_contextMenuStrip, "m_contextMenuStrip");
            // 
            // m_ctxResMan
            // 
            this.m_ctxResMan.Name = "m_ctxResMan";
            resources.ApplyResources(this.m_ctxResMan, "m_ctxResMan");
            // 
            // m_ctxResOurs
            // 
            this.m_ctxResOurs.Name = "m_ctxResOurs";
            resources.ApplyResources(this.m_ctxResOurs, "m_ctxResOurs");
            // 
            // m_ctxResTheirs
            // 
            this.m_ctxResTheirs.Name = "m_ctxResTheirs";
            resources.ApplyResources(this.m_ctxResTheirs, "m_ctxResTheirs");
            // 
            // m_mainTableLayout
            // 
            resources.ApplyResources(this.m_mainTableLayout, "m_mainTableLayout");
            this.m_mainTableLayout.Controls.Add(this.m_tsHeader, 0, 0);
            this.m_mainTableLayout.Controls.Add(this.m_splitContainerStatusView, 0, 1);
            this.m_mainTableLayout.Name = "m_mainTableLayout";
            // 
            // m_tsHeader
            // 
            this.m_tsHeader.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.m_tsHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tsbtnRefresh,
            this.m_tsbtnCommitComplete,
            this.m_tsbtnResetHard,
            this.m_tslblState,
            this.m_tsSptrState,
            this.m_tslblHeadBranch,
            this.m_tslinkHeadBranch,
            this.m_tslblHeadTip,
            this.m_tslinkHeadTip});
            resources.ApplyResources(this.m_tsHeader, "m_tsHeader");
            this.m_tsHeader.Name = "m_tsHeader";
            // 
            // m_tsbtnRefresh
            // 
            this.m_tsbtnRefresh.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.m_tsbtnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tsbtnRefresh.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.refresh_view;
            resources.ApplyResources(this.m_tsbtnRefresh, "m_tsbtnRefresh");
            this.m_tsbtnRefresh.Name = "m_tsbtnRefresh";
            this.m_tsbtnRefresh.Click += new System.EventHandler(this.OnButtonRefreshClick);
            // 
            // m_tsbtnCommitComplete
            // 
            this.m_tsbtnCommitComplete.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.m_tsbtnCommitComplete.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.git_commit_complete;
            resources.ApplyResources(this.m_tsbtnCommitComplete, "m_tsbtnCommitComplete");
            this.m_tsbtnCommitComplete.Name = "m_tsbtnCommitComplete";
            this.m_tsbtnCommitComplete.Text = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Strings.Commands_Git_Commit_Complete_Name;
            this.m_tsbtnCommitComplete.ToolTipText = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Strings.Commands_Git_Commit_Complete_Description;
            this.m_tsbtnCommitComplete.Click += new System.EventHandler(this.OnButtonCommitCompleteClick);
            // 
            // m_tsbtnResetHard
            // 
            this.m_tsbtnResetHard.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.m_tsbtnResetHard.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.git_reset_hard;
            resources.ApplyResources(this.m_tsbtnResetHard, "m_tsbtnResetHard");
            this.m_tsbtnResetHard.Name = "m_tsbtnResetHard";
            this.m_tsbtnResetHard.Click += new System.EventHandler(this.OnButtonResetHardClick);
            // 
            // m_tslblState
            // 
            resources.ApplyResources(this.m_tslblState, "m_tslblState");
            this.m_tslblState.ForeColor = System.Drawing.Color.Red;
            this.m_tslblState.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.conflict_red;
            this.m_tslblState.Name = "m_tslblState";
            // 
            // m_tsSptrState
            // 
            this.m_tsSptrState.Name = "m_tsSptrState";
            resources.ApplyResources(this.m_tsSptrState, "m_tsSptrState");
            // 
            // m_tslblHeadBranch
            // 
            resources.ApplyResources(this.m_tslblHeadBranch, "m_tslblHeadBranch");
            this.m_tslblHeadBranch.Name = "m_tslblHeadBranch";
            // 
            // m_tslinkHeadBranch
            // 
            this.m_tslinkHeadBranch.IsLink = true;
            this.m_tslinkHeadBranch.Name = "m_tslinkHeadBranch";
            resources.ApplyResources(this.m_tslinkHeadBranch, "m_tslinkHeadBranch");
            this.m_tslinkHeadBranch.Click += new System.EventHandler(this.OnButtonGitHeadBranchClick);
            // 
            // m_tslblHeadTip
            // 
            resources.ApplyResources(this.m_tslblHeadTip, "m_tslblHeadTip");
            this.m_tslblHeadTip.Name = "m_tslblHeadTip";
            // 
            // m_tslinkHeadTip
            // 
            this.m_tslinkHeadTip.IsLink = true;
            this.m_tslinkHeadTip.Name = "m_tslinkHeadTip";
            resources.ApplyResources(this.m_tslinkHeadTip, "m_tslinkHeadTip");
            this.m_tslinkHeadTip.Click += new System.EventHandler(this.OnButtonGitHeadTipClick);
            // 
            // m_columnMenuStrip
            // 
            this.m_columnMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.m_columnMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ctxShowPhysPath});
            this.m_columnMenuStrip.Name = "m_columnMenuStrip";
            resources.ApplyResources(this.m_columnMenuStrip, "m_columnMenuStrip");
            // 
            // m_ctxShowPhysPath
            // 
            this.m_ctxShowPhysPath.Name = "m_ctxShowPhysPath";
            resources.ApplyResources(this.m_ctxShowPhysPath, "m_ctxShowPhysPath");
            this.m_ctxShowPhysPath.Click += new System.EventHandler(this.OnShowPhysicalPathsClick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_mainTableLayout);
            this.Name = "StatusView";
            this.m_splitContainerStatusView.Panel1.ResumeLayout(false);
            this.m_splitContainerStatusView.Panel1.PerformLayout();
            this.m_splitContainerStatusView.Panel2.ResumeLayout(false);
            this.m_splitContainerStatusView.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainerStatusView)).EndInit();
            this.m_splitContainerStatusView.ResumeLayout(false);
            this.m_grpBoxStagedChanges.ResumeLayout(false);
            this.m_grpBoxUnstagedChanges.ResumeLayout(false);
            this.m_contextMenuStrip.ResumeLayout(false);
            this.m_mainTableLayout.ResumeLayout(false);
            this.m_mainTableLayout.PerformLayout();
            this.m_tsHeader.ResumeLayout(false);
            this.m_tsHeader.PerformLayout();
            this.m_columnMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer m_splitContainerStatusView;
        private System.Windows.Forms.ContextMenuStrip m_contextMenuStrip;
        private System.Windows.Forms.TableLayoutPanel m_mainTableLayout;
        private Controls.Controls.ExpandableGroupBox m_grpBoxStagedChanges;
        private Controls.Controls.ExpandableGroupBox m_grpBoxUnstagedChanges;
        private StagedChangesTreeTableView m_ttvStagedChanges;
        private UnstagedChangesTreeTableView m_ttvUnstagedChanges;
        private System.Windows.Forms.Button m_btnCommit;
        private System.Windows.Forms.Button m_btnAdd;
        private System.Windows.Forms.Button m_btnResetMixed;
        private System.Windows.Forms.Button m_btnRollbackUnstaged;
        private System.Windows.Forms.ToolStrip m_tsHeader;
        private System.Windows.Forms.ToolStripButton m_tsbtnRefresh;        
        private System.Windows.Forms.ToolStripButton m_tsbtnCommitComplete;
        private System.Windows.Forms.ToolStripButton m_tsbtnResetHard;
        private System.Windows.Forms.ToolStripLabel m_tslblHeadBranch;
        private System.Windows.Forms.ToolStripLabel m_tslinkHeadBranch;
        private System.Windows.Forms.ToolStripLabel m_tslblHeadTip;
        private System.Windows.Forms.ToolStripLabel m_tslinkHeadTip;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.Button m_btnDeSelectAllStaged;
        private System.Windows.Forms.Button m_btnDeSelectAllUnstaged;
        private System.Windows.Forms.ToolStripLabel m_tslblState;
        private System.Windows.Forms.ToolStripSeparator m_tsSptrState;
        private System.Windows.Forms.ToolStripMenuItem m_ctxResMan;
        private System.Windows.Forms.ToolStripMenuItem m_ctxResOurs;
        private System.Windows.Forms.ToolStripMenuItem m_ctxResTheirs;
        private System.Windows.Forms.ContextMenuStrip m_columnMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_ctxShowPhysPath;
    }
}
