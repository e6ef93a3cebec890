/*
 * Removes a named remote from a project's repository in two steps. CreateBatchArgumentDictionary
 * has the base class gather arguments through the GitRemoteRemoveParameters dialog and the
 * preselected remote. ExecuteBatch reads the project handle and remote name back out of that
 * dictionary, removes the remote through the Git integration, logs the action in the Git message
 * category and marks the project dirty.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Remotes
{
    /// <summary>
    /// Removes a remote from the project's repository (remote view toolbar).
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    [TypeGuid("{3B8E1F24-7A5C-4D92-8E61-0F4C2B7D9A35}")]
    public class GitRemoteRemoveCommand : AbstractGitRemoteCommand
    {
        /// <summary>
        /// Path under which the command is reached in batch form; BatchCommand hands out this one
        /// shared array.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = { "Git", "Remote", "Remove" };

        /// <summary>
        /// Reads the GUID from the class's own TypeGuid attribute; indexing [0] throws if the
        /// attribute is not present.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitRemoteRemoveCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name => Strings.Commands_Git_Remote_Remove_Name;

        public override Icon SmallIcon => Resources.Ico_Remote_Delete;

        public override string[] BatchCommand => BATCH_COMMAND;

        public override bool Enabled => APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteRemove, false);

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitRemoteInfo preselectedRemote)
        {
            return CreateBatchArgumentDictionary<GitRemoteRemoveParameters>(preselectedRemote);
        }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            // A null dictionary ends the command without removing, logging or dirtying anything.
            if (argumentsDictionary == null)
            {
                return;
            }
            int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            string sRemoteName = GetRemoteName(argumentsDictionary);

            APEnvironment.GitIntegration.GitRemoteRemove(nProjectHandle, sRemoteName);
            // The message is logged only after GitRemoteRemove returns, so an exception from it
            // leaves no log entry and the project is not marked dirty.
            APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, $"Git Remote Remove {sRemoteName}"));
            SetProjectDirty(nProjectHandle);
        }
    }
}
