/*
 * The contract for every Git job. Most members take the integer project handle and act on that
 * project's repository. It covers setup (clone, init, deinit, move), reading state (status, log,
 * history, head, branches, remotes, conflicts), and changing state (add, commit, reset, checkout,
 * merge, push, fetch, pull, rollback). It also covers shadow projects opened from a node and two
 * host callbacks, one for credentials and one for recovery decisions. Long jobs take an optional
 * IProgressCallback, and events go out through Publisher.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The Git integration's system interface: every Git job of a project, addressed by its
    /// project handle.
    /// </summary>
    [ReleasedInterface]
    public interface IGitIntegration
    {
        /// <summary>
        /// The event hub through which Git events and host events reach observers.
        /// </summary>
        IPublisher Publisher { get; }

        IInterlockState InterlockState { get; }

        IGitBranch GitHead(int nProjectHandle);

        IGitCommit GitHeadTip(int nProjectHandle);

        /// <summary>
        /// The only setup call without a handle: it works from a location, a project name and a
        /// source URL, and returns the new working tree.
        /// </summary>
        IWorkingTree GitClone(string stProjectLocation, string stProjectName, string sSourceUrl, string gitProjectStoragePath, IProgressCallback progress = null);

        IWorkingTree GitInit(int projectHandle, string gitProjectStoragePath, IProgressCallback progress = null);

        /// <summary>
        /// Overload with neither a storage path nor a progress callback.
        /// </summary>
        IWorkingTree GitInit(int projectHandle);

        void GitDeinit(int nProjectHandle, bool cleanUpFileSystem = true);

        IGitRepositoryStatus GitStatus(int nProjectHandle, bool bWithoutPayload = false);

        IGitCommitLog GitLog(int nProjectHandle);

        /// <summary>
        /// This overload limits the log to commits seen from one object, given by its Guid.
        /// </summary>
        IGitCommitLog GitLog(int nProjectHandle, Guid objectGuid);

        IGitHistoryGraph GitHistory(int nProjectHandle);

        void GitAddAll(int nProjectHandle, IProgressCallback progress = null);

        void GitAdd(int nProjectHandle, IEnumerable<IGitNode> nodes, IProgressCallback progress = null);

        IGitCommit GitCommit(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEnptyCommits, IProgressCallback progress = null);

        IGitCommit GitCommitComplete(int nProjectHandle, string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEnptyCommits, IProgressCallback progress = null);

        void GitResetHard(int nProjectHandle, IProgressCallback progress = null);

        void GitResetMixed(int nProjectHandle, IProgressCallback progress = null);

        /// <summary>
        /// Overload of the mixed reset that acts on the given nodes only, not on the whole project.
        /// </summary>
        void GitResetMixed(int nProjectHandle, IEnumerable<IGitNode> nodes, IProgressCallback progress = null);

        string GitConfigUserName(int nProjectHandle);

        string GitConfigUserEmail(int nProjectHandle);

        IGitBranchCollection GitBranch(int nProjectHandle);

        IGitBranch GitBranchCopy(int nProjectHandle, string sOldBranchName, string sNewBranchName, bool bForce = false);

        void GitBranchDelete(int nProjectHandle, string sBranchName, bool bForce);

        void GitBranchTrack(int nProjectHandle, string sLocalBranchName, string sTrackedBranchName);

        void GitBranchSetUpstreamTo(int nProjectHandle, string sRemoteName, string sLocalBranchName);

        void GitBranchUnsetUpstream(int nProjectHandle, string sLocalBranchName);

        IGitBranch GitCheckoutBranch(int nProjectHandle, string sBranchName, bool bForce, IProgressCallback progress = null);

        IGitMergeResult GitMergeBranch(int nProjectHandle, string sBranchName, IProgressCallback progress = null);

        IGitRemoteCollection GitRemotes(int nProjectHandle);

        IGitRemote GitRemoteAdd(int nProjectHandle, string sName, string sUrl);

        void GitRemoteRemove(int nProjectHandle, string sName);

        IGitRemote GitRemoteRename(int nProjectHandle, string sOldName, string sNewName);

        void GitRemoteSetUrl(int nProjectHandle, string sName, string sUrl);

        /// <summary>
        /// Only the local branch name is required. The remote name and the remote branch name
        /// default to null.
        /// </summary>
        void GitPush(int nProjectHandle, string sLocalBranchName, string sRemoteName = null, string sRemoteBranchName = null, IProgressCallback progress = null);

        void GitFetch(int nProjectHandle, string sRemoteName, IProgressCallback progress = null);

        IGitMergeResult GitPull(int nProjectHandle, IProgressCallback progress = null);

        void GitRollbackWorkingTree(int nProjectHandle, IEnumerable<IGitNode> nodes, IProgressCallback progress = null);

        bool HasGitWorkingTree(int nProjectHandle);

        bool HasGitWorkingObject(int nProjectHandle, Guid objectGuid);

        bool HasUncommittedChanges(int nProjectHandle);

        bool HasWorkingTreeChanges(int nProjectHandle);

        bool HasIndexChanges(int nProjectHandle);

        bool HasConflicts(int nProjectHandle);

        string GetPath(int nProjectHandle);

        void Remove(int nProjectHandle);

        IGitProjectSettings GetGitProjectSettings(int projectHandle);

        /// <summary>
        /// Can be set directly or through RegisterHandleCredentialsMethod. Both take a function
        /// from two strings to an ICredential, which matches the parameters of GetCredentials(uri,
        /// user).
        /// </summary>
        Func<string, string, ICredential> ProvideCredentialsDelegate { get; set; }

        void RegisterHandleCredentialsMethod(Func<string, string, ICredential> provideCredentials);

        ICredential GetCredentials(string uri, string user);

        IGitNode GetGitNode(int projectHandle, Guid objectGuid);

        void Resynchronize(int projectHandle);

        string GitIgnoreFilename { get; }

        string GitAttributeFilename { get; }

        void GitMoveRepository(int projectHandle, string destination);

        /// <summary>
        /// Follows the same pattern as the credentials delegate. It is a function from a repository
        /// path and a flag to an IRecoveryStrategyDecision, set directly or registered, and asked
        /// through GetUserDecisionForRecovery.
        /// </summary>
        Func<string, bool, IRecoveryStrategyDecision> RecoveryStrategyDecisionDelegate { get; set; }

        void RegisterRecoveryStrategyDecisionDelegate(Func<string, bool, IRecoveryStrategyDecision> provideUserDecisionForRecovery);

        IRecoveryStrategyDecision GetUserDecisionForRecovery(string repositoryFullpath, bool workingTreeAlreadyInUse);

        /// <summary>
        /// Takes a node rather than a handle, plus a GitDiffTargets value of Head, Index or
        /// Working, and returns a node.
        /// </summary>
        IGitNode GitDiff(IGitNode node, GitDiffTargets diffTarget);

        int CreateShadowProject(int nProjectHandle, IGitNode gitNode);

        /// <summary>
        /// The minimal variant also takes the GitNodeSource to read from and two optional commit
        /// SHA strings.
        /// </summary>
        int CreateMinimalShadowProject(int nProjectHandle, IGitNode gitNode, GitNodeSource gitProjectSource, string commitSha = "", string fallbackSha = "");

        void CloseShadowProject(int nProjectHandle);

        string GetLastCommitModifiedPath(int projectHandle, string path, string commitSha);

        /// <summary>
        /// The ours and theirs nodes are looked up by full file path. HasConflict, below, takes a
        /// relative path and reports through out parameters whether each side exists.
        /// </summary>
        IGitNode GetConflictingOursGitNode(int nProjectHandle, string fullFilePath);

        IGitNode GetConflictingTheirsGitNode(int nProjectHandle, string fullFilePath);

        /// <summary>
        /// This resolves by object Guid. The ours and theirs variants below take the conflicted
        /// node itself.
        /// </summary>
        void ResolveConflict(int nProjectHandle, Guid objectGuid);

        void ResolveConflictUsingOurs(int nProjectHandle, IGitNode conflictedGitNode);

        void ResolveConflictUsingTheirs(int nProjectHandle, IGitNode conflictedGitNode);

        bool HasConflict(int nProjectHandle, string relativePath, out bool hasOurs, out bool hasTheirs);

        /// <summary>
        /// Returns a CurrentGitOperation, which is None when no operation is in progress.
        /// </summary>
        CurrentGitOperation GetCurrentGitOperation(int nProjectHandle);

        string GetMergeCommitMessage(int nProjectHandle);

        string GetDisplayPath(IGitNode gitNode);
    }
}
