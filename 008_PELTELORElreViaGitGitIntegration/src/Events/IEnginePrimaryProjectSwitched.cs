/*
 * Announces a completed switch of the primary project, with the same old and new handle pair as
 * the before-switch event.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IEnginePrimaryProjectSwitched
    {
        int OldProjectHandle { get; }
        int NewProjectHandle { get; }
    }
}
