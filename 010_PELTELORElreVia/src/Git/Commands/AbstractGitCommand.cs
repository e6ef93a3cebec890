using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands
{
    /// <summary>
    /// Base of the Git commands: the host's command and batch-command contracts. Run from a menu,
    /// a command asks for its arguments (CreateBatchArgumentDictionary, null = cancelled) and then
    /// runs as in batch mode (ExecuteBatch).
    /// </summary>
    public abstract class AbstractGitCommand : IBatchCommand
    {
        /// <summary>The key under which the host hands over the primary project's handle.</summary>
        public const string PRIMARY_PROJECT_HANDLE_KEY = BatchArguments.PrimaryProjectHandleKey;
        public const string GIT_PROJECT_STORAGE_PATH_KEY = "GitProjectStoragePath";
        public const string REMOTE_NAME_KEY = "RemoteName";

        /// <summary>The key of the command (its TypeGuid attribute); the commands also name it statically.</summary>
        public Guid TypeGuid => TypeGuidAttribute.FromObject(this).Guid;

        public Guid Category => GitCommandCategory.TypeGuid;

        public abstract string Name { get; }

        public virtual string Description => Name;

        public virtual Icon SmallIcon => null;

        public virtual bool Enabled => true;

        /// <summary>By default a command is offered in the main menu, not in context menus.</summary>
        public virtual bool IsVisible(bool bContextMenu)
        {
            return !bContextMenu;
        }

        public abstract string[] BatchCommand { get; }

        /// <summary>The key of this command's prompts.</summary>
        protected string MessageKey => GetType().Name;

        /// <summary>The arguments of a run on the primary project; null when the user cancelled.</summary>
        public virtual ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
        {
            return new ArgumentsDictionary { { PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(ValidatePrimaryProject()) } };
        }

        public abstract void ExecuteBatch(ArgumentsDictionary argumentsDictionary);

        void IBatchCommand.ExecuteBatch(IDictionary<string, string> arguments)
        {
            ExecuteBatch(arguments as ArgumentsDictionary ?? new ArgumentsDictionary(arguments));
        }

        public void Execute(bool bInvokedByContextMenu)
        {
            try
            {
                ExecuteBatch(CreateBatchArgumentDictionary(bInvokedByContextMenu));
            }
            catch (Exception ex)
            {
                APEnvironment.MessageService.Error(string.Format(Strings.CommandItemAdapter_Error_On_Execution_Message, Name, ex.Message), Strings.CommandItemAdapter_Error_On_Execution_Key);
            }
        }

        /// <summary>The project handle of the arguments; -1 when they hold none.</summary>
        public static int TryGetProjectHandle(ArgumentsDictionary argumentsDictionary)
        {
            return TryGetProjectHandle(argumentsDictionary, out int nProjectHandle) ? nProjectHandle : -1;
        }

        public static bool TryGetProjectHandle(ArgumentsDictionary argumentsDictionary, out int nProjectHandle)
        {
            nProjectHandle = -1;
            return argumentsDictionary.TryGetValue(PRIMARY_PROJECT_HANDLE_KEY, out string sHandle) && int.TryParse(sHandle, out nProjectHandle);
        }

        /// <summary>The primary project's handle; throws when there is no primary project.</summary>
        protected int ValidatePrimaryProject()
        {
            if (!HasPrimaryProject())
            {
                throw new InvalidOperationException("There is no primary project.");
            }
            return GetPrimaryProjectHandle();
        }

        protected IProject GetPrimaryProject()
        {
            return APEnvironment.Engine.Projects.PrimaryProject;
        }

        protected bool HasPrimaryProject()
        {
            return GetPrimaryProject() != null;
        }

        /// <summary>The primary project's handle, -1 when there is none.</summary>
        public static int GetPrimaryProjectHandle()
        {
            return APEnvironment.Engine.Projects.PrimaryProject?.Handle ?? -1;
        }

        /// <summary>Marks the project changed, which makes the menus update their enabled states.</summary>
        protected static void SetProjectDirty(int nProjectHandle)
        {
            APEnvironment.Engine.Projects.GetProjectByHandle(nProjectHandle)?.SetDirty();
        }

        public static List<GitBranchInfo> GetBranches(int nProjectHandle, Func<GitBranchInfo, bool> filter)
        {
            return GitBranchInfoCollection.CreateGitBranchInfoCollection(APEnvironment.GitIntegration.GitBranch(nProjectHandle)).Where(filter).ToList();
        }

        public static List<GitBranchInfo> GetNonRemoteBranches(int nProjectHandle)
        {
            return GetBranches(nProjectHandle, branchInfo => !branchInfo.IsRemote);
        }

        /// <summary>The branch HEAD is on, null when there is none.</summary>
        protected static GitBranchInfo GetCurrentBranch(int nProjectHandle)
        {
            return GetBranches(nProjectHandle, branchInfo => branchInfo.IsCurrentRepositoryHead).FirstOrDefault();
        }

        /// <summary>Reports an exception of work that nobody awaits as an error in the message view.</summary>
        protected void HandleAsyncException(Exception exception, string sTitle)
        {
            APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(sTitle + " " + exception.Message, Severity.Error));
        }
    }
}
