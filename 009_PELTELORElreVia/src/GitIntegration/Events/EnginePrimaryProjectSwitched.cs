/*
 * Event payload for IEnginePrimaryProjectSwitched that carries the old and new primary project
 * handles, both fixed at construction.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    /// <inheritdoc />
    public class EnginePrimaryProjectSwitched : Git.GitIntegration.Events.IEnginePrimaryProjectSwitched
    {
        /// <inheritdoc />
        public int OldProjectHandle { get; private set; } = -1;

        /// <inheritdoc />
        public int NewProjectHandle { get; private set; } = -1;

        /// <inheritdoc />
        public EnginePrimaryProjectSwitched(int oldProjectHandle, int newProjectHandle)
        {
            this.OldProjectHandle = oldProjectHandle;
            this.NewProjectHandle = newProjectHandle;
        }
    }
}
