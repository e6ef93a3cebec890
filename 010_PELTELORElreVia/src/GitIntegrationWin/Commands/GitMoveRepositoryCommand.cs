/*
 * Moves the project's repository in two steps. CreateBatchArgumentDictionary shows a dialog preset
 * with the current path and returns the project handle and destination, or null on cancel.
 * ExecuteBatch checks the destination, moves the repository, logs a message and marks the project
 * dirty. The command is enabled only while the interlock service allows the move.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.GitIntegrationWin.UI;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands
{
    /// <summary>
    /// Command 'Move Repository': moves the project's Git repository to another (empty) folder.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_move_repository.htm")]
    [TypeGuid("{7D3E9A42-B6C1-4F08-93E5-1A8C4F2D6B70}")]
    public class GitMoveRepositoryCommand : AbstractGitCommand
    {
        /// <summary>
        /// This key links the dictionary built from the dialog to the value ExecuteBatch reads.
        /// </summary>
        public const string DESTINATION_PATH_KEY = "DestinationPath";

        private static readonly string[] BATCH_COMMAND = { "Git", "Move", "Repository" };

        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitMoveRepositoryCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name => Strings.Commands_Git_MoveRepository_Name;

        public override string Description => Strings.Commands_Git_MoveRepository_Description;

        public override string[] BatchCommand => BATCH_COMMAND;

        /// <summary>
        /// The interlock service is asked again each time Enabled is read.
        /// </summary>
        public override bool Enabled => APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.MoveRepository, false);

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
        {
            int nProjectHandle = ValidatePrimaryProject();
            using (var dialog = new GitMoveRespositoryParameters())
            {
                dialog.SetSourcePath(APEnvironment.GitIntegration.GetPath(nProjectHandle));
                if (dialog.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
                {
                    // Cancel returns null, and ExecuteBatch returns at once on a null dictionary,
                    // so nothing is moved.
                    return null;
                }
                // The handle is stored as text and read back in ExecuteBatch through
                // TryGetProjectHandle.
                return new ArgumentsDictionary
                {
                    { PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(nProjectHandle) },
                    { DESTINATION_PATH_KEY, dialog.DestinationPath }
                };
            }
        }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }
            int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            // A missing, empty or whitespace destination throws. When the key is missing,
            // sDestinationPath is null and the message shows ''.
            if (!argumentsDictionary.TryGetValue(DESTINATION_PATH_KEY, out string sDestinationPath) || string.IsNullOrWhiteSpace(sDestinationPath))
            {
                throw new ArgumentException($"{DESTINATION_PATH_KEY}: '{sDestinationPath}' is not valid.");
            }

            // If the move throws, no message is logged and the project is not marked dirty; both
            // happen only after the move returns.
            APEnvironment.GitIntegration.GitMoveRepository(nProjectHandle, sDestinationPath);
            APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, $"Git Move Repository {sDestinationPath}"));
            SetProjectDirty(nProjectHandle);
        }
    }
}
