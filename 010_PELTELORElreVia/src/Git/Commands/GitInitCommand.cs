using System;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands
{
	/// <summary>
	/// Implements the Git init command
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_git_init.htm")]
	[TypeGuid("{A55D30C5-AD5B-4F85-9D16-69E0082294D3}")]
	public class GitInitCommand : AbstractGitCommand
	{
		/// <summary>
		/// Type guid to access the command in the engine configuration file or to register a message id
		/// </summary>
		public static Guid TypeGuid
		{
			get { return ((TypeGuidAttribute)typeof(GitInitCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
		}

		#region ICommand
		/// <summary>
		/// Name of command used in menu resource and COMMANDS macro in command bar resource files
		/// </summary>
		public override string Name
		{
			get { return Strings.Commands_Git_Init_Name; }
		}


		/// <summary>
		/// Description of command. May be used in tooltips and command definition tables of online help.
		/// </summary>
		public override string Description
		{
			get { return Strings.Commands_Git_Init_Description; }
		}


		/// <summary>
		/// Image that represents the command.
		/// </summary>
		public override Icon SmallIcon
		{
			// Uses the generic Git menu icon rather than a command-specific one.
			get { return PELTELOR.ElreVia.GitIntegrationWin.Properties.Resources.Git_Icon_Small_Menu; }
		}

		/// <summary>
		/// Determines weather or not the command itself is enabled.
		/// Interlocks will alter the result of this operation.
		/// In contrast IsVisible tells weather or not the command's presence should be distinctive.
		/// </summary>
		/// <returns>Returns true if the command is enabled</returns>
		public override bool Enabled
		{
			get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Init); }
		}

		#endregion

		#region IBatchCommand

		/// <summary>
		/// Command tokens to execute in batch mode
		/// </summary>
		public override string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion

		/// <summary>
		/// Executes a command in batch mode - meaning without user interaction.
		/// The parameters for the execution are provided by an ArgumentDictionary.
		/// </summary>
		/// <remarks>
		/// The argumentDictionary is a (string, string) key, value set of parameters for a command execution. 
		/// The keys that a command accepts and the values it expects are defined by the command in question.
		/// The ArgumentDictionary can be accessed via the BatchParmeter property.
		/// </remarks>
		/// <exception cref="OperationCanceledException">If the operation was cancelled in the user interface</exception>
		public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
		{
			if (argumentsDictionary == null) {
				return;
			}

			string sGitProjectStoragePath;
			// A missing storage path is passed on as an empty string; what GitInit does with it is
			// left to the integration.
			if (!argumentsDictionary.TryGetValue(GIT_PROJECT_STORAGE_PATH_KEY, out sGitProjectStoragePath)) {
				sGitProjectStoragePath = string.Empty;
			}


			GitInit(TryGetProjectHandle(argumentsDictionary), sGitProjectStoragePath);
		}

		/// <summary>
		/// Gets all files and their base revisions of a git working tree below the path and inits the repository.
		/// </summary>
		/// <param name="nProjectHandle">the project's handle</param>
		/// <param name="gitProjectStoragePath">path where the git project is stored</param>
		/// <exception cref="OperationCanceledException">If the operation was cancelled in the user interface</exception>
		/// <exception cref="InvalidOperationException"> when project handle is invalid or Git Dll init failed</exception>
		public void GitInit(int nProjectHandle, string gitProjectStoragePath)
		{
			// The progress callback may be null, hence the null-conditional Finish in finally.
			IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
			try {
				// The message is built from what GitInit returns, so it is only added when
				// initialization succeeded.
				GitInitMessage gitInitMessage = GitInitMessage.CreateGitInitMessage(APEnvironment.GitIntegration.GitInit(nProjectHandle, gitProjectStoragePath, progressCallback));
				APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, gitInitMessage);

				// Setting the base project dirty will trigger the commandbars to update their Enable-states.
				// Otherwise, the commandbar update (e.g. menu) will not be performed until you do something in the code editor or also the git commands.
				SetProjectDirty(nProjectHandle);
			} finally {
				progressCallback?.Finish();
			}
		}

		/// <summary>
		/// Creates the parameters for batch execution
		/// </summary>
		/// <param name="bInvokedByContextMenu">If command has beenInvokedByContextMenu</param>
		/// <returns>ArgumentsDictionary that specifies the parameters for batch execution</returns>
		/// <exception cref="InvalidOperationException"> some error occured</exception>
		public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
		{
			int nProjectHandle = ValidatePrimaryProject();
			// Starts empty and stays empty if the dialog is cancelled, but then null is returned
			// and the value is unused.
			string gitProjectStoragePath = "";

			if (GetParametersFromDialog(ref gitProjectStoragePath)) {
				return new ArgumentsDictionary {
				   { PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(nProjectHandle) },
				   { GIT_PROJECT_STORAGE_PATH_KEY, gitProjectStoragePath }
				};
			}
			return null;
		}

		/// <summary>
		/// Gets the parameter for batch execution
		/// </summary>
		/// <param name="gitProjectStoragePath">path to git project</param>
		/// <returns>true if the dialog was confirmed</returns>
		protected bool GetParametersFromDialog(ref string gitProjectStoragePath)
		{
			bool bResult = false;

			using (var initDialog = new GitInitParameters()) {
				if (DialogResult.OK == initDialog.ShowDialog(APEnvironment.FrameForm)) {
					gitProjectStoragePath = initDialog.GitProjectStoragePath;
					bResult = true;
				}
			}

			return bResult;
		}


		private static readonly string[] BATCH_COMMAND = new string[] {
		"Git",
		"Init"
		};
	}
}
