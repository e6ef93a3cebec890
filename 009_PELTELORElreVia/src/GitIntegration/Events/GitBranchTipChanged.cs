/*
 * Internal IGitBranchTipChanged event payload that carries only the affected project's handle, set
 * once at construction.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    internal class GitBranchTipChanged : Git.GitIntegration.Events.IGitBranchTipChanged
    {
        public int ProjectHandle { get; private set; }

        public GitBranchTipChanged(int projectHandle)
        {
            this.ProjectHandle = projectHandle;
        }
    }
}
