using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.UI;


namespace PELTELOR.ElreVia.Git.Commands
{
	/// <summary>Checkout a branch</summary>
	[TypeGuid("{FC559078-D301-476B-AE19-00057FE102E7}")]
	public class GitCheckoutBranchCommand : AbstractGitBranchCommand
	{
		/// <summary>Type guid to access the command in the engine configuration file or to register a message id</summary>
		public static Guid TypeGuid
		{
			// Reads the guid from the TypeGuid attribute on this class, so the attribute and this
			// property can never disagree; indexing [0] throws if the attribute is removed.
			get { return ((TypeGuidAttribute)typeof(GitCheckoutBranchCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
		}

		#region ICommand

		/// <summary>Name of command used in menu resource and COMMANDS macro in command bar resource files</summary>
		public override string Name
		{
			get { return GitIntegrationWin.Properties.Strings.Commands_Git_Branch_Checkout; }
		}


		/// <summary>
		/// Image that represents the command.
		/// </summary>
		public override Icon SmallIcon
		{
			get { return GitIntegrationWin.Properties.Resources.Ico_Operation_Checkout; }
		}

		#endregion


		#region IBatchCommand

		/// <summary>
		/// Command tokens to execute in batch mode
		/// </summary>
		public override string[] BatchCommand
		{
			// Returns the shared static array, so a caller that modifies it changes the batch
			// tokens for every later use.
			get { return BATCH_COMMAND; }
		}

		#endregion


		#region Overrides of AbstractGitCommand

		/// <summary>Is the command enabled?</summary>
		/// <remarks>
		/// Interlocks decide whether a branch checkout is currently allowed.
		/// </remarks>
		/// <returns>true, if the command should be enabled</returns>
		public override bool Enabled
		{
			get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Checkout); }
		}

		#endregion


		#region Overrides of AbstractGitBranchCommand

		/// <summary>
		/// Executes a command in batch mode - meaning without user interaction.
		/// The parameters for the execution are provided by an ArgumentDictionary.
		/// </summary>
		/// <remarks>
		/// The argumentsDictionary is a (string, string) key, value set of parameters for a command execution. The keys that a command accepts and the values it expects are defined by the command in question.The ArgumentDictionary can be accessed via the BatchParmeter property.
		/// </remarks>
		/// <exception cref="InvalidOperationException">The project containing the object guid was not found</exception>
		/// <exception cref="OperationCanceledException">If the operation was cancelled in the user interface</exception>
		/// <exception cref="GitException">The checkout failed</exception>
		public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
		{
			// A null dictionary is treated as "nothing to do", which is what
			// CreateBatchArgumentDictionary returns when the user cancels.
			if (argumentsDictionary == null) {
				return;
			}

			int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
			// A missing branch name becomes an empty string, which TryCheckoutNewLocalBranch will
			// then try to create as a branch.
			string sBranchName = GetBranchNameOrDefault(argumentsDictionary);
			// Convert.ToBoolean throws FormatException for any value other than "True" or "False"
			// (case-insensitive); a missing key means no force.
			bool bForce = GetForceSwitchOrDefault(argumentsDictionary);

			var gitBranchCollection = APEnvironment.GitIntegration.GitBranch(nProjectHandle);
			IGitBranch spawnedBranch = null;

			try {
				// Order matters: a name not in the collection is created from HEAD, a remote name
				// gets a local tracking branch, and only an existing local name is checked out
				// directly. Each helper returns null to hand over to the next.
				spawnedBranch = TryCheckoutNewLocalBranch(nProjectHandle, sBranchName, gitBranchCollection, bForce) ??
								TryCheckoutRemoteBranch(nProjectHandle, sBranchName, gitBranchCollection, bForce) ??
								TryCheckoutLocalBranch(nProjectHandle, sBranchName, gitBranchCollection, bForce);

				if (spawnedBranch == null) {
					throw GitException.CreateException($"Checkout of branch {sBranchName} failed.", null, GitErrorCode.Unknown);
				}

				APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, $"git checkout {spawnedBranch.CanonicalName}"));
			} catch {
				// Only a branch that was created and then not made HEAD is deleted, so a failure
				// never removes the branch the working tree is on.
				if (spawnedBranch != null && !spawnedBranch.IsCurrentRepositoryHead) {
					APEnvironment.GitIntegration.GitBranchDelete(nProjectHandle, spawnedBranch.CanonicalName, true);
				}
				throw;
			} finally {
				// A forced checkout may have changed files even when it failed, so the project is
				// marked dirty whenever force was set or a branch was reached.
				if (bForce || spawnedBranch != null) {
					SetProjectDirty(nProjectHandle);
				}
			}
		}

