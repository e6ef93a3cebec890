/*
 * Lets the Git integration ask the user how to recover a project's repository storage. Once all
 * system instances are available, the service registers ProvideUserDecision as the recovery
 * strategy decision delegate.
 */
using System.Reactive.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.MessageStorage;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.GitIntegrationWin.UI;

namespace PELTELOR.ElreVia.GitIntegrationWin.ProjectStorageRecovery
{
    [TypeGuid("E7A6DAB7-C785-429B-9B09-1B80A914206F")]
    [SystemInterface("PELTELOR.ElreVia.GitIntegrationWin.ProjectStorageRecovery.ProjectRecoveryService")]
    public class ProjectRecoveryService : ISystemInstanceRequiresInitialization
    {
        #region ISystemInstanceRequiresInitialization
        public void OnAllSystemInstancesAvailable()
        {
            PELTELOR.ElreVia.Git.APEnvironment.GitIntegration.RegisterRecoveryStrategyDecisionDelegate(ProvideUserDecision);
        }
        #endregion

        /// <summary>
        /// Passes the old repository path and the flag saying whether the working tree is already
        /// in use to the prompt, and returns the decision it gives back.
        /// </summary>
        private IRecoveryStrategyDecision ProvideUserDecision(string oldRepositoryPath, bool workingTreeAlreadyInUse)
        {
            return ProjectStorageRecoveryPrompt.ShowPrompt(oldRepositoryPath, workingTreeAlreadyInUse);
        }
    }
}
