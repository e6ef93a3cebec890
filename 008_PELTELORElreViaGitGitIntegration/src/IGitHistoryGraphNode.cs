using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// A commit of the history graph with its parent and child nodes.
    /// </summary>
    [ReleasedInterface]
    public interface IGitHistoryGraphNode
    {
        List<IGitHistoryGraphNode> Parents { get; }

        List<IGitHistoryGraphNode> Children { get; }

        IGitHistoryCommit Commit { get; }

        void AddChild(IGitHistoryGraphNode child);

        void AddChilds(List<IGitHistoryGraphNode> childs);

        void AddParent(IGitHistoryGraphNode parent);

        void AddParents(List<IGitHistoryGraphNode> parents);
    }
}
