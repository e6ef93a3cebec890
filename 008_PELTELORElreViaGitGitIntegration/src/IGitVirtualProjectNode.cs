using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Node of the virtual project, joining the current and previous Git versions of one object.
    /// </summary>
    [ReleasedInterface]
    public interface IGitVirtualProjectNode
    {
        /// <summary>
        /// Gets a boolean value indicating whether the node is a provided default value of the interface.
        /// </summary>
        /// <value>A boolean value indicating whether the node is a provided default value of the interface.</value>
        bool IsNull { get; }

        /// <summary>
        /// Gets a boolean value indicating whether the node is the virtual project root node.
        /// </summary>
        /// <value>A boolean value indicating whether the node is the virtual project root node.</value>
        bool IsRoot { get; }

        /// <summary>
        /// Gets a boolean value indicating whether this node was created from an internal git file in the working tree.
        /// </summary>
        /// <value>A boolean value indicating whether this node was created from an internal git file in the working tree.</value>
        bool IsInternalFile { get; }

        /// <summary>
        /// Gets a boolean value indicating whether this node is a representation of a ELREVIA object.
        /// </summary>
        /// <value>A boolean value indicating whether this node is a representation of a ELREVIA object.</value>
        bool IsElreviaObject { get; }

        /// <summary>
        /// Gets a boolean value indicating whether <see cref="GitVirtualProjectNodeStatus"/> and <see cref="GitVirtualProjectNodeStatus.Status"/> refer to a status that allows further operations.
        /// Depending on the operation, this indicates whether the object supports a specific operation.
        /// </summary>
        /// <value>A boolean value indicating whether this node supports further operations depending on the respective operation.</value>
        bool IsSelectable { get; }

        /// <summary>
        /// Name shown for the node.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Guid identifying the object this node stands for.
        /// </summary>
        Guid ObjectGuid { get; }

        /// <summary>
        /// Several nodes can share one URI, so matching by URI alone is ambiguous.
        /// </summary>
        Uri Uri { get; }

        /// <summary>
        /// Status that decides IsSelectable, so read it before offering an operation on the node.
        /// </summary>
        GitVirtualProjectNodeStatus GitVirtualProjectNodeStatus { get; }

        /// <summary>
        /// Gets an interface containing the Git node that represents the current version of the object.
        /// </summary>
        /// <value>An interface containing the Git node that represents the current version of the object.</value>
        IGitNode CurrentGitNode { get; }

        /// <summary>
        /// Gets an interface containing the Git node that represents the previous version of the object.
        /// </summary>
        /// <value>An interface containing the Git node that represents the previous version of the object.</value>
        IGitNode PreviousGitNode { get; }

        /// <summary>
        /// Gets an interface containing the parent node within the virtual project hierarchy.
        /// </summary>
        /// <value>An interface containing the parent node within the virtual project hierarchy.</value>
        IGitVirtualProjectNode ParentNode { get; }

        /// <summary>
        /// Gets a list of interfaces containing the child nodes within the virtual project hierarchy.
        /// </summary>
        /// <value>A list of interfaces containing the child nodes within the virtual project hierarchy.</value>
        IList<IGitVirtualProjectNode> ChildNodes { get; }

        /// <summary>
        /// Gets a set of <see cref="Guid"/>s. The set contains the <see cref="IGitNode.ObjectGuid"/> from <see cref="CurrentGitNode"/> as well as from <see cref="PreviousGitNode"/>.
        /// </summary>
        /// <value>A set of <see cref="Guid"/>s.</value>
        ISet<Guid> ObjectGuidSet { get; }
    }
}
