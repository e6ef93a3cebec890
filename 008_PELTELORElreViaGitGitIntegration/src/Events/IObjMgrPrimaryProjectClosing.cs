/*
 * Closing notice for the primary project that, unlike the other events, also offers Cancel, which
 * takes a GitException.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IObjMgrPrimaryProjectClosing
    {
        int ProjectHandle { get; }
        void Cancel(GitException ex);
    }
}
