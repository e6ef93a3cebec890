using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibGit2Sharp;
using LibGit2Sharp.Handlers;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.ProjectSettings;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.WorkingTree.WorkingTreeRepository;
using PELTELOR.ElreVia.GitIntegration.GitNode;
using PELTELOR.ElreVia.GitIntegration.Services;
using PELTELOR.ElreVia.Utilities;
using GitModel = PELTELOR.ElreVia.Git.WorkingTree.GitRepository;
using TreeFiles = PELTELOR.ElreVia.Git.WorkingTree.WorkingTreeRepository;

namespace PELTELOR.ElreVia.Git.WorkingTree {
	/// <summary>
	/// The working tree of one project: a Git repository whose "project" folder mirrors every
	/// object of the project as a file. Operations that rewrite those files (checkout, merge, pull,
	/// hard reset, rollback, conflict resolution) resynchronize the project from them, so its
	/// objects follow.
	/// </summary>
	public sealed class WorkingTree : IWorkingTree, IDisposable {
		/// <summary>
		/// Opens the repository at the path, brings its ignore and attributes files up to date and
		/// creates the folder of the object files.
		/// </summary>
		private WorkingTree(int projectHandle, string fullPath) {
			ProjectHandle = projectHandle;
			FullPath = fullPath;
			GitRepository = new GitModel.GitRepository(fullPath);
			try {
				GitIgnoreService.UpdateGitIgnoreFile(GitRepository.WorkingDirectoryPath);
				GitAttributesService.UpdateGitAttributesFile(GitRepository.WorkingDirectoryPath);
				GitAttributesService.DefineDummyOursMergeStrategy(Repository);
				WorkingTreeRepository = (TreeFiles.WorkingTreeRepository)WorkingTreeRepositoryFactory.CreateWorkingTreeRepository(projectHandle,
					LongPath.Combine(GitRepository.WorkingDirectoryPath, GitFilesService.WORKING_TREE_REPOSITORY_SUBDIRECTORY));
			} catch {
				GitRepository.Dispose();
				throw;
			}
		}

		public int ProjectHandle { get; }

		/// <summary>
		/// The root of the repository, as the project settings store it.
		/// </summary>
		public string FullPath { get; }

		public GitModel.GitRepository GitRepository { get; }

		public TreeFiles.WorkingTreeRepository WorkingTreeRepository { get; }

		public GitProjectSettings GitProjectSettings => new GitProjectSettings(FullPath);

		/// <summary>
		/// Never null: an empty repository has an unborn head without a tip.
		/// </summary>
		public GitModel.GitBranch Head => GitModel.GitBranch.CreateGitBranch(Repository.Head);

		/// <summary>
		/// Null while the repository has no commit.
		/// </summary>
		public GitModel.GitCommit HeadTip => Repository.Head.Tip == null ? null : GitModel.GitCommit.CreateGitCommit(Repository.Head.Tip, Guid.Empty);

		public GitModel.GitRemoteCollection Remotes => GitModel.GitRemoteCollection.CreateGitRemoteCollection(Repository.Network.Remotes);

		public bool HasConflicts => !Repository.Index.IsFullyMerged;

		/// <summary>
		/// The mirror is corrupted when the repository is gone or its object files are not exactly
		/// the project's objects.
		/// </summary>
		public bool IsCorrupted => !Repository.IsValid(FullPath) || !WorkingTreeRepository.ContainsExactly(UtilsService.GetAllObjectsFromProject(ProjectHandle));

		private Repository Repository => GitRepository.Repository;

		#region creation

		/// <summary>
		/// Opens the repository at the storage path, or creates it there, and writes every object
		/// of the project into it. A repository already bound to another project is refused.
		/// </summary>
		public static WorkingTree CreateWorkingTree(int projectHandle, string gitProjectStoragePath, IProgressCallback progress) {
			var fullPath = GitModel.GitRepository.GetFullPath(gitProjectStoragePath);
			if (WorkingTreeService.Singleton.Any(workingTree => workingTree.GitRepository.WorkingDirectoryPath == fullPath)) {
				GitException.ThrowException($"Repository '{gitProjectStoragePath}' is already in use by another project.", null, GitErrorCode.RepositoryAlreadyLocked);
			}

			if (!Repository.IsValid(gitProjectStoragePath)) {
				Repository.Init(gitProjectStoragePath);
			}

			var workingTree = new WorkingTree(projectHandle, gitProjectStoragePath);
			try {
				workingTree.WorkingTreeRepository.Synchronize(progress);
			} catch {
				workingTree.Dispose();
				throw;
			}
			return workingTree;
		}

