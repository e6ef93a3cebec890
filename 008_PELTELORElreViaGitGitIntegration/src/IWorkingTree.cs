/*
 * Locates a project's working tree by its handle and full path.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IWorkingTree
    {
        int ProjectHandle { get; }

        string FullPath { get; }
    }
}