		/// <summary>
		/// Returns whether or not the command supports branch-associated operation.
		/// </summary>
		/// <param name="branchInfo">The branch to check.</param>
		/// <returns>True if the command can operate on a branch.</returns>
		public override bool AcceptsBranch(GitBranchInfo branchInfo)
		{
			// The current HEAD cannot be checked out again, and branches flagged
			// TrackedBranchIsTracking are excluded as well; the interlock still has the final say
			// through Enabled.
			return branchInfo != null && !branchInfo.IsCurrentRepositoryHead && !branchInfo.TrackedBranchIsTracking && Enabled;
		}

		/// <summary>
		/// Creates the argument dictionary for batch execution.
		/// </summary>
		/// <param name="bInvokedByContextMenu">set to true if the command was invoked by a context menu.</param>
		/// <param name="preselectedBranch">the preselected branch</param>
		/// <returns>contains all parameters required for a batch execution or null if the execution was interrupted by a user operation (such as a dialog box)</returns>
		/// <exception cref="InvalidOperationException">if the primary project is not set or the branch name is empty</exception>
		/// <exception cref="OperationCanceledException">If the operation was cancelled in the user interface</exception>
		public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitBranchInfo preselectedBranch)
		{
			int nProjectHandle = ValidatePrimaryProject();

			// The preselected branch only seeds the dialog; the dialog's selection replaces it.
			string sBranchName = preselectedBranch?.CanonicalName;
			bool bForce = false;

			if (GetParametersFromDialog(nProjectHandle, ref sBranchName, ref bForce)) {
				if (string.IsNullOrWhiteSpace(sBranchName)) {
					throw new InvalidOperationException("Branch name must not be empty.");
				}

				// Forcing can discard local changes, so the user must confirm with OK; any other
				// answer aborts by returning null. The key lets the prompt remember a stored
				// choice.
				if (bForce && APEnvironment.MessageService.Prompt(
								string.Format(GitIntegrationWin.Properties.Strings.Commands_Git_Branch_Checkout_Prompt, sBranchName),
								PromptChoice.OKCancel, PromptResult.Cancel, "ForceCheckoutBranchPrompt") != PromptResult.OK) {
					return null;
				}

				return new ArgumentsDictionary {
					{ PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(nProjectHandle) },
					{ BRANCH_NAME_KEY, sBranchName },
					{ FORCE_KEY, Convert.ToString(bForce) }
				};
			}
			return null;
		}


		/// <summary>
		/// Initializes the parameters from the dialog before showing it.
		/// </summary>
		/// <param name="nProjectHandle">the project handle</param>
		/// <param name="sBranchName">the branch name</param>
		/// <param name="dialog">the dialog</param>
		/// <returns>true to skip the dialog</returns>
		protected override bool InitializeParameters(int nProjectHandle, string sBranchName, AbstractGitBranchParameters dialog)
		{
			if (dialog is GitCheckoutBranchParameters checkoutDialog) {
				// The predicate accepts every branch, so the dialog lists local and remote
				// branches alike.
				checkoutDialog.SetAvailableGitBranchInfoList(GetBranches(nProjectHandle, branchInfo => true));
			}

			return base.InitializeParameters(nProjectHandle, sBranchName, dialog);
		}

		/// <summary>
		/// Executes the checkout command.
		/// </summary>
		/// <param name="nProjectHandle">The project to work on.</param>
		/// <param name="sBranchName">the name of the branch</param>
		/// <param name="bForce">force the checkout</param>
		/// <returns>true if the parameters were correctly set</returns>
		protected bool GetParametersFromDialog(int nProjectHandle, ref string sBranchName, ref bool bForce)
		{
			bool bResult = false;

			using (var checkoutDialog = new GitCheckoutBranchParameters()) {
				bResult = InitializeParameters(nProjectHandle, sBranchName, checkoutDialog);
				// When InitializeParameters returns true the dialog is skipped and the passed-in
				// values are used unchanged.
				if (!bResult && checkoutDialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK) {
					var branch = checkoutDialog.Branch;
					// A selected branch wins over typed text; the typed name is used only when no
					// list entry is chosen, which is how a new branch name reaches the batch.
					sBranchName = branch != null ? branch.CanonicalName : checkoutDialog.BranchName;
					bForce = checkoutDialog.Force;

					bResult = true;
				}
			}

			return bResult;
		}

		#endregion


		#region Private members

		private static readonly string[] BATCH_COMMAND = new string[] {
			"Git",
			"Checkout",
			"Branch"
		};


		private static bool GetForceSwitchOrDefault(ArgumentsDictionary argumentsDictionary)
		{
			bool bResult = false;
			if (argumentsDictionary.TryGetValue(FORCE_KEY, out string sValue)) {
				bResult = Convert.ToBoolean(sValue);
			}
			return bResult;
		}

		private static string GetBranchNameOrDefault(ArgumentsDictionary argumentsDictionary)
		{
			if (!argumentsDictionary.TryGetValue(BRANCH_NAME_KEY, out string sResult)) {
				sResult = string.Empty;
			}
			return sResult;
		}

		private static IGitBranch TryCheckoutNewLocalBranch(int nProjectHandle, string sBranchName, IGitBranchCollection gitBranchCollection, bool bForce)
		{
			var progressCallback = APEnvironment.Engine.StartLengthyOperation();
			try {
				// new local branch?
				if (gitBranchCollection.Contains(sBranchName)) {
					return null; // fallback
				}

				EnsureHasRepositoryHead(gitBranchCollection);

				// The new branch starts at the current HEAD, not at any remote;
				// EnsureHasRepositoryHead makes this dereference valid.
				var newBranch = APEnvironment.GitIntegration.GitBranchCopy(nProjectHandle, gitBranchCollection.CurrentRepositoryHead.CanonicalName, sBranchName, false);
				try {
					return APEnvironment.GitIntegration.GitCheckoutBranch(nProjectHandle, newBranch.CanonicalName, bForce, progressCallback);
				} catch {
					APEnvironment.GitIntegration.GitBranchDelete(nProjectHandle, newBranch.CanonicalName, true);
					throw;
				}
			} finally {
				progressCallback?.Finish();
			}
		}

		private static IGitBranch TryCheckoutRemoteBranch(int nProjectHandle, string sBranchName, IGitBranchCollection gitBranchCollection, bool bForce)
		{
			var progressCallback = APEnvironment.Engine.StartLengthyOperation();
			try {
				// check if remote branch
				if (!gitBranchCollection.TryGet(sBranchName, out IGitBranch idBranch) || !idBranch.IsRemote) {
					return null; // fallback
				}

				// there should be no local tracking branch, otherwise branch would not show up as remote branch
				var localBranch = GetLocalTrackingBranchOrNull(gitBranchCollection, idBranch);
				if (localBranch != null) {
					// inconsistent state, but we are nice and do it anyway ;)
					return APEnvironment.GitIntegration.GitCheckoutBranch(nProjectHandle, localBranch.CanonicalName, bForce, progressCallback);
				}

				// create a new local tracking branch
				sBranchName = ComputeNameForLocalTrackingBranch(idBranch);
				// Throws rather than overwrite when a local branch already has the derived name
				// but does not track this remote.
				EnsureBranchNotExisting(sBranchName, gitBranchCollection);

				IGitBranch newBranch = APEnvironment.GitIntegration.GitBranchCopy(nProjectHandle, idBranch.CanonicalName, sBranchName, false);
				try {
					// Tracking is set before checkout so the checked-out branch already has its
					// upstream.
					APEnvironment.GitIntegration.GitBranchTrack(nProjectHandle, sBranchName, idBranch.CanonicalName);
					return APEnvironment.GitIntegration.GitCheckoutBranch(nProjectHandle, newBranch.CanonicalName, bForce, progressCallback);
				} catch {
					APEnvironment.GitIntegration.GitBranchDelete(nProjectHandle, newBranch.CanonicalName, true);
					throw;
				}
			} finally {
				progressCallback?.Finish();
			}
		}

		private static IGitBranch TryCheckoutLocalBranch(int nProjectHandle, string sBranchName, IGitBranchCollection gitBranchCollection, bool bForce)
		{
			var progressCallback = APEnvironment.Engine.StartLengthyOperation();
			try {
				if (!gitBranchCollection.TryGet(sBranchName, out IGitBranch idBranch) || idBranch.IsRemote) {
					return null; // fallback
				}

				return APEnvironment.GitIntegration.GitCheckoutBranch(nProjectHandle, sBranchName, bForce, progressCallback);
			} finally {
				progressCallback?.Finish();
			}
		}


		private static void EnsureBranchNotExisting(string sBranchName, IGitBranchCollection gitBranchCollection)
		{
			if (gitBranchCollection.Contains(sBranchName)) {
				throw new InvalidOperationException($"Local branch '{sBranchName}' already exists.");
			}
		}

		private static void EnsureHasRepositoryHead(IGitBranchCollection gitBranchCollection)
		{
			if (gitBranchCollection.CurrentRepositoryHead == null) {
				throw new InvalidOperationException("The repository has no HEAD.");
			}
		}

		private static IGitBranch GetLocalTrackingBranchOrNull(IGitBranchCollection gitBranchCollection, IGitBranch branchToCheckout)
		{
			// Matches by the remote's canonical name; branches without a tracked branch compare
			// against null and never match.
			return gitBranchCollection.FirstOrDefault(b => branchToCheckout.CanonicalName.Equals(b.TrackedBranch?.CanonicalName));
		}

		private static string ComputeNameForLocalTrackingBranch(IGitBranch remoteBranch)
		{
			string sLocalBranchName = remoteBranch.FriendlyName;
			// Strips the remote prefix plus its separator: FriendlyName "origin/feature" with
			// RemoteName "origin" gives "feature". The +1 assumes a one-character separator
			// follows the remote name.
			if (remoteBranch.IsRemote && sLocalBranchName.StartsWith(remoteBranch.RemoteName)) {
				sLocalBranchName = sLocalBranchName.Substring(remoteBranch.RemoteName.Length + 1);
			}
			return sLocalBranchName;
		}

		#endregion
	}
}
