/*
 * Keeps one WorkingTree per integer project handle in a process-wide registry and routes each Git
 * command to the tree registered for that handle. Trees are registered by GitInit and GitClone, or
 * by the handler that reacts to a primary project switch. That handler builds a tree from a
 * pending archive extraction target or from Git settings stored in the project's auxiliary file
 * entry. Each registration subscribes to that project's structure transactions and saves its
 * settings, and removal undoes the subscription. Completed transactions go to the matching tree
 * for partial synchronization, and closing a project with an unfinished merge first prompts the
 * user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.Events;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.ProjectSettings;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.WorkingTree.GitRepository;
using PELTELOR.ElreVia.GitIntegration;
using PELTELOR.ElreVia.GitIntegration.Services;
using LibGit2Sharp;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.WorkingTree {
	/// <summary>
	/// Enumerating yields the registered trees straight from the dictionary's value collection.
	/// </summary>
	public sealed class WorkingTreeService: IEnumerable<WorkingTree> {
		/// <summary>
		/// Lazy's default mode builds the instance once on first access to Singleton, and the
		/// private constructor subscribes to events at that moment.
		/// </summary>
		private static readonly Lazy<WorkingTreeService> m_lazy = new Lazy<WorkingTreeService>(() => new WorkingTreeService());

		/// <summary>
		/// Holds at most one tree per project handle, and Dictionary.Add throws on a duplicate key.
		/// That is why the switch handler removes an existing entry before CreateBoundWorkingTree
		/// adds a new one.
		/// </summary>
		private readonly Dictionary<int, WorkingTree> m_workingTreeDictionary = new Dictionary<int, WorkingTree>();
		public static WorkingTreeService Singleton => m_lazy.Value;

		/// <summary>
		/// Key passed to the merge prompt when the user is asked whether to close anyway.
		/// </summary>
		const string MSG_KEY_UNCOMMITTED_MERGE_PREVENTS_CLOSING = "Prompt_UncommittedMergePreventsClosing";

		/// <summary>
		/// Subscribing here means the singleton reacts to project events as soon as anything first
		/// touches it.
		/// </summary>
		private WorkingTreeService() {
			Subscribe();
		}

		private WorkingTreeService(WorkingTreeService workingTreeService) {
		}

		/// <summary>
		/// Unsubscribe runs first, so a repeated call replaces the subscriptions instead of
		/// handling each event twice. The error and completion callbacks are empty, so a faulting
		/// stream just ends that subscription without notice.
		/// </summary>
		public void Subscribe() {
			Unsubscribe();
			var subscriptions = new CompositeDisposable();
			subscriptions.Add(
				Publisher.Instance.WhenEnginePrimaryProjectSwitched
					.Subscribe(
						OnEnginePrimaryProjectSwitched, 
						_ => { }, 
						() => { }));
			subscriptions.Add(
				Publisher.Instance.WhenTransactionCompleted
					.Subscribe(
						OnTransactionCompleted, 
						_ => { }, 
						() => { }));
			subscriptions.Add(
				Publisher.Instance.WhenObjMgrPrimaryProjectClosing
					.Subscribe(
						OnObjMgrPrimaryProjectClosing,
						_ => { }, 
						() => { }));
			// Assigned only after all three subscriptions exist, so Unsubscribe disposes them as
			// one group.
			m_subscriptions = subscriptions;
		}

		private void OnObjMgrPrimaryProjectClosing(IObjMgrPrimaryProjectClosing obj) {
			try {
				//close not allowed while mergefile present and not yet completed
				if (ContainsProject(obj.ProjectHandle) && GetCurrentGitOperation(obj.ProjectHandle) == CurrentGitOperation.Merge && !HasConflicts(obj.ProjectHandle)) {
					// The prompt defaults to No. Answering No cancels the close with an
					// UncommitedMerge GitException; any other answer hard-resets the tree and lets
					// closing go on.
					if (APEnvironment.MessageService3.Prompt(Strings.Error_UncommitedMergePreventsClose, PromptChoice.YesNo, PromptResult.No, MSG_KEY_UNCOMMITTED_MERGE_PREVENTS_CLOSING) == PromptResult.No) {
						obj.Cancel(GitException.CreateException(Strings.Error_UncommitedMerge, null, GitErrorCode.UncommitedMerge));
					} else {
						//Give up. No time and questionable reward to make a graceful abort. But the user wanted to close anyway
						GitResetHard(obj.ProjectHandle);
					}
				}
			} catch {
			}
		}

		private void OnTransactionCompleted(ICompletedPSTransaction completedTransaction) {
			SynchronizeKnownWorktree(completedTransaction);
		}

		/// <summary>
		/// Transactions for projects without a registered tree are ignored.
		/// </summary>
		private void SynchronizeKnownWorktree(ICompletedPSTransaction completedTransaction) {
			if (m_workingTreeDictionary.TryGetValue(completedTransaction.ProjectHandle, out var workingTree)) {
				workingTree.SynchronizePartially(completedTransaction);
			}
		}


		/// <summary>
		/// Safe to call repeatedly: the field is cleared after disposal, so a second call does
		/// nothing.
		/// </summary>
		public void Unsubscribe() {
			if (m_subscriptions != null) {
				m_subscriptions.Dispose();
				m_subscriptions = null;
			}
		}

		private void OnEnginePrimaryProjectSwitched(
			IEnginePrimaryProjectSwitched enginePrimaryProjectSwitched) {
			try {
				// Both the old and the new handle are cleared. If the new handle still had an
				// entry, the Dictionary.Add inside CreateBoundWorkingTree would throw for the
				// duplicate key.
				if (m_workingTreeDictionary.ContainsKey(enginePrimaryProjectSwitched.OldProjectHandle)) {
					Remove(enginePrimaryProjectSwitched.OldProjectHandle);
				}

				if (m_workingTreeDictionary.ContainsKey(enginePrimaryProjectSwitched.NewProjectHandle)) {
					Remove(enginePrimaryProjectSwitched.NewProjectHandle);
				}

				// A negative new handle only clears entries and builds no tree.
				if (enginePrimaryProjectSwitched.NewProjectHandle >= 0) {
					UtilsService.CheckForLongPathSupport();

					// An archive extraction target wins over stored settings. It is reset after
					// binding so a later switch does not reuse it, but if binding throws, the
					// reset is skipped.
					if (ProjectArchiveService.Singleton.HasProjectArchiveExtractionTarget) {
						CreateBoundWorkingTree(enginePrimaryProjectSwitched.NewProjectHandle,
							ProjectArchiveService.Singleton.GetProjectArchiveExtractionTarget());
						ProjectArchiveService.Singleton.ResetProjectArchiveExtractionTarget();

					} else {
						var gitProjectSettings =
							GitProjectSettingsService.ReadFromAuxiliaryFileEntry(enginePrimaryProjectSwitched.NewProjectHandle);

						CreateWorkingTreeFromProjectSettings(enginePrimaryProjectSwitched.NewProjectHandle, gitProjectSettings);
					}
				}
			} catch (GitException gitException) {
				APEnvironment.GitIntegration.Publisher.GitExceptionOccurred(gitException);
			} catch (Exception exception) {
				var gitException = GitException.CreateException(exception.Message, exception);
				APEnvironment.GitIntegration.Publisher.GitExceptionOccurred(gitException);
			}
		}

		/// <summary>
		/// Null settings mean the project has no stored repository, so no tree is created. An
		/// invalid repository at a stored path goes through the recovery dialog, while an empty
		/// path throws past it.
		/// </summary>
		private void CreateWorkingTreeFromProjectSettings(int projectHandle, GitProjectSettings gitProjectSettings) {
			if (gitProjectSettings == null) {
				return;
			}
			var gitProjectStoragePath = gitProjectSettings?.GitProjectStoragePath;
			if (!string.IsNullOrEmpty(gitProjectStoragePath)) {
				try {
					// Turning an invalid repository into a GitException routes it into the catch
					// below and so into recovery.
					if (!Repository.IsValid(gitProjectStoragePath)) {
						GitException.ThrowException($"Repository '{gitProjectStoragePath}' is invalid", null, GitErrorCode.CannotInitializeFile);
					}
					CreateBoundWorkingTree(projectHandle, gitProjectStoragePath);
				} catch (GitException gitException) {
					APEnvironment.GitIntegration.Publisher.GitExceptionOccurred(gitException);
					// The flag tells the recovery dialog whether the failure came from a
					// repository that is already locked.
					DetermineRecoveryStrategy(projectHandle, gitProjectStoragePath, gitException.ErrorCode == GitErrorCode.RepositoryAlreadyLocked);
				}
			} else {
				// This exception is not caught here. From the switch handler it reaches the outer
				// catch and is only published, with no recovery dialog.
				GitException.ThrowException("Path for repository provided by GitProjectSettings was null or empty", null, GitErrorCode.InvalidProjectReference);
			}
		}

		/// <summary>
		/// Acts on the user's choice. Cancel closes the project once loading finishes. Continue
		/// drops the stored Git settings and marks the project dirty. A new path binds a tree
		/// there, and failures from that attempt propagate to the caller instead of prompting
		/// again. Any other strategy value does nothing.
		/// </summary>
		public void DetermineRecoveryStrategy(int projectHandle, string gitProjectStoragePath, bool IsAlreadyInUse) {
			var decision = APEnvironment.GitIntegration.GetUserDecisionForRecovery(gitProjectStoragePath, IsAlreadyInUse);
			switch (decision.RecoveryStrategy) {
				case GitRecoveryStrategy.CancelLoadingProject:
					APEnvironment.GitIntegration.Publisher.CloseProjectWhenLoadFinished(projectHandle);
					break;
				case GitRecoveryStrategy.ContinueLoadingProject:
					GitProjectSettingsService.RemoveAuxiliaryFileEntry(projectHandle);
					APEnvironment.Engine.Projects.GetProjectByHandle(projectHandle).SetDirty();
					break;
				case GitRecoveryStrategy.SelectNewRepositoryPath:
					CreateBoundWorkingTree(projectHandle, decision.NewRepositoryPath);
					break;
			}
		}

		public bool ContainsProject(int nProjectHandle) {
			return m_workingTreeDictionary.ContainsKey(nProjectHandle);
		}

		/// <summary>
		/// Throws ArgumentException for an unregistered handle. Every forwarding method below reads
		/// the tree through this indexer, so each of them throws the same way for a project without
		/// a tree.
		/// </summary>
		public WorkingTree this[int nProjectHandle] {
			get {
				if (!m_workingTreeDictionary.TryGetValue(nProjectHandle, out var workTree)) {
					throw new ArgumentException(string.Format("{0}: '{1}' is invalid.", "nProjectHandle", nProjectHandle));
				}
				return workTree;
			}
		}

		public IEnumerator<WorkingTree> GetEnumerator() {
			return m_workingTreeDictionary.Values.GetEnumerator();
		}

		private IDisposable m_subscriptions;

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Returns the shared singleton, never a new instance.
		/// </summary>
		public static WorkingTreeService CreateWorkingTreeService() {
			return Singleton;
		}

		/// <summary>
		/// Does nothing for an unknown handle. Otherwise it disposes the tree, drops the
		/// transaction subscription and the entry, but keeps the auxiliary settings entry, unlike
		/// GitDeinit.
		/// </summary>
		public void Remove(int nProjectHandle) {
			if (m_workingTreeDictionary.ContainsKey(nProjectHandle)) {
				this[nProjectHandle].Dispose();
				APEnvironment.GitIntegration.Publisher.UnsubscribeFromProjectStructureTransactions(nProjectHandle);
				m_workingTreeDictionary.Remove(nProjectHandle);
			}
		}


		public GitBranch GitHead(int nProjectHandle) {
			return this[nProjectHandle].Head;
		}

		public GitCommit GitHeadTip(int nProjectHandle) {
			return this[nProjectHandle].HeadTip;
		}

		/// <summary>
		/// Rejects negative handles, already registered handles and any path that FileSystemService
		/// does not accept as a valid empty storage location. It then creates the directory and
		/// binds a new tree there.
		/// </summary>
		public IWorkingTree GitInit(int projectHandle, string gitProjectStoragePath) {
			if (projectHandle < 0) {
				throw new ArgumentException(string.Format("nProjectHandle: '{0}' is invalid.", projectHandle));
			}

			if (ContainsProject(projectHandle)) {
				throw new ArgumentException(string.Format("nProjectHandle: '{0}' already exists.", projectHandle));
			}

			var sValidationResult = FileSystemService.IsValidEmptyGitProjectStoragePath(gitProjectStoragePath);
			if (sValidationResult != FileSystemService.ValidationResult.OK) {
				throw new ArgumentException(string.Format(
					"{0}: '{1}' is not a valid Git repository location: {2}", "gitProjectStoragePath", gitProjectStoragePath,
					sValidationResult));
			}

			LongPathDirectory.CreateDirectory(gitProjectStoragePath, true, false);
			return CreateBoundWorkingTree(projectHandle, gitProjectStoragePath);
		}

		public IWorkingTree GitInit(int projectHandle) {
			if (projectHandle < 0) {
				throw new ArgumentException(string.Format("nProjectHandle: '{0}' is invalid.", projectHandle));
			}

			if (ContainsProject(projectHandle)) {
				throw new ArgumentException(string.Format("nProjectHandle: '{0}' already exists.", projectHandle));
			}

			// Uses the default location that WorkingTree computes for the handle; the overload
			// above repeats the handle checks.
			string gitRepositoryPath = WorkingTree.ComputeWorkingTreeFullPath(projectHandle);

			return GitInit(projectHandle, gitRepositoryPath);
		}

		/// <summary>
		/// Registration order is: create the tree, add it to the dictionary, subscribe to its
		/// transactions, then save its settings. If creation throws, nothing is registered. The
		/// progress operation is finished in finally, whether or not binding succeeds.
		/// </summary>
		private WorkingTree CreateBoundWorkingTree(int projectHandle, string gitProjectStoragePath) {
			IProgressCallback lengthyOperation = APEnvironment.Engine.StartLengthyOperation();
			try {
				if (lengthyOperation != null) {
					lengthyOperation.NextTask(Strings.Task_Synchronize, -1, string.Empty);
				}

				// The progress callback may be null and is passed through as it is.
				var workingTree = WorkingTree.CreateWorkingTree(projectHandle, gitProjectStoragePath, lengthyOperation);
				m_workingTreeDictionary.Add(projectHandle, workingTree);
				APEnvironment.GitIntegration.Publisher.SubscribeToProjectStructureTransactions(projectHandle);
				GitProjectSettingsService.SaveToAuxiliaryFileEntry(workingTree.GitProjectSettings, projectHandle);
				return workingTree;
			} finally {
				lengthyOperation?.Finish();
			}
		}


		/// <summary>
		/// The handle comes from the cloned tree itself, then the same three registration steps as
		/// in CreateBoundWorkingTree follow, without a progress operation.
		/// </summary>
		public IWorkingTree GitClone(string projectLocation, string projectName, string sourceUrl, string gitProjectStoragePath) {
			WorkingTree workTree = WorkingTree.GitClone(projectLocation, projectName, sourceUrl, gitProjectStoragePath);
			m_workingTreeDictionary.Add(workTree.ProjectHandle, workTree);
			APEnvironment.GitIntegration.Publisher.SubscribeToProjectStructureTransactions(workTree.ProjectHandle);
			GitProjectSettingsService.SaveToAuxiliaryFileEntry(workTree.GitProjectSettings, workTree.ProjectHandle);
			return workTree;
		}

		/// <summary>
		/// With cleanUpFileSystem false the tree's own deinit step is skipped. The tree is still
		/// disposed, unsubscribed, unregistered and its settings entry removed.
		/// </summary>
		public void GitDeinit(int nProjectHandle, bool cleanUpFileSystem = true) {
			WorkingTree workingTree = this[nProjectHandle];
			if (cleanUpFileSystem) {
				workingTree.GitDeinit();
			}
			workingTree.Dispose();
			APEnvironment.GitIntegration.Publisher.UnsubscribeFromProjectStructureTransactions(nProjectHandle);
			m_workingTreeDictionary.Remove(nProjectHandle);
			GitProjectSettingsService.RemoveAuxiliaryFileEntry(nProjectHandle);
		}

		public void GitAddAll(int nProjectHandle) {
			this[nProjectHandle].GitAddAll();
		}

		public void GitAdd(int nProjectHandle, IEnumerable<IGitNode> nodes) {
			this[nProjectHandle].GitAdd(nodes);
		}

		/// <summary>
		/// From here on most members forward to the registered tree and throw ArgumentException
		/// through the indexer when the handle has none.
		/// </summary>
		public GitCommit GitCommit(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEnptyCommits) {
			return this[nProjectHandle].GitCommit(sCommitMessage, sUserName, sUserEmail, bAllowEnptyCommits);
		}
		public GitCommit GitCommitComplete(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEnptyCommits) {
			return this[nProjectHandle].GitCommitComplete(sCommitMessage, sUserName, sUserEmail, bAllowEnptyCommits);
		}
		public GitCommitLog GitLog(int nProjectHandle) {
			return this[nProjectHandle].GitLog();
		}
		public GitCommitLog GitLog(int nProjectHandle, Guid objectGuid) {
			return this[nProjectHandle].GitLog(objectGuid);
		}

		public GitHistoryGraph GitHistory(int nProjectHandle) {
			return this[nProjectHandle].GitHistory();
		}

		public void GitResetHard(int nProjectHandle) {
			this[nProjectHandle].GitResetHard();
		}
		public void GitResetMixed(int nProjectHandle) {
			this[nProjectHandle].GitResetMixed();
		}
		public void GitResetMixed(int nProjectHandle, IEnumerable<IGitNode> nodes) {
			this[nProjectHandle].GitResetMixed(nodes);
		}

		public string GitConfigUserName(int nProjectHandle) {
			return this[nProjectHandle].GitConfigUserName();
		}
		public string GitConfigUserEmail(int nProjectHandle) {
			return this[nProjectHandle].GitConfigUserEmail();
		}

		public GitRepositoryStatus GitStatus(int nProjectHandle, bool bWithoutPayload = false) {
			return this[nProjectHandle].GitStatus(bWithoutPayload);
		}

		public GitBranchCollection GitBranch(int nProjectHandle) {
			return this[nProjectHandle].GitBranch();
		}

		public GitBranch GitBranchCopy(int nProjectHandle, string sOldBranchName, string sNewBranchName, bool bForce = false) {
			return this[nProjectHandle].GitBranchCopy(sOldBranchName, sNewBranchName, bForce);
		}
		public void GitBranchDelete(int nProjectHandle, string sBranchName, bool bForce) {
			this[nProjectHandle].GitBranchDelete(sBranchName, bForce);
		}
		public void GitBranchTrack(int nProjectHandle, string sLocalBranchName, string sTrackedBranchName) {
			this[nProjectHandle].GitBranchTrack(sLocalBranchName, sTrackedBranchName);
		}
		public void GitBranchSetUpstreamTo(int nProjectHandle, string sRemoteName, string sLocalBranchName) {
			this[nProjectHandle].GitBranchSetUpstreamTo(sRemoteName, sLocalBranchName);
		}
		public void GitBranchUnsetUpstream(int nProjectHandle, string sLocalBranchName) {
			this[nProjectHandle].GitBranchUnsetUpstream(sLocalBranchName);
		}

		public GitBranch GitCheckoutBranch(int nProjectHandle, string sBranchName, bool bForce) {
			return this[nProjectHandle].GitCheckoutBranch(sBranchName, bForce);
		}

		public GitMergeResult GitMergeBranch(int nProjectHandle, string sBranchName) {
			return this[nProjectHandle].GitMergeBranch(sBranchName);
		}

		public GitRemoteCollection GitRemotes(int nProjectHandle) {
			return this[nProjectHandle].Remotes;
		}
		public IGitRemote GitRemoteAdd(int nProjectHandle, string sName, string sUrl) {
			return this[nProjectHandle].GitRemoteAdd(sName, sUrl);
		}
		public void GitRemoteRemove(int nProjectHandle, string sName) {
			this[nProjectHandle].GitRemoteRemove(sName);
		}
		public IGitRemote GitRemoteRename(int nProjectHandle, string sOldName, string sNewName) {
			return this[nProjectHandle].GitRemoteRename(sOldName, sNewName);
		}
		public void GitRemoteSetUrl(int nProjectHandle, string sName, string sUrl) {
			this[nProjectHandle].GitRemoteSetUrl(sName, sUrl);
		}

		public void GitPush(int nProjectHandle, string sLocalBranchName, string sRemoteName = null, string sRemoteBranchName = null) {
			this[nProjectHandle].GitPush(sLocalBranchName, sRemoteName, sRemoteBranchName);
		}
		public void GitFetch(int nProjectHandle, string sRemoteName) {
			this[nProjectHandle].GitFetch(sRemoteName);
		}
		public GitMergeResult GitPull(int nProjectHandle) {
			return this[nProjectHandle].GitPull();
		}

		public void GitRollbackWorkingTree(int nProjectHandle, IEnumerable<IGitNode> nodes) {
			this[nProjectHandle].GitRollbackWorkingTree(nodes);
		}

		public bool HasGitWorkingTree(int nProjectHandle) {
			return ContainsProject(nProjectHandle);
		}

		public bool HasGitWorkingObject(int nProjectHandle, Guid objectGuid) {
			// Short-circuiting keeps the indexer from throwing for an unregistered project.
			return ContainsProject(nProjectHandle) && this[nProjectHandle].ContainsObject(objectGuid);
		}

		/// <summary>
		/// Unlike HasGitWorkingTree, this throws for an unregistered project instead of returning
		/// false.
		/// </summary>
		public bool HasConflicts(int nProjectHandle) {
			return this[nProjectHandle].HasConflicts;
		}

		public bool IsCorrupted(int nProjectHandle) {
			return this[nProjectHandle].IsCorrupted;
		}

		public string GetPath(int nProjectHandle) {
			return this[nProjectHandle].FullPath;
		}

		public IGitNode GetGitNode(int nProjectHandle, Guid objectGuid) {
			return this[nProjectHandle].GetGitNode(objectGuid);
		}

		/// <summary>
		/// The project is taken from the node's own handle rather than passed separately.
		/// </summary>
		public IGitNode GitDiff(IGitNode node, GitDiffTargets diffTarget) {
			return this[node.ProjectHandle].GitDiff(node, diffTarget);
		}

		public void Resynchronize(int nProjectHandle) {
			this[nProjectHandle].Resynchronize();
		}

		/// <summary>
		/// Returns null for an unregistered project instead of throwing like the indexer.
		/// </summary>
		public GitProjectSettings GetGitProjectSettings(int projectHandle) {
			if (ContainsProject(projectHandle)) {
				return this[projectHandle].GitProjectSettings;
			}
			return null;
		}

		/// <summary>
		/// Validates in order: non-negative handle, registered tree, non-blank destination, a valid
		/// storage path, and an existing head tip, so an empty repository cannot be moved. It then
		/// copies every file under the tree's path, and the source is deleted only if the copy
		/// forms a valid repository.
		/// </summary>
		public void GitMoveRepository(int projectHandle, string destination) {
			if (projectHandle < 0) {
				throw new ArgumentOutOfRangeException(
					string.Format("Invalid ProjectHandle {0}", projectHandle),
					nameof(projectHandle));
			}
			if (!ContainsProject(projectHandle)) {
				throw new ArgumentException(
					string.Format("No WorkingTree for ProjectHandle {0} found", projectHandle),
					nameof(projectHandle));
			}
			if (string.IsNullOrWhiteSpace(destination)) {
				throw new ArgumentException("'destination' cannot be null or whitespace", "destination");
			}
			if (FileSystemService.IsValidGitProjectStoragePath(destination) != FileSystemService.ValidationResult.OK) {
				throw new ArgumentException($"Path '{destination}' is not a valid location for a Git repository", "destination");
			}
			if (GitHeadTip(projectHandle) == null) {
				GitNoHeadTipException.ThrowException();
			}


			var source = this[projectHandle].FullPath;
			var sourceFiles = LongPathDirectory.GetFiles(source, "*", SearchOption.AllDirectories);
			foreach (var s in sourceFiles) {
				// Destination paths are built by rewriting the leading source root only, never later
				// occurrences of the source text in a file path.
				var dest = Path.Combine(destination, s.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
				// Cuts the file name off the end, keeping the trailing separator. For example,
				// "D:\new\.git\HEAD" minus "HEAD" gives "D:\new\.git\", which is created when
				// missing.
				var currentDestinationDir = dest.Substring(0, dest.Length - Path.GetFileName(dest).Length);
				if (!LongPathDirectory.Exists(currentDestinationDir)) {
					LongPathDirectory.CreateDirectory(currentDestinationDir, true, false);
				}

				// This call runs once per file, each time before that file is copied, and always
				// with the source path.
				SessionRepository.Instance.CleanupSession(source);
				LongPathFile.Copy(s, dest, false);
			}
			if (Repository.IsValid(destination)) {
				// The old tree is removed before binding because Dictionary.Add rejects a handle
				// that is still registered. The source directory is deleted only after the new
				// binding has succeeded.
				Remove(projectHandle);
				CreateBoundWorkingTree(projectHandle, destination);
				FileSystemService.DeleteDirectoryRecursive(source, false);
			} else {
				// When the copy is not a valid repository, the destination is deleted and the
				// source stays registered and untouched before the exception naming both paths is
				// thrown.
				FileSystemService.DeleteDirectoryRecursive(destination, true);
				CopyRepositoryFailedException.ThrowException(source, destination);
			}
		}

		internal string GetLastCommitModifiedPath(int projectHandle, string path, string commitSha) {
			return this[projectHandle].GetLastCommitModifiedPath(path, commitSha);
		}

		/// <summary>
		/// Used by the closing handler to detect an unfinished merge.
		/// </summary>
		internal CurrentGitOperation GetCurrentGitOperation(int projectHandle) {
			return this[projectHandle].GetCurrentGitOperation();
		}

		internal string GetMergeCommitMessage(int projectHandle) {
			return this[projectHandle].GetMergeCommitMessage();
		}

		internal IGitNode GetConflictedGitNode(int projectHandle, string fullFilePath, GitNode.ConflictedObjectKind objectKind) {
			return this[projectHandle].GetConflictedGitNode(fullFilePath, objectKind);
		}

		internal void ResolveConflict(int projectHandle, IGitNode gitNode, GitNode.ConflictedObjectKind objectKind) {
			this[projectHandle].ResolveConflict(gitNode, objectKind);
		}
		
		internal void ResolveConflict(int projectHandle, Guid objectGuid) {
			this[projectHandle].ResolveConflict(objectGuid);
		}

		/// <summary>
		/// A null node gets a fixed display string without any lookup, so it does not need a
		/// registered project.
		/// </summary>
		internal string GetDisplayPath(IGitNode gitNode) {
			return !gitNode.IsNull
				? this[gitNode.ProjectHandle].GetDisplayPath(gitNode)
				: Strings.NullGitNode_DisplayPath;
		}
	}
}
