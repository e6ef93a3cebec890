/*
 * Public IGitRefChanged event payload that carries only the affected project's handle, which only
 * the constructor sets.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    /// <inheritdoc />
    public class GitRefChanged : Git.GitIntegration.Events.IGitRefChanged
    {
        /// <inheritdoc />
        public int ProjectHandle { get; private set; }

        /// <inheritdoc />
        public GitRefChanged(int projectHandle)
        {
            this.ProjectHandle = projectHandle;
        }
    }
}
