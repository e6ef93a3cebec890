/*
 * Notice that Git is being taken off a project, identified only by its handle.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IGitDeinitialized
    {
        int ProjectHandle { get; }
    }
}
