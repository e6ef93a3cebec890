/*
 * A single-selection tree-table control for the branch view. It takes its layout from its
 * resources, scales with the font, and owns a component container only so that it can dispose of
 * it.
 */
using System.ComponentModel;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    public class GitBranchTreeTableView : TreeTableView
    {
        private IContainer components = null;

        public GitBranchTreeTableView()
        {
            InitializeComponent();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GitBranchTreeTableView));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            this.MultiSelect = false;
            Name = "GitBranchTreeTableView";
            ResumeLayout(false);
        }
    }
}