		/// <summary>
		/// Clones the remote into the storage path and creates the project in the host from the
		/// cloned object files; the files are the source here, so nothing is written back.
		/// </summary>
		public static WorkingTree GitClone(string projectLocation, string projectName, string sourceUrl, string gitProjectStoragePath) {
			var cloneOptions = new CloneOptions();
			cloneOptions.FetchOptions.CredentialsProvider = CreateCredentialsHandler();
			Repository.Clone(sourceUrl, gitProjectStoragePath, cloneOptions);

			var objectFilesPath = LongPath.Combine(GitModel.GitRepository.GetFullPath(gitProjectStoragePath), GitFilesService.WORKING_TREE_REPOSITORY_SUBDIRECTORY);
			LongPathDirectory.CreateDirectory(objectFilesPath, true, false);
			var gitNodes = TreeFiles.WorkingTreeRepository.LoadFromFiles(objectFilesPath).Where(gitNode => gitNode.IsElreviaObject).ToLList();
			var project = ((IProjects5)APEnvironment.Engine.Projects).CreateProject(projectLocation, projectName,
				APEnvironment.ProfileName, APEnvironment.Profile, new ProjectDataSource(gitNodes), ProjectAttributes.None);
			return new WorkingTree(project.Handle, gitProjectStoragePath);
		}

		/// <summary>
		/// The default repository folder of a project, beside its project file.
		/// </summary>
		public static string ComputeWorkingTreeFullPath(int projectHandle) {
			var projectPath = APEnvironment.Engine.Projects.GetProjectByHandle(projectHandle).Path;
			return UtilsService.ComputeWorkingTreeDirectoryPath(LongPath.GetDirectoryName(projectPath), projectPath);
		}

		/// <summary>
		/// Network operations ask the registered provider for the credentials of a URL; without
		/// one, the default credentials of the system are tried.
		/// </summary>
		private static CredentialsHandler CreateCredentialsHandler() {
			return (url, usernameFromUrl, types) => {
				var credential = APEnvironment.GitIntegration.GetCredentials(url, usernameFromUrl);
				return credential == null
					? (Credentials)new DefaultCredentials()
					: new UsernamePasswordCredentials { Username = credential.Username, Password = credential.Password };
			};
		}

		#endregion

		#region index and commits

		public void GitAdd(IEnumerable<IGitNode> nodes) {
			Commands.Stage(Repository, nodes.Select(node => GetRelativePath(node)));
		}

		public void GitAddAll() {
			Commands.Stage(Repository, "*");
		}

		/// <summary>
		/// An empty message is refused, and so is a commit without changes unless bAllowEmptyCommits
		/// is set; a pending merge is always recorded by its commit.
		/// </summary>
		public GitModel.GitCommit GitCommit(string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEmptyCommits) {
			if (string.IsNullOrWhiteSpace(sCommitMessage)) {
				throw new ArgumentException($"{nameof(sCommitMessage)}: '{sCommitMessage}' is not a valid commit message.");
			}

			var signature = new Signature(sUserName, sUserEmail, DateTimeOffset.Now);
			var commitOptions = new CommitOptions { AllowEmptyCommit = bAllowEmptyCommits || GetCurrentGitOperation() == CurrentGitOperation.Merge };
			return GitModel.GitCommit.CreateGitCommit(Repository.Commit(sCommitMessage, signature, signature, commitOptions), Guid.Empty);
		}

		/// <summary>
		/// Stages every change before committing.
		/// </summary>
		public GitModel.GitCommit GitCommitComplete(string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEmptyCommits) {
			GitAddAll();
			return GitCommit(sCommitMessage, sUserName, sUserEmail, bAllowEmptyCommits);
		}

