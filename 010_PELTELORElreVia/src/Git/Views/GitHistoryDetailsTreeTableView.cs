/*
 * Tree table view subclass that adds only designer setup. The constructor applies the class's
 * resource settings and font auto scaling, and Dispose releases the designer container, when
 * present, before the base dispose.
 */
using PELTELOR.ElreVia.Controls.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    public class GitHistoryDetailsTreeTableView : PELTELOR.ElreVia.Controls.Controls.TreeTableView
    {
        private IContainer components;

        public GitHistoryDetailsTreeTableView()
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
            var resources = new ComponentResourceManager(typeof(GitHistoryDetailsTreeTableView));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "GitHistoryDetailsTreeTableView";
            ResumeLayout(false);
        }
    }
}
