using System;
using System.Linq;
using System.Threading.Tasks;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Views;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.Git.Commands
{
	/// <summary>
	/// Implements the Git log command
	/// </summary>
	[TypeGuid("{85992EDB-9FE8-491C-A076-DCC58E59393F}")]
	public class GitLogCommand : AbstractGitCommand
	{
		/// <summary>
		/// Key of the object guid argument
		/// </summary>
		public const string OBJECT_GUID_KEY = "ObjectGuid";

		/// <summary>
		/// Type guid to access the command in the engine configuration file or to register a message id
		/// </summary>
		public static Guid TypeGuid
		{
			get { return ((TypeGuidAttribute)typeof(GitLogCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
		}

		#region ICommand

		/// <summary>
		/// Name of command used in menu resource and COMMANDS macro in command bar resource files
		/// </summary>
		public override string Name
		{
			get { return Strings.Commands_Git_Log_Name; }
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


		#region AbstractGitCommand members

		/// <summary>
		/// Creates the parameter for batch execution
		/// </summary>
		/// <param name="bInvokedByContextMenu">true if the command is invoked from a context menu</param>
		/// <returns>ArgumentsDictionary that specifies the parameters for batch execution</returns>
		/// <exception cref="OperationCanceledException">if the operation has been aborted</exception>
		public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
		{
			int nProjectHandle = ValidatePrimaryProject();

			ArgumentsDictionary argumentsDictionary = new ArgumentsDictionary();
			argumentsDictionary.Add(PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(nProjectHandle));

			if (bInvokedByContextMenu) {
				var project = GetPrimaryProject();
				// Zero nodes means the command came from the message window and logs the whole
				// project; exactly one node logs that object; more is rejected.
				int nSelectedNodes = project.SelectedSVNodes.Length;
				switch (nSelectedNodes) {
					case 0: break; // Selection in Message window
					case 1:
						ISVNode svNode = project.SelectedSVNodes[0];
						Guid objectGuid = svNode.ObjectGuid;
						// An object without a guid cannot be logged on its own, so it is an error
						// rather than a fallback to the full log.
						if (objectGuid.Equals(Guid.Empty)) {
							throw new InvalidOperationException(string.Format("objectGuid: '{0}' is invalid.", objectGuid));
						}
						argumentsDictionary.Add(OBJECT_GUID_KEY, objectGuid.ToString());
						break;
					default:
						throw new InvalidOperationException(string.Format("nSelectedNodes: '{0}' is invalid.", nSelectedNodes));
				}
			}

			return argumentsDictionary;
		}

		/// <summary>
		/// Handles the GitLog-Command
		/// </summary>
		/// <param name="argumentsDictionary"></param>
		/// <exception cref="OperationCanceledException">If the operation was cancelled in the user interface</exception>
		/// <exception cref="InvalidOperationException"> if a mandatory argument is empty, for example the project handle or a parameter is not expected</exception>
		public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
		{
			if (argumentsDictionary == null) {
				return;
			}

			int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
			Guid objectGuid = Guid.Empty;
			string sObjectGuid = "";
			// A missing, unparsable or empty guid all fall back to the full project log.
			bool bResult = (argumentsDictionary.TryGetValue(OBJECT_GUID_KEY, out sObjectGuid) && (Guid.TryParse(sObjectGuid, out objectGuid)) && (objectGuid != Guid.Empty));

			// Not awaited: ExecuteBatch returns before the log is shown, and errors are handled
			// inside GitLogAsyncWrapper.
			GitLogAsyncWrapper(nProjectHandle, bResult ? objectGuid : Guid.Empty);
		}

		#endregion

		/// <summary>
		/// Determines whether the command is visible
		/// </summary>
		public override bool IsVisible(bool bContextMenu)
		{
			if (!bContextMenu) {
				return true;
			}

			// In the context menu the command shows only in the project navigator, for a project
			// with a Git working tree.
			var bIsProjectWindow = (APEnvironment.Engine.Frame.ActiveView is INavigatorControl);
			if (!bIsProjectWindow) {
				return false;
			}

			var project = GetPrimaryProject();
			if (project == null) {
				return false;
			}
			var nProjectHandle = project.Handle;

			var bHasWorkingTree = APEnvironment.GitIntegration.HasGitWorkingTree(nProjectHandle);
			if (!bHasWorkingTree) {
				return false;
			}

			var nSelectedNodes = project.SelectedSVNodes.Length;
			switch (nSelectedNodes) {
				case 0: return true;
				case 1:
					ISVNode svNode = project.SelectedSVNodes[0];
					if (svNode == null) {
						return false;
					}

					// Transient objects are not stored in the working tree, so they have no
					// history to show.
					if (typeof(ITransientObject).IsAssignableFrom(svNode.ObjectType)) {
						return false;
					}

					return APEnvironment.GitIntegration.HasGitWorkingObject(nProjectHandle, svNode.ObjectGuid);
				default:
					return false;
			}
		}


		#region Public methods

		/// <summary>
		/// Runs Git Log command.
		/// </summary>
		/// <param name="nProjectHandle">project handle</param>
		/// <param name="objectGuid">object guid or <see cref="Guid.Empty"/> for the entire log</param>
		public async Task<IGitCommitLog> GitLogAsync(int nProjectHandle, Guid objectGuid)
		{
			var emptyGuid = Guid.Empty;
			if (!emptyGuid.Equals(objectGuid)) {
				// Git log runs on a pool thread so the UI stays responsive; after await the caller
				// continues on the captured UI context.
				return await Task.Run(() => {
					return APEnvironment.GitIntegration.GitLog(nProjectHandle, objectGuid);
				});
			}

			return await Task.Run(() => {
				return APEnvironment.GitIntegration.GitLog(nProjectHandle);
			});
		}

		public async Task GitLogAsyncWrapper(int nProjectHandle, Guid objectGuid)
		{
			// No frame means no UI: the log is read synchronously and written to the message
			// storage instead of a view.
			bool hasGUI = APEnvironment.Engine.Frame != null;

			try {
				IGitCommitLog gitCommitLog = null;
				if (hasGUI) {
					gitCommitLog = await GitLogAsync(nProjectHandle, objectGuid);
				} else {
					var emptyGuid = Guid.Empty;
					gitCommitLog = emptyGuid.Equals(objectGuid) ? APEnvironment.GitIntegration.GitLog(nProjectHandle) : APEnvironment.GitIntegration.GitLog(nProjectHandle, objectGuid);
				}

				var gitCommitInfoList = GitCommitInfoList.CreateGitCommitInfoList(nProjectHandle, objectGuid, gitCommitLog);
				if (hasGUI) {
					ShowLogView(gitCommitInfoList);
				} else {
					ShowMessages(gitCommitInfoList);
				}
			} catch (Exception e) {
				// Nobody awaits this task, so an exception that escaped would go unobserved.
				HandleAsyncException(e, "Git Log Failed!");
			}
		}

		private static void ShowMessages(GitCommitInfoList gitCommitInfoList)
		{
			var messageStorage = APEnvironment.MessageStorage;
			foreach (GitCommitInfo gitCommitInfo in gitCommitInfoList) {
				messageStorage.AddMessage(GitMessageCategory.Instance, GitLogMessage.CreateGitLogMessage(gitCommitInfo.ProjectHandle, gitCommitInfo.GitCommit));
			}
		}

		/// <summary>
		/// Shows the LogView.
		/// </summary>
		/// <param name="gitCommitInfoList">all <see cref="GitCommitInfo"/>s</param>
		public static void ShowLogView(GitCommitInfoList gitCommitInfoList)
		{
			// The view instance key is derived from this command's guid hash, so repeated calls
			// reuse one log view instead of opening new ones.
			var logView = APEnvironment.Engine.Frame.OpenView(LogViewFactory.TypeGuid, TypeGuid.GetHashCode().ToString()) as LogView;
			if (logView != null) {
				logView.SetGitCommitInfoList(gitCommitInfoList);
				APEnvironment.Engine.Frame.UpdateCaption(logView);
			}
		}

		#endregion


		private static readonly string[] BATCH_COMMAND = new string[] {
			"Git",
			"Log"
		};
	}
}
