using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Core.Views;
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    partial class HistoryView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryView));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._txtBx_Committer = new System.Windows.Forms.TextBox();
            this._txtBx_Author = new System.Windows.Forms.TextBox();
            this._txtBx_SHA1 = new System.Windows.Forms.TextBox();
            this._lbl_Committer = new System.Windows.Forms.Label();
            this._lbl_Author = new System.Windows.Forms.Label();
            this._lbl_SHA1 = new System.Windows.Forms.Label();
            this._txtBx_Message = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.gitHistory = new System.Windows.Forms.SplitContainer();
            this._grp_Details = new PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox();
            this.ctxMenuHeader = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_ctxShowPhysPath = new System.Windows.Forms.ToolStripMenuItem();
            this.gitHistoryTreeTableView = new PELTELOR.ElreVia.Git.Views.GitHistory.GitHistoryTreeTableView();
            this.gitHistoryDetailTreeTableView = new PELTELOR.ElreVia.Git.Views.GitHistory.GitHistoryDetailsTreeTableView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gitHistory)).BeginInit();
            this.gitHistory.Panel1.SuspendLayout();
            this.gitHistory.Panel2.SuspendLayout();
            this.gitHistory.SuspendLayout();
            this._grp_Details.SuspendLayout();
            this.ctxMenuHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._txtBx_Committer);
            this.splitContainer1.Panel1.Controls.Add(this._txtBx_Author);
            this.splitContainer1.Panel1.Controls.Add(this._txtBx_SHA1);
            this.splitContainer1.Panel1.Controls.Add(this._lbl_Committer);
            this.splitContainer1.Panel1.Controls.Add(this._lbl_Author);
            this.splitContainer1.Panel1.Controls.Add(this._lbl_SHA1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._txtBx_Message);
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            // 
            // _txtBx_Committer
            // 
            resources.ApplyResources(this._txtBx_Committer, "_txtBx_Committer");
            this._txtBx_Committer.BackColor = System.Drawing.SystemColors.Control;
            this._txtBx_Committer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtBx_Committer.ForeColor = System.Drawing.SystemColors.WindowText;
            this._txtBx_Committer.Name = "_txtBx_Committer";
            this._txtBx_Committer.ReadOnly = true;
            // 
            // _txtBx_Author
            // 
            resources.ApplyResources(this._txtBx_Author, "_txtBx_Author");
            this._txtBx_Author.BackColor = System.Drawing.SystemColors.Control;
            this._txtBx_Author.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtBx_Author.Name = "_txtBx_Author";
            this._txtBx_Author.ReadOnly = true;
            // 
            // _txtBx_SHA1
            // 
            resources.ApplyResources(this._txtBx_SHA1, "_txtBx_SHA1");
            this._txtBx_SHA1.BackColor = System.Drawing.SystemColors.Control;
            this._txtBx_SHA1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtBx_SHA1.Name = "_txtBx_SHA1";
            this._txtBx_SHA1.ReadOnly = true;
            // 
            // _lbl_Committer
            // 
            resources.ApplyResources(this._lbl_Committer, "_lbl_Committer");
            this._lbl_Committer.Name = "_lbl_Committer";
            // 
            // _lbl_Author
            // 
            resources.ApplyResources(this._lbl_Author, "_lbl_Author");
            this._lbl_Author.Name = "_lbl_Author";
            // 
            // _lbl_SHA1
            // 
            resources.ApplyResources(this._lbl_SHA1, "_lbl_SHA1");
            this._lbl_SHA1.Name = "_lbl_SHA1";
            // 
            // _txtBx_Message
            // 
            this._txtBx_Message.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this._txtBx_Message, "_txtBx_Message");
            this._txtBx_Message.Name = "_txtBx_Message";
            this._txtBx_Message.ReadOnly = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gitHistory, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.refresh_view;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.OnRefreshClick);
            // 
            // gitHistory
            // 
            resources.ApplyResources(this.gitHistory, "gitHistory");
            this.gitHistory.Name = "gitHistory";
            // 
            // gitHistory.Panel1
            // 
            this.gitHistory.Panel1.Controls.Add(this.gitHistoryTreeTableView);
            // 
            // gitHistory.Panel2
            // 
            this.gitHistory.Panel2.Controls.Add(this.gitHistoryDetailTreeTableView);
            this.gitHistory.Panel2.Controls.Add(this._grp_Details);
            // 
            // _grp_Details
            // 
            this._grp_Details.BackColor = System.Drawing.Color.Transparent;
            this._grp_Details.Collapsible = true;
            this._grp_Details.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this._grp_Details, "_grp_Details");
            this._grp_Details.ExpandedHeight = 100;
            this._grp_Details.HeaderFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._grp_Details.HeaderTooltip = null;
            this._grp_Details.Name = "_grp_Details";
            this._grp_Details.TabStop = true;
            // 
            // ctxMenuHeader
            // 
            this.ctxMenuHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ctxShowPhysPath});
            this.ctxMenuHeader.Name = "ctxMenuHeader";
            resources.ApplyResources(this.ctxMenuHeader, "ctxMenuHeader");
            // 
            // m_ctxShowPhysPath
            // 
            this.m_ctxShowPhysPath.Name = "m_ctxShowPhysPath";
            resources.ApplyResources(this.m_ctxShowPhysPath, "m_ctxShowPhysPath");
            this.m_ctxShowPhysPath.Click += new System.EventHandler(this.OnShowPhysicalPathsClick);
            // 
            // gitHistoryTreeTableView
            // 
            this.gitHistoryTreeTableView.AllowColumnReorder = false;
            this.gitHistoryTreeTableView.AutoRestoreSelection = false;
            this.gitHistoryTreeTableView.BackColor = System.Drawing.SystemColors.Window;
            this.gitHistoryTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.gitHistoryTreeTableView, "gitHistoryTreeTableView");
            this.gitHistoryTreeTableView.DoNotShrinkColumnsAutomatically = true;
            this.gitHistoryTreeTableView.ForceFocusOnClick = false;
            this.gitHistoryTreeTableView.GridLines = false;
            this.gitHistoryTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.gitHistoryTreeTableView.HideSelection = false;
            this.gitHistoryTreeTableView.ImmediateEdit = false;
            this.gitHistoryTreeTableView.Indent = 20;
            this.gitHistoryTreeTableView.KeepColumnWidthsAdjusted = true;
            this.gitHistoryTreeTableView.Model = null;
            this.gitHistoryTreeTableView.MultiSelect = false;
            this.gitHistoryTreeTableView.Name = "gitHistoryTreeTableView";
            this.gitHistoryTreeTableView.NoSearchStrings = false;
            this.gitHistoryTreeTableView.OnlyWhenFocused = false;
            this.gitHistoryTreeTableView.OpenEditOnDblClk = false;
            this.gitHistoryTreeTableView.ReadOnly = true;
            this.gitHistoryTreeTableView.Scrollable = true;
            this.gitHistoryTreeTableView.ShowLines = true;
            this.gitHistoryTreeTableView.ShowPlusMinus = false;
            this.gitHistoryTreeTableView.ShowRootLines = false;
            this.gitHistoryTreeTableView.ToggleOnDblClk = false;
            // 
            // gitHistoryDetailTreeTableView
            // 
            this.gitHistoryDetailTreeTableView.AllowColumnReorder = false;
            this.gitHistoryDetailTreeTableView.AutoRestoreSelection = false;
            resources.ApplyResources(this.gitHistoryDetailTreeTableView, "gitHistoryDetailTreeTableView");
            this.gitHistoryDetailTreeTableView.BackColor = System.Drawing.SystemColors.Window;
            this.gitHistoryDetailTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gitHistoryDetailTreeTableView.DoNotShrinkColumnsAutomatically = true;
            this.gitHistoryDetailTreeTableView.ForceFocusOnClick = false;
            this.gitHistoryDetailTreeTableView.GridLines = false;
            this.gitHistoryDetailTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.gitHistoryDetailTreeTableView.HideSelection = false;
            this.gitHistoryDetailTreeTableView.ImmediateEdit = false;
            this.gitHistoryDetailTreeTableView.Indent = 20;
            this.gitHistoryDetailTreeTableView.KeepColumnWidthsAdjusted = true;
            this.gitHistoryDetailTreeTableView.Model = null;
            this.gitHistoryDetailTreeTableView.MultiSelect = false;
            this.gitHistoryDetailTreeTableView.Name = "gitHistoryDetailTreeTableView";
            this.gitHistoryDetailTreeTableView.NoSearchStrings = false;
            this.gitHistoryDetailTreeTableView.OnlyWhenFocused = false;
            this.gitHistoryDetailTreeTableView.OpenEditOnDblClk = true;
            this.gitHistoryDetailTreeTableView.ReadOnly = false;
            this.gitHistoryDetailTreeTableView.Scrollable = true;
            this.gitHistoryDetailTreeTableView.ShowLines = true;
            this.gitHistoryDetailTreeTableView.ShowPlusMinus = false;
            this.gitHistoryDetailTreeTableView.ShowRootLines = false;
            this.gitHistoryDetailTreeTableView.ToggleOnDblClk = false;
            // 
            // HistoryView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "HistoryView";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.gitHistory.Panel1.ResumeLayout(false);
            this.gitHistory.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gitHistory)).EndInit();
            this.gitHistory.ResumeLayout(false);
            this._grp_Details.ResumeLayout(false);
            this.ctxMenuHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private SplitContainer gitHistory;
        private GitHistoryTreeTableView gitHistoryTreeTableView;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private GitHistoryDetailsTreeTableView gitHistoryDetailTreeTableView;
        private PELTELOR.ElreVia.Controls.Controls.ExpandableGroupBox _grp_Details;
        private SplitContainer splitContainer1;
        private TextBox _txtBx_Committer;
        private TextBox _txtBx_Author;
        private TextBox _txtBx_SHA1;
        private Label _lbl_Committer;
        private Label _lbl_Author;
        private Label _lbl_SHA1;
        private TextBox _txtBx_Message;
        private ContextMenuStrip ctxMenuHeader;
        private ToolStripMenuItem m_ctxShowPhysPath;

    }
    [Core.Components.TypeGuidAttribute("DC266E37-4E78-4A50-AEA9-698BA8E01F71")]
    internal class HistoryViewFactory : AbstractViewFactory
    {
        public static Guid TypeGuid
        {
            get { return ((Core.Components.TypeGuidAttribute)typeof(HistoryViewFactory).GetCustomAttributes(typeof(Core.Components.TypeGuidAttribute), false)[0]).Guid; }
        }

        public override string Name
        {
            get { return "Log Tree View Factory"; }
        }

        public override IView Create()
        {
            return new HistoryView();
        }
    }
}