		public GitModel.GitCommitLog GitLog() {
			var gitCommitLog = new GitModel.GitCommitLog();
			foreach (var commit in Repository.Commits) {
				gitCommitLog.Add(commit);
			}
			return gitCommitLog;
		}

		/// <summary>
		/// The commits that changed the object's file, found by its file name in the head's tree
		/// and followed across renames; empty when the head does not hold the object.
		/// </summary>
		public GitModel.GitCommitLog GitLog(Guid objectGuid) {
			var gitCommitLog = new GitModel.GitCommitLog();
			var filePath = Repository.Head.Tip == null ? null : FindFilePath(Repository.Head.Tip.Tree, UtilsService.ComputeFileName(objectGuid));
			if (filePath != null) {
				foreach (var logEntry in GitModel.GitRepository.FullHistory(Repository, filePath, new CommitFilter { SortBy = CommitSortStrategies.Topological | CommitSortStrategies.Time })) {
					gitCommitLog.Add(logEntry.Commit, objectGuid);
				}
			}
			return gitCommitLog;
		}

		private static string FindFilePath(Tree tree, string fileName) {
			foreach (var treeEntry in tree) {
				var filePath = treeEntry.TargetType == TreeEntryTargetType.Tree
					? FindFilePath((Tree)treeEntry.Target, fileName)
					: (treeEntry.Name == fileName ? treeEntry.Path : null);
				if (filePath != null) {
					return filePath;
				}
			}
			return null;
		}

		public GitModel.GitHistoryGraph GitHistory() {
			return GitModel.GitCommitLog.CreateGitCommitHistory(Repository, ProjectHandle);
		}

		/// <summary>
		/// The path under which the file was changed last in the history of the commit.
		/// </summary>
		public string GetLastCommitModifiedPath(string path, string commitSha) {
			var commitFilter = new CommitFilter { SortBy = CommitSortStrategies.Topological, IncludeReachableFrom = commitSha };
			return GitModel.GitRepository.FullHistory(Repository, GetRelativePath(path), commitFilter).FirstOrDefault()?.Path;
		}

		/// <summary>
		/// Index and files return to the head; the project follows the files.
		/// </summary>
		public void GitResetHard() {
			Repository.Reset(ResetMode.Hard);
			Resynchronize();
		}

		/// <summary>
		/// The index returns to the head; the files stay.
		/// </summary>
		public void GitResetMixed() {
			Repository.Reset(ResetMode.Mixed);
		}

		public void GitResetMixed(IEnumerable<IGitNode> nodes) {
			Commands.Unstage(Repository, nodes.Select(node => GetRelativePath(node)));
		}

		/// <summary>
		/// Files changed or deleted in the working tree get their content from the index again, and
		/// files new in the working tree are removed; the project follows.
		/// </summary>
		public void GitRollbackWorkingTree(IEnumerable<IGitNode> nodes) {
			foreach (var relativePath in nodes.Select(node => GetRelativePath(node))) {
				var fullPath = LongPath.Combine(GitRepository.WorkingDirectoryPath, relativePath);
				var indexEntry = Repository.Index[relativePath];
				if (Repository.RetrieveStatus(relativePath).HasFlag(FileStatus.NewInWorkdir)) {
					LongPathFile.SafeDeleteFile(fullPath);
				} else if (indexEntry != null) {
					LongPathDirectory.CreateDirectory(LongPath.GetDirectoryName(fullPath), true, false);
					using (var content = Repository.Lookup<Blob>(indexEntry.Id).GetContentStream(new FilteringOptions(relativePath)))
					using (var file = LongPathFile.Open(fullPath, FileMode.Create)) {
						content.CopyTo(file);
					}
				}
			}
			Resynchronize();
		}

		public string GitConfigUserName() {
			return Repository.Config.GetValueOrDefault<string>("user.name");
		}

		public string GitConfigUserEmail() {
			return Repository.Config.GetValueOrDefault<string>("user.email");
		}

		#endregion

		#region status

		private const FileStatus IndexStates = FileStatus.NewInIndex | FileStatus.ModifiedInIndex | FileStatus.DeletedFromIndex | FileStatus.RenamedInIndex | FileStatus.TypeChangeInIndex;

