/*
 * Keeps a status model in step with the Git state of the primary project, runs Git commands that
 * are looked up by type GUID, and checks staging selection changes against registered verification
 * hooks. RequestModelUpdate reads status, head branch and head tip into the model and then tells
 * the optional view to redraw. For a pending selection change, ApplySelectionVerificationHooks
 * picks an action from the node flags and builds a URI list. It then runs the hook service and
 * marks any further affected nodes. It returns each node that had a pending request, mapped to
 * whether that change may stand.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.Commands.Status;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Views;
using PELTELOR.ElreVia.Git.Views.Status;
using PELTELOR.ElreVia.Git.Views.Status.TreeTableModels;
using PELTELOR.ElreVia.GitIntegrationWin.Commands;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PELTELOR.ElreVia.GitIntegrationWin.Views.Status
{
    public class StatusViewController
    {
        /// <summary>
        /// A static lock that all controller instances share, so verification runs one at a time
        /// across every instance.
        /// </summary>
        private static Object s_concurrentHookLock = new Object();

        private readonly IGitSelectionVerificationHookService m_gitSelectionVerificationHookService;

        /// <summary>
        /// Builds a controller with a fresh model and no view; the view is null-checked before it
        /// is notified, so this works without a view.
        /// </summary>
        public StatusViewController()
            : this(new StatusModel(), null)
        { }

        private StatusViewController(StatusViewController statusViewController) : this() { }

        /// <summary>
        /// Each construction registers the selection verification hooks again on the environment's
        /// hook service, before any verification call can use them.
        /// </summary>
        public StatusViewController(StatusModel model, StatusView view)
        {
            Model = model;
            View = view;
            m_gitSelectionVerificationHookService = APEnvironment.GitSelectionVerificationHookService;
            m_gitSelectionVerificationHookService.RegisterGitSelectionVerificationHooks();
        }

        public StatusModel Model { get; private set; }
        public StatusView View { get; private set; }

        /// <summary>
        /// Gives -1 when no primary project is open; callers pass that value to the Git calls and
        /// commands unchanged.
        /// </summary>
        internal int TryGetPrimaryProjectHandle()
        {
            var projectHandle = -1;

            var project = APEnvironment.Engine.Projects.PrimaryProject;

            if (null != project)
            {
                projectHandle = project.Handle;
            }

            return projectHandle;
        }

        /// <summary>
        /// Reads the status entries, head branch and head tip commit for the same handle, then
        /// hands all three to the model in one Update call.
        /// </summary>
        private void UpdateModel()
        {
            var projectHandle = TryGetPrimaryProjectHandle();
            var gitStatus = APEnvironment.GitIntegration.GitStatus(projectHandle, false);

            var gitObjectStatusInfoList =
                GitObjectStatusInfoList.CreateGitObjectStatusInfoList(projectHandle, gitStatus);

            var gitBranchInfo =
                GitBranchInfo.CreateGitBranchInfo(APEnvironment.GitIntegration.GitHead(projectHandle));

            var gitCommit = APEnvironment.GitIntegration.GitHeadTip(projectHandle);
            var gitCommitInfo = new GitCommitInfo(projectHandle, gitCommit);

            Model.Update(gitObjectStatusInfoList, gitBranchInfo, gitCommitInfo);
        }

        /// <summary>
        /// The model is refreshed before the view is notified, so the view reads the new state when
        /// it redraws.
        /// </summary>
        internal void RequestModelUpdate()
        {
            UpdateModel();
            NotifyOnModelChanged();
        }

        private void NotifyOnModelChanged()
        {
            View?.OnModelChangedNotification();
        }

        /// <summary>
        /// Looks a command up by its GUID; the `as` cast gives null if the registered command is
        /// not of type T.
        /// </summary>
        private static T GetCommand<T>(Guid commandGuid) where T : AbstractGitCommand
        {
            var command = APEnvironment.Engine.CommandManager.GetCommand(commandGuid);

            return command as T;
        }

        /// <summary>
        /// GitAdd
        /// </summary>
        public void GitAdd(IEnumerable<IGitNode> selectedUnstagedNodes)
        {
            var projectHandle = TryGetPrimaryProjectHandle();
            // Handle-based commands get the project handle and the nodes directly; the batch-style
            // methods below build an argument dictionary first and then run ExecuteBatch.
            var gitAddCommand = GetCommand<GitAddCommand>(GitAddCommand.TypeGuid);
            gitAddCommand.GitAdd(projectHandle, selectedUnstagedNodes);
        }

        /// <summary>
        /// Rollback unstaged changes
        /// </summary>
        public void GitRollbackUnstagedChanges(IEnumerable<IGitNode> selectedUnstagedNodes)
        {
            var gitRollbackWorkingTreeCommand =
                GetCommand<GitRollbackWorkingTreeCommand>(GitRollbackWorkingTreeCommand.TypeGuid);
            var gitRollbackWorkingTreeCommandArgumentsDictionary =
                gitRollbackWorkingTreeCommand.CreateBatchArgumentDictionary(false, selectedUnstagedNodes);
            gitRollbackWorkingTreeCommand.ExecuteBatch(gitRollbackWorkingTreeCommandArgumentsDictionary);
        }

        /// <summary>
        /// Reset Hard
        /// </summary>
        public void GitResetHard()
        {
            var projectHandle = TryGetPrimaryProjectHandle();
            var gitResetHardCommand = GetCommand<GitResetHardCommand>(GitResetHardCommand.TypeGuid);
            gitResetHardCommand.GitResetHard(projectHandle);
        }

        /// <summary>
        /// Reset mixed
        /// </summary>
        public void GitResetMixed(IEnumerable<IGitNode> nodesWithStagedChanges)
        {
            var projectHandle = TryGetPrimaryProjectHandle();
            var gitResetMixedCommand = GetCommand<GitResetMixedCommand>(GitResetMixedCommand.TypeGuid);
            gitResetMixedCommand.GitResetMixed(projectHandle, nodesWithStagedChanges);
        }

        /// <summary>
        /// Commit
        /// </summary>
        public void GitCommit()
        {
            var gitCommmitCommand = GetCommand<GitCommitCommand>(GitCommitCommand.TypeGuid);
            var gitCommmitCommandArgumentsDictionary =
                gitCommmitCommand.CreateBatchArgumentDictionary(false);
            gitCommmitCommand.ExecuteBatch(gitCommmitCommandArgumentsDictionary);
        }

        /// <summary>
        /// Commit complete
        /// </summary>
        public void GitCommitComplete()
        {
            var gitCommmitCompleteCommand =
                GetCommand<GitCommitCompleteCommand>(GitCommitCompleteCommand.TypeGuid);
            var gitCommmitCompleteCommandArgumentsDictionary =
                gitCommmitCompleteCommand.CreateBatchArgumentDictionary(false);
            gitCommmitCompleteCommand.ExecuteBatch(gitCommmitCompleteCommandArgumentsDictionary);
        }

        /// <summary>
        /// Show git branches
        /// </summary>
        public void ShowGitBranches()
        {
            var gitBranchCommand = GetCommand<GitBranchCommand>(GitBranchCommand.TypeGuid);
            var gitBranchCommandArgumentsDictionary = gitBranchCommand.CreateBatchArgumentDictionary(false);
            gitBranchCommand.ExecuteBatch(gitBranchCommandArgumentsDictionary);
        }

        /// <summary>
        /// Show git history
        /// </summary>
        public void ShowGitHistory()
        {
            var gitHistoryCommand = GetCommand<GitHistoryCommand>(GitHistoryCommand.TypeGuid);
            var gitHistoryCommandArgumentsDictionary = gitHistoryCommand.CreateBatchArgumentDictionary(false);
            gitHistoryCommand.ExecuteBatch(gitHistoryCommandArgumentsDictionary);
        }

        /// <summary>
        /// Used for the unstaged list, where selecting a node means staging it.
        /// </summary>
        public LDictionary<AbstractChangesTreeTableNode, bool> ApplySelectionVerificationHooksUnstaged(IEnumerable<AbstractChangesTreeTableNode> allNodesOfTTV)
        {
            return ApplySelectionVerificationHooks(allNodesOfTTV, GitSelectionVerificationOperation.StageGitVirtualProjectNodes);
        }

        /// <summary>
        /// Used for the staged list, where the same selection logic maps to unstaging.
        /// </summary>
        public LDictionary<AbstractChangesTreeTableNode, bool> ApplySelectionVerificationHooksStaged(IEnumerable<AbstractChangesTreeTableNode> allNodesOfTTV)
        {
            return ApplySelectionVerificationHooks(allNodesOfTTV, GitSelectionVerificationOperation.UnstageGitVirtualProjectNodes);
        }

        /// <summary>
        /// Returns one entry per node with a pending request, mapped to whether that request
        /// stands. For example, with node A selected, node B asking for selection and node C asking
        /// for deselection, the action is Commit, because a selection request wins over a
        /// deselection request. The URI list then holds A and B. If the hook verifies, the result
        /// is {B: true, C: true}.
        /// </summary>
        private LDictionary<AbstractChangesTreeTableNode, bool> ApplySelectionVerificationHooks(IEnumerable<AbstractChangesTreeTableNode> allNodesOfTTV, GitSelectionVerificationOperation verificationOperation)
        {
            // avoid concurrent execution of selection verification - there may be races
            lock (s_concurrentHookLock)
            {
                var verificationAction = GitSelectionVerificationAction.None;

                try
                {
                    // check if there are any selection change requests that might go through verification
                    if (allNodesOfTTV.Any<AbstractChangesTreeTableNode>(n => n.IsSelectionRequested))
                    {
                        // selections assured
                        verificationAction = GitSelectionVerificationAction.Commit;
                    }
                    else if (allNodesOfTTV.Any<AbstractChangesTreeTableNode>(n => n.IsDeselectionRequested))
                    {
                        // deselections assured
                        verificationAction = GitSelectionVerificationAction.Restore;
                    }
                    else
                    {
                        verificationAction = GitSelectionVerificationAction.None;
                    }

                    // None means no node has a pending request, so ApplyRequestedChanges returns
                    // an empty dictionary and the hook service is never called.
                    if (GitSelectionVerificationAction.None == verificationAction)
                    {
                        return ApplyRequestedChanges(allNodesOfTTV, true);
                    }

                    // The list covers the whole target state (current plus requested), not just
                    // the nodes whose state changes.
                    var uriList = GetRequestedUriList(allNodesOfTTV, verificationAction);

                    // create parameters for verification
                    var verificationParameters = m_gitSelectionVerificationHookService.CreateGitSelectionVerificationParameters(
                        TryGetPrimaryProjectHandle(),
                        Model.GitStatusEntries,
                        uriList,
                        verificationAction,
                        verificationOperation);

                    // apply verification hook
                    var verificationResult = m_gitSelectionVerificationHookService.Verify(verificationParameters);
                    // When verification fails, only an error message is logged and nothing is
                    // marked; every pending request is then returned as false.
                    bool isVerified = verificationResult.IsVerified;

                    if (isVerified)
                    {
                        // apply the changes to the view model
                        SetSelectionChangeRequest(allNodesOfTTV, verificationParameters, verificationResult);
                    }
                    else
                    {
                        APEnvironment.MessageStorage.AddMessage(
                            GitMessageCategory.Instance,
                            GitMessage.CreateGitMessage(
                                string.Format(
                                    "Failed to verify selection: {0}: {1}",
                                    verificationResult.ErrorCause, verificationResult.ErrorMessage),
                                Severity.Error));
                    }

                    // Apply the selection changes that were requested by the user to the view model.
                    // Revert the view to its representation in the git data model if the selection has failed verification.
                    return ApplyRequestedChanges(allNodesOfTTV, isVerified);
                }
                catch (Exception exc)
                {
                    // signal there was an error and revert the selection change requests
                    APEnvironment.MessageStorage.AddMessage(
                        GitMessageCategory.Instance,
                        GitMessage.CreateGitMessage("Failed to verify selection: " + exc.Message, Severity.Error));
                    // Any exception from building parameters, verifying or marking nodes is
                    // logged, and every pending request is reported as false.
                    return ApplyRequestedChanges(allNodesOfTTV, false);
                }
            }
        }

        /// <summary>
        /// Commit collects nodes that are or will be selected. Restore collects nodes that are
        /// unselected or will be deselected. Any other action gives an empty list.
        /// </summary>
        private static LList<Uri> GetRequestedUriList(IEnumerable<AbstractChangesTreeTableNode> allNodesOfTTV, GitSelectionVerificationAction verificationAction)
        {
            LList<Uri> uriList;
            switch (verificationAction)
            {
                case GitSelectionVerificationAction.Commit:
                    uriList = new LList<Uri>(
                    // fetch all nodes that are selected or will be selected
                    allNodesOfTTV.Where(n => n.IsSelectionRequested || n.IsSelected)
                    // fetch the node uris from the selected nodes
                    .Select(n => n.GetGitObjectStatusInfo.GitNode.Uri)
                    );
                    break;

                case GitSelectionVerificationAction.Restore:
                    uriList = new LList<Uri>(
                    // fetch all nodes that are deselected or will be deselected
                    allNodesOfTTV.Where(n => n.IsDeselectionRequested || !n.IsSelected)
                    // fetch the node uris from these nodes
                    .Select(n => n.GetGitObjectStatusInfo.GitNode.Uri)
                    );
                    break;

                default:
                    uriList = new LList<Uri>();
                    break;
            }

            return uriList;
        }

        /// <summary>
        /// Only nodes with a selection or deselection request get an entry, and every entry gets
        /// the same isVerified value.
        /// </summary>
        private static LDictionary<AbstractChangesTreeTableNode, bool> ApplyRequestedChanges(IEnumerable<AbstractChangesTreeTableNode> allNodesOfTTV, bool isVerified)
        {
            var requestsTreeTableNodeDict = new LDictionary<AbstractChangesTreeTableNode, bool>();

            // cache all selection change requests
            foreach (var treeTableNode in allNodesOfTTV.Where(n => n.IsDeselectionRequested || n.IsSelectionRequested))
            {
                requestsTreeTableNodeDict[treeTableNode] = isVerified;
            }

            return requestsTreeTableNodeDict;
        }

        /// <summary>
        /// Commit marks nodes as selected and Restore marks them as deselected; any other action
        /// returns without marking anything.
        /// </summary>
        private static void SetSelectionChangeRequest(
            IEnumerable<AbstractChangesTreeTableNode> allNodesOfTTV,
            IGitSelectionVerificationParameters verificationParameters,
            IGitSelectionVerificationResult verificationResult)
        {
            bool bViewNodeIsSelected;

            switch (verificationParameters.VerificationAction)
            {
                case GitSelectionVerificationAction.Commit:
                    bViewNodeIsSelected = true;
                    break;
                case GitSelectionVerificationAction.Restore:
                    bViewNodeIsSelected = false;
                    break;
                default:
                    return;
            }

            // Nodes are indexed by the URI of their Git node; if two nodes share a URI, the later
            // one replaces the earlier one in the map.
            var treeTableNodeDict = new LDictionary<Uri, AbstractChangesTreeTableNode>(allNodesOfTTV.Count());

            foreach (var treeTableNode in allNodesOfTTV)
            {
                treeTableNodeDict[treeTableNode.GetGitObjectStatusInfo.GitNode.Uri] = treeTableNode;
            }

            // handle uris to additional effected nodes
            foreach (var uri in verificationResult.AddToRequestUris)
            {
                SetSelectionChangeRequest(treeTableNodeDict, uri, bViewNodeIsSelected);
            }

            // handle uris originally part of the request, which is expected to be another projectnode instance than in the nodedict
            foreach (var virtualNode in verificationParameters.Request)
            {
                // Both the current and the previous Git node URIs of each request entry are
                // marked, so a node listed under either path gets the same request.
                SetSelectionChangeRequest(treeTableNodeDict, virtualNode.CurrentGitNode.Uri, bViewNodeIsSelected);
                SetSelectionChangeRequest(treeTableNodeDict, virtualNode.PreviousGitNode.Uri, bViewNodeIsSelected);
            }
        }

        private static void SetSelectionChangeRequest(
            IDictionary<Uri, AbstractChangesTreeTableNode> treeTableNodeDict,
            Uri uri, bool bViewNodeIsSelected)
        {
            // URIs that are null or match no node in the tree are skipped.
            if (null != uri && treeTableNodeDict.ContainsKey(uri))
            {
                treeTableNodeDict[uri].SetSelectionChangeRequest(bViewNodeIsSelected);
            }
        }
    }
}
