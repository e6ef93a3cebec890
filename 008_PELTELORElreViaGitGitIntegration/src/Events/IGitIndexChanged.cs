/*
 * Notice that the Git index changed, naming only the affected project's handle.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IGitIndexChanged
    {
        int ProjectHandle { get; }
    }
}
