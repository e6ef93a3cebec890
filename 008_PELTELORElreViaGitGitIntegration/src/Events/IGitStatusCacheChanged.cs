/*
 * Notice that a project's Git status cache changed, identified by its handle alone.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IGitStatusCacheChanged
    {
        int ProjectHandle { get; }
    }
}
