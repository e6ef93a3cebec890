/*
 * Fetches from one remote of a project's repository, with the remote chosen in a dialog or handed
 * over as batch arguments. The base class shows the remote list and builds the project handle and
 * remote name into the arguments. ExecuteBatch then runs the fetch under the engine's
 * lengthy-operation progress, logs the fetch in the Git message view and marks the project dirty.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Remotes
{
    /// <summary>
    /// Fetches from a remote of the project's repository (remote view toolbar).
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_remotes.htm")]
    [TypeGuid("{C47E2B93-6D1A-4E85-A2F9-3B8D5C0E7146}")]
    public class GitFetchCommand : AbstractGitRemoteCommand
    {
        private static readonly string[] BATCH_COMMAND = { "Git", "Fetch" };

        /// <summary>
        /// Reads the same TypeGuid attribute as the base's instance property, so callers can name
        /// this command without an instance.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitFetchCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name => Strings.Commands_Git_Fetch_Name;

        public override Icon SmallIcon => Resources.Ico_Remote_Fetch;

        public override string[] BatchCommand => BATCH_COMMAND;

        /// <summary>
        /// AcceptsRemote also requires Enabled, so while the interlock forbids a fetch, the command
        /// is offered for no remote.
        /// </summary>
        public override bool Enabled => APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Fetch, false);

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitRemoteInfo preselectedRemote)
        {
            return CreateBatchArgumentDictionary<GitFetchParameters>(preselectedRemote);
        }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            // A cancelled dialog yields null arguments, so nothing runs.
            if (argumentsDictionary == null)
            {
                return;
            }
            // The handle is -1 when the arguments hold none; GetRemoteName throws on a missing or
            // blank name before any progress starts.
            int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            string sRemoteName = GetRemoteName(argumentsDictionary);

            IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
            try
            {
                APEnvironment.GitIntegration.GitFetch(nProjectHandle, sRemoteName, progressCallback);
            }
            catch (GitException ex)
            {
                // An expected network or login failure is shown to the user and ends the command;
                // any other Git error falls through, as in the clone and the project settings.
                if (ExceptionService.HandleExpectedExceptions(ex))
                {
                    return;
                }
            }
            finally
            {
                // The finally block closes the progress whether the fetch succeeds, returns early
                // or throws.
                progressCallback?.Finish();
            }
            // Reached only when no expected failure ended the command.
            APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, $"Git Fetch {sRemoteName}"));
            SetProjectDirty(nProjectHandle);
        }
    }
}