		/// <summary>
		/// One index entry and one working-tree entry per changed file, grouped by object. A renamed
		/// object shows as its deleted old file, whose node is a stub, and its new file. Without
		/// payload no file content is read: nodes come from the project, or are stubs.
		/// </summary>
		public GitModel.GitRepositoryStatus GitStatus(bool bWithoutPayload = false) {
			var statusByGuid = new Dictionary<Guid, IList<IGitStatusEntry>>();
			var statusOptions = new StatusOptions { DetectRenamesInIndex = false, DetectRenamesInWorkDir = false };
			foreach (var statusEntry in Repository.RetrieveStatus(statusOptions)) {
				if ((statusEntry.State & IndexStates) != 0) {
					AddStatusEntry(statusByGuid, GitModel.GitStatusEntry.CreateGitIndexStatusEntry(statusEntry, CreateStatusGitNode(statusEntry, true, bWithoutPayload)));
				}
				if (GitModel.GitFileStatusTranslatorService.Translate(statusEntry.State, false) != GitFileStatus.Unaltered) {
					AddStatusEntry(statusByGuid, GitModel.GitStatusEntry.CreateGitWorkingTreeStatusEntry(statusEntry, CreateStatusGitNode(statusEntry, false, bWithoutPayload)));
				}
			}
			return GitModel.GitRepositoryStatus.CreateGitRepositoryStatus(statusByGuid);
		}

		private static void AddStatusEntry(IDictionary<Guid, IList<IGitStatusEntry>> statusByGuid, IGitStatusEntry gitStatusEntry) {
			var objectGuid = gitStatusEntry.GitNode.IsNull ? UtilsService.ComputeObjectGuid(gitStatusEntry.ObjectFilePath) : gitStatusEntry.GitNode.ObjectGuid;
			if (!statusByGuid.TryGetValue(objectGuid, out var gitStatusEntries)) {
				statusByGuid[objectGuid] = gitStatusEntries = new List<IGitStatusEntry>();
			}
			gitStatusEntries.Add(gitStatusEntry);
		}

		/// <summary>
		/// The node of the file in the index or the working tree; a deleted file, or one that
		/// cannot be loaded, gets a stub named after its last content. A conflicted file is read
		/// from its sides in the index.
		/// </summary>
		private IGitNode CreateStatusGitNode(StatusEntry statusEntry, bool index, bool bWithoutPayload) {
			var filePath = statusEntry.FilePath;
			var fullPath = LongPath.Combine(GitRepository.WorkingDirectoryPath, filePath);
			var uri = FileSystemService.CreateFileUri(fullPath);
			var objectGuid = UtilsService.ComputeObjectGuid(filePath);
			var deleted = statusEntry.State.HasFlag(index ? FileStatus.DeletedFromIndex : FileStatus.DeletedFromWorkdir);

			IGitNode gitNode;
			if (bWithoutPayload) {
				gitNode = deleted ? NullGitNode.Null : GitNodeFactory.LoadFromObjectMgr(ProjectHandle, objectGuid, uri);
			} else if (index) {
				gitNode = deleted
					? GitNodeFactory.CreateGitNodeFromHEAD(filePath, Repository, ProjectHandle, uri)
					: GitNodeFactory.CreateGitNodeFromIndex(filePath, Repository, ProjectHandle, uri);
			} else if (deleted) {
				return GitNodeFactory.CreateDeletedWorkingTreeGitNode(filePath, GitRepository, ProjectHandle, objectGuid, uri);
			} else {
				gitNode = GitNodeFactory.LoadFromFile(ProjectHandle, fullPath);
				if (gitNode.IsNull && statusEntry.State.HasFlag(FileStatus.Conflicted)) {
					gitNode = ConflictedFilesService.LoadConflictedGitNode(fullPath, GitRepository, ProjectHandle, ConflictedObjectKind.Ours)
						?? ConflictedFilesService.LoadConflictedGitNode(fullPath, GitRepository, ProjectHandle, ConflictedObjectKind.Theirs)
						?? NullGitNode.Null;
				}
			}

			return deleted || gitNode.IsNull
				? GitNodeFactory.CreateDeletedGitNode(ProjectHandle, objectGuid, uri, gitNode.Name, gitNode.DottedFullName)
				: gitNode;
		}

