using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Project tree rebuilt from Git nodes for selection and verification.
    /// </summary>
    [ReleasedInterface]
    public interface IGitVirtualProject
    {
        /// <summary>
        /// <para>
        ///     Gets an interface containing the root node of the virtual project
        ///     (<see cref="IGitVirtualProjectNode.IsRoot" />).
        /// </para>
        /// </summary>
        /// <value>An interface containing the root node of the virtual project.</value>
        IGitVirtualProjectNode RootNode { get; }

        /// <summary>
        ///     Gets a list containing all nodes of the virtual project with no order guarantees.
        /// </summary>
        /// <value>A list containing all nodes of the virtual project.</value>
        IList<IGitVirtualProjectNode> GitVirtualProjectNodeList { get; }

        /// <summary>
        ///     Tries to find a node of the virtual project by its <paramref name="objectGuid" />.
        /// </summary>
        /// <param name="objectGuid">The <see cref="Guid" /> of the node to find.</param>
        /// <returns>
        ///     An interface containing the node of the virtual project.
        ///     Returns an interface with the default value of the interface if the node was not found.
        ///     <para>
        ///         Evaluation:
        ///         <code>bool <c>isNodeFound</c> = <c>!foundNode.IsNull</c></code>
        ///     </para>
        /// </returns>
        IGitVirtualProjectNode FindGitVirtualProjectNode(Guid objectGuid);

        /// <summary>
        ///     Tries to find nodes of the virtual project by its <paramref name="uri" />.
        ///     The method might return more than one <see cref="IGitVirtualProjectNode" />.
        ///     This is the case for Device nodes, which share the same URI as Configuration
        ///     nodes.
        /// </summary>
        /// <param name="uri">The <see cref="Uri" /> of the node to find.</param>
        /// <returns>
        ///     An IEnumerable containing the nodes of the virtual project corresponding to the URI.
        /// </returns>
        IEnumerable<IGitVirtualProjectNode> FindGitVirtualProjectNodes(Uri uri);

        /// <summary>
        ///     Tries to find nodes of the virtual project by the provided URIs. The result is an
        ///     intersection of all Uris. It does not return nodes matching the the uri's path
        /// </summary>
        /// <param name="uris">The URIS to find corresponding nodes for.</param>
        /// <returns>
        ///     An IEnumerable containing the nodes of the virtual project corresponding to the URIs.
        /// </returns>
        IList<IGitVirtualProjectNode> FindGitVirtualProjectNodes(IEnumerable<Uri> uris);
    }
}
