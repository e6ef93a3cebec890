using System.Drawing;
using System.Windows.Forms;
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Commands.Remotes
{
    /// <summary>
    /// Menu command that asks for a remote name and address, registers the remote with the project,
    /// logs it and marks the project changed.
    /// </summary>
    [TypeGuid("{4D9ACB16-6F8A-4644-989D-DB4B2F76B93C}")]
    public class GitRemoteAddCommand : AbstractGitRemoteCommand
    {
        /// <summary>
        /// Path under which batch scripts invoke this command.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = new string[] { "Git", "Remote", "Add" };

        /// <summary>
        /// Gets the type unique identifier for GitRemoteAddCommand
        /// </summary>
        /// <value>The type unique identifier for GitRemoteAddCommand</value>
        public static Guid TypeGuid
        {
            get
            {
                object[] attributes = typeof(GitRemoteAddCommand).GetCustomAttributes(
                    typeof(TypeGuidAttribute),
                    false);
                // Assumes the TypeGuid attribute on this class; without it indexing throws.
                return ((TypeGuidAttribute)attributes[0]).Guid;
            }
        }

        public GitRemoteAddCommand() : base()
        {
        }

        /// <summary>
        /// Gets the Shell resource of this command.
        /// </summary>
        /// <value>The name.</value>
        /// <UsedInElreviaVersion>2.1.0.0</UsedInElreviaVersion>
        public override string Name => Strings.Commands_Git_Remote_Add_Name;

        /// <summary>
        /// Gets the small icon used in toolbars, lists and the main menu.<br />
        /// <b>Important:</b>This icon must have the size of 16x16 pixels.
        /// </summary>
        /// <value>The small icon.</value>
        /// <UsedInElreviaVersion>2.1.0.0</UsedInElreviaVersion>
        public override Icon SmallIcon => Resources.Ico_Remote_Add;

        /// <summary>
        /// Gets the name of the batch command.<br />
        /// </summary>
        /// <value>The name of the batch command.</value>
        /// <UsedInElreviaVersion>2.3.5.0</UsedInElreviaVersion>
        public override string[] BatchCommand => BATCH_COMMAND;

        /// <summary>
        /// Gets a boolean indicating if the command will be executed, if enabled
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled =>
            APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RemoteAdd, false);

        /// <summary>
        /// Executes this command as a <i>CommandBatch</i>. The batch command name can be found in BatchCommand.
        /// </summary>
        /// <param name="argumentsDictionary">ArgumentsDictionary for the command batch.</param>
        /// <exception cref="System.InvalidOperationException">
        /// sRemoteName: '" + sRemoteName + "' is not valid.
        /// or
        /// sRemoteUrl: '" + sRemoteUrl + "' is not valid.
        /// </exception>
        /// <UsedInElreviaVersion>2.3.5.0</UsedInElreviaVersion>
        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }

            // Declared outside try so finally can close the progress only when it was actually
            // started.
            IProgressCallback progressCallback = null;
            try
            {
                //we are executing now a lengthy operation on the primary project
                progressCallback = APEnvironment.Engine.StartLengthyOperation();
                progressCallback.NextTask("Adding to index.", 1, string.Empty);

                int iProjectHandle = TryGetProjectHandle(argumentsDictionary);

                // A missing key becomes an empty string so missing and blank names fail through
                // the same check.
                if (!argumentsDictionary.TryGetValue(REMOTE_NAME_KEY, out string remoteName))
                {
                    remoteName = string.Empty;
                }

                // Name and URL are checked before GitRemoteAdd so a bad argument never reaches the
                // repository.
                if (string.IsNullOrWhiteSpace(remoteName))
                {
                    throw new InvalidOperationException($"sRemoteName: '{remoteName}' is not valid.");
                }

                if (!argumentsDictionary.TryGetValue(REMOTE_URL_KEY, out string remoteUrl))
                {
                    remoteUrl = string.Empty;
                }

                if (string.IsNullOrWhiteSpace(remoteUrl))
                {
                    throw new InvalidOperationException($"sRemoteUrl: '{remoteUrl}' is not valid.");
                }

                IGitRemote gitRemote = APEnvironment.GitIntegration.GitRemoteAdd(iProjectHandle, remoteName,
                    remoteUrl);

                // The log uses the name and URL returned by GitRemoteAdd, not the raw arguments.
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance,
                    GitMessage.CreateGitMessage(iProjectHandle, $"Git Remote Add {gitRemote.Name} {gitRemote.Url}"));

                // Marks the project changed only after the remote was added; a throw above leaves
                // it untouched.
                SetProjectDirty(iProjectHandle);
            }
            finally
            {
                //this lets the engineering know, that the lengthy operation is done
                progressCallback?.Finish();
            }
        }

        /// <summary>
        /// Creates an arguments dictionary for calling the batch command
        /// </summary>
        /// <param name="bInvokedByContextMenu">Indicates if the command is invoked via the main menu or the context menu</param>
        /// <returns>ArgumentsDictionary to be called with ExecuteBatch</returns>
        /// <UsedInElreviaVersion>2.3.5.0</UsedInElreviaVersion>
        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
        {
            ArgumentsDictionary argumentsDictionary = null;

            // A null dictionary is returned when the dialog is cancelled, which ExecuteBatch
            // treats as nothing to do.
            if (GetParametersFromDialog(out string remoteName, out string remoteUrl))
            {
                // The primary project is validated only after the user confirms, so a cancelled
                // dialog never triggers project checks.
                int projectHandle = ValidatePrimaryProject();

                argumentsDictionary = new ArgumentsDictionary { { PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(projectHandle) } };

                // Empty values are left out rather than stored, so ExecuteBatch sees a missing key
                // and rejects it with the same message as a blank one.
                if (!string.IsNullOrEmpty(remoteName))
                {
                    argumentsDictionary.Add(REMOTE_NAME_KEY, remoteName);
                }

                if (!string.IsNullOrEmpty(remoteUrl))
                {
                    argumentsDictionary.Add(REMOTE_URL_KEY, remoteUrl);
                }
            }

            return argumentsDictionary;
        }

        /// <summary>
        /// Gets a flag indicating whether this command accepts the given <paramref name="remoteInfo"/> and should
        /// get the context menus items in the remote view.
        /// </summary>
        /// <param name="remoteInfo">The remote association.</param>
        /// <returns>True if the command wants to get context menu items in the remote view; otherwise, false.</returns>
        public override bool AcceptsRemote(GitRemoteInfo remoteInfo)
        {
            // The remote view shows this entry for every remote whenever the command is enabled;
            // the given remote is not inspected.
            return Enabled;
        }

        /// <summary>
        /// Gets the parameters for the Git Remote Add <br />
        /// </summary>
        /// <param name="sRemoteName">The name of the new remote repository.</param>
        /// <param name="sRemoteUrl">The remote url</param>
        /// <returns>true if the user accepted the parameters; otherwise false</returns>
        /// <exception cref="System.ArgumentException">
        /// Given uri or filepath '" + sPath + "' is invalid.
        /// </exception>
        protected static bool GetParametersFromDialog(out string sRemoteName, out string sRemoteUrl)
        {
            // default is false
            bool bDone = false;
            // Both outs stay null when the dialog is cancelled; callers must check the return
            // value before using them.
            sRemoteName = null;
            sRemoteUrl = null;
            using (GitRemoteAddParameters hAddParam = new GitRemoteAddParameters())
            {
                //show dialog Add Remote
                DialogResult result = hAddParam.ShowDialog(APEnvironment.FrameForm);
                if (result == DialogResult.OK)
                {
                    sRemoteName = hAddParam.RemoteName;
                    // A valid remote URL is passed on unchanged; only when it is not a URL is the
                    // text treated as a local folder.
                    if (UtilsService.IsValidRemoteUrl(hAddParam.RemotePath))
                    {
                        sRemoteUrl = hAddParam.RemotePath;
                        bDone = true;
                    }
                    //check if the filepath exists on the system
                    else if (LongPathDirectory.Exists(hAddParam.RemotePath))
                    {
                        // An existing folder is turned into a URL, so the batch arguments always
                        // carry a URL, never a raw path.
                        sRemoteUrl = UtilsService.PathToUrl(hAddParam.RemotePath);
                        bDone = true;
                    }
                    else
                    {
                        // Anything that is neither a URL nor an existing folder throws instead of
                        // returning false, so a cancelled dialog and bad input stay
                        // distinguishable.
                        throw new ArgumentException($"Given uri or filepath '{hAddParam.RemotePath}' is invalid.");
                    }
                }
            }

            return bDone;
        }
    }
}
