/*
 * A tree table view for remotes whose settings are applied from its resources when it is
 * constructed.
 */
using PELTELOR.ElreVia.Controls.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Views.Remotes
{
    public class GitRemoteTreeTableView : TreeTableView
    {
        private IContainer components;

        public GitRemoteTreeTableView()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose and only if one was
            // created; the base view then releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GitRemoteTreeTableView));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "GitRemoteTreeTableView";
            ResumeLayout(false);
        }
    }
}
