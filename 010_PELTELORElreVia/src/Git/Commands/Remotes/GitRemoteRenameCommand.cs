/*
 * Renames a remote of a project's repository in two steps. CreateBatchArgumentDictionary has the
 * base class fill the arguments from the GitRemoteRenameParameters dialog and adds the dialog's
 * new name under NEW_REMOTE_NAME_KEY. ExecuteBatch reads the project handle, the old name and the
 * new name, renames through the Git integration, logs the action and marks the project dirty. The
 * new name must be present and not blank before any rename is attempted.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Remotes
{
    /// <summary>
    /// Renames a remote of the project's repository (remote view toolbar).
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    [TypeGuid("{5D2A9C81-4E7B-4F16-B3A8-6C1E0D9F2B47}")]
    public class GitRemoteRenameCommand : AbstractGitRemoteCommand
    {
        private static readonly string[] BATCH_COMMAND = { "Git", "Remote", "Rename" };
        /// <summary>
        /// Public key for the new name, shared by the dialog callback that writes it and
        /// ExecuteBatch that reads it; batch callers must use the same key.
        /// </summary>
        public const string NEW_REMOTE_NAME_KEY = "NewRemoteName";

        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitRemoteRenameCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name => Strings.Commands_Git_Remote_Rename_Name;

        public override Icon SmallIcon => Resources.Ico_Remote_Rename;

        public override string[] BatchCommand => BATCH_COMMAND;

        public override bool Enabled => APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteRename, false);

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitRemoteInfo preselectedRemote)
        {
            // This callback is what puts the new name into the arguments; without it ExecuteBatch
            // would find no NEW_REMOTE_NAME_KEY and throw.
            return CreateBatchArgumentDictionary<GitRemoteRenameParameters>(preselectedRemote, (dialog, arguments) => arguments.Add(NEW_REMOTE_NAME_KEY, dialog.NewRemoteName));
        }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }
            int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            string sRemoteName = GetRemoteName(argumentsDictionary);
            // A missing key and a blank value such as "  " both throw before the Git integration
            // is called; with a missing key the message shows an empty name, because TryGetValue
            // leaves the out string null.
            if (!argumentsDictionary.TryGetValue(NEW_REMOTE_NAME_KEY, out string sNewRemoteName) || string.IsNullOrWhiteSpace(sNewRemoteName))
            {
                throw new InvalidOperationException($"sNewRemoteName: '{sNewRemoteName}' is not valid.");
            }

            IGitRemote gitRemote = APEnvironment.GitIntegration.GitRemoteRename(nProjectHandle, sRemoteName, sNewRemoteName);
            // The log uses gitRemote.Name, the name on the remote the Git integration returns,
            // rather than the requested sNewRemoteName.
            APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, $"Git Remote Rename {sRemoteName} {gitRemote.Name}"));
            SetProjectDirty(nProjectHandle);
        }
    }
}
