/*
 * Shows commit history in a document-docked view: a commit table on top, and below it a details
 * table plus a collapsible box of message, SHA, author and committer fields for the selected
 * commit. The constructor builds Model, ViewModel and a HistoryViewController that is given Model
 * and this view; updates are requested through that controller, and OnModelChangedNotification
 * copies Model into ViewModel for the commit table. Head, branch-tip and ref changes rebuild at
 * once while the view is visible, or else set a flag that OnVisibilityChanged acts on; a project
 * switch or Git deinitialization closes the view. Selecting a commit fills the details.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.GitIntegrationWin.Controller;
using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_history.htm")]
    [ExcludeFromCodeCoverage]
    public partial class HistoryView : UserControl, IView3, INotifyOnVisibilityChanged
    {
        #region internal members

        /// <summary>
        /// Created once in the constructor; the private setters keep them fixed, and the controller
        /// receives this same Model instance.
        /// </summary>
        internal HistoryViewController Controller { get; private set; }
        internal HistoryModel Model { get; private set; }
        internal HistoryViewModel ViewModel { get; private set; }

        #endregion internal members

        #region observer

        /// <summary>
        /// All five publisher subscriptions as one CompositeDisposable; null whenever nothing is
        /// subscribed.
        /// </summary>
        private IDisposable m_subscription = null;

        /// <summary>
        /// Pending-rebuild flag: true at start, so the first OnVisibilityChanged(true) builds the
        /// model; set again when data changes or is invalidated while hidden, and cleared after
        /// each completed rebuild request.
        /// </summary>
        private bool m_updateWhenViewVisibleAgain = true;

        #endregion observer

        #region constructor
        /// <summary>
        /// Generated constructor.
        /// </summary>
        public HistoryView()
        {
            InitializeComponent();

            ViewModel = new HistoryViewModel();
            Model = new HistoryModel();
            Controller = new HistoryViewController(Model, this);

            // Link tree view events
            this.gitHistoryTreeTableView.ColumnWidthChanged += this.OnColumnWidthChanged;

            // Add model
            this.gitHistoryTreeTableView.SelectionChanged += new EventHandler(this.OnOverviewTreeTableViewSelectionChanged);
            // Later handlers cast this model back to GitHistoryDetailsTreeTableModel and
            // dereference it, so a different model type here would make them throw.
            this.gitHistoryDetailTreeTableView.Model = new GitHistoryDetailsTreeTableModel();
            this.gitHistoryDetailTreeTableView.ColumnRClick += this.OnColumnRClick;
            _grp_Details.Collapsed = true;

            // Quasi-Initialize of Observables
            this.SubscribeToObservables();
        }

        /// <summary>
        /// On any column resize, column 0 is reset to the graph renderer's minimum width for
        /// ViewModel.BranchesCount, so its width follows the branch count rather than user
        /// dragging.
        /// </summary>
        public void OnColumnWidthChanged(object sender, EventArgs e)
        {
            if(sender is TreeTableView)
            {
                (sender as TreeTableView).Columns[0].Width = GraphTreeTableRenderer.Singleton.GetMinWidth(this.ViewModel.BranchesCount);
            }
        }
        #endregion constructor
        #region internal API

        /// <summary>
        /// Paired with EndUpdate, which undoes both steps in reverse order; callers use try/finally
        /// so layout is never left suspended.
        /// </summary>
        private void BeginUpdate()
        {
            SuspendLayout();
            this.gitHistoryTreeTableView.BeginUpdate();
        }

        private void EndUpdate()
        {
            this.gitHistoryTreeTableView.EndUpdate();
            ResumeLayout();
        }

        /// <summary>
        /// Rebuilds ViewModel from Model, swaps its GitHistoryModel into the commit table and
        /// empties the details table; the finally block resumes layout even if UpdateViewModel
        /// throws.
        /// </summary>
        internal void OnModelChangedNotification()
        {
            try
            {
                BeginUpdate();
                this.ViewModel.UpdateViewModel(this.Model);
                gitHistoryTreeTableView.Model = this.ViewModel.GitHistoryModel;
                (gitHistoryDetailTreeTableView.Model as GitHistoryDetailsTreeTableModel).Clear();
                
            }
            finally
            {
                EndUpdate();
            }
        }

        internal void RequestModelUpdate()
        {
            this.Controller.RequestModelUpdate();
        }
        /// <summary>
        /// Collapses the details box and resets its text fields; the details table model is left as
        /// is and is cleared separately by callers.
        /// </summary>
        public void ClearDetailModel()
        {
            _grp_Details.Collapsed = true;
            this.DetailsClear();
        }
        /// <summary>
        /// Needs a non-null commit with a non-null Message. Trim strips only leading and trailing
        /// CR/LF, e.g. "Fix build" followed by two line breaks becomes "Fix build", inner breaks
        /// stay. Dates are converted to local time before formatting.
        /// </summary>
        public void UpdateDetails(IGitHistoryCommit historyCommit)
        {
            
            
            this._txtBx_Message.Text = historyCommit.Message.Trim(new char[] { '\r', '\n' });
            
            this._txtBx_SHA1.Text = historyCommit.Sha;

            this._txtBx_Author.Text = string.Format(GitHistoryStrings.UI_History_Person_Schema, historyCommit.AuthorName, historyCommit.AuthorMail, historyCommit.AuthoredDate.LocalDateTime.ToString());
            this._lbl_Author.Text = GitHistoryStrings.UI_History_DetailsHead_Author;
            
            this._txtBx_Committer.Text = string.Format(GitHistoryStrings.UI_History_Person_Schema, historyCommit.CommitterName, historyCommit.CommitterMail, historyCommit.CommittedDate.LocalDateTime.ToString());
            this._lbl_Committer.Text = GitHistoryStrings.UI_History_DetailsHead_Committer;
        }
        /// <summary>
        /// Empties the message but puts the placeholder into SHA, author and committer; the labels
        /// keep their last text.
        /// </summary>
        public void DetailsClear()
        {
            this._txtBx_Message.Text = string.Empty;
            this._txtBx_SHA1.Text = GitHistoryStrings.UI_History_Details_Placeholder;
            this._txtBx_Author.Text = GitHistoryStrings.UI_History_Details_Placeholder;
            this._txtBx_Committer.Text = GitHistoryStrings.UI_History_Details_Placeholder;
        }
        #endregion
        #region observable handling

        /// <summary>
        /// Unsubscribes first, so a second call replaces the subscriptions instead of doubling
        /// notifications. The empty error and completion handlers let a failed or completed stream
        /// stop silently; the project value each event carries is ignored.
        /// </summary>
        private void SubscribeToObservables()
        {
            this.UnsubscribeFromObservables();
            m_subscription = new CompositeDisposable
            {
                APEnvironment.GitIntegration.Publisher.WhenGitHeadChanged.Subscribe(
                    project => this.OnDataChanged(), exception => { }, () => { }),
                APEnvironment.GitIntegration.Publisher.WhenGitBranchTipChanged.Subscribe(
                    project => this.OnDataChanged(), exception => { }, () => { }),
                APEnvironment.GitIntegration.Publisher.WhenGitRefChanged.Subscribe(
                    project => this.OnDataChanged(), exception => { }, () => { }),

                APEnvironment.GitIntegration.Publisher.BeforePrimaryProjectSwitched.Subscribe(
                    project => this.OnDataInvalidated(), exception => { }, () => { }),
                APEnvironment.GitIntegration.Publisher.BeforeGitDeinitialized.Subscribe(
                    project => this.OnDataInvalidated(), exception => { }, () => { }),
            };
        }
        /// <summary>
        /// Rebuilds only while IsVisible, which stays false until the first OnVisibilityChanged
        /// call. If the request throws, the exception is swallowed and the flag keeps its old
        /// value; while hidden, the flag defers the rebuild to the next show.
        /// </summary>
        private void OnDataChanged()
        {
            if (this.IsVisible)
                try
                {
                    //Rebuild model in view.
                    this.RequestModelUpdate();
                    m_updateWhenViewVisibleAgain = false;
                }
                // silently ignore when DM is not present
                catch
                {
                }
            else
                // update when not visible
                this.m_updateWhenViewVisibleAgain = true;
        }
        /// <summary>
        /// Sets the pending flag before asking the frame to close the view, so if the view stays
        /// open it rebuilds when next visible; exceptions from CloseView are swallowed.
        /// </summary>
        private void OnDataInvalidated()
        {
            this.m_updateWhenViewVisibleAgain = true;
            try
            {
                APEnvironment.Engine.Frame.CloseView(this);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposing the composite ends all five subscriptions at once; resetting to null makes
        /// repeated calls from SubscribeToObservables and Dispose harmless.
        /// </summary>
        private void UnsubscribeFromObservables()
        {
            if (this.m_subscription != null)
            {
                this.m_subscription.Dispose();
                this.m_subscription = null;
            }
        }

        /// <summary>
        /// Detaches itself while running so any SelectionChanged raised meanwhile does not re-enter
        /// it; the finally block reattaches it, resumes layout and finishes the progress operation
        /// on every path, including early returns.
        /// </summary>
        private void OnOverviewTreeTableViewSelectionChanged(object sender, EventArgs e)
        {
            this.gitHistoryTreeTableView.SelectionChanged -= new EventHandler(this.OnOverviewTreeTableViewSelectionChanged);

            IProgressCallback callBack = APEnvironment.Engine.StartLengthyOperation();
            
            try
            {
                if (callBack != null)
                    callBack.NextTask("Git: Loading changes from commit ...", -1, string.Empty);

                SuspendLayout();
                gitHistoryDetailTreeTableView.BeginUpdate();
                GitHistoryDetailsTreeTableModel l_detailModell = gitHistoryDetailTreeTableView.Model
                    as GitHistoryDetailsTreeTableModel;
                // Details are cleared before any node checks, so with no focused node, or a node
                // that is not a GitHistoryTreeTableNode, they end up empty and collapsed.
                l_detailModell.Clear();
                ClearDetailModel();
                var focusedNode = this.gitHistoryTreeTableView.FocusedNode;
                if (focusedNode == null)
                    return;

                ITreeTableNode node = this.gitHistoryTreeTableView.GetModelNode(focusedNode);
                if (node == null)
                    return;

                GitHistoryTreeTableNode l_gitNode = node as GitHistoryTreeTableNode;
                if (l_gitNode == null)
                    return;

                // Parent SHA column only for merge commits: two or more parents show it, one
                // parent or none hides it.
                if (l_gitNode.GraphNode.Parents.Count > 1)
                    l_detailModell.ShowParentSha();
                else
                    l_detailModell.HideParentSha();

                l_detailModell.SetGitCommit(l_gitNode.GraphNode.Commit);
                UpdateDetails(l_gitNode.GraphNode.Commit);
                // Expanded only here, after a commit was actually loaded.
                _grp_Details.Collapsed = false;
            }
            finally
            {
                this.gitHistoryDetailTreeTableView.EndUpdate();
                this.ResumeLayout();
                if (callBack != null)
                    callBack.Finish();
                this.gitHistoryTreeTableView.SelectionChanged += new EventHandler(this.OnOverviewTreeTableViewSelectionChanged);
            }
        }

        #endregion
        #region IView3

        public Control Control
        {
            get
            {
                return this;
            }
        }

        public Control[] Panes
        {
            get
            {
                return new Control[] { this };
            }
        }

        public string Caption
        {
            get
            {
                return "History";
            }
        }

        public string Description
        {
            get
            {
                return "";
            }
        }

        public Icon SmallIcon
        {
            get
            {
                return null;
            }
        }

        public Icon LargeIcon
        {
            get
            {
                return this.SmallIcon;
            }
        }

        public DockingPosition DefaultDockingPosition
        {
            get
            {
                return DockingPosition.Document;
            }
        }

        public DockingPosition PossibleDockingPositions
        {
            get
            {
                return DockingPosition.Document;
            }
        }

        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {

        }

        public bool CollapseByDefault
        {
            get
            {
                return false;
            }
        }

        private bool m_interfaceActive = true;

        public int ActivePaneIndex
        {
            get
            {
                return this.m_interfaceActive ? 0 : 1;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        this.m_interfaceActive = true;
                        break;
                    case 1:
                        this.m_interfaceActive = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        /// <summary>
        /// Set only by OnVisibilityChanged; OnDataChanged reads it to choose between rebuilding now
        /// and deferring.
        /// </summary>
        public bool IsVisible
        {
            get;
            private set;
        }

        /// <summary>
        /// On becoming visible with a pending flag, e.g. after a ref change while hidden, requests
        /// one rebuild and clears the flag. IsVisible is assigned after the request, so an
        /// exception from it leaves both values unchanged.
        /// </summary>
        public void OnVisibilityChanged(Boolean bVisible)
        {
            if (bVisible && m_updateWhenViewVisibleAgain)
            {
                //Rebuild model in view.
                this.RequestModelUpdate();
                m_updateWhenViewVisibleAgain = false;
            }

            IsVisible = bVisible;
        }
        public void EnableVisibilityChangeNotification()
        {
        }
        #endregion
        #region Toolbar
        /// <summary>
        /// Requests a rebuild regardless of visibility and without touching the pending flag; the
        /// progress callback, when present, is finished even if the request throws.
        /// </summary>
        private void OnRefreshClick(object sender, EventArgs e)
        {
            IProgressCallback callBack = APEnvironment.Engine.StartLengthyOperation();
            try
            {
                if (callBack != null)
                    callBack.NextTask("Refreshing View", -1, string.Empty);

                this.Controller.RequestModelUpdate();
            }
            finally
            {
                if (callBack != null)
                    callBack.Finish();
            }
        }

        #endregion Toolbar
        #region Tree & Header

        /// <summary>
        /// Wired only to the details table's header in the constructor; sender must be a
        /// TreeTableView.
        /// </summary>
        private void OnColumnRClick(object sender, MouseEventArgs e)
        {
            TreeTableView theTreeTableView = sender as TreeTableView;
            this.ctxMenuHeader.Show(theTreeTableView, theTreeTableView.Location);
        }

        /// <summary>
        /// Toggles the physical path column, keeping the menu item's Checked state in step with it;
        /// does nothing if the details model is not a GitHistoryDetailsTreeTableModel.
        /// </summary>
        private void OnShowPhysicalPathsClick(object sender, EventArgs e)
        {
            GitHistoryDetailsTreeTableModel l_detailModell = gitHistoryDetailTreeTableView.Model
                        as GitHistoryDetailsTreeTableModel;
            if (l_detailModell != null)
            {
                if (m_ctxShowPhysPath.Checked)
                {
                    l_detailModell.HidePhysicalPath();
                    m_ctxShowPhysPath.Checked = false;
                }
                else
                {
                    l_detailModell.ShowPhysicalPath();
                    m_ctxShowPhysPath.Checked = true;
                }
            }
        }
        #endregion Tree & Header
    }
}
