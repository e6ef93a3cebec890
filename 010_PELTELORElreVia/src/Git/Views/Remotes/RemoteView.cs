/*
 * Shows the Git remotes in a tree table with toolbar buttons to add, remove, rename, set URL and
 * fetch, each button bound to a command through a UI adapter. Data flows from the controller into
 * RemoteModel, then through RemoteViewModel into the tree table model that the tree control
 * displays. Publisher subscriptions open in the constructor and are disposed with the control. A
 * ref change refreshes the view while it is visible or marks it stale for the next time it is
 * shown. A pending project switch or Git deinitialization empties the list and closes the view.
 * Button states are recomputed whenever the tree model or the selection changes.
 */
namespace PELTELOR.ElreVia.Git.Views.Remotes {
    using PELTELOR.ElreVia.Controls.Controls;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.Git.Commands.Remotes;
    using PELTELOR.ElreVia.Git.GitIntegration.Events;
    using PELTELOR.ElreVia.Git.Infos;
    using PELTELOR.ElreVia.GitIntegrationWin.Commands.Remotes;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows.Forms;

    using RemoteStrings = PELTELOR.ElreVia.GitIntegrationWin.Views.Remotes.RemoteStrings;
    using RemoteViewResource = PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources;
    using PELTELOR.ElreVia.GitIntegrationWin.Properties;

    [ExcludeFromCodeCoverage]
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    public partial class RemoteView : UserControl, IView3, IView2, IView, INotifyOnVisibilityChanged {
        /// <summary>
        /// Holds all publisher subscriptions as one disposable, null when none are open. Both
        /// Dispose and each resubscribe go through UnsubscribeFromObservables.
        /// </summary>
        private IDisposable m_subscription;
        /// <summary>
        /// Adapters that link each toolbar button to its command. The field is null until
        /// FinalizeInitialization runs, which is why UpdateButtonAndMenuStates uses ?.
        /// </summary>
        private AbstractCommandUiAdapter[] m_commandAdapters;

        public RemoteView() {
            InitializeComponent();
            ViewModel = new RemoteViewModel();
            Model = new RemoteModel();
            // The controller needs the model and this view, so both exist before it is built.
            // Subscribing comes last, so the handlers that refresh the tree and buttons run only
            // after the adapters exist.
            Controller = new RemoteViewController(Model, this);
            FinalizeInitialization();
            SubscribeToObservables();
        }

        internal RemoteViewController Controller { get; private set; }
        internal RemoteModel Model { get; private set; }
        internal RemoteViewModel ViewModel { get; private set; }
        private bool InterfaceActive { get; set; } = true;
        private bool IsVisible { get; set; }
        /// <summary>
        /// Starts true, so the first time the view becomes visible it loads its data. It is set
        /// again whenever a ref change arrives while the view is hidden.
        /// </summary>
        private bool m_updateWhenViewVisibleAgain = true;

        private void OnGitRemoteModelChanged(object sender, TreeTableModelEventArgs e) {
            this.UpdateButtonAndMenuStates();
        }

        private void UpdateButtonAndMenuStates() {
            m_commandAdapters?.RefreshComponentStates();
        }

        private void FinalizeInitialization() {
            // Every adapter except the add adapter gets a delegate that reads the selection when
            // it is called, so remove, rename, set URL and fetch always act on the current remote;
            // the add adapter gets null.
            m_commandAdapters = new AbstractCommandUiAdapter[]{
                new GitRemotesCommandUiAdapter(GitRemoteAddCommand.TypeGuid, null,m_tsbtnAddRemote),
                new GitRemotesCommandUiAdapter(GitRemoteRemoveCommand.TypeGuid, this.GetSelectedRemoteInfoDelegate(),m_tsbtnRemoveRemote),
                new GitRemotesCommandUiAdapter(GitRemoteRenameCommand.TypeGuid, this.GetSelectedRemoteInfoDelegate(), m_tsbtnRenameRemote),
                new GitRemotesCommandUiAdapter(GitRemoteSetUrlCommand.TypeGuid, this.GetSelectedRemoteInfoDelegate(), m_tsbtnSetUrlRemote),
                new GitRemotesCommandUiAdapter(GitFetchCommand.TypeGuid, this.GetSelectedRemoteInfoDelegate(), m_tsbtnFetch),
            };
            // A new selection changes which commands apply, so the adapters recompute their
            // states.
            m_ttvGitRemote.SelectionChanged += (b, c) => m_commandAdapters.RefreshComponentStates();
            m_ttvGitRemote.ExpandAll();
            m_ttvGitRemote.MouseUp += this.OnGitRemoteTreeTableViewMouseUp;
        }

        private Func<GitRemoteInfo> GetSelectedRemoteInfoDelegate() {
            return () => {
                return this.GetSelectedGitRemoteInfo();
            };
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected node is not a
        /// GitRemoteTreeTableNode. MultiSelect is off, so only the first selected node matters.
        /// </summary>
        private GitRemoteInfo GetSelectedGitRemoteInfo() {
            TreeTableViewNode selectedRemoteNode = m_ttvGitRemote.SelectedNodes.FirstOrDefault();
            if (selectedRemoteNode == null) {
                return null;
            }
            GitRemoteTreeTableNode gitRemoteTreeTableNode = m_ttvGitRemote.GetModelNode(selectedRemoteNode) as GitRemoteTreeTableNode;
            if (gitRemoteTreeTableNode == null) {
                return null;
            }
            return gitRemoteTreeTableNode.GetGitRemoteInfo;
        }

        private void OnGitRemoteTreeTableViewMouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                APEnvironment.Engine.Frame.DisplayContextMenu(Guid.Empty, null, null, this, e.Location);
            }
        }

