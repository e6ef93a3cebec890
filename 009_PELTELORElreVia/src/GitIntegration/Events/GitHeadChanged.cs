/*
 * Public IGitHeadChanged event payload that carries only the affected project's handle, which only
 * the constructor sets.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    /// <inheritdoc />
    public class GitHeadChanged : Git.GitIntegration.Events.IGitHeadChanged
    {
        /// <inheritdoc />
        public int ProjectHandle { get; private set; }

        /// <inheritdoc />
        public GitHeadChanged(int projectHandle)
        {
            this.ProjectHandle = projectHandle;
        }
    }
}
