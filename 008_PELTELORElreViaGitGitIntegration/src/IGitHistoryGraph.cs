/*
 * The commit graph of the project given by ProjectHandle. Its nodes can be reached through Nodes,
 * the indexer and enumeration. GetNode finds the node that holds a given commit. OrderBy takes no
 * argument and returns nothing, so any ordering it does applies to the graph itself.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The commit graph of a project's repository.
    /// </summary>
    [ReleasedInterface]
    public interface IGitHistoryGraph : IEnumerable<IGitHistoryGraphNode>
    {
        List<IGitHistoryGraphNode> Nodes { get; }

        int Count { get; }

        int ProjectHandle { get; }

        void Add(IGitHistoryGraphNode nodeToAdd);

        void AddRange(List<IGitHistoryGraphNode> nodes);

        bool Contains(IGitHistoryGraphNode node);

        IGitHistoryGraphNode this[int i] { get; }

        IGitHistoryGraphNode GetNode(IGitHistoryCommit info);

        void OrderBy();
    }
}
