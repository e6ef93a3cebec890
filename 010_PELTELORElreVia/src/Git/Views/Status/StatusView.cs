/*
 * Shows the primary project's git changes in two tree tables, staged above and unstaged below,
 * with a header strip for the head branch, the head tip and a conflict or operation state. The
 * constructor builds the view model, the model and a controller that gets both the model and this
 * view, then subscribes to the git publisher. Publisher events lead to controller update requests,
 * made at once while visible or deferred until the view is shown again. OnModelChangedNotification
 * rebuilds the view model from the model and rebinds both trees between BeginUpdate and EndUpdate,
 * which detach and reattach the models' Changed handlers. User selection changes run controller
 * verification hooks, and buttons pass selected git nodes to controller commands.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Status;
using PELTELOR.ElreVia.GitIntegrationWin.Views.Status;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Views.Status.TreeTableModels;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using System.Reactive.Disposables;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Views.Status
{
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_status.htm")]
    [ExcludeFromCodeCoverage]
    public partial class StatusView : UserControl, IView3, INotifyOnVisibilityChanged
    {
        private IDisposable m_subscription;
        /// <summary>
        /// Starts true, so the first time the view becomes visible it requests an update. Set again
        /// when data changes while the view is hidden, and cleared after an update request.
        /// </summary>
        private bool m_updateWhenViewVisibleAgain = true;
        /// <summary>
        /// Binds the three resolve commands to the unstaged context menu items; their enabled
        /// states are refreshed on every unstaged selection change.
        /// </summary>
        private AbstractCommandUiAdapter[] m_commandAdapters;

        private readonly StatusViewController m_controller;
        private readonly StatusModel m_model;
        private readonly StatusViewModel m_viewModel;
        /// <summary>
        /// Splitter position saved when one group box collapses and restored when both are expanded
        /// again.
        /// </summary>
        private int _uncollapsedSplitterDistance;

        internal StatusViewController Controller
        {
            get { return m_controller; }
        }

        internal StatusModel Model
        {
            get { return m_model;  }
        }

        internal StatusViewModel ViewModel
        {
            get { return m_viewModel;  }
        }

        /// <summary>
        /// Defaults to false and is set only at the end of OnVisibilityChanged, so data events that
        /// arrive before the first visibility notice only set the deferred-update flag.
        /// </summary>
        private bool IsVisible
        {
            get; 
            set;
        }

        private bool InterfaceActive { get; set; } = true;

        /// <summary>
        /// The order matters: FinalizeInitialization uses designer controls, and the controller is
        /// given Model, so m_model must already be assigned. Subscribing comes last so that events
        /// can only reach a fully built view.
        /// </summary>
        public StatusView()
        {
            InitializeComponent();

            m_viewModel = new StatusViewModel();
            m_model = new StatusModel();
            m_controller = new StatusViewController(Model, this);

            FinalizeInitialization();
            SubscribeToObservables();
        }

        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// The view exposes a single pane, which is the control itself.
        /// </summary>
        public Control[] Panes
        {
            get { return new Control[] { this }; }
        }

        public string Caption
        {
            get { return StatusStrings.UI_Status_View_Title; }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        public Icon SmallIcon
        {
            get
            {
                return GitIntegrationWin.Properties.Resources.Ico_Operation_Status;
            }
        }

        /// <summary>
        /// Both icon sizes use the same resource.
        /// </summary>
        public Icon LargeIcon
        {
            get { return this.SmallIcon; }
        }

        /// <summary>
        /// Left is both the default and the only allowed docking position.
        /// </summary>
        public DockingPosition DefaultDockingPosition
        {
            get { return DockingPosition.Left; }
        }

        public DockingPosition PossibleDockingPositions
        {
            get { return DockingPosition.Left; }
        }

        /// <summary>
        /// No standard command is handled: every guid returns false, and ExecuteStandardCommand
        /// does nothing.
        /// </summary>
        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        { }

        public bool CollapseByDefault
        {
            get { return false; }
        }
        
        public int ActivePaneIndex
        {
            // Pane 0 maps to InterfaceActive true and pane 1 to false; the setter accepts only
            // these two, so for example 2 throws ArgumentOutOfRangeException.
            get { return InterfaceActive ? 0 : 1; }
            set
            {
                switch (value)
                {
                    case 0:
                        InterfaceActive = true;
                        break;
                    case 1:
                        InterfaceActive = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "The value has to be within a range between 0 and 1");
                }
            }
        }
        
        /// <summary>
        /// Setup that runs after the designer code: tree behaviour, context menus, command
        /// adapters, initial captions and tooltips.
        /// </summary>
        private void FinalizeInitialization()
        {
            m_ttvStagedChanges.ExpandAll();
            m_ttvStagedChanges.OpenEditOnDblClk = true;
            // Both trees share the column header menu that toggles physical paths.
            m_ttvStagedChanges.ColumnRClick += OnColumnRClick;

            m_ttvUnstagedChanges.ExpandAll();
            // Only the unstaged tree opens the resolve context menu on a right click.
            m_ttvUnstagedChanges.MouseUp += OnTtvMouseUp;
            m_ttvUnstagedChanges.OpenEditOnDblClk = true;
            m_ttvUnstagedChanges.ColumnRClick += OnColumnRClick;

            // Each adapter gets its own delegate, but all of them resolve the same first selected
            // unstaged node when asked.
            m_commandAdapters = new AbstractCommandUiAdapter[]
                                    {
                                        new GitStatusCommandUiAdapter(
                                            ResolveManuallyCommand.TypeGuid, 
                                            GetSelectedUnstagedGitObjectStatusInfoDelegate(), 
                                            m_ctxResMan),
                                        new GitStatusCommandUiAdapter(
                                            ResolveOursCommand.TypeGuid,
                                            GetSelectedUnstagedGitObjectStatusInfoDelegate(), 
                                            m_ctxResOurs),
                                        new GitStatusCommandUiAdapter(
                                            ResolveTheirsCommand.TypeGuid, 
                                            GetSelectedUnstagedGitObjectStatusInfoDelegate(),
                                            m_ctxResTheirs)
                                    };

            // The null-conditional keeps a selection event that fires before the adapters exist
            // from failing.
            m_ttvUnstagedChanges.SelectionChanged += (b, c) => m_commandAdapters?.RefreshComponentStates();

            // Head branch and tip show the "none" text until the first model update calls
            // SetGitHeadInfo.
            m_tslinkHeadBranch.Text = StatusStrings.UI_Status_View_HeadInfo_None;
            m_tslinkHeadTip.Text = StatusStrings.UI_Status_View_HeadInfo_None;

            // Captions start with a count of 0 and are replaced with real counts in
            // SetStagedChangesModel and SetUnstagedChangesModel.
            m_grpBoxStagedChanges.Text = string.Format(StatusStrings.UI_Status_View_Caption_StagedChanges0, 0);

            m_grpBoxUnstagedChanges.Text = string.Format(StatusStrings.UI_Status_View_Caption_UnstagedChanges0, 0);

            m_toolTip.SetToolTip(m_btnAdd, StatusStrings.UI_Status_View_ToolTip_GitAdd);

            m_toolTip.SetToolTip(m_btnCommit, StatusStrings.UI_Status_View_ToolTip_GitCommit);

            m_toolTip.SetToolTip(m_btnResetMixed, StatusStrings.UI_Status_View_ToolTip_GitResetMixed);

            m_toolTip.SetToolTip(m_btnRollbackUnstaged, StatusStrings.UI_Status_View_ToolTip_RollbackUnstaged);

            m_toolTip.SetToolTip(m_btnDeSelectAllUnstaged, StatusStrings.UI_Status_View_ToolTip_ToggleSelectAll);

            m_toolTip.SetToolTip(m_btnDeSelectAllStaged, StatusStrings.UI_Status_View_ToolTip_ToggleSelectAll);

            m_toolTip.SetToolTip(m_grpBoxStagedChanges, StatusStrings.UI_Status_View_ToolTip_Index);

            m_toolTip.SetToolTip(m_grpBoxUnstagedChanges, StatusStrings.UI_Status_View_ToolTip_WorkingTree);
        }

        #region General
        /// <summary>
        /// Wrapping the lookup in a Func makes adapters read the selection at the time they ask,
        /// not at construction.
        /// </summary>
        private Func<GitObjectStatusInfo> GetSelectedUnstagedGitObjectStatusInfoDelegate()
        {
            return () => GetSelectedUnstagedGitObjectStatusInfo();
        }

        /// <summary>
        /// Returns the info of the first selected unstaged node. Although that tree allows
        /// multi-selection, later selected nodes are ignored. Returns null when nothing is selected
        /// or the model node is not an UnstagedChangesTreeTableNode.
        /// </summary>
        public GitObjectStatusInfo GetSelectedUnstagedGitObjectStatusInfo()
        {
            var node = m_ttvUnstagedChanges.SelectedNodes.FirstOrDefault();

            if (node != null)
            {
                if (m_ttvUnstagedChanges.GetModelNode(node) is UnstagedChangesTreeTableNode modelNode)
                {
                    return modelNode.GetGitObjectStatusInfo;
                }
            }

            return null;
        }


        /// <summary>
        /// Changed handler on the unstaged model; it is attached only by EndUpdate. It runs inside
        /// BeginUpdate/EndUpdate so that the grant and deny calls, which change nodes, do not
        /// re-enter this handler.
        /// </summary>
        private void UnstagedModelUserChanged(object sender, TreeTableModelEventArgs e)
        {
            BeginUpdate();

            try
            {
                // With no unstaged changes, or no nodes in the model, the hooks are skipped and
                // only EndUpdate refreshes the button states.
                if (ViewModel.UnstagedChanges.Any())
                {
                    var unstagedModelNodes = ViewModel.UnstagedChangesModel.GetNodes();

                    if (unstagedModelNodes.Any())
                    {
                        // The controller returns, for each node, whether its pending selection
                        // change is allowed.
                        var hookResult = Controller.ApplySelectionVerificationHooksUnstaged(unstagedModelNodes);

                        ApplyHookResult(hookResult);

                        UpdateButtonAndMenuStates();
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Same flow as UnstagedModelUserChanged, using the staged lists and the staged hooks.
        /// </summary>
        private void StagedModelUserChanged(object sender, TreeTableModelEventArgs e)
        {
            BeginUpdate();

            try
            {
                if (ViewModel.StagedChanges.Any())
                {
                    var stagedModelNodes = ViewModel.StagedChangesModel.GetNodes();

                    if (stagedModelNodes.Any())
                    {
                        var hookResult = Controller.ApplySelectionVerificationHooksStaged(stagedModelNodes);

                        ApplyHookResult(hookResult);

                        UpdateButtonAndMenuStates();
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// A true value grants a node's pending selection change and false denies it; nodes missing
        /// from the dictionary are left as they are.
        /// </summary>
        private void ApplyHookResult(LDictionary<AbstractChangesTreeTableNode, bool> hookResult)
        {
            foreach (var node in hookResult.Keys)
            {
                if (hookResult[node])
                {
                    node.GrantSelectionChangeRequest();
                }
                else
                {
                    node.DenySelectionRequest();
                }
            }
        }

        private bool HasStagedChangesSelected()
        {
            return ViewModel.StagedChangesSelection.Any();
        }

        private bool HasUnstagedChangesSelected()
        {
            return ViewModel.UnstagedChangesSelection.Any();
        }

        /// <summary>
        /// True if either list has entries; together with a head tip, this is what allows a hard
        /// reset.
        /// </summary>
        private bool HasAnyChanges()
        {
            return ViewModel.StagedChanges.Any() || ViewModel.UnstagedChanges.Any();
        }

        private bool HasUnstagedChanges()
        {
            return ViewModel.UnstagedChanges.Any();
        }

        /// <summary>
        /// Derives every enabled state from the view-model selections, the interlock service and
        /// the head tip. Example: unstaged entries selected but no head commit means Add can be
        /// enabled while Rollback stays disabled.
        /// </summary>
        private void UpdateButtonAndMenuStates()
        {
            bool hasUnstagedChangesSelected = HasUnstagedChangesSelected();
            bool hasStagedChangesSelected = HasStagedChangesSelected();
            bool hasUnstagedChanges = HasUnstagedChanges();
            bool hasAnyChanges = HasAnyChanges();
            bool hasValidGitHeadTip = HasGitHeadTip();

            // Add needs at least one selected unstaged change and a passing Add interlock check.
            m_btnAdd.Enabled = hasUnstagedChangesSelected &&
                               APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Add, false);

            // Both commit buttons follow only the Commit interlock check: they are enabled exactly
            // when it returns true, regardless of selection.
            bool interlockDisallowsCommit = APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Commit, false);
            m_btnCommit.Enabled = interlockDisallowsCommit;
            m_tsbtnCommitComplete.Enabled = interlockDisallowsCommit;

            // Rolling back unstaged changes requires both a selection and an existing head commit.
            m_btnRollbackUnstaged.Enabled = hasUnstagedChangesSelected && hasValidGitHeadTip;

            m_btnResetMixed.Enabled = hasStagedChangesSelected;
            // A hard reset needs some change, staged or unstaged, plus a head commit; it does not
            // depend on selection.
            m_tsbtnResetHard.Enabled = hasAnyChanges && hasValidGitHeadTip;
        }

        private bool HasGitHeadTip()
        {
            // Returns false when either GitHeadTip or its GitCommit is null.
            return Model.GitHeadTip?.GitCommit != null;
        }

        private void OnTtvMouseUp(object sender, MouseEventArgs e)
        {
            // Only the right mouse button opens the resolve menu, shown at the click point
            // relative to the tree.
            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            var tableView = sender as TreeTableView;

            m_contextMenuStrip.Show(tableView, e.Location);
        }

        /// <summary>
        /// Opens the column menu for the tree whose header was right-clicked, positioned using the
        /// tree's Location.
        /// </summary>
        private void OnColumnRClick(object sender, MouseEventArgs e)
        {
            var tableView = sender as TreeTableView;

            m_columnMenuStrip.Show(tableView, tableView.Location);
        }

        /// <summary>
        /// The caption count is the sentinel's child count, so only top-level nodes count; for
        /// example, three top-level entries put 3 into the caption's placeholder.
        /// </summary>
        private void SetStagedChangesModel(StagedChangesTreeTableModel updatedModel)
        {
            m_ttvStagedChanges.Model = updatedModel;
            m_grpBoxStagedChanges.Text = string.Format(StatusStrings.UI_Status_View_Caption_StagedChanges0,
                                                       m_ttvStagedChanges.Model.Sentinel.ChildCount);
        }

        private void SetUnstagedChangesModel(UnstagedChangesTreeTableModel updatedModel)
        {
            m_ttvUnstagedChanges.Model = updatedModel;
            m_grpBoxUnstagedChanges.Text = string.Format(StatusStrings.UI_Status_View_Caption_UnstagedChanges0,
                                                         m_ttvUnstagedChanges.Model.Sentinel.ChildCount);
        }

        /// <summary>
        /// Branch name and SHA become the link texts; the tracked branch and commit message become
        /// their tooltips.
        /// </summary>
        private void SetGitHeadInfo(StatusViewModel viewModel)
        {
            m_tslinkHeadBranch.Text = viewModel.HeadBranchName;
            m_tslinkHeadBranch.ToolTipText = viewModel.HeadBranchTrackedBranch;

            m_tslinkHeadTip.Text = viewModel.HeadTipSha;
            m_tslinkHeadTip.ToolTipText = viewModel.HeadTipCommitMessage;
        }
        #endregion

        #region Update of current Data
        /// <summary>
        /// Must be paired with EndUpdate in a finally block, or the Changed handlers stay detached
        /// and both trees stay in update mode.
        /// </summary>
        private void BeginUpdate()
        {
            // Detaching first keeps model changes made during a rebuild or a toggle from running
            // the selection verification hooks.
            ViewModel.UnstagedChangesModel.Changed -= UnstagedModelUserChanged;
            ViewModel.StagedChangesModel.Changed -= StagedModelUserChanged;

            this.SuspendLayout();
            m_ttvStagedChanges.BeginUpdate();
            m_ttvUnstagedChanges.BeginUpdate();
        }

        /// <summary>
        /// Undoes BeginUpdate in reverse order. It reattaches to whatever models the view model
        /// holds now, so handlers follow any models that UpdateViewModel put in place.
        /// </summary>
        private void EndUpdate()
        {
            m_ttvStagedChanges.EndUpdate();
            m_ttvUnstagedChanges.EndUpdate();
            this.ResumeLayout();

            ViewModel.UnstagedChangesModel.Changed += UnstagedModelUserChanged;
            ViewModel.StagedChangesModel.Changed += StagedModelUserChanged;

            // Every update cycle ends by recomputing button states from the new data.
            UpdateButtonAndMenuStates();
        }

        private void SubscribeToObservables()
        {
            // Dropping any existing subscription first keeps repeated calls from stacking
            // duplicate handlers.
            UnsubscribeFromObservables();
            var self = this;
            var publisher = APEnvironment.GitIntegration.Publisher;
            // Storage, head, branch-tip and index events go to OnDataChanged; the two "before"
            // events go to OnDataInvalidated. Empty error and completion handlers end a failed or
            // finished stream silently.
            var compositeDisposable = new CompositeDisposable { publisher.WhenStorageUpdated
                                                                  .Subscribe(project => OnDataChanged(), exception => { }, () => { }),
                                                                publisher.WhenGitHeadChanged
                                                                  .Subscribe(project => OnDataChanged(), exception => { }, () => { }),
                                                                publisher.WhenGitBranchTipChanged
                                                                  .Subscribe(project => OnDataChanged(), exception => { }, () => { }),
                                                                publisher.WhenGitIndexChanged
                                                                  .Subscribe(project => OnDataChanged(), exception => { }, () => { }),
                                                                publisher.BeforePrimaryProjectSwitched
                                                                  .Subscribe(project => OnDataInvalidated(), exception => { }, () => { }),
                                                                publisher.BeforeGitDeinitialized
                                                                  .Subscribe(project => OnDataInvalidated(), exception => { }, () => { })};
            // Held as one disposable so that Dispose can release all six subscriptions through
            // UnsubscribeFromObservables.
            self.m_subscription = compositeDisposable;
        }

        /// <summary>
        /// Empties the model, pushes that empty state through the normal notification path, then
        /// closes the view. Any exception along the way is swallowed.
        /// </summary>
        private void OnDataInvalidated()
        {
            try
            {
                // Either no storage is there or the new storage may not be persisted already
                // -> Reset the view contents to avoid working on wrong data
                Model.Update(GitObjectStatusInfoList.CreateEmptyGitObjectStatusInfoList(), null, null);
                OnModelChangedNotification();

                // Closing the status view is the simplest solution to handle the situation,
                // that a new project is opened in a workspace, but the view is not able to handle this situation
                APEnvironment.Engine.Frame.CloseView(this);
            }
            catch
            {
                // Nothing to do, as the controller could simply not return any data for an event
                // from the wrong handle
            }
        }
        
        /// <summary>
        /// While visible, updates at once; the flag is cleared only if the request did not throw.
        /// While hidden, the update is deferred to OnVisibilityChanged.
        /// </summary>
        private void OnDataChanged()
        {
            if (IsVisible)
            {
                try
                {
                    RequestModelUpdate();
                    m_updateWhenViewVisibleAgain = false;
                }
                catch
                {
                    // Nothing to do, as the controller could simply not return any data for an event
                    // from the wrong handle
                }
            }
            else
            {
                m_updateWhenViewVisibleAgain = true;
            }

        }

        internal void RequestModelUpdate()
        {
            Controller.RequestModelUpdate();
        }

        /// <summary>
        /// Entry point for refreshing the UI from Model: the view model is rebuilt, both trees get
        /// their models, and the head info and state label are set, all inside one
        /// BeginUpdate/EndUpdate.
        /// </summary>
        internal void OnModelChangedNotification()
        {
            try
            {
                BeginUpdate();
                ViewModel.UpdateViewModel(Model);

                SetStagedChangesModel(ViewModel.StagedChangesModel);
                SetUnstagedChangesModel(ViewModel.UnstagedChangesModel);
                SetGitHeadInfo(ViewModel);

                // Operation marking runs only when there are no conflicts. Otherwise its Visible
                // assignment would hide the conflict label whenever no operation is running.
                if (!SetConflictMarking())
                {
                    SetCurrentOperationMarking();
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// A failure to query counts as no conflicts. The label's content changes only on
        /// conflicts, but the label and separator visibility are always set.
        /// </summary>
        private bool SetConflictMarking()
        {
            bool hasConflicts;

            try
            {
                hasConflicts = APEnvironment.GitIntegration.HasConflicts(Controller.TryGetPrimaryProjectHandle());
            }
            catch
            {
                hasConflicts = false;
            }

            if (hasConflicts)
            {
                m_tslblState.Image = GitIntegrationWin.Properties.Resources.conflict_red;
                m_tslblState.ForeColor = UiRepresentation.OperationColor.CONFLICTS;
                m_tslblState.Text = StatusStrings.UI_Status_View_State_Conflicted_Text;
                m_tslblState.ToolTipText = StatusStrings.UI_Status_View_State_Conflicted_TTT;
            }

            m_tslblState.Visible = hasConflicts;
            m_tsSptrState.Visible = hasConflicts;

            return hasConflicts;
        }

        /// <summary>
        /// Same pattern for the running git operation: a failed query counts as None, and None
        /// hides the label and separator.
        /// </summary>
        private void SetCurrentOperationMarking()
        {
            CurrentGitOperation currentOperation;

            try
            {
                currentOperation = APEnvironment.GitIntegration.GetCurrentGitOperation(Controller.TryGetPrimaryProjectHandle());
            }
            catch
            {
                currentOperation = CurrentGitOperation.None;
            }

            bool operationIsValid = currentOperation != CurrentGitOperation.None;

            if(operationIsValid)
            {
                // Clears the conflict icon that the designer or SetConflictMarking may have left
                // on the shared label.
                m_tslblState.Image = null;
                m_tslblState.ForeColor = UiRepresentation.OperationColor.MERGING;
                m_tslblState.Text = UiRepresentation.GetLocalizedText(currentOperation);
                m_tslblState.ToolTipText = UiRepresentation.GetLocalizedDescription(currentOperation);
            }

            m_tslblState.Visible = operationIsValid;
            m_tsSptrState.Visible = operationIsValid;
        }

        /// <summary>
        /// Safe to call repeatedly: the field is nulled after disposal.
        /// </summary>
        private void UnsubscribeFromObservables()
        {
            if (m_subscription != null)
            {
                m_subscription.Dispose();
                m_subscription = null;
            }
        }

        /// <summary>
        /// Becoming visible requests an update when changes were deferred, or whenever conflicts
        /// exist, so the conflict state is refreshed each time the view is shown. Hiding only
        /// records the state.
        /// </summary>
        public void OnVisibilityChanged(bool bVisible)
        {
            if (bVisible)
            {
                if (m_updateWhenViewVisibleAgain || HasConflicts())
                {
                    RequestModelUpdate();
                    m_updateWhenViewVisibleAgain = false;
                }
            }

            // Set after the update check, so during the check the view still counts as hidden.
            IsVisible = bVisible;
        }

        private bool HasConflicts()
        {
            // A primary handle of -1 short-circuits without asking git integration about
            // conflicts.
            return Controller.TryGetPrimaryProjectHandle() != -1 &&
                   APEnvironment.GitIntegration.HasConflicts(Controller.TryGetPrimaryProjectHandle());
        }

        public void EnableVisibilityChangeNotification()
        { }
        
#endregion
        /// <summary>
        /// The message text is formatted from the command name and the exception message and is
        /// posted under a fixed resource key.
        /// </summary>
        private static void AddMessageServiceError(Exception ex, string commandName)
        {
            APEnvironment.MessageService.Error(
                    string.Format(
                        GitIntegrationWin.Properties.Strings.CommandItemAdapter_Error_On_Execution_Message,
                        commandName,
                        ex.Message),
                        GitIntegrationWin.Properties.Strings.CommandItemAdapter_Error_On_Execution_Key);
        }

        #region Button and Menu Actions

        /// <summary>
        /// Passes the GitNode of every selected unstaged change to the controller; any exception
        /// becomes an error message instead of propagating.
        /// </summary>
        private void OnButtonAddClick(object sender, EventArgs e)
        {
            try
            {
                Controller.GitAdd(ViewModel.UnstagedChangesSelection.Select(info => info.GitNode));
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_Add_Name);
            }
        }

        /// <summary>
        /// A hard reset takes no selection; exceptions are reported like the other commands.
        /// </summary>
        private void OnButtonResetHardClick(object sender, EventArgs e)
        {
            try
            {
                Controller.GitResetHard();
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_Reset_Hard_Name);
            }
        }

        /// <summary>
        /// Unstages the selected staged changes by their git nodes.
        /// </summary>
        private void OnButtonResetMixedClick(object sender, EventArgs e)
        {
            try
            {
                Controller.GitResetMixed(ViewModel.StagedChangesSelection.Select(info => info.GitNode));
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_Reset_Mixed_Name);
            }
        }

        /// <summary>
        /// Passes the selected unstaged changes.
        /// </summary>
        private void OnButtonRollbackUnstagedChangesClick(object sender, EventArgs e)
        {
            // The selection is passed as a lazy projection, so it is enumerated only when the
            // controller reads it.
            try
            {
                Controller.GitRollbackUnstagedChanges(
                    ViewModel.UnstagedChangesSelection.Select(change => change.GitNode));
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_Rollback_Name);
            }
        }

        /// <summary>
        /// Commit and commit-complete take no selection from the view.
        /// </summary>
        private void OnButtonCommitClick(object sender, EventArgs e)
        {
            try
            {
                Controller.GitCommit();
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_Commit_Name);
            }
        }

        private void OnButtonCommitCompleteClick(object sender, EventArgs e)
        {
            try
            {
                Controller.GitCommitComplete();
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_Commit_Complete_Name);
            }
        }

        /// <summary>
        /// Unlike the command handlers, exceptions from the update are not caught here; the finally
        /// block still closes the progress display.
        /// </summary>
        private void OnButtonRefreshClick(object sender, EventArgs e)
        {
            // StartLengthyOperation may return null, hence the null-conditional calls.
            var progressCallback = APEnvironment.Engine.StartLengthyOperation();

            try
            {
                progressCallback?.NextTask("Refreshing View", -1, string.Empty);

                Controller.RequestModelUpdate();
            }
            finally
            {
                progressCallback?.Finish();
            }
        }

        /// <summary>
        /// The branch link label opens branches and the tip link label opens the history, both
        /// through the controller.
        /// </summary>
        private void OnButtonGitHeadBranchClick(object sender, EventArgs e)
        {
            try
            {
                Controller.ShowGitBranches();
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_Branch_Name);
            }
        }

        private void OnButtonGitHeadTipClick(object sender, EventArgs e)
        {
            try
            {
                Controller.ShowGitHistory();
            }
            catch (Exception exception)
            {
                AddMessageServiceError(exception, GitIntegrationWin.Properties.Strings.Commands_Git_History_Name);
            }
        }

        /// <summary>
        /// Toggles run with the Changed handlers detached; EndUpdate then reattaches them and
        /// refreshes the buttons.
        /// </summary>
        public void OnButtonToggleSelectAllStagedClick(object sender, EventArgs e)
        {
            BeginUpdate();

            try
            {
                ToggleAllChangesSelection(ViewModel.StagedChangesModel);
            }
            finally
            {
                EndUpdate();
            }
        }

        public void OnButtonToggleSelectAllUnstagedClick(object sender, EventArgs e)
        {
            BeginUpdate();

            try
            {
                ToggleAllChangesSelection(ViewModel.UnstagedChangesModel);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Selects or deselects each node one by one instead of using a bulk call, for the reasons
        /// given below.
        /// </summary>
        private void ToggleAllChangesSelection(AbstractChangesTreeTableModel model)
        {
            // because of the tts selection implementation, we cannot use a bulk select, because:
            //      a) it somehow bypasses the verification hooks, and
            //      b) in the end, _all_ nodes are deselected, only the last is then selected again
            // therefore, we need to manually select/deselect recursively

            var nodes = model.GetNodes();
            // If any node is unselected, all nodes get selected; otherwise all are deselected.
            // Example: 2 of 5 selected selects all 5, and 5 of 5 deselects all. An empty model
            // takes the deselect branch and does nothing.
            if(nodes.Count(node => node.IsSelected) < nodes.Count())
            {
                // there are still not selected nodes --> select all
                foreach (var node in nodes)
                {
                    node.Select();
                }
            }
            else
            {
                // all nodes are selected --> select none
                foreach (var node in nodes)
                {
                    node.Deselect();
                }
            }

            // States are refreshed here and again by EndUpdate in the calling handler.
            UpdateButtonAndMenuStates();
        }

        #endregion

        /// <summary>
        /// Keeps the splitter consistent with the group boxes, which both raise this event on
        /// expand and on collapse.
        /// </summary>
        private void OnGroupBoxCollapsedChange(object sender, EventArgs e)
        {
            // Both expanded: restore the saved distance, unlock the splitter and allow either box
            // to collapse again.
            if (!m_grpBoxStagedChanges.Collapsed && !m_grpBoxUnstagedChanges.Collapsed)
            {
                m_splitContainerStatusView.SplitterDistance = _uncollapsedSplitterDistance;
                m_splitContainerStatusView.IsSplitterFixed = false;
                m_grpBoxStagedChanges.Collapsible = true;
                m_grpBoxUnstagedChanges.Collapsible = true;
            }
            else if (m_grpBoxStagedChanges.Collapsed && !m_grpBoxUnstagedChanges.Collapsed)
            {
                // Staged collapsed: save the distance, then move the splitter to the collapsed
                // box's height so the unstaged box fills the rest. Making the other box
                // non-collapsible prevents both being collapsed at once, so no branch handles that
                // case.
                _uncollapsedSplitterDistance = m_splitContainerStatusView.SplitterDistance;
                m_splitContainerStatusView.SplitterDistance = m_grpBoxStagedChanges.Height;
                m_splitContainerStatusView.IsSplitterFixed = true;
                m_grpBoxUnstagedChanges.Collapsible = false;
            }
            else if (!m_grpBoxStagedChanges.Collapsed && m_grpBoxUnstagedChanges.Collapsed)
            {
                _uncollapsedSplitterDistance = m_splitContainerStatusView.SplitterDistance;
                // Unstaged collapsed: the splitter goes to container height minus the collapsed
                // box height; for example, 600 minus 25 puts it at 575.
                m_splitContainerStatusView.SplitterDistance = m_splitContainerStatusView.Height - m_grpBoxUnstagedChanges.Height;
                m_splitContainerStatusView.IsSplitterFixed = true;
                m_grpBoxStagedChanges.Collapsible = false;
            }
        }

        /// <summary>
        /// The menu item's Checked state records the current mode, and each click flips both models
        /// to the other mode. A model that is not an AbstractChangesTreeTableModel is skipped.
        /// </summary>
        private void OnShowPhysicalPathsClick(object sender, EventArgs e)
        {
            var unstagedModel = m_ttvUnstagedChanges.Model as AbstractChangesTreeTableModel;
            var stagedModel = m_ttvStagedChanges.Model as AbstractChangesTreeTableModel;

            if (m_ctxShowPhysPath.Checked)
            {
                unstagedModel?.HidePhysicalPath();
                stagedModel?.HidePhysicalPath();

                m_ctxShowPhysPath.Checked = false;
                return;
            }

            unstagedModel?.ShowPhysicalPath();
            stagedModel?.ShowPhysicalPath();

            m_ctxShowPhysPath.Checked = true;
        }
    }
}