		#endregion

		#region branches

		public GitModel.GitBranchCollection GitBranch() {
			return GitModel.GitBranchCollection.CreateGitBranchCollection(Repository.Branches);
		}

		/// <summary>
		/// A new branch at the tip of the old one; an existing branch of the new name is replaced
		/// only with bForce.
		/// </summary>
		public GitModel.GitBranch GitBranchCopy(string sOldBranchName, string sNewBranchName, bool bForce) {
			return GitModel.GitBranch.CreateGitBranch(Repository.Branches.Add(sNewBranchName, GetBranch(sOldBranchName).Tip, bForce));
		}

		/// <summary>
		/// Without bForce, a local branch whose commits the head does not contain is kept.
		/// </summary>
		public void GitBranchDelete(string sBranchName, bool bForce) {
			var branch = GetBranch(sBranchName);
			if (!bForce && !branch.IsRemote && !branch.Tip.Equals(Repository.ObjectDatabase.FindMergeBase(branch.Tip, Repository.Head.Tip))) {
				GitException.ThrowException($"{nameof(sBranchName)}: '{sBranchName}' is not fully merged.", null, GitErrorCode.GIT_ERROR);
			}
			Repository.Branches.Remove(branch);
		}

		public void GitBranchTrack(string sLocalBranchName, string sTrackedBranchName) {
			var trackedBranch = GetBranch(sTrackedBranchName);
			Repository.Branches.Update(GetBranch(sLocalBranchName), updater => updater.TrackedBranch = trackedBranch.CanonicalName);
		}

		/// <summary>
		/// The upstream becomes the branch of the same name on the remote.
		/// </summary>
		public void GitBranchSetUpstreamTo(string sRemoteName, string sLocalBranchName) {
			var localBranch = GetBranch(sLocalBranchName);
			Repository.Branches.Update(localBranch, updater => updater.Remote = sRemoteName, updater => updater.UpstreamBranch = localBranch.CanonicalName);
		}

		public void GitBranchUnsetUpstream(string sLocalBranchName) {
			Repository.Branches.Update(GetBranch(sLocalBranchName), updater => updater.TrackedBranch = null);
		}

		/// <summary>
		/// Without bForce, local changes that the checkout would overwrite make it fail.
		/// </summary>
		public GitModel.GitBranch GitCheckoutBranch(string sBranchName, bool bForce) {
			var checkoutOptions = new CheckoutOptions { CheckoutModifiers = bForce ? CheckoutModifiers.Force : CheckoutModifiers.None };
			var branch = Commands.Checkout(Repository, GetBranch(sBranchName), checkoutOptions);
			Resynchronize();
			return GitModel.GitBranch.CreateGitBranch(branch);
		}

		public GitModel.GitMergeResult GitMergeBranch(string sBranchName) {
			return FollowMerge(Repository.Merge(GetBranch(sBranchName), CreateSignature(), new MergeOptions()));
		}

		/// <summary>
		/// A merge that changed the files without conflicts is taken into the project; conflicted
		/// files are resolved first (ResolveConflict).
		/// </summary>
		private GitModel.GitMergeResult FollowMerge(MergeResult mergeResult) {
			if (mergeResult.Status == MergeStatus.FastForward || mergeResult.Status == MergeStatus.NonFastForward) {
				Resynchronize();
			}
			return GitModel.GitMergeResult.CreateGitMergeResult(mergeResult);
		}

		/// <summary>
		/// The merger of merge commits is the configured user, or the system's user at this machine.
		/// </summary>
		private Signature CreateSignature() {
			return Repository.Config.BuildSignature(DateTimeOffset.Now)
				?? new Signature(Environment.UserName, $"{Environment.UserName}@{Environment.MachineName}", DateTimeOffset.Now);
		}

		private Branch GetBranch(string sBranchName) {
			return Repository.Branches[sBranchName] ?? throw new ArgumentException($"{nameof(sBranchName)}: '{sBranchName}' is not a valid branch.");
		}

		#endregion

		#region remotes

