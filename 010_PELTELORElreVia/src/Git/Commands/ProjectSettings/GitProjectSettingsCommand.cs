using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Views.ProjectSettings;
using PELTELOR.ElreVia.GitIntegrationWin;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.ProjectSettings
{
    /// <summary>
    /// Menu command that opens the project's version-control settings view.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_project_settings.htm")]
    [TypeGuid("{FF3DAE5B-523D-4F34-9DCA-6C1C029AC6FB}")]
    public class GitProjectSettingsCommand : AbstractGitCommand
    {
        private static readonly string[] BATCH_COMMAND = new string[] { "Git", "Project", "Settings" };

        /// <summary>
        /// Gets the type unique identifier for GitProjectSettingsCommand
        /// </summary>
        /// <value>The type unique identifier for GitProjectSettingsCommand</value>
        public new static System.Guid TypeGuid
        {
            get
            {
                object[] attributes = typeof(GitProjectSettingsCommand).GetCustomAttributes(typeof (TypeGuidAttribute), false);
                // Assumes the TypeGuid attribute on this class; without it indexing throws.
                return ((TypeGuidAttribute)attributes[0]).Guid;
            }
        }

        public GitProjectSettingsCommand() : base()
        {
        }

        /// <summary>
        /// Gets the Shell resource of this command.
        /// </summary>
        /// <value>The name.</value>
        /// <UsedInElreviaVersion>3.5.14.0</UsedInElreviaVersion>
        public override string Name
        {
            get
            {
                return Strings.Commands_Git_ProjectSettings_Name;
            }
        }

        /// <summary>
        /// Gets a boolean indicating if the command will be executed, if enabled
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        /// <UsedInElreviaVersion>3.5.14.0</UsedInElreviaVersion>
        public override bool Enabled => APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.ProjectSettings, false);

        /// <summary>
        /// Gets the name of the batch command.<br />
        /// </summary>
        /// <value>The name of the batch command.</value>
        /// <UsedInElreviaVersion>3.5.14.0</UsedInElreviaVersion>
        public override string[] BatchCommand => BATCH_COMMAND;

        /// <summary>
        /// Asks the command whether it should be visible.
        /// </summary>
        /// <param name="bContextMenu">Specifies whether the command should be shown in the context menu or the main menu. If true, the command should be displayed in the context menu.</param>
        /// <returns>True if the command should be visible, False otherwise</returns>
        public override bool IsVisible(bool bContextMenu)
        {
            // Offered only in the main menu, never in context menus.
            return !bContextMenu;
        }

        /// <summary>
        /// Executes this command as a <i>CommandBatch</i>. The batch command name can be found in BatchCommand.
        /// </summary>
        /// <param name="argumentsDictionary">ArgumentsDictionary for the command batch.</param>
        /// <UsedInElreviaVersion>3.5.14.0</UsedInElreviaVersion>
        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            // Same contract as other batch commands: a null dictionary means nothing to do.
            if (argumentsDictionary == null)
            {
                return;
            }

            // The handle is used only for the log message; the view itself is opened without it.
            int projectHandle = TryGetProjectHandle(argumentsDictionary);

            GitProjectSettings(projectHandle);
        }

        /// <summary>
        /// The command logic for open git project settings.
        /// </summary>
        /// <param name="projectHandle">The project handle.</param>
        public void GitProjectSettings(int projectHandle)
        {
            IProgressCallback progressCallback = null;

            try
            {
                //we are executing now a lengthy operation on the primary project
                progressCallback = APEnvironment.Engine.StartLengthyOperation();
                progressCallback.NextTask("Open Git Project Settings View.", 1, string.Empty);

                // Inner try so expected Git errors can end the command quietly while the outer
                // finally still closes the progress.
                try
                {
                    ShowProjectSettingsView();
                }
                catch (GitException ex)
                {
                    // When the error counts as expected the method returns before logging;
                    // otherwise execution falls through and the message is still logged.
                    if (ExceptionService.HandleExpectedExceptions(ex))
                    {
                        return;
                    }
                }

                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance,
                    GitMessage.CreateGitMessage(projectHandle, $"Git Project Settings"));
            }
            finally
            {
                //this lets the engineering know, that the lengthy operation is done
                progressCallback?.Finish();
            }
        }

        /// <summary>
        /// Shows the project settings view.
        /// </summary>
        public static void ShowProjectSettingsView()
        {
            // The key is this command's TypeGuid hash, so repeated calls pass the same key; the
            // caption is updated only when the returned view is a ProjectSettingsView.
            if (APEnvironment.Engine.Frame.OpenView(ProjectSettingsViewFactory.TypeGuid, TypeGuid.GetHashCode().ToString()) is ProjectSettingsView projectSettingsView)
            {
                APEnvironment.Engine.Frame.UpdateCaption(projectSettingsView);
            }
        }
    }
}
