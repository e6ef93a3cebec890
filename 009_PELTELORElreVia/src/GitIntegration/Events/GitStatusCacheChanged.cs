/*
 * Public IGitStatusCacheChanged event payload that carries only the affected project's handle,
 * which only the constructor sets.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    /// <inheritdoc />
    public class GitStatusCacheChanged : Git.GitIntegration.Events.IGitStatusCacheChanged
    {
        /// <inheritdoc />
        public int ProjectHandle { get; private set; }

        /// <inheritdoc />
        public GitStatusCacheChanged(int projectHandle)
        {
            this.ProjectHandle = projectHandle;
        }
    }
}
