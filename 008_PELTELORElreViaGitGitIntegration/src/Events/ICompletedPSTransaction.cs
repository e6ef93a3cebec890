/*
 * Reports a finished project-structure transaction as the handle of the project it ran on plus its
 * list of changes.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface ICompletedPSTransaction
    {
        int ProjectHandle { get; }
        IList<IPSChange> Changes { get; }
    }
}
