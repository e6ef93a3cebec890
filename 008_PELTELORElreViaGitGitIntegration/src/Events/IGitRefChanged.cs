/*
 * Notice that a Git reference changed in the project given by its handle.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IGitRefChanged
    {
        int ProjectHandle { get; }
    }
}
