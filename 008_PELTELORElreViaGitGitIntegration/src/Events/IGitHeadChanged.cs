/*
 * Notice that HEAD changed in a project, carrying just that project's handle.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IGitHeadChanged
    {
        int ProjectHandle { get; }
    }
}
