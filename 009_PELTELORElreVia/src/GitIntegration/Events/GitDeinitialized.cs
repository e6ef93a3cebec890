namespace PELTELOR.ElreVia.GitIntegration.Events
{
    /// <summary>
    /// Event message: the working tree of a project is about to be removed (git deinit).
    /// </summary>
    public class GitDeinitialized : Git.GitIntegration.Events.IGitDeinitialized
    {
        public int ProjectHandle { get; private set; }

        public GitDeinitialized(int projectHandle)
        {
            this.ProjectHandle = projectHandle;
        }
    }
}