		public IGitRemote GitRemoteAdd(string sName, string sUrl) {
			return Remotes.Add(sName, sUrl);
		}

		public void GitRemoteRemove(string sName) {
			Remotes.Remove(sName);
		}

		public IGitRemote GitRemoteRename(string sOldName, string sNewName) {
			return Remotes.Rename(sOldName, sNewName);
		}

		public void GitRemoteSetUrl(string sName, string sUrl) {
			Remotes.SetURL(sName, sUrl);
		}

		/// <summary>
		/// Pushes the local branch to the given remote and branch; without them to its upstream, or
		/// to the branch of the same name on "origin".
		/// </summary>
		public void GitPush(string sLocalBranchName, string sRemoteName = null, string sRemoteBranchName = null) {
			var localBranch = GetBranch(sLocalBranchName);
			var destination = sRemoteBranchName == null
				? localBranch.UpstreamBranchCanonicalName ?? localBranch.CanonicalName
				: (sRemoteBranchName.StartsWith("refs/") ? sRemoteBranchName : "refs/heads/" + sRemoteBranchName);
			string pushError = null;
			var pushOptions = new PushOptions { CredentialsProvider = CreateCredentialsHandler(), OnPushStatusError = error => pushError = error.Message };
			using (var remote = GetRemote(sRemoteName ?? localBranch.RemoteName ?? "origin")) {
				Repository.Network.Push(remote, $"{localBranch.CanonicalName}:{destination}", pushOptions);
			}
			if (pushError != null) {
				GitException.ThrowException(pushError, null, GitErrorCode.SendToServerFailure);
			}
		}

		public void GitFetch(string sRemoteName) {
			using (var remote = GetRemote(sRemoteName)) {
				var fetchOptions = new FetchOptions { CredentialsProvider = CreateCredentialsHandler() };
				Commands.Fetch(Repository, remote.Name, remote.FetchRefSpecs.Select(refSpec => refSpec.Specification), fetchOptions, null);
			}
		}

		/// <summary>
		/// Fetches the upstream of the head and merges it, as GitMergeBranch does.
		/// </summary>
		public GitModel.GitMergeResult GitPull() {
			var pullOptions = new PullOptions { FetchOptions = new FetchOptions { CredentialsProvider = CreateCredentialsHandler() } };
			return FollowMerge(Commands.Pull(Repository, CreateSignature(), pullOptions));
		}

		private Remote GetRemote(string sRemoteName) {
			return Repository.Network.Remotes[sRemoteName] ?? throw new ArgumentException($"{nameof(sRemoteName)}: '{sRemoteName}' is not a valid remote.");
		}

		#endregion

		#region project objects

		public bool ContainsObject(Guid objectGuid) {
			return WorkingTreeRepository.ContainsObject(objectGuid);
		}

		public IGitNode GetGitNode(Guid objectGuid) {
			return GitNodeFactory.CreateGitNodeSyncImpl(WorkingTreeRepository.FullPath, ProjectHandle, objectGuid);
		}

		/// <summary>
		/// The node's file as the head, the index or the working tree holds it; the null node when
		/// the target does not hold the file. A file unchanged in the index is the head's.
		/// </summary>
		public IGitNode GitDiff(IGitNode gitNode, GitDiffTargets diffTarget) {
			var relativePath = GetRelativePath(gitNode);
			var fullPath = LongPath.Combine(GitRepository.WorkingDirectoryPath, relativePath);
			var uri = FileSystemService.CreateFileUri(fullPath);
			IGitNode diffNode;
			GitNodeSource nodeSource;
			switch (diffTarget) {
				case GitDiffTargets.Head:
					nodeSource = GitNodeSource.Head;
					diffNode = GitNodeFactory.CreateGitNodeFromHEAD(relativePath, Repository, ProjectHandle, uri);
					break;
				case GitDiffTargets.Index:
					nodeSource = GitNodeSource.Index;
					diffNode = GitNodeFactory.CreateGitNodeFromIndex(relativePath, Repository, ProjectHandle, uri);
					if (diffNode.IsNull && Repository.Index[relativePath] != null) {
						diffNode = GitNodeFactory.CreateGitNodeFromHEAD(relativePath, Repository, ProjectHandle, uri);
					}
					break;
				default:
					nodeSource = GitNodeSource.Working;
					diffNode = GitNodeFactory.LoadFromFile(ProjectHandle, fullPath);
					break;
			}
			if (!diffNode.IsNull) {
				diffNode.SourceInfo = GitNodeSourceInfo.CreateGitNodeSourceInfo(nodeSource, Repository.Head.Tip?.Sha ?? string.Empty);
			}
			return diffNode;
		}