        internal void RequestModelUpdate() {
            this.Controller.RequestModelUpdate();
        }

        public void OnModelChangedNotification() {
            try {
                // BeginUpdate detaches the tree model's Changed handler and suspends layout. The
                // finally block reattaches the handler and refreshes button states even when the
                // update throws.
                this.BeginUpdate();
                this.ViewModel.UpdateViewModel(this.Model);
                // The same GitRemoteTreeTableModel instance is assigned each time, after
                // UpdateViewModel has refilled it.
                m_ttvGitRemote.Model = this.ViewModel.GitRemoteModel;
            } finally {
                this.EndUpdate();
            }
        }

        #region Interface Implementations

        #region IView

        public Control Control { get { return this; } }
        public Control[] Panes { get { return new Control[] { this }; } }
        public string Caption { get { return RemoteStrings.UI_Remotes_View_Caption; } }
        public string Description { get { return ""; } }
        public Icon SmallIcon { get { return RemoteViewResource.Ico_Remotes; } }
        public Icon LargeIcon { get { return this.SmallIcon; } }
        public DockingPosition DefaultDockingPosition { get { return DockingPosition.Bot; } }
        public DockingPosition PossibleDockingPositions { get { return DockingPosition.Bot; } }
        #endregion IView

        #region IView2

        public bool CanExecuteStandardCommand(Guid commandGuid) {
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid) {
        }

        public bool CollapseByDefault {
            get {
                return false;
            }
        }

        #endregion IView2

        #region IView3

        public int ActivePaneIndex {
            set {
                var activePaneIndex = value;
                switch (activePaneIndex) {
                    case 0:
                        this.InterfaceActive = true;
                        break;
                    case 1:
                        this.InterfaceActive = false;
                        break;
                    default:
                        // Only 0 and 1 are valid; any other index throws.
                        throw new ArgumentOutOfRangeException("value", "The value has to be within a range between 0 and 1");
                }
            }
            get { return this.InterfaceActive ? 0 : 1; }
        }
        #endregion IView3

        #endregion Interface Implementations

        #region Update/Fill View

