/*
 * Clones a remote Git repository into a new local project, either from the clone dialog or from a
 * batch argument set. CreateBatchArgumentDictionary refuses to run while a primary project exists,
 * shows the dialog and stores the non-empty answers under fixed keys. ExecuteBatch reads those
 * keys back, validates each value and passes them to GitClone. GitClone runs the integration's
 * clone under a lengthy-operation progress callback, marks the new project dirty and records a
 * clone message. Enabled and AcceptsRemote both answer with the interlock decision for the clone
 * action.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git;
using static PELTELOR.ElreVia.Git.APEnvironment;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.Commands.Remotes;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands.Remotes
{
    /// <summary>
    /// The static TypeGuid property reads this attribute back through reflection, so the
    /// registration GUID always matches the value written here.
    /// </summary>
    [TypeGuid("{563FC872-DC0A-463C-AED0-3028E8076915}")]
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_git_clone.htm")]
    public class GitCloneCommand : AbstractGitRemoteCommand
    {
        /// <summary>
        /// Guid to register this command
        /// </summary>
        ///
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitCloneCommand).GetCustomAttributes(typeof(TypeGuidAttribute), inherit: false)[0]).Guid;
        /// <summary>
        /// Argument key for the local project location
        /// </summary>
        ///
        public const string PROJECT_LOCATION_KEY = "ProjectLocation";
        /// <summary>
        /// Argument key for the local project name
        /// </summary>
        ///
        public const string PROJECT_NAME_KEY = "ProjectName";
        /// <summary>Ctor.</summary>
        public GitCloneCommand() { }
        ///
            /// <see href="ElreVia.CommandService.ICommand.Name"/>
        ///
        public override string Name => Strings.Commands_Git_Clone_Name;
        /// <summary>
        /// <see cref="ElreVia.CommandService.ICommand.Enabled"/>
        /// </summary>
        public override bool Enabled => APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Clone, false);
        /// <summary>
        /// <see cref="AbstractGitCommand.BatchCommand"/>
        /// </summary>
        public override string[] BatchCommand => BATCH_COMMAND;
        /// <summary>
        /// <see cref="AbstractGitCommand.CreateBatchArgumentDictionary"/>
        /// </summary>
        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
        {
            // Cloning is allowed only when no primary project is open; otherwise the command
            // throws before any dialog is shown.
            if (HasPrimaryProject())
            {
                throw new System.InvalidOperationException("Primary project is already there.");
            }

            int nPrimaryProjectHandle = AbstractGitCommand.GetPrimaryProjectHandle();

            // Only a negative handle passes; any handle of 0 or more counts as an existing primary
            // project and is rejected.
            if (nPrimaryProjectHandle >= 0)
            {
                throw new System.InvalidOperationException($"nPrimaryProjectHandle: '{nPrimaryProjectHandle}' is invalid.");
            }

            string projectLocation = null;
            string projectName = null;
            string sourceUrl = null;
            string gitProjectStoragePath = null;
            ArgumentsDictionary argumentsDictionary = null;

            // If the user cancels the dialog, the dictionary stays null and is returned as null,
            // which ExecuteBatch treats as nothing to do.
            if (GetParametersFromDialog(ref projectLocation, ref projectName, ref sourceUrl, ref gitProjectStoragePath))
            {
                argumentsDictionary = new ArgumentsDictionary();

                // Empty values are left out rather than stored as empty strings, so ExecuteBatch
                // sees them as missing keys.
                if (!string.IsNullOrEmpty(projectLocation)) argumentsDictionary.Add(PROJECT_LOCATION_KEY, projectLocation);
                if (!string.IsNullOrEmpty(projectName)) argumentsDictionary.Add(PROJECT_NAME_KEY, projectName);
                if (!string.IsNullOrEmpty(sourceUrl)) argumentsDictionary.Add(REMOTE_URL_KEY, sourceUrl);
                if (!string.IsNullOrEmpty(gitProjectStoragePath)) argumentsDictionary.Add(GIT_PROJECT_STORAGE_PATH_KEY, gitProjectStoragePath);
            }

            return argumentsDictionary;
        }
        /// <summary>
        /// <see cref="AbstractGitCommand.ExecuteBatch"/>
        /// </summary>
        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            // A null dictionary, such as the one returned after a cancelled dialog, ends the
            // command silently.
            if (argumentsDictionary == null)
            {
                return;
            }

            string projectLocation = string.Empty;
            // A missing key is normalised to an empty string, so the check below reports it as an
            // invalid location instead of failing elsewhere.
            if (!argumentsDictionary.TryGetValue(PROJECT_LOCATION_KEY, out projectLocation))
            {
                projectLocation = string.Empty;
            }

            if (string.IsNullOrWhiteSpace(projectLocation) || !FileSystemService.IsValidPath(projectLocation))
            {
                throw new System.ArgumentException($"projectLocation: '{projectLocation}' is not valid.");
            }

            string projectName = string.Empty;
            if (!argumentsDictionary.TryGetValue(PROJECT_NAME_KEY, out projectName))
            {
                projectName = string.Empty;
            }

            if (string.IsNullOrWhiteSpace(projectName))
            {
                throw new System.ArgumentException($"projectName: '{projectName}' is not valid.");
            }

            string sourceUrl = string.Empty;
            if (!argumentsDictionary.TryGetValue(REMOTE_URL_KEY, out sourceUrl))
            {
                sourceUrl = string.Empty;
            }

            // The URL must pass the same remote URL check that the dialog applied before storing
            // it.
            if (string.IsNullOrWhiteSpace(sourceUrl) || !UtilsService.IsValidRemoteUrl(sourceUrl))
            {
                throw new System.ArgumentException($"sourceUrl: '{sourceUrl}' is not valid.");
            }

            string gitProjectStoragePath;
            if (!argumentsDictionary.TryGetValue(GIT_PROJECT_STORAGE_PATH_KEY, out gitProjectStoragePath))
            {
                gitProjectStoragePath = string.Empty;
            }

            // An empty or missing storage path is not rejected here by itself;
            // IsValidEmptyGitProjectStoragePath decides, and any result other than OK throws.
            if (FileSystemService.IsValidEmptyGitProjectStoragePath(gitProjectStoragePath) != FileSystemService.ValidationResult.OK)
            {
                throw new System.ArgumentException($"gitProjectStoragePath: '{gitProjectStoragePath}' is not valid.");
            }

            GitClone(projectLocation, projectName, sourceUrl, gitProjectStoragePath);
        }
        /// <summary>
        /// <see cref="AbstractGitRemoteCommand.AcceptsRemote"/>
        /// </summary>
        ///
        public override bool AcceptsRemote(GitRemoteInfo remoteInfo)
        {
            return Enabled;
        }
        /// <summary>
        /// Displays the Clone Dialog and retrieves the parameters for Clone
        /// </summary>
        /// <returns>is true if the user has confirmed the dialog, else it returns false</returns>
        /// <remarks>
        /// UI based
        /// </remarks>
        ///
        protected static bool GetParametersFromDialog(ref string projectLocation, 
            ref string projectName, 
            ref string sourceUrl, 
            ref string gitProjectStoragePath)
        {
            bool confirmed = false;
            using (GitCloneParameters checkoutParams = new GitCloneParameters())
            {
                // The dialog is owned by the main frame window; only OK copies values out, and on
                // any other result the ref arguments keep what the caller passed in.
                if (checkoutParams.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
                {
                    projectLocation = checkoutParams.ProjectLocation;
                    projectName = checkoutParams.ProjectName;
                    gitProjectStoragePath = checkoutParams.GitProjectStoragePath;

                    // Text that passes as a remote URL is used as is, unless it also names an
                    // existing local directory; that case, and any text that is not a valid URL,
                    // is converted with PathToUrl, so a folder path typed into the dialog reaches
                    // the clone in URL form.
                    if (UtilsService.IsValidRemoteUrl(checkoutParams.SourceUrl) && !Utilities.LongPathDirectory.Exists(checkoutParams.SourceUrl))
                    {
                        sourceUrl = checkoutParams.SourceUrl;
                    }
                    else
                    {
                        sourceUrl = UtilsService.PathToUrl(checkoutParams.SourceUrl);
                    }

                    confirmed = true;
                }
            }

            return confirmed;
        }
        /// <summary>
        /// Core implementation of git clone
        /// </summary>
        ///
        /// <remarks>
        /// No UI dependency
        /// </remarks>
        ///
        public void GitClone(string projectLocation, string projectName, string sourceUrl, string gitProjectStoragePath)
        {
            IWorkingTree workingTree = null;
            // The callback is finished in the finally block on every path, including the early
            // return after a handled error and any exception that propagates.
            IProgressCallback progcall = Engine.StartLengthyOperation();
            try
            {
                workingTree = APEnvironment.GitIntegration.GitClone(projectLocation, projectName, sourceUrl, gitProjectStoragePath, progcall);
            }
            catch (Git.GitIntegration.GitException exc)
            {
                // Only GitException is caught; an expected error is reported through the exception
                // service and ends the method without marking the project or adding a message.
                if (ExceptionService.HandleExpectedExceptions(exc))
                {
                    return;
                }
            }
            finally
            {
                if (progcall != null)
                {
                    progcall.Finish();
                }
            }

            // After a successful clone, the new project is marked dirty by its handle, and a
            // message with the location, name and source URL is added to the Git message category.
            SetProjectDirty(workingTree.ProjectHandle);

            GitCloneMessage cloneMessage = GitCloneMessage.CreateGitCloneMessage(projectLocation, projectName, sourceUrl);
            MessageStorage.AddMessage(GitMessageCategory.Instance, cloneMessage);
        }

        /// <summary>
        /// The batch command
        /// </summary>
        ///
        private static readonly string[] BATCH_COMMAND = new string[] { "Git", "Clone" };
    }
}