		/// <summary>
		/// The project takes the content of the object files: objects are added, replaced and
		/// removed as the files say.
		/// </summary>
		public void Resynchronize() {
			if (!WorkingTreeRepository.Resynchronize(out var message)) {
				GitException.ThrowException(message);
			}
		}

		public void SynchronizePartially(ICompletedPSTransaction completedTransaction) {
			WorkingTreeRepository.SynchronizePartially(completedTransaction);
		}

		/// <summary>
		/// Deletes the repository with all its files.
		/// </summary>
		public void GitDeinit() {
			Dispose();
			FileSystemService.DeleteDirectoryRecursive(FullPath, false);
		}

		public string GetDisplayPath(IGitNode gitNode) {
			return GitNodeFactory.GenerateDisplayPath(GitRepository.WorkingDirectoryPath, gitNode);
		}

		/// <summary>
		/// Zips the whole repository folder into the file, for the project archive.
		/// </summary>
		public void Pack(string zipFilePath) {
			FileSystemService.CreateZipArchive(GitRepository.WorkingDirectoryPath, zipFilePath);
		}

		/// <summary>
		/// Paths relative to the repository root with '/' separators, as Git names its entries.
		/// </summary>
		private string GetRelativePath(IGitNode gitNode) {
			return GetRelativePath(FileSystemService.GetFilePath(gitNode.Uri));
		}

		private string GetRelativePath(string path) {
			return FileSystemService.UnifyPathSeparatorToUnix(LongPath.IsPathRooted(path) ? FileSystemService.MakeRelative(path, GitRepository.WorkingDirectoryPath) : path);
		}

		#endregion

		#region conflicts

		public CurrentGitOperation GetCurrentGitOperation() {
			return GitModel.CurrentGitOperationTranslator.Translate(Repository.Info.CurrentOperation);
		}

		/// <summary>
		/// The message Git prepared for the pending merge commit; null without one.
		/// </summary>
		public string GetMergeCommitMessage() {
			return Repository.Info.Message;
		}

		public IGitNode GetConflictedGitNode(string fullFilePath, ConflictedObjectKind objectKind) {
			return ConflictedFilesService.LoadConflictedGitNode(fullFilePath, GitRepository, ProjectHandle, objectKind);
		}

		/// <summary>
		/// Takes the chosen side of the conflicted object as its content.
		/// </summary>
		public void ResolveConflict(IGitNode gitNode, ConflictedObjectKind objectKind) {
			ConflictedFilesService.ReplaceObjectOnDisk(GitRepository, gitNode, objectKind);
			MarkResolved(GetRelativePath(gitNode));
		}

		/// <summary>
		/// Takes the object's file as it is now in the working tree as its resolved content.
		/// </summary>
		public void ResolveConflict(Guid objectGuid) {
			var conflictPath = Repository.Index.Conflicts
				.Select(conflict => (conflict.Ours ?? conflict.Theirs ?? conflict.Ancestor).Path)
				.FirstOrDefault(path => UtilsService.ComputeObjectGuid(path) == objectGuid);
			if (conflictPath == null) {
				throw new ArgumentException($"{nameof(objectGuid)}: '{objectGuid}' is not conflicted.");
			}
			MarkResolved(conflictPath);
		}

		/// <summary>
		/// Staging the file ends its conflict; once no conflict is left, the project takes the
		/// merged files.
		/// </summary>
		private void MarkResolved(string relativePath) {
			Commands.Stage(Repository, relativePath);
			if (!HasConflicts) {
				Resynchronize();
			}
		}

		#endregion

		public void Dispose() {
			WorkingTreeRepository?.Dispose();
			GitRepository.Dispose();
		}
	}
}