        private void BeginUpdate() {
            // Because this removal is paired with the addition in EndUpdate, balanced calls keep
            // at most one Changed subscription.
            ViewModel.GitRemoteModel.Changed -= this.OnGitRemoteModelChanged;
            SuspendLayout();
            m_ttvGitRemote.BeginUpdate();
        }

        private void EndUpdate() {
            m_ttvGitRemote.EndUpdate();
            ResumeLayout();
            ViewModel.GitRemoteModel.Changed += this.OnGitRemoteModelChanged;
            this.UpdateButtonAndMenuStates();
        }

        #endregion Update/Fill View

        #region Data handling
        private void SubscribeToObservables() {
            this.UnsubscribeFromObservables();

            RemoteView instance = this;
            CompositeDisposable subscriptions = new CompositeDisposable();
            // Error and completion notifications are ignored, and the value of the ref change is
            // not used.
            subscriptions.Add(
                APEnvironment.GitIntegration.Publisher.WhenGitRefChanged
                .Subscribe(
                    project => {
                        this.OnDataChanged();
                    },
                    exception => {
                    },
                    () => {
                    }));
            subscriptions.Add(
                APEnvironment.GitIntegration.Publisher.BeforePrimaryProjectSwitched
                .Subscribe(
                    project => {
                        this.OnDataInvalidated();
                    },
                    exception => {
                    },
                    () => {
                    }));
            subscriptions.Add(
                APEnvironment.GitIntegration.Publisher.BeforeGitDeinitialized
                .Subscribe(
                    project => {
                        this.OnDataInvalidated();
                    },
                    exception => {
                    },
                    () => {
                    }));

            instance.m_subscription = subscriptions;
        }

        private void OnDataInvalidated() {
            try {
                // Empties the model and pushes it to the tree before closing, so the list is blank
                // even if CloseView fails; any exception is swallowed.
                Model.Update(GitRemoteInfoCollection.CreateEmptyGitRemoteInfoCollection());
                this.OnModelChangedNotification();
                APEnvironment.Engine.Frame.CloseView(this);
            } catch {
                // Possible null reference exceptions when trying to deinitialize the view or trying to refresh a non existent project
            }
        }

        /// <summary>
        /// Example: a ref change while the view is hidden sets the flag, and the next
        /// OnVisibilityChanged(true) refreshes once and clears it. While the view is visible the
        /// refresh happens at once. If that refresh throws, the flag keeps its previous value.
        /// </summary>
        private void OnDataChanged() {
            if (this.IsVisible) {
                try {
                    this.RequestModelUpdate();
                    m_updateWhenViewVisibleAgain = false;
                } catch {
                    // Possible null reference exceptions when trying to deinitialize the view or trying to refresh a non existent project
                }
            } else {
                m_updateWhenViewVisibleAgain = true;
            }
        }

        private void UnsubscribeFromObservables() {
            if (this.m_subscription != null) {
                this.m_subscription.Dispose();
                this.m_subscription = null;
            }
        }
        #endregion

        /// <summary>
        /// The pending flag is checked before visibility is recorded, so showing a view that is
        /// already up to date does no refresh.
        /// </summary>
        public void OnVisibilityChanged(bool bVisible) {
            if (bVisible && m_updateWhenViewVisibleAgain) {
                this.RequestModelUpdate();
                m_updateWhenViewVisibleAgain = false;
            }
            IsVisible = bVisible;
        }

        public void EnableVisibilityChangeNotification() {
            // notification always enabled
        }

        /// <summary>
        /// Wraps the refresh in a lengthy-operation scope. The callback may be null, so each use is
        /// guarded, and Finish runs in finally even when the refresh throws.
        /// </summary>
        private void OnRefreshClick(object sender, EventArgs e) {
            var progressCallback = APEnvironment.Engine.StartLengthyOperation();
            try {
                if (progressCallback is object) {
                    progressCallback.NextTask("Refreshing View", -1, string.Empty);
                }
                Controller.RequestModelUpdate();
            } finally {
                if (progressCallback is object) {
                    progressCallback.Finish();
                }
            }
        }
    }
}
