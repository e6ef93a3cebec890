/*
 * Notice that a branch tip moved, naming only the affected project by its handle.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IGitBranchTipChanged
    {
        int ProjectHandle { get; }
    }
}
