/*
 * Builds a tree of virtual project nodes from git nodes; each node wraps one git node and,
 * optionally, the real project node it corresponds to. Parent links come from the parent object
 * guid in each node's meta object. CreateVirtualPSNodeList treats every node with an empty parent
 * guid as a root, and AddAllChildNodes recursively attaches nodes whose parent guid matches,
 * removing them from the input set as it goes. PSNode and IsAddedToProject track whether the
 * virtual node has a counterpart in the project, and SetPSNode and SetPSNodeToNull change the two
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.GitIntegration.GitNode
{
    /// <summary>
    /// Implementation of <see cref="IVirtualPSNode"/> using <see cref="IGitNode"/>.
    /// </summary>
    /// <seealso cref="IVirtualPSNode" />
    public class VirtualPSNodeImpl : IVirtualPSNode
    {
        /// <summary>
        /// Starts as NullGitNode.Null and is replaced only by a non-null node that is not IsNull,
        /// so members can call IsNull on it without a null check.
        /// </summary>
        private readonly IGitNode m_gitNode = NullGitNode.Null;
        private readonly IList<VirtualPSNodeImpl> m_childNodes = new LList<VirtualPSNodeImpl>();
        /// <summary>
        /// Stays Guid.Empty when the constructor received no usable git node.
        /// </summary>
        private readonly Guid m_parentObjectGuid = Guid.Empty;

        private VirtualPSNodeImpl()
        {
        }

        private VirtualPSNodeImpl(VirtualPSNodeImpl vpsNode)
        {
        }

        [CanBeNull]
        public IGitNode GitNode => m_gitNode;

        public Guid ParentObjectGuid => m_parentObjectGuid;

        [CanBeNull]
        public VirtualPSNodeImpl ParentNode { get; set; }

        /// <summary>
        /// The PSNode that was cached in the git state.
        /// </summary>
        [CanBeNull]
        public IPSNode PSNode { get; private set; }

        /// <summary>
        /// A null or IsNull gitNode leaves the NullGitNode default in place; psNode is stored
        /// either way.
        /// </summary>
        public VirtualPSNodeImpl([NotNull] IGitNode gitNode, [CanBeNull] IPSNode psNode)
        {
            if (gitNode != null && !gitNode.IsNull)
            {
                m_gitNode = gitNode;
                m_parentObjectGuid = NodeService.GetParentObjectGuid(m_gitNode.MetaObject);
            }

            PSNode = psNode;
        }

        public VirtualPSNodeImpl([NotNull]IGitNode gitNode) : this(gitNode, null)
        {
        }

        /// <summary>
        /// Returns true if it is a root node otherwise returns false
        /// </summary>
        public bool IsRoot
        {
            // ParentNode is only ever set by callers; AddChildNode and the builder methods here
            // never assign it, so IsRoot depends on the caller setting it.
            get { return ParentNode == null; }
        }

        /// <summary>
        /// Returns true if it is a virtual node it is not on the project.
        /// </summary>
        public bool IsNonexistentInProject
        {
            get
            {
                // Both this flag and IsExistent are false for a node wrapping NullGitNode,
                // whatever PSNode holds.
                return ((!m_gitNode.IsNull) && (PSNode == null));
            }
        }

        /// <summary>
        /// Returns ture if it is an existing gitNode
        /// </summary>
        public bool IsExistent
        {
            get
            {
                return ((!m_gitNode.IsNull) && (PSNode != null));
            }
        }

        /// <summary>
        /// Returns true if it is generated and added as a child node during construction history,
        /// otherwise returns false.
        /// </summary>
        /// <value>
        /// True  - if it is generated and added as a child node during construction history,
        /// otherwise returns false.
        /// </value>
        public bool IsAddedToProject { get; private set; }

        /// <summary>
        /// Get the guid of the gitNode
        /// </summary>
        public Guid ObjectGuid
        {
            get
            {
                // Returns Constants.INVALID_OBJECT_GUID when the node wraps NullGitNode.
                return !GitNode.IsNull ? GitNode.ObjectGuid : Constants.INVALID_OBJECT_GUID;
            }
        }

        public Type ObjectType
        {
            get
            {
                return GitNode?.Object?.GetType();
            }
        }

        public string Name
        {
            get
            {
                return GitNode?.MetaObject?.Name;
            }
        }

        public IEnumerable<IVirtualPSNode> ChildNodes => m_childNodes;

        public virtual IObject GetObject()
        {
            return GitNode?.Object;
        }

        public IObjectProperty[] GetProperties()
        {
            return GitNode?.MetaObject?.Properties;
        }

        public void AddChildNode(VirtualPSNodeImpl virtualPSNode)
        {
            m_childNodes.Add(virtualPSNode);
        }

        public bool RemoveChildNode(VirtualPSNodeImpl virtualPSNode)
        {
            return m_childNodes.Remove(virtualPSNode);
        }

        public void ClearChildNodes()
        {
            m_childNodes.Clear();
        }

        /// <summary>
        /// Clears both the real node and the added flag together, undoing SetPSNode.
        /// </summary>
        public void SetPSNodeToNull()
        {
            PSNode = null;
            IsAddedToProject = false;
        }

        /// <summary>
        /// Takes the real node from the addition result and marks this node as added.
        /// </summary>
        public void SetPSNode(IVirtualPSNodeAdditionResult<VirtualPSNodeImpl> addedVPSNode)
        {
            PSNode = addedVPSNode.RealNode;
            IsAddedToProject = true;
        }

        /// <summary>
        /// Consumes gitNodeSet: every node reached from a root is removed, so any nodes left
        /// afterwards have a parent chain that never reaches a node with an empty parent guid. Each
        /// entry is cast to GitNodeReSyncImpl.
        /// </summary>
        public static IList<VirtualPSNodeImpl> CreateVirtualPSNodeList(ISet<IGitNode> gitNodeSet)
        {
            IList<VirtualPSNodeImpl> virtualPSNodeList = new List<VirtualPSNodeImpl>();

            int i = 0;
            // Scanning restarts at index 0 after each removal because ElementAt positions shift
            // once the set changes. Example: if the set enumerates as C (parent B), B (parent A),
            // A (root), the loop skips C and B and takes A at index 2; AddAllChildNodes then pulls
            // B and C into A's subtree, leaving the set empty.
            while (i < gitNodeSet.Count) {
                var node = gitNodeSet.ElementAt(i) as GitNodeReSyncImpl;
                if (NodeService.GetParentObjectGuid(node.MetaObject).Equals(Guid.Empty)) {
                    var vpsNode = new VirtualPSNodeImpl(node);
                    gitNodeSet.Remove(node);
                    AddAllChildNodes(vpsNode, gitNodeSet);
                    virtualPSNodeList.Add(vpsNode);
                    i = 0;
                }
                else
                {
                    i++;
                }
            }
            return virtualPSNodeList;
        }

        /// <summary>
        /// Depth-first: each matching node is removed before recursing, so it is attached at most
        /// once; restarting at index 0 costs one rescan per attached node, which is quadratic in
        /// the set size.
        /// </summary>
        public static void AddAllChildNodes(VirtualPSNodeImpl virtualPSNode, ISet<IGitNode> gitNodeSet)
        {
            int i = 0;
            while (i < gitNodeSet.Count)
            {
                var node = gitNodeSet.ElementAt(i) as GitNodeReSyncImpl;
                // Compares this node's own object guid with the candidate's parent guid.
                if (virtualPSNode.ObjectGuid.Equals(NodeService.GetParentObjectGuid(node.MetaObject))) {
                    var vpsNode = new VirtualPSNodeImpl(node);
                    gitNodeSet.Remove(node);
                    virtualPSNode.AddChildNode(vpsNode);
                    AddAllChildNodes(vpsNode, gitNodeSet);
                    i = 0;
                }
                else
                {
                    i++;
                }
            }
        }
    }
}
