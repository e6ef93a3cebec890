/*
 * Event payload for IEngineBeforePrimaryProjectSwitched that holds the outgoing and incoming
 * primary project handles, both fixed at construction.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    /// <inheritdoc />
    public class EngineBeforePrimaryProjectSwitched : Git.GitIntegration.Events.IEngineBeforePrimaryProjectSwitched
    {
        /// <inheritdoc />
        public int OldProjectHandle { get; private set; }

        /// <inheritdoc />
        public int NewProjectHandle { get; private set; }

        /// <inheritdoc />
        public EngineBeforePrimaryProjectSwitched(int oldProjectHandle, int newProjectHandle)
        {
            // The handles are stored without checks, so the old and new handle may be equal.
            this.OldProjectHandle = oldProjectHandle;
            this.NewProjectHandle = newProjectHandle;
        }
    }
}
