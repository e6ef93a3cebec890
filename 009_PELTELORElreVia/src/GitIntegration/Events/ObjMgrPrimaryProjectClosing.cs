/*
 * Adapts ProjectClosingEventArgs to IObjMgrPrimaryProjectClosing. The project handle is read from
 * the wrapped arguments, and Cancel hands the GitException on to them.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git.GitIntegration;

    internal class ObjMgrPrimaryProjectClosing : Git.GitIntegration.Events.IObjMgrPrimaryProjectClosing
    {
        private readonly ProjectClosingEventArgs m_projectClosingEventArgs;

        public ObjMgrPrimaryProjectClosing(ProjectClosingEventArgs e)
        {
            this.m_projectClosingEventArgs = e;
        }

        /// <summary>
        /// Read from the wrapped arguments on each access, not copied.
        /// </summary>
        public int ProjectHandle => this.m_projectClosingEventArgs.ProjectHandle;

        public void Cancel(GitException ex)
        {
            // Passes ex on unchanged, even when it is null.
            this.m_projectClosingEventArgs.Cancel(ex);
        }
    }
}
