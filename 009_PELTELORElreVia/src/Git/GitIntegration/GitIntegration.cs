/*
 * Puts one facade over the git operations on projects identified by an integer handle, and passes
 * each call to a WorkingTreeService, or to a ShadowProjectService for shadow projects. Most
 * operations that change something first ask
 * APEnvironment.InterlockDecisionsService.CheckWithUpdate whether the action may run, and return
 * null or do nothing when it may not. After a change, an event goes out through the shared
 * Publisher singleton: index, ref, branch-tip, head or storage updates, depending on what the
 * operation touched. Exceptions are handed to GitException.WrapException in each catch block. Two
 * settable delegates let the host supply credentials and decide how to recover a project whose
 * repository cannot be loaded.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.Events;
using PELTELOR.ElreVia.Git.Interlock;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.GitIntegration.GitNode;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.GitIntegration.Services;
using PELTELOR.ElreVia;
using LibGit2Sharp;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
	[TypeGuid("{4016714A-9869-441A-B761-0DB3A40C7558}")]
	[SystemInterface("PELTELOR.ElreVia.Git.GitIntegration.IGitIntegration")]
	public class GitIntegration : IGitIntegration, ISystemInstanceRequiresInitialization
	{
		/// <summary>
		/// Created once per GitIntegration instance through the factory method. Every git operation
		/// below that takes a project handle, except the shadow-project calls and HasConflict, goes
		/// through this one service, so it holds the per-project working-tree lookup for this
		/// facade.
		/// </summary>
		private readonly WorkingTreeService m_workingTreeService = WorkingTreeService.CreateWorkingTreeService();
		/// <summary>
		/// Handles only the shadow-project create and close calls. It is kept apart from the
		/// working-tree service, and the two share no state here.
		/// </summary>
		private readonly ShadowProjectService m_shadowProjectService = new ShadowProjectService();

		/// <summary>
		/// Returns the process-wide Publisher singleton on every get, so all GitIntegration
		/// instances raise events on the same object.
		/// </summary>
		public IPublisher Publisher
		{
			get { return PELTELOR.ElreVia.Git.Events.Publisher.Instance; }
		}

		/// <summary>
		/// Like Publisher, this exposes the singleton interlock state rather than per-instance
		/// state.
		/// </summary>
		public IInterlockState InterlockState
		{
			get { return PELTELOR.ElreVia.Git.Interlock.InterlockState.Instance; }
		}

		/// <summary>
		/// Runs as the ISystemInstanceRequiresInitialization hook. The publisher subscribes only at
		/// this point, so any subscription setup that needs other system instances happens after
		/// they exist rather than in the constructor.
		/// </summary>
		public void OnAllSystemInstancesAvailable()
		{
			Publisher.Subscribe();
		}

		#region IGitIntegration Members
		public IGitBranch GitHead(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitHead(nProjectHandle);
			}
			catch (Exception ex)
			{
				// The exception goes to WrapException first. If that call returns, the bare throw
				// rethrows the original exception with its stack trace intact. The same pattern
				// repeats in nearly every method below.
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitCommit GitHeadTip(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitHeadTip(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IWorkingTree GitClone(string stProjectLocation, string stProjectName, string sSourceUrl, string gitProjectStoragePath, IProgressCallback progress = null)
		{
			try
			{
				// The interlock check gates the clone. When it is denied, no progress task is
				// reported and the method returns null instead of throwing, so callers must handle
				// a null working tree.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Clone, true))
				{
					if (progress != null)
						progress.NextTask(String.Format(Strings.Task_Git_Clone, sSourceUrl));
					return m_workingTreeService.GitClone(stProjectLocation, stProjectName, sSourceUrl, gitProjectStoragePath);
				}

				return null;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IWorkingTree GitInit(int projectHandle, string gitProjectStoragePath, IProgressCallback progress = null)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Init, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_Init);
					
					// The previous head is read only when a working tree already exists, so a
					// first-time init reports null as the previous head. The head is then read
					// again after init, and both values go into GitHeadChanged.
					var previousGitHead = this.HasGitWorkingTree(projectHandle) ? GitHead(projectHandle) : null;
					var gitWorkingTree = m_workingTreeService.GitInit(projectHandle, gitProjectStoragePath);
					var currentGitHead = GitHead(projectHandle);
					Publisher.GitHeadChanged(projectHandle, previousGitHead, currentGitHead);
					return gitWorkingTree;
				}

				return null;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		/// <summary>
		/// Convenience overload that takes the storage path from
		/// WorkingTree.ComputeWorkingTreeFullPath for the handle, with no progress callback, and
		/// then runs the full interlocked init above.
		/// </summary>
		public IWorkingTree GitInit(int projectHandle)
		{
			return this.GitInit(projectHandle, WorkingTree.WorkingTree.ComputeWorkingTreeFullPath(projectHandle));
		}

		public void GitDeinit(int nProjectHandle, bool cleanUpFileSystem = true)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Deinit, true))
				{
					// GitDeinitialized is published before the head is read and before the working
					// tree is torn down. Subscribers therefore hear about it while the repository
					// still exists.
					this.Publisher.GitDeinitialized(nProjectHandle);

					var previousHead = this.HasGitWorkingTree(nProjectHandle) ? this.GitHead(nProjectHandle) : null;
					m_workingTreeService.GitDeinit(nProjectHandle, cleanUpFileSystem);
					// After deinit there is no head, so the change event is sent with an explicit
					// null as the current branch.
					IGitBranch currentHead = null;
					Publisher.GitHeadChanged(nProjectHandle, previousHead, currentHead);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitRepositoryStatus GitStatus(int nProjectHandle, bool bWithoutPayload = false)
		{
			try
			{
				return m_workingTreeService.GitStatus(nProjectHandle, bWithoutPayload);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitCommitLog GitLog(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitLog(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitCommitLog GitLog(int nProjectHandle, System.Guid objectGuid)
		{
			try
			{
				return m_workingTreeService.GitLog(nProjectHandle, objectGuid);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitHistoryGraph GitHistory(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitHistory(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitAddAll(int nProjectHandle, IProgressCallback progress = null)
		{
			try
			{
				// On approval, everything is staged and GitIndexChanged is published. The catch
				// block below has no rethrow, so whether a caller sees a failure depends only on
				// what WrapException does with it.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Add, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_AddAll);
					m_workingTreeService.GitAddAll(nProjectHandle);
					Publisher.GitIndexChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
			}
		}

		public void GitAdd(int nProjectHandle, IEnumerable<IGitNode> nodes, IProgressCallback progress = null)
		{
			try
			{
				// Same flow as GitAddAll but limited to the given nodes. The catch likewise has no
				// rethrow.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Add, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_Add);
					m_workingTreeService.GitAdd(nProjectHandle, nodes);
					Publisher.GitIndexChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
			}
		}

		public IGitCommit GitCommit(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEnptyCommits, IProgressCallback progress = null)
		{
			try
			{
				// A successful commit moves the branch tip, so GitBranchTipChanged is published
				// without before and after values. Returns null when the interlock denies the
				// commit.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Commit, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_Commit);
					var commit = m_workingTreeService.GitCommit(nProjectHandle, sCommitMessage, sUserName, sUserEmail, bAllowEnptyCommits);
					Publisher.GitBranchTipChanged(nProjectHandle);
					return commit;
				}
				return null;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitCommit GitCommitComplete(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEnptyCommits, IProgressCallback progress = null)
		{
			try
			{
				// Mirrors GitCommit but calls the service's GitCommitComplete and reports its own
				// progress text. The interlock action and the published event are the same.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Commit, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_Commit_Complete);
					var commit = m_workingTreeService.GitCommitComplete(nProjectHandle, sCommitMessage, sUserName, sUserEmail, bAllowEnptyCommits);
					Publisher.GitBranchTipChanged(nProjectHandle);
					return commit;
				}
				return null;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitResetHard(int nProjectHandle, IProgressCallback progress = null)
		{
			try
			{
				// A hard reset is reported only as an index change here. No StorageUpdated event
				// is published, and exceptions are not rethrown after wrapping.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.ResetHard, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_ResetHardAll);
					m_workingTreeService.GitResetHard(nProjectHandle);
					Publisher.GitIndexChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
			}
		}

		public void GitResetMixed(int nProjectHandle, IProgressCallback progress = null)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.ResetMixed, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_ResetMixedAll);
					m_workingTreeService.GitResetMixed(nProjectHandle);
					Publisher.GitIndexChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
			}
		}

		/// <summary>
		/// This node-limited mixed reset runs without an interlock check. It always reports
		/// progress when a callback is given, and then publishes GitIndexChanged.
		/// </summary>
		public void GitResetMixed(int nProjectHandle, IEnumerable<IGitNode> nodes, IProgressCallback progress = null)
		{
			try
			{
				if (progress != null)
					progress.NextTask(Strings.Task_Git_ResetMixed);
				m_workingTreeService.GitResetMixed(nProjectHandle, nodes);
				Publisher.GitIndexChanged(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
			}
		}

		public string GitConfigUserName(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitConfigUserName(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public string GitConfigUserEmail(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitConfigUserEmail(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitBranchCollection GitBranch(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitBranch(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitBranch GitBranchCopy(int nProjectHandle, string sOldBranchName, string sNewBranchName, bool bForce = false)
		{
			try
			{
				// Branch copy, delete, track and upstream changes all publish GitRefChanged after
				// the service call. Only the copy returns a value, which is null when the
				// interlock denies it.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchCopy, true))
				{
					var branch = m_workingTreeService.GitBranchCopy(nProjectHandle, sOldBranchName, sNewBranchName, bForce);
					Publisher.GitRefChanged(nProjectHandle);
					return branch;
				}
				return null;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitBranchDelete(int nProjectHandle, string sBranchName, bool bForce)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchDelete, true))
				{
					m_workingTreeService.GitBranchDelete(nProjectHandle, sBranchName, bForce);
					Publisher.GitRefChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitBranchTrack(int nProjectHandle, string sLocalBranchName, string sTrackedBranchName)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchTrack, true))
				{
					m_workingTreeService.GitBranchTrack(nProjectHandle, sLocalBranchName, sTrackedBranchName);
					Publisher.GitRefChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitBranchSetUpstreamTo(int nProjectHandle, string sRemoteName, string sLocalBranchName)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchSetUpstreamTo, true))
				{
					m_workingTreeService.GitBranchSetUpstreamTo(nProjectHandle, sRemoteName, sLocalBranchName);
					Publisher.GitRefChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitBranchUnsetUpstream(int nProjectHandle, string sLocalBranchName)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchUnsetUpstream, true))
				{
					m_workingTreeService.GitBranchUnsetUpstream(nProjectHandle, sLocalBranchName);
					Publisher.GitRefChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitBranch GitCheckoutBranch(int nProjectHandle, string sBranchName, bool bForce, IProgressCallback progress = null)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Checkout, true))
				{
					if (progress != null)
						progress.NextTask(String.Format(Strings.Task_Git_CheckoutBranch, sBranchName));
					// Head and head tip are captured before the checkout and again after it. Both
					// a head-changed and a branch-tip-changed event then carry old and new values,
					// so listeners can compare, for example, a switch from branch A at commit X to
					// branch B at commit Y.
					var previousHead = GitHead(nProjectHandle);
					var previousHeadTip = GitHeadTip(nProjectHandle);
					
					var currentBranch = m_workingTreeService.GitCheckoutBranch(nProjectHandle, sBranchName, bForce);

					var currentHead = GitHead(nProjectHandle);
					var currentHeadTip = GitHeadTip(nProjectHandle);
					Publisher.GitHeadChanged(nProjectHandle, previousHead, currentHead);
					Publisher.GitBranchTipChanged(nProjectHandle, previousHeadTip, currentHeadTip);

					return currentBranch;
				}
				return null;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitMergeResult GitMergeBranch(int nProjectHandle, string sBranchName, IProgressCallback progress = null)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Merge, true))
				{
					if (progress != null)
						progress.NextTask(String.Format(Strings.Task_Git_MergeBranch, sBranchName));

					// The tip is read before and after the merge so that GitBranchTipChanged
					// carries both values, even when the merge leaves it unchanged.
					var beforeMergeTip = GitHeadTip(nProjectHandle);
					var mergeResult = m_workingTreeService.GitMergeBranch(nProjectHandle, sBranchName);
					var afterMergeTip = GitHeadTip(nProjectHandle);
					Publisher.GitBranchTipChanged(nProjectHandle, beforeMergeTip, afterMergeTip);

					// Storage is announced as updated only when the merge did something. An
					// UpToDate result publishes the tip event but no StorageUpdated, and the null
					// arguments send no detail about what changed.
					if (mergeResult.GitMergeStatus != GitMergeStatus.UpToDate)
					{
						this.Publisher.StorageUpdated(nProjectHandle, null, null, null);
					}
					return mergeResult;
				}

				return null;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitRemoteCollection GitRemotes(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GitRemotes(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitRemote GitRemoteAdd(int nProjectHandle, string sName, string sUrl)
		{
			try
			{
				// Starts as null, so a denied interlock returns null without calling the service
				// or publishing anything.
				IGitRemote gitRemote = null;
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteAdd, true))
				{
					gitRemote = m_workingTreeService.GitRemoteAdd(nProjectHandle, sName, sUrl);
					Publisher.GitRefChanged(nProjectHandle);
				}
				return gitRemote;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitRemoteRemove(int nProjectHandle, string sName)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteRemove, true))
				{
					m_workingTreeService.GitRemoteRemove(nProjectHandle, sName);
					Publisher.GitRefChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitRemote GitRemoteRename(int nProjectHandle, string sOldName, string sNewName)
		{
			try
			{
				// Same null-on-denial shape as GitRemoteAdd. A successful rename publishes
				// GitRefChanged.
				IGitRemote gitRemote = null;
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteRename, true))
				{
					gitRemote = m_workingTreeService.GitRemoteRename(nProjectHandle, sOldName, sNewName);
					Publisher.GitRefChanged(nProjectHandle);
				}
				return gitRemote;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitRemoteSetUrl(int nProjectHandle, string sName, string sUrl)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteSetUrl, true))
				{
					m_workingTreeService.GitRemoteSetUrl(nProjectHandle, sName, sUrl);
					Publisher.GitRefChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitPush(int nProjectHandle, string sLocalBranchName, string sRemoteName = null, string sRemoteBranchName = null, IProgressCallback progress = null)
		{
			try
			{
				// Push uses only the local branch name in its progress text. A null remote name or
				// remote branch name is passed through unchanged to the service.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Push, true))
				{
					if (progress != null)
						progress.NextTask(String.Format(Strings.Task_Git_Push, sLocalBranchName));
					m_workingTreeService.GitPush(nProjectHandle, sLocalBranchName, sRemoteName, sRemoteBranchName);
					Publisher.GitRefChanged(nProjectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitFetch(int nProjectHandle, string sRemoteName, IProgressCallback progress = null)
		{
			try
			{
				// Fetch has no interlock check, and its progress text is a literal string rather
				// than an entry from Strings. After the service call it always publishes
				// GitRefChanged.
				if (progress != null)
					progress.NextTask(string.Format("Fetching changes from remote '{0}'...", sRemoteName));

				m_workingTreeService.GitFetch(nProjectHandle, sRemoteName);
				Publisher.GitRefChanged(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitMergeResult GitPull(int nProjectHandle, IProgressCallback progress = null)
		{
			try
			{
				// Stays null when the interlock denies the pull, and is then returned as null.
				// When the pull runs, the same before and after tip capture and the UpToDate check
				// as in GitMergeBranch decide the events.
				IGitMergeResult mergeResult = null;
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Pull, true))
				{
					if (progress != null)
						progress.NextTask(Strings.Task_Git_Pull);

					var beforeMergeTip = GitHeadTip(nProjectHandle);
					mergeResult = m_workingTreeService.GitPull(nProjectHandle);
					var afterMergeTip = GitHeadTip(nProjectHandle);
					Publisher.GitBranchTipChanged(nProjectHandle, beforeMergeTip, afterMergeTip);

					if (mergeResult.GitMergeStatus != GitMergeStatus.UpToDate)
					{
						this.Publisher.StorageUpdated(nProjectHandle, null, null, null);
					}
				}

				return mergeResult;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void GitRollbackWorkingTree(int nProjectHandle, IEnumerable<IGitNode> nodes, IProgressCallback progress = null)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RollbackWorkingTree, true))
				{
					if (progress != null)
						progress.NextTask("Rolling back working tree changes...");

					// Rolling back rewrites project content, so StorageUpdated is published rather
					// than an index or ref event.
					m_workingTreeService.GitRollbackWorkingTree(nProjectHandle, nodes);
					this.Publisher.StorageUpdated(nProjectHandle, null, null, null);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public bool HasGitWorkingTree(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.HasGitWorkingTree(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public bool HasGitWorkingObject(int nProjectHandle, Guid objectGuid)
		{
			try
			{
				return m_workingTreeService.HasGitWorkingObject(nProjectHandle, objectGuid);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public bool HasUncommittedChanges(int nProjectHandle)
		{
			try
			{
				// Each of these three queries fetches a complete status from the service and reads
				// one flag. A caller that needs several flags can call GitStatus once instead of
				// repeating the status scan.
				var gitStatus = m_workingTreeService.GitStatus(nProjectHandle);
				return gitStatus.IsDirty;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public bool HasWorkingTreeChanges(int nProjectHandle)
		{
			try
			{
				var gitStatus = m_workingTreeService.GitStatus(nProjectHandle);
				return gitStatus.IsWorkingTreeDirty;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public bool HasIndexChanges(int nProjectHandle)
		{
			try
			{
				var gitStatus = m_workingTreeService.GitStatus(nProjectHandle);
				return gitStatus.IsIndexDirty;
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public bool HasConflicts(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.HasConflicts(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public string GetPath(int nProjectHandle)
		{
			try
			{
				return m_workingTreeService.GetPath(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void Remove(int nProjectHandle)
		{
			try
			{
				m_workingTreeService.Remove(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitProjectSettings GetGitProjectSettings(int projectHandle)
		{
			try
			{
				return m_workingTreeService.GetGitProjectSettings(projectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		/// <summary>
		/// Null until RegisterHandleCredentialsMethod is called. The public setter also lets
		/// callers replace it directly.
		/// </summary>
		public Func<string, string, ICredential> ProvideCredentialsDelegate { get; set; }

		/// <summary>
		/// Register the function that provides credentials to cloning/push/fetch/pull operations
		/// </summary>
		/// <param name="provideCredentials">The function returning the credentials for a given URL</param>
		public void RegisterHandleCredentialsMethod(Func<string, string, ICredential> provideCredentials)
		{
			ProvideCredentialsDelegate = provideCredentials;
		}

		public ICredential GetCredentials(string uri, string user)
		{
			// Without a registered delegate this returns null rather than throwing, so the
			// credential consumer must treat null as no credentials.
			if (ProvideCredentialsDelegate != null)
			{
				return ProvideCredentialsDelegate(uri, user);
			}
			return null;
		}

		public IGitNode GetGitNode(int projectHandle, Guid objectGuid)
		{
			try
			{
				return m_workingTreeService.GetGitNode(projectHandle, objectGuid);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void Resynchronize(int projectHandle)
		{
			try
			{
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Resynchronize, true))
				{
					// After resynchronizing, both the branch-tip and the head events are published
					// with no before or after values, since this method captures no previous
					// state.
					m_workingTreeService.Resynchronize(projectHandle);
					Publisher.GitBranchTipChanged(projectHandle);
					Publisher.GitHeadChanged(projectHandle);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		/// <summary>
		/// Fixed file names used by git itself for ignore rules and attributes.
		/// </summary>
		public string GitIgnoreFilename
		{
			get { return ".gitignore"; }
		}

		public string GitAttributeFilename
		{
			get { return ".gitattributes"; }
		}

		public void GitMoveRepository(int projectHandle, string destination)
		{
			try
			{
				// A moved repository publishes no event here. Only the interlock decision and the
				// service call happen.
				if (APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.MoveRepository, true))
				{
					m_workingTreeService.GitMoveRepository(projectHandle, destination);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		/// <summary>
		/// Must be registered before GetUserDecisionForRecovery is called, or that method throws
		/// InvalidOperationException.
		/// </summary>
		public Func<string, bool, IRecoveryStrategyDecision> RecoveryStrategyDecisionDelegate { get; set; }
		
		/// <summary>
		/// Function to provide a user decision in case of project handling problems in LoadProject, e.g. recover the project from git or switch back to offline
		/// </summary>
		/// <param name="provideUserDecisionForRecovery">The function to provide the decision</param>
		public void RegisterRecoveryStrategyDecisionDelegate(Func<string, bool, IRecoveryStrategyDecision> provideUserDecisionForRecovery)
		{
			RecoveryStrategyDecisionDelegate = provideUserDecisionForRecovery;
		}

		public IRecoveryStrategyDecision GetUserDecisionForRecovery(string repositoryFullpath, bool workingTreeAlreadyInUse)
		{
			if (RecoveryStrategyDecisionDelegate != null)
			{
				var userDecision = RecoveryStrategyDecisionDelegate(repositoryFullpath, workingTreeAlreadyInUse);

				// Only a SelectNewRepositoryPath decision is validated. Other strategies are
				// returned as delivered.
				if (userDecision.RecoveryStrategy == GitRecoveryStrategy.SelectNewRepositoryPath)
				{
					// Three checks run in order, each with its own error code. First the path must
					// not be blank. Then it must pass
					// FileSystemService.IsValidGitProjectStoragePath. Finally LibGit2Sharp's
					// Repository.IsValid must recognise a repository there.
					if (string.IsNullOrWhiteSpace(userDecision.NewRepositoryPath))
						GitException.ThrowException("UserDecision delivered empty new RepositoryPath", null, GitErrorCode.InvalidRepositoryPath);
					if (FileSystemService.IsValidGitProjectStoragePath(userDecision.NewRepositoryPath) != FileSystemService.ValidationResult.OK)
						GitException.ThrowException("Path: " + userDecision.NewRepositoryPath + " is no valid path", null, GitErrorCode.InvalidRepositoryPath);
					if (!LibGit2Sharp.Repository.IsValid(userDecision.NewRepositoryPath))
						GitException.ThrowException("Path: " + userDecision.NewRepositoryPath + " points to an invalid Repository", null, GitErrorCode.PathNotAValidRepository);
				}

                return userDecision;
			}
			// Reached only when no recovery delegate is registered. The load cannot continue
			// without a decision, so it fails hard instead of returning null.
			throw new InvalidOperationException("Problem occured while loading git repository. Elrevia Git was not able to get an decision how to handle this project.");
		}

		public IGitNode GitDiff(IGitNode node, GitDiffTargets diffTarget)
		{
			try
			{
				return m_workingTreeService.GitDiff(node, diffTarget);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public int CreateShadowProject(int nProjectHandle, IGitNode gitNode)
		{
			try
			{
				return m_shadowProjectService.CreateShadowProject(nProjectHandle, gitNode);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		/// <summary>
		/// The empty-string defaults for commitSha and fallbackSha are passed to the shadow-project
		/// service as they are. This method applies no rule of its own to them.
		/// </summary>
		public int CreateMinimalShadowProject(int nProjectHandle, IGitNode gitNode, GitNodeSource gitProjectSource, string commitSha = "", string fallbackSha = "")
		{
			try
			{
				return m_shadowProjectService.CreateMinimalShadowProject(nProjectHandle, gitNode, gitProjectSource, commitSha, fallbackSha);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void CloseShadowProject(int nProjectHandle)
		{
			try
			{
				m_shadowProjectService.CloseShadowProject(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public string GetLastCommitModifiedPath(int projectHandle, string path, string commitSha)
		{
			try
			{
				return m_workingTreeService.GetLastCommitModifiedPath(projectHandle, path, commitSha);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitNode GetConflictingOursGitNode(int nProjectHandle, string fullFilePath)
		{
			try
			{
				// The conflicted node is looked up by full file path. The Ours and Theirs variants
				// differ only in the ConflictedObjectKind they pass.
				return m_workingTreeService.GetConflictedGitNode(nProjectHandle, fullFilePath, GitNode.ConflictedObjectKind.Ours);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public IGitNode GetConflictingTheirsGitNode(int nProjectHandle, string fullFilePath)
		{
			try
			{
				return m_workingTreeService.GetConflictedGitNode(nProjectHandle, fullFilePath, GitNode.ConflictedObjectKind.Theirs);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void ResolveConflict(int nProjectHandle, Guid objectGuid)
		{
			try
			{
				// Resolution changes project content, so each resolve variant publishes
				// StorageUpdated. None of them checks the interlock first.
				m_workingTreeService.ResolveConflict(nProjectHandle, objectGuid);
				this.Publisher.StorageUpdated(nProjectHandle, null, null, null);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void ResolveConflictUsingOurs(int nProjectHandle, IGitNode conflictedGitNode)
		{
			try
			{
				m_workingTreeService.ResolveConflict(nProjectHandle, conflictedGitNode, GitNode.ConflictedObjectKind.Ours);
				this.Publisher.StorageUpdated(nProjectHandle, null, null, null);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void ResolveConflictUsingTheirs(int nProjectHandle, IGitNode conflictedGitNode)
		{
			try
			{
				m_workingTreeService.ResolveConflict(nProjectHandle, conflictedGitNode, GitNode.ConflictedObjectKind.Theirs);
				this.Publisher.StorageUpdated(nProjectHandle, null, null, null);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public bool HasConflict(int nProjectHandle, string relativePath, out bool hasOurs, out bool hasTheirs)
		{
			try
			{
				// Goes straight to the static ConflictedFilesService by relative path instead of
				// through the working-tree service. It reports through the out parameters which
				// sides of the conflict exist.
				return PELTELOR.ElreVia.GitIntegration.GitNode.ConflictedFilesService.HasConflict(nProjectHandle, relativePath, out hasOurs, out hasTheirs);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public CurrentGitOperation GetCurrentGitOperation(int nProjectHandle)
		{
			try
			{
				// Reports which git operation, if any, is in progress for the project. For
				// example, callers can check for an unfinished merge before offering
				// GetMergeCommitMessage.
				return this.m_workingTreeService.GetCurrentGitOperation(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public string GetMergeCommitMessage(int nProjectHandle)
		{
			try
			{
				return this.m_workingTreeService.GetMergeCommitMessage(nProjectHandle);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public string GetDisplayPath(IGitNode gitNode)
		{
			try
			{
				return m_workingTreeService.GetDisplayPath(gitNode);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}
		#endregion
	}
}
