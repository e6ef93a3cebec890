using System;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands
{
	/// <summary>
	/// Implements the Git deinit command
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_git_deinit.htm")]
	[TypeGuid("{20D1F97F-5B7E-4992-9D87-26CE93E5D0D1}")]
	public class GitDeinitCommand : AbstractGitCommand
	{
		/// <summary>
		/// Type guid to access the command in the engine configuration file or to register a message id
		/// </summary>
		public static Guid TypeGuid
		{
			// Throws on [0] if the TypeGuid attribute is missing from the class.
			get { return ((TypeGuidAttribute)typeof(GitDeinitCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
		}


		#region ICommand

		/// <summary>
		/// Name of command used in menu resource and COMMANDS macro in command bar resource files
		/// </summary>
		public override string Name
		{
			get { return Strings.Commands_Git_Deinit_Name; }
		}

		#endregion

		#region AbstractGitCommand members

		/// <summary>
		/// Creates the argument dictionary for batch execution.
		/// </summary>
		/// <param name="bInvokedByContextMenu">set to true if the command was invoked by a context menu.</param>
		/// <returns>contains all parameters required for a batch execution or null if the execution was interrupted by a user operation (such as a dialog box)</returns>
		public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
		{
			int nProjectHandle = ValidatePrimaryProject();
			ArgumentsDictionary argumentsDictionary = null;

			string sPrompt = string.Format(Strings.Commands_Git_Deinit_Prompt, APEnvironment.GitIntegration.GetPath(nProjectHandle));
			// Yes means deinit and clean up the file system, No means deinit only, Cancel aborts;
			// the key lets a stored answer be reused.
			PromptResult promptResult = APEnvironment.MessageService.Prompt(sPrompt, PromptChoice.YesNoCancel, PromptResult.Cancel, PROMPT_MESSAGE_KEY);
			if (promptResult != PromptResult.Cancel) {
				argumentsDictionary = new ArgumentsDictionary();
				argumentsDictionary.Add(PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(nProjectHandle));
				// Stored in its string form, which GetSwitchCleanUpFileSystemOrDefault parses back.
				argumentsDictionary.Add(CLEAN_UP_FILESYSTEM_KEY, Convert.ToString(promptResult == PromptResult.Yes));
			}

			return argumentsDictionary;
		}

		/// <summary>
		/// Deinit git in given project.
		/// </summary>
		/// <param name="argumentsDictionary"></param>
		/// <exception cref="OperationCanceledException">If the operation was cancelled in the user interface</exception>
		/// <exception cref="InvalidOperationException"> some error occured</exception>
		public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
		{
			if (argumentsDictionary == null) {
				return;
			}

			int nProjectHandle;
			// Without a valid project handle the command does nothing and raises no error.
			if (TryGetProjectHandle(argumentsDictionary, out nProjectHandle)) {
				bool bCleanUpFileSystem = GetSwitchCleanUpFileSystemOrDefault(argumentsDictionary);
				GitDeinit(nProjectHandle, bCleanUpFileSystem);
			}
		}

		#endregion


		/// <summary>
		/// The key text differs from the constant name; batch callers must use "DeleteWorkingTree".
		/// </summary>
		public const string CLEAN_UP_FILESYSTEM_KEY = "DeleteWorkingTree";

		private static readonly string[] BATCH_COMMAND = new string[] {
				"Git",
				"Deinit"
		};


		/// <summary>
		/// Determines weather or not the command itself is enabled.
		/// Interlocks will alter the result of this operation.
		/// In contrast IsVisible tells weather or not the command's presence should be distinctive.
		/// </summary>
		/// <returns>Returns true if the command is enabled</returns>
		public override bool Enabled
		{
			get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Deinit); }
		}

		/// <summary>
		/// Command tokens to execute in batch mode
		/// </summary>
		public override string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}


		#region Logic members

		private const string PROMPT_MESSAGE_KEY = "GitDeinitPrompt";
		#endregion

		#region Public methods

		/// <summary>
		/// Deinitializes the git integration.
		/// </summary>
		/// <param name="nProjectHandle">the project handle</param>
		/// <param name="cleanUpFileSystem"> flag, if true gitignore, tfscc and workspace directory is deleted</param>
		public void GitDeinit(int nProjectHandle, bool cleanUpFileSystem)
		{
			// The Git deinit runs before the message is created, so a failure leaves no deinit
			// message behind.
			APEnvironment.GitIntegration.GitDeinit(nProjectHandle, cleanUpFileSystem);

			GitDeinitMessage gitDeinitMessage = GitDeinitMessage.CreateGitDeinitMessage(nProjectHandle);
			APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, gitDeinitMessage);

			// Setting the base project dirty will trigger the commandbars to update their Enable-states.
			// Otherwise, the commandbar update (e.g. menu) will not be performed until you do something in the code editor or also the git commands.
			SetProjectDirty(nProjectHandle);
		} // GitDeinit

		#endregion

		private static bool GetSwitchCleanUpFileSystemOrDefault(ArgumentsDictionary argumentsDictionary)
		{
			bool bResult;
			string sValue;
			if (argumentsDictionary.TryGetValue(CLEAN_UP_FILESYSTEM_KEY, out sValue) && Boolean.TryParse(sValue, out bResult)) {
				return bResult;
			}
			// A missing or unparsable value defaults to cleaning up the file system, the more
			// destructive choice.
			return true;
		}

	}
}
