using PELTELOR.ElreVia.Git.GitIntegration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// Holds commit nodes in insertion order until OrderBy is called; duplicates are not rejected,
    /// so Contains and GetNode find only the first match.
    /// </summary>
    public class GitHistoryGraph : IGitHistoryGraph
    {
        List<IGitHistoryGraphNode> _nodes = new List<IGitHistoryGraphNode>();
        private readonly int _projectHandle;

        #region Propeties

        /// <summary>
        /// Returns the nodes of the graph.
        /// </summary>
        public List<IGitHistoryGraphNode> Nodes
        {
            // Returns the live list, so callers can add or remove nodes without the null check in
            // Add; after OrderBy a previously fetched reference no longer reflects the graph.
            get { return _nodes; }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count
        {
            get { return _nodes.Count; }
        }

        /// <summary>
        /// Project-handle of the Git-Repository.
        /// </summary>
        public int ProjectHandle
        {
            get { return _projectHandle; }
        }
        #endregion

        public GitHistoryGraph(int projectHandle)
        {
            _projectHandle = projectHandle;
        }

        /// <summary>
        /// Add a node to the graph.
        /// </summary>
        /// <param name="nodeToAdd">The node to add.</param>
        public void Add(IGitHistoryGraphNode nodeToAdd)
        {
            // Null nodes are refused here because GetNode and OrderBy dereference node.Commit on
            // every element.
            if (nodeToAdd != null)
                _nodes.Add(nodeToAdd);
            else
                throw new ArgumentNullException(nameof(nodeToAdd));
        }

        /// <summary>
        /// Add nodes to the graph.
        /// </summary>
        /// <param name="nodes">The nodes to add.</param>
        public void AddRange(List<IGitHistoryGraphNode> nodes)
        {
            // Only the list itself is checked; null entries inside it are added as they are and
            // will fail later in GetNode or OrderBy.
            if (nodes != null)
                _nodes.AddRange(nodes);
            else
                throw new ArgumentNullException(nameof(nodes));
        }

        /// <summary>
        ///  Check if the graph contains the specified graph node
        /// </summary>
        /// <param name="node">The node that will be checked for existence</param>
        public bool Contains(IGitHistoryGraphNode node)
        {
            // Uses the node's own Equals, so reference equality applies unless the node type
            // overrides it; a null argument returns false rather than throwing.
            return _nodes.Any(n => n.Equals(node));
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator<IGitHistoryGraphNode> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets the <see cref="IGitHistoryGraphNode"/> at the index <paramref name="i"/>.
        /// </summary>
        /// <value>
        /// The <see cref="IGitHistoryGraphNode"/>.
        /// </value>
        /// <param name="i">The index.</param>
        public IGitHistoryGraphNode this[int i]
        {
            get { return _nodes[i]; }
        }

        /// <summary>
        /// Gets the node for the given commit-info
        /// </summary>
        /// <param name="info">The commit you are looking for</param>
        /// <returns> returns the graph node containing the commit </returns>
        public IGitHistoryGraphNode GetNode(IGitHistoryCommit info)
        {
            // Early exit for an empty graph; FirstOrDefault would also yield null here.
            if (_nodes.Count == 0)
                return null;

            // Returns null when no node holds an equal commit; a node whose Commit is null throws
            // here.
            IGitHistoryGraphNode gitNode =
                _nodes.FirstOrDefault(n => n.Commit.Equals(info));

            return gitNode;
        }

        /// <summary>
        /// Sorts the graph nodes by the author-date from the commit containing in the node.
        /// </summary>
        public void OrderBy()
        {
            // Newest author date first, and the sort is stable, so commits with equal dates keep
            // their insertion order. A new list replaces the field, so the Nodes reference taken
            // earlier stays unsorted.
            _nodes = _nodes.OrderByDescending(node => node.Commit.AuthoredDate).ToList();
        }
    }
}
