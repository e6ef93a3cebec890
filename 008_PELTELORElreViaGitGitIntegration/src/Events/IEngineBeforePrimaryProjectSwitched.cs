/*
 * Announces a coming switch of the primary project, carrying the handles of the outgoing and
 * incoming projects.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IEngineBeforePrimaryProjectSwitched
    {
        int OldProjectHandle { get; }
        int NewProjectHandle { get; }
    }
}
