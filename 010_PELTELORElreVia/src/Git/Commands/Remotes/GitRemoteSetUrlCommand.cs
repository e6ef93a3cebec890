/*
 * Sets the URL of a remote in two steps. CreateBatchArgumentDictionary has the base class gather
 * the remote from the GitRemoteSetUrlParameters dialog and adds the dialog's URL under
 * REMOTE_URL_KEY. ExecuteBatch reads the handle, remote name and URL back. A value that
 * UtilsService does not accept as a remote URL is taken as a folder path: an existing folder is
 * turned into a URL with PathToUrl, and anything else throws. The URL is then set through the Git
 * integration and logged in its final form, and the project is marked dirty.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Commands.Remotes
{
    /// <summary>
    /// Sets the URL of a remote of the project's repository (remote view toolbar); a folder is
    /// taken as its file URL.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    [TypeGuid("{8A6F3D15-2C94-4B7E-9D08-E5B1A7C4F263}")]
    public class GitRemoteSetUrlCommand : AbstractGitRemoteCommand
    {
        private static readonly string[] BATCH_COMMAND = { "Git", "Remote", "SetUrl" };

        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitRemoteSetUrlCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name => Strings.Commands_Git_Remote_Set_Url_Name;

        public override Icon SmallIcon => Resources.Ico_Remote_Set_URL;

        public override string[] BatchCommand => BATCH_COMMAND;

        public override bool Enabled => APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteSetUrl, false);

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitRemoteInfo preselectedRemote)
        {
            // The URL is stored under REMOTE_URL_KEY, the key ExecuteBatch reads it back from.
            return CreateBatchArgumentDictionary<GitRemoteSetUrlParameters>(preselectedRemote, (dialog, arguments) => arguments.Add(REMOTE_URL_KEY, dialog.RemoteUrl));
        }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }
            int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            string sRemoteName = GetRemoteName(argumentsDictionary);
            // The result of TryGetValue is ignored; a missing key leaves sRemoteUrl null, which
            // both checks below see as an empty string.
            argumentsDictionary.TryGetValue(REMOTE_URL_KEY, out string sRemoteUrl);
            // A value that passes IsValidRemoteUrl is used unchanged; only a rejected value is
            // tried as a folder path.
            if (!UtilsService.IsValidRemoteUrl(sRemoteUrl ?? string.Empty))
            {
                // Not a URL: an existing folder stands for its file URL, anything else is refused.
                sRemoteUrl = LongPathDirectory.Exists(sRemoteUrl ?? string.Empty) ? UtilsService.PathToUrl(sRemoteUrl)
                    : throw new ArgumentException($"Given uri or filepath '{sRemoteUrl}' is invalid.");
            }

            APEnvironment.GitIntegration.GitRemoteSetUrl(nProjectHandle, sRemoteName, sRemoteUrl);
            // The log shows the URL as it was set, so a folder path appears here in its converted
            // URL form.
            APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, $"Git Remote Set-Url {sRemoteName} {sRemoteUrl}"));
            SetProjectDirty(nProjectHandle);
        }
    }
}
