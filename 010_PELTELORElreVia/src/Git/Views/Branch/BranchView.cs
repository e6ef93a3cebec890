/*
 * Shows the primary project's branches in a dockable view, with the branch commands on a toolbar.
 * The constructor builds the model, view model and controller, then the toolbar with one adapter
 * per command, and subscribes to the Git integration's publisher. Controller.RequestModelUpdate
 * reads into Model. OnModelChangedNotification rebuilds the view model, filters it and hands it to
 * the tree, then refreshes the command buttons. IsVisible and m_updateWhenViewVisibleAgain, kept
 * by OnVisibilityChanged and OnDataChanged, decide whether a change is read at once or when the
 * view is next shown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.GitIntegrationWin.Views.Branch;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    /// <summary>
    /// The branches of the primary project: local and remote ones (each kind can be hidden), the
    /// current branch and what each tracks. The toolbar runs the branch commands on the selected
    /// branch; a command that does not accept it stays disabled. Refreshes on ref, head and tip
    /// changes while shown, and closes before the primary project switches or Git is deinitialized.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_branches.htm")]
    [ExcludeFromCodeCoverage]
    public class BranchView : UserControl, IView3, INotifyOnVisibilityChanged
    {
        private readonly ToolStrip m_toolStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        /// <summary>
        /// Both filter buttons start checked, so local and remote branches are shown; a toggle
        /// reapplies the filter to the current model without a new read.
        /// </summary>
        private readonly ToolStripButton m_tsbtnShowLocal = new ToolStripButton { CheckOnClick = true, Checked = true };
        private readonly ToolStripButton m_tsbtnShowRemote = new ToolStripButton { CheckOnClick = true, Checked = true };
        private readonly GitBranchTreeTableView m_ttvGitBranch = new GitBranchTreeTableView { Dock = DockStyle.Fill, ReadOnly = true };
        /// <summary>
        /// Each adapter evaluates its command against the branch returned by the shared selection
        /// callback.
        /// </summary>
        private readonly AbstractCommandUiAdapter[] m_commandAdapters;
        private IDisposable m_subscription;
        /// <summary>
        /// Starts true so the first showing of the view reads the branches.
        /// </summary>
        private bool m_updateWhenViewVisibleAgain = true;
        /// <summary>
        /// Only backs ActivePaneIndex.
        /// </summary>
        private bool m_interfaceActive = true;

        public BranchView()
        {
            ViewModel = new BranchViewModel();
            Model = new BranchModel();
            // The controller receives the model and this view, so Model must exist before it is
            // created.
            Controller = new BranchViewController(Model, this);

            m_tsbtnShowLocal.Text = BranchStrings.UI_BranchView_ShowLocal;
            m_tsbtnShowRemote.Text = BranchStrings.UI_BranchView_ShowRemote;
            m_tsbtnShowLocal.CheckedChanged += (s, e) => OnModelChangedNotification();
            m_tsbtnShowRemote.CheckedChanged += (s, e) => OnModelChangedNotification();
            // The refresh button stays the last toolbar item; CreateAdapter inserts before the
            // last item, so command buttons land between the separator and refresh in the order
            // they are created.
            var refresh = new ToolStripButton(null, Resources.refresh_view, (s, e) => Controller.RequestModelUpdate()) { Alignment = ToolStripItemAlignment.Right, DisplayStyle = ToolStripItemDisplayStyle.Image };
            m_toolStrip.Items.AddRange(new ToolStripItem[] { m_tsbtnShowLocal, m_tsbtnShowRemote, new ToolStripSeparator(), refresh });

            // One delegate serves all adapters; each call reads the selection of that moment.
            Func<GitBranchInfo> selectedBranch = GetSelectedGitBranchInfo;
            m_commandAdapters = new AbstractCommandUiAdapter[]
            {
                CreateAdapter(GitCheckoutBranchCommand.TypeGuid, Resources.branch_checkout, selectedBranch),
                CreateAdapter(GitBranchCopyCommand.TypeGuid, Resources.branch_copy, selectedBranch),
                CreateAdapter(GitBranchDeleteCommand.TypeGuid, Resources.branch_delete, selectedBranch),
                CreateAdapter(GitMergeBranchCommand.TypeGuid, Resources.branch_merge, selectedBranch),
                CreateAdapter(GitBranchTrackCommand.TypeGuid, Resources.upstream_track, selectedBranch),
                CreateAdapter(GitBranchSetUpstreamToCommand.TypeGuid, Resources.upstream_set, selectedBranch),
            };
            // Every selection change re-evaluates each command button.
            m_ttvGitBranch.SelectionChanged += (s, e) => m_commandAdapters.RefreshComponentStates();

            // The tree is added before the tool strip; docking processes later-added controls
            // first, so the strip takes the top edge and the tree fills the rest.
            Controls.Add(m_ttvGitBranch);
            Controls.Add(m_toolStrip);
            SubscribeToObservables();
        }

        internal BranchViewController Controller { get; }

        internal BranchModel Model { get; }

        internal BranchViewModel ViewModel { get; }

        private bool IsVisible { get; set; }

        private AbstractCommandUiAdapter CreateAdapter(Guid commandGuid, Image image, Func<GitBranchInfo> selectedBranch)
        {
            var button = new ToolStripButton { Image = image, DisplayStyle = ToolStripItemDisplayStyle.ImageAndText };
            m_toolStrip.Items.Insert(m_toolStrip.Items.Count - 1, button);
            var adapter = new GitBranchCommandUiAdapter(commandGuid, selectedBranch, button);
            // The button text is the registered command's name.
            button.Text = APEnvironment.Engine.CommandManager.GetCommand(commandGuid).Name;
            return adapter;
        }

        /// <summary>Null when nothing is selected.</summary>
        private GitBranchInfo GetSelectedGitBranchInfo()
        {
            // Only the first selected node counts; a node that is not a branch node yields null
            // through the as-cast.
            TreeTableViewNode node = m_ttvGitBranch.SelectedNodes.FirstOrDefault();
            return (m_ttvGitBranch.GetModelNode(node) as GitBranchTreeTableNode)?.GitBranchInfo;
        }

        /// <summary>Shows the model's branches through the local/remote filter.</summary>
        public void OnModelChangedNotification()
        {
            // While the model holds no branch list there is nothing to show, so the tree keeps its
            // content.
            if (Model.GitBranches == null)
            {
                return;
            }
            // BeginUpdate and EndUpdate bracket the rebuild in try/finally, so the tree is
            // unlocked even when the view model update throws.
            m_ttvGitBranch.BeginUpdate();
            try
            {
                ViewModel.UpdateViewModel(Model);
                ViewModel.GitBranchModel.FilterBranches(m_tsbtnShowLocal.Checked, m_tsbtnShowRemote.Checked);
                m_ttvGitBranch.Model = ViewModel.GitBranchModel;
                // The captions carry the counts from the view model, e.g. the local label followed
                // by "(3)" for three local branches.
                m_tsbtnShowLocal.Text = $"{BranchStrings.UI_BranchView_ShowLocal} ({ViewModel.LocalBranchesCount})";
                m_tsbtnShowRemote.Text = $"{BranchStrings.UI_BranchView_ShowRemote} ({ViewModel.RemoteBranchesCount})";
            }
            finally
            {
                m_ttvGitBranch.EndUpdate();
            }
            // Runs after the tree has its new model, so the adapters see the current selection.
            m_commandAdapters.RefreshComponentStates();
        }

        #region observables
        private void SubscribeToObservables()
        {
            // Disposes any earlier subscription first, so a repeated call leaves only one set
            // alive.
            UnsubscribeFromObservables();
            var publisher = APEnvironment.GitIntegration.Publisher;
            // Disposing the composite ends all five subscriptions together. The empty error and
            // completion handlers make an error or completion of a stream end it quietly instead
            // of throwing.
            m_subscription = new CompositeDisposable
            {
                publisher.WhenGitRefChanged.Subscribe(project => OnDataChanged(), exception => { }, () => { }),
                publisher.WhenGitHeadChanged.Subscribe(project => OnDataChanged(), exception => { }, () => { }),
                publisher.WhenGitBranchTipChanged.Subscribe(project => OnDataChanged(), exception => { }, () => { }),
                publisher.BeforePrimaryProjectSwitched.Subscribe(project => OnDataInvalidated(), exception => { }, () => { }),
                publisher.BeforeGitDeinitialized.Subscribe(project => OnDataInvalidated(), exception => { }, () => { }),
            };
        }

        private void UnsubscribeFromObservables()
        {
            m_subscription?.Dispose();
            m_subscription = null;
        }

        /// <summary>A hidden view only notes the change and reads the branches when shown again.</summary>
        private void OnDataChanged()
        {
            if (!IsVisible)
            {
                // A hidden view only records the change; OnVisibilityChanged reads it when shown.
                m_updateWhenViewVisibleAgain = true;
                return;
            }
            try
            {
                Controller.RequestModelUpdate();
                // Cleared only after the request returns; when it throws, the flag keeps its
                // value.
                m_updateWhenViewVisibleAgain = false;
            }
            catch
            {
                // The event may belong to a project without a working tree any more.
            }
        }

        private void OnDataInvalidated()
        {
            // Set so that a later showing reads the data afresh, since the current data no longer
            // applies.
            m_updateWhenViewVisibleAgain = true;
            try
            {
                // Any exception from closing the view is swallowed.
                APEnvironment.Engine.Frame.CloseView(this);
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only on explicit disposal, so no further notifications reach the disposed
                // control.
                UnsubscribeFromObservables();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region IView3
        public Control Control => this;

        public Control[] Panes => new Control[] { this };

        public string Caption => BranchStrings.UI_BranchView_Caption;

        public string Description => Caption;

        public Icon SmallIcon => Resources.Ico_CreateBranch;

        public Icon LargeIcon => SmallIcon;

        public DockingPosition DefaultDockingPosition => DockingPosition.Bottom;

        public DockingPosition PossibleDockingPositions => DockingPosition.Bottom;

        public bool CanExecuteStandardCommand(Guid commandGuid) => false;

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }

        public bool CollapseByDefault => false;

        public int ActivePaneIndex
        {
            // Only 0 and 1 are valid; any other value throws ArgumentOutOfRangeException.
            get { return m_interfaceActive ? 0 : 1; }
            set
            {
                switch (value)
                {
                    case 0:
                        m_interfaceActive = true;
                        break;
                    case 1:
                        m_interfaceActive = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, "The value has to be within a range between 0 and 1");
                }
            }
        }

        /// <summary>The branches are read the first time the view is shown and after changes missed while hidden.</summary>
        public void OnVisibilityChanged(bool bVisible)
        {
            // The read happens before IsVisible is updated. On the first showing the flag is true,
            // so the branches are read once; a change while hidden sets it again and the next
            // showing reads once more.
            if (bVisible && m_updateWhenViewVisibleAgain)
            {
                Controller.RequestModelUpdate();
                m_updateWhenViewVisibleAgain = false;
            }
            IsVisible = bVisible;
        }

        public void EnableVisibilityChangeNotification()
        {
        }
        #endregion
    }
}
