/*
 * Shows a list of git commits in an overview tree table and the details of the selected commit
 * below it. SetGitCommitInfoList pushes a list into the overview model, shows its name in the top
 * text box and empties the detail pane. Each change of selection in the overview then rebuilds the
 * detail tree and the SHA and message text from the focused commit node. The remaining members
 * supply the view framework with a single pane, the caption and a docking position that only
 * allows the bottom.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Views
{
    [ExcludeFromCodeCoverage]
    public partial class LogView : UserControl, IView3
    {
        #region private fields
        /// <summary>
        /// Last list passed to SetGitCommitInfoList; nothing else in this class assigns it.
        /// </summary>
        private GitCommitInfoList m_gitCommitInfoList;
        #endregion

        #region c'tor
        public LogView()
        {
            InitializeComponent();
            // The models are created only here, and later methods cast Model back to these
            // concrete types, so assigning a model of another type elsewhere would make those
            // casts throw InvalidCastException.
            this.gitLogOverviewTreeTableView.Model = (ITreeTableModel)(new GitLogTreeTableModel());
            this.gitLogOverviewTreeTableView.ExpandAll();
            this.gitLogDetailTreeTableView.Model = (ITreeTableModel)(new GitLogDetailsTreeTableModel());
            this.gitLogDetailTreeTableView.ExpandAll();
        }
        #endregion

        #region Implementation of IView3
        public Control Control
        {
            get { return this; }
        }
        #endregion

        /// <summary>
        /// The overview model is updated first, then the header text, then the details are cleared
        /// so no commit from the previous list stays visible. The argument is dereferenced without
        /// a check, so null throws NullReferenceException.
        /// </summary>
        public void SetGitCommitInfoList(GitCommitInfoList gitCommitInfoList)
        {
            m_gitCommitInfoList = gitCommitInfoList;
            ((GitLogTreeTableModel)gitLogOverviewTreeTableView.Model).UpdateGitCommit(m_gitCommitInfoList);
            gitLogObjectTextBox.Text = m_gitCommitInfoList.DottedFullName;
            ClearDetailModel();
        }

        public void ClearDetailModel()
        {
            ((GitLogDetailsTreeTableModel)gitLogDetailTreeTableView.Model).Clear();
        }

        /// <summary>
        /// Wired to SelectionChanged in the designer. The detail model and text are cleared before
        /// the guards, so each early return (no focused node, no model node, or a node that is not
        /// a GitLogTreeTableNode) leaves an empty detail pane.
        /// </summary>
        private void OnOverviewTreeTableViewSelectionChanged(object sender, EventArgs e)
        {
            ClearDetailModel();
            gitLogDetailTextBox.Text = string.Empty;

            TreeTableViewNode focusedNode = gitLogOverviewTreeTableView.FocusedNode;
            if (focusedNode == null)
            {
                return;
            }

            ITreeTableNode focusedModelNode = gitLogOverviewTreeTableView.GetModelNode(focusedNode);
            if (focusedModelNode == null)
            {
                return;
            }

            GitLogTreeTableNode gitLogTreeTableNode = focusedModelNode as GitLogTreeTableNode;
            if (gitLogTreeTableNode == null)
            {
                return;
            }

            ((GitLogDetailsTreeTableModel)gitLogDetailTreeTableView.Model).SetGitCommit(gitLogTreeTableNode.GitCommitInfo.GitCommit);
            // The text reads "SHA1: " plus the hash, a blank line, "Message:", and the commit
            // message on its own line.
            this.gitLogDetailTextBox.Text = "SHA1: " + gitLogTreeTableNode.GitCommitInfo.ShaString + Environment.NewLine + Environment.NewLine + "Message: " + Environment.NewLine + gitLogTreeTableNode.GitCommitInfo.MessageString;
        }

        #region IView2
        public Control[] Panes
        {
            // The control itself is the only pane.
            get { return new Control[] { this }; }
        }

        public string Caption
        {
            get { return "git log"; }
        }

        public string Description
        {
            get { return""; }
        }

        public Icon SmallIcon
        {
            get { return null; }
        }

        public Icon LargeIcon 
        {
            get { return this.SmallIcon; }
        }

        public DockingPosition DefaultDockingPosition
        {
            get { return DockingPosition.Bottom; }
        }

        public DockingPosition PossibleDockingPositions
        {
            // Bottom is the only allowed position, matching the default.
            get { return DockingPosition.Bottom; }
        }
        #endregion

        #region Implementation of IView
        /// <summary>
        /// No standard command is supported, which is why ExecuteStandardCommand is empty.
        /// </summary>
        public bool CanExecuteStandardCommand(Guid commandGuid) 
        { 
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid) 
        {
        }

        public bool CollapseByDefault { get { return false; } }

        /// <summary>
        /// Backs ActivePaneIndex: true maps to index 0 and false to index 1.
        /// </summary>
        private bool m_interfaceActive = true;
        public int ActivePaneIndex
        {
            get
            {
                return this.m_interfaceActive ? 0 : 1;
            }
            set
            {
                // Only 0 and 1 are accepted; any other value throws ArgumentOutOfRangeException
                // and leaves the flag unchanged.
                switch (value)
                {
                    case 0:
                        m_interfaceActive = true;
                        break;
                    case 1:
                        m_interfaceActive = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", "The value has to be within a range between 0 and 1");
                }
            }
        }
        #endregion
    }
}
