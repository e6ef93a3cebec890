/*
 * Describes a storage update for one project, with the added, modified and deleted node sets
 * alongside a HasDetailedChanges flag.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IStorageUpdated
    {
        int ProjectHandle { get; }

        bool HasDetailedChanges { get; }

        IEnumerable<IGitNode> AddedNodes { get; }

        IEnumerable<IGitNode> ModifiedNodes { get; }

        IEnumerable<IGitNode> DeletedNodes { get; }
    }
}
