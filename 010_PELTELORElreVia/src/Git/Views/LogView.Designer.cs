namespace PELTELOR.ElreVia.Git.Views
{
    using System.Windows.Forms;
    partial class LogView
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogView));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gitLogObjectTextBox = new System.Windows.Forms.TextBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gitLogOverviewTreeTableView = new PELTELOR.ElreVia.Git.Views.GitLogTreeTableView();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.gitLogDetailTextBox = new System.Windows.Forms.TextBox();
            this.gitLogDetailTreeTableView = new PELTELOR.ElreVia.Git.Views.GitLogTreeTableView();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.gitLogObjectTextBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // gitLogObjectTextBox
            // 
            resources.ApplyResources(this.gitLogObjectTextBox, "gitLogObjectTextBox");
            this.gitLogObjectTextBox.Name = "gitLogObjectTextBox";
            this.gitLogObjectTextBox.ReadOnly = true;
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gitLogOverviewTreeTableView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // gitLogOverviewTreeTableView
            // 
            this.gitLogOverviewTreeTableView.AllowColumnReorder = false;
            this.gitLogOverviewTreeTableView.AutoRestoreSelection = false;
            this.gitLogOverviewTreeTableView.BackColor = System.Drawing.SystemColors.Window;
            this.gitLogOverviewTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.gitLogOverviewTreeTableView, "gitLogOverviewTreeTableView");
            this.gitLogOverviewTreeTableView.DoNotShrinkColumnsAutomatically = true;
            this.gitLogOverviewTreeTableView.ForceFocusOnClick = false;
            this.gitLogOverviewTreeTableView.GridLines = false;
            this.gitLogOverviewTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.gitLogOverviewTreeTableView.HideSelection = false;
            this.gitLogOverviewTreeTableView.ImmediateEdit = false;
            this.gitLogOverviewTreeTableView.Indent = 20;
            this.gitLogOverviewTreeTableView.KeepColumnWidthsAdjusted = true;
            this.gitLogOverviewTreeTableView.Model = null;
            this.gitLogOverviewTreeTableView.MultiSelect = false;
            this.gitLogOverviewTreeTableView.Name = "gitLogOverviewTreeTableView";
            this.gitLogOverviewTreeTableView.NoSearchStrings = false;
            this.gitLogOverviewTreeTableView.OnlyWhenFocused = false;
            this.gitLogOverviewTreeTableView.OpenEditOnDblClk = false;
            this.gitLogOverviewTreeTableView.ReadOnly = true;
            this.gitLogOverviewTreeTableView.Scrollable = true;
            this.gitLogOverviewTreeTableView.SelectionChanged += new System.EventHandler(this.OnOverviewTreeTableViewSelectionChanged);
            this.gitLogOverviewTreeTableView.ShowLines = true;
            this.gitLogOverviewTreeTableView.ShowPlusMinus = false;
            this.gitLogOverviewTreeTableView.ShowRootLines = false;
            this.gitLogOverviewTreeTableView.ToggleOnDblClk = false;
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.gitLogDetailTextBox);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.gitLogDetailTreeTableView);
            // 
            // gitLogDetailTextBox
            // 
            resources.ApplyResources(this.gitLogDetailTextBox, "gitLogDetailTextBox");
            this.gitLogDetailTextBox.Name = "gitLogDetailTextBox";
            this.gitLogDetailTextBox.ReadOnly = true;
            // 
            // gitLogDetailTreeTableView
            // 
            this.gitLogDetailTreeTableView.AllowColumnReorder = false;
            this.gitLogDetailTreeTableView.AutoRestoreSelection = false;
            this.gitLogDetailTreeTableView.BackColor = System.Drawing.SystemColors.Window;
            this.gitLogDetailTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.gitLogDetailTreeTableView, "gitLogDetailTreeTableView");
            this.gitLogDetailTreeTableView.DoNotShrinkColumnsAutomatically = true;
            this.gitLogDetailTreeTableView.ForceFocusOnClick = false;
            this.gitLogDetailTreeTableView.GridLines = false;
            this.gitLogDetailTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            this.gitLogDetailTreeTableView.HideSelection = false;
            this.gitLogDetailTreeTableView.ImmediateEdit = false;
            this.gitLogDetailTreeTableView.Indent = 20;
            this.gitLogDetailTreeTableView.KeepColumnWidthsAdjusted = true;
            this.gitLogDetailTreeTableView.Model = null;
            this.gitLogDetailTreeTableView.MultiSelect = false;
            this.gitLogDetailTreeTableView.Name = "gitLogDetailTreeTableView";
            this.gitLogDetailTreeTableView.NoSearchStrings = false;
            this.gitLogDetailTreeTableView.OnlyWhenFocused = false;
            this.gitLogDetailTreeTableView.OpenEditOnDblClk = false;
            this.gitLogDetailTreeTableView.ReadOnly = true;
            this.gitLogDetailTreeTableView.Scrollable = true;
            this.gitLogDetailTreeTableView.ShowLines = true;
            this.gitLogDetailTreeTableView.ShowPlusMinus = false;
            this.gitLogDetailTreeTableView.ShowRootLines = false;
            this.gitLogDetailTreeTableView.ToggleOnDblClk = false;
            // 
            // LogView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "LogView";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox gitLogObjectTextBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private PELTELOR.ElreVia.Git.Views.GitLogTreeTableView gitLogOverviewTreeTableView;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TextBox gitLogDetailTextBox;
        private PELTELOR.ElreVia.Git.Views.GitLogTreeTableView gitLogDetailTreeTableView;
    }
}
