/*
 * Public IGitIndexChanged event payload that carries only the affected project's handle, which
 * only the constructor sets.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    /// <inheritdoc />
    public class GitIndexChanged : Git.GitIntegration.Events.IGitIndexChanged
    {
        /// <inheritdoc />
        public int ProjectHandle { get; private set; }

        /// <inheritdoc />
        public GitIndexChanged(int projectHandle)
        {
            this.ProjectHandle = projectHandle;
        }
    }
}
