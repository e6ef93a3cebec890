namespace PELTELOR.ElreVia.GitIntegration.GitNode
{
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.GitShared;
    using PELTELOR.ElreVia.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Repository for <see cref="VirtualPSNodeImpl"/>.
    /// </summary>
    public class VirtualPSNodeRepository
    {
        private readonly IProjectStructure9 m_ps;
        private readonly LDictionary<Guid, VirtualPSNodeImpl> m_vpsNodeGuidDict;

        /// <summary>
        /// Create <see cref="VirtualPSNodeRepository"/>.
        /// </summary>
        public VirtualPSNodeRepository(IProjectStructure9 ps, LDictionary<Guid, VirtualPSNodeImpl> vpsNodeGuidDict)
        {
            m_ps = ps;
            m_vpsNodeGuidDict = vpsNodeGuidDict;
        }

        /// <summary>
        /// Repository creation for use case: new mandatory project objects.
        /// </summary>
        public void Add()
        {
            // Only nodes not yet present in the project are added; nodes that already exist keep
            // their project node.
            LDictionary<Guid, VirtualPSNodeImpl> addedVPSNodeGuidDict = m_vpsNodeGuidDict.Values
                .Where(vpsn => vpsn.IsNonexistentInProject)
                .Select(vpsn => new KeyValuePair<Guid, VirtualPSNodeImpl>(vpsn.ObjectGuid, vpsn))
                .ToLDictionary();

            // Any unknown object among the additions aborts the whole addition before anything is
            // written to the project.
            if (addedVPSNodeGuidDict.Any(vpsn => typeof(IUnknownObject).IsAssignableFrom(vpsn.Value.ObjectType)))
            {
                HandleUnknownObjects(addedVPSNodeGuidDict);
            }

            // Each root carries a whole subtree, so one AddMultipleObjects call creates parents
            // before their children.
            LList<IVirtualPSRoot<VirtualPSNodeImpl>> roots = GetRoots(m_ps, addedVPSNodeGuidDict);

            IEnumerable<IVirtualPSNodeAdditionResult<VirtualPSNodeImpl>> additionResults = m_ps.AddMultipleObjects(
                roots,
                null,
                true,
                ActionContext.RestoreProject);

            foreach (IVirtualPSNodeAdditionResult<VirtualPSNodeImpl> addResult in additionResults)
            {
                if (addResult.ExceptionDuringAddition != null)
                {
                    // A failed addition is wrapped and thrown, so the remaining results are not
                    // bound.
                    throw GitException.WrapException(addResult.ExceptionDuringAddition);
                }
                else
                {
                    // Binds the created project node back to the stored virtual node, keyed by its
                    // object GUID.
                    m_vpsNodeGuidDict[addResult.VirtualNode.ObjectGuid].SetPSNode(addResult);
                }
            }
        }

        /// <summary>
        /// Always throws; the message lists the name of every unknown object, one per line.
        /// </summary>
        private static void HandleUnknownObjects(LDictionary<Guid, VirtualPSNodeImpl> addedVPSNodeGuidDict)
        {
            IEnumerable<KeyValuePair<Guid, VirtualPSNodeImpl>> unknownObjects = addedVPSNodeGuidDict.Where(vpsn => typeof(IUnknownObject).IsAssignableFrom(vpsn.Value.ObjectType));

            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<Guid, VirtualPSNodeImpl> unknownObject in unknownObjects)
            {
                sb.AppendLine(unknownObject.Value.Name);
            }

            GitException.ThrowException(String.Format(Strings.Error_UnknownObjectsResync, sb.ToString()), null, GitErrorCode.UnknownObjects);
        }

        /// <summary>
        /// A node is a root when it has no parent or its parent is not being added, so its parent
        /// must already exist in the project.
        /// </summary>
        private static LList<IVirtualPSRoot<VirtualPSNodeImpl>> GetRoots(IProjectStructure9 ps, LDictionary<Guid, VirtualPSNodeImpl> addedVPSNodeGuidDict)
        {
            LList<IVirtualPSRoot<VirtualPSNodeImpl>> roots = new LList<IVirtualPSRoot<VirtualPSNodeImpl>>();
            foreach (var vpsNode in addedVPSNodeGuidDict.Values)
            {
                Guid parentGuid = vpsNode.ParentObjectGuid;
                if (parentGuid.Equals(Guid.Empty) || !addedVPSNodeGuidDict.ContainsKey(parentGuid))
                {
                    // top element
                    IPSNode parentNode = parentGuid.Equals(Guid.Empty)
                        ? null
                        : ps.FindNode(parentGuid, true);

                    // Workaround: we cannot directly pass the list as IEnumerable<IVirtualPSNode>
                    IVirtualPSRoot<VirtualPSNodeImpl> root = ps.CreateVirtualPSRoot(parentNode, vpsNode);
                    roots.Add(root);
                }
            }

            return roots;
        }

        /// <summary>
        /// Repository creation for use case: new multiple project objects without parent GUIDs.
        /// </summary>
        public void Replace()
        {
            // Order matters: the four special objects are replaced in place and removed from the
            // dictionary before the rest are deleted and re-added.
            IProjectStructure9 ps = m_ps;

            // the workspace object must be added first, as it is used in the corresponding SetObject call to the object manager
            VirtualPSNodeImpl workspacePSN;
            if (m_vpsNodeGuidDict.TryGetValue(Constants.GUID_WORKSPACEOBJECT, out workspacePSN))
            {
                m_vpsNodeGuidDict.Remove(Constants.GUID_WORKSPACEOBJECT);
                ReplaceObject(ps.ProjectHandle, workspacePSN);
            }

            // the project properties object must be added first, if it exists in the repository
            // it's also unclear what happens when the project's title property has to be changed
            VirtualPSNodeImpl projectInfoPSN;
            if (m_vpsNodeGuidDict.TryGetValue(Constants.GUID_PROJECTINFOOBJECT, out projectInfoPSN))
            {
                m_vpsNodeGuidDict.Remove(Constants.GUID_PROJECTINFOOBJECT);
                ReplaceObject(ps.ProjectHandle, projectInfoPSN);
            }

            // the project info object must be added first, since the project notes will be referenced by this object
            VirtualPSNodeImpl projectInfofolderPSN;
            if (m_vpsNodeGuidDict.TryGetValue(Constants.GUID_PROJECTINFOFOLDEROBJECT, out projectInfofolderPSN))
            {
                m_vpsNodeGuidDict.Remove(Constants.GUID_PROJECTINFOFOLDEROBJECT);
                ReplaceObject(ps.ProjectHandle, projectInfofolderPSN);
            }

            // the library info object must be added first, since the file object will be referenced by this object
            VirtualPSNodeImpl libraryInfofolderPSN;
            if (m_vpsNodeGuidDict.TryGetValue(Constants.GUID_LIBRARYINFOFOLDEROBJECT, out libraryInfofolderPSN))
            {
                m_vpsNodeGuidDict.Remove(Constants.GUID_LIBRARYINFOFOLDEROBJECT);
                ReplaceObject(ps.ProjectHandle, libraryInfofolderPSN);
            }

            // Snapshot of the current project nodes, taken before SetPSNodeToNull clears them in
            // the loop below.
            LDictionary<Guid, IPSNode> psNodeDict = m_vpsNodeGuidDict.Values.Select(vpsNode => new KeyValuePair<Guid, IPSNode>(vpsNode.ObjectGuid, vpsNode.PSNode)).ToLDictionary();

            LList<IPSNode> topOfDeletions = new LList<IPSNode>();
            foreach (IPSNode psNode in psNodeDict.Values)
            {
                IPSNode parentNode = psNode.ParentNode;
                Guid parentGuid = parentNode?.ObjectGuid ?? Guid.Empty;
                // Only the topmost nodes of the set are collected; removing them also reaches
                // their children.
                if (parentGuid.Equals(Guid.Empty) || !psNodeDict.ContainsKey(parentGuid))
                {
                    topOfDeletions.Add(psNode);
                }

                m_vpsNodeGuidDict[psNode.ObjectGuid].SetPSNodeToNull();
            }

            foreach (IPSNode topNode in topOfDeletions)
            {
                RemoveRecursivelyChildrenFirst(topNode);
            }

            // Parent and child links are rebuilt from scratch, since the old ones pointed at the
            // removed project nodes.
            AddHierarchy(m_vpsNodeGuidDict, true);

            LList<IVirtualPSRoot<VirtualPSNodeImpl>> roots = new LList<IVirtualPSRoot<VirtualPSNodeImpl>>();
            foreach (VirtualPSNodeImpl vpsNode in m_vpsNodeGuidDict.Values)
            {
                Guid parentGuid = vpsNode.ParentObjectGuid;
                if (parentGuid.Equals(Guid.Empty) || !m_vpsNodeGuidDict.ContainsKey(parentGuid))
                {
                    // top element
                    IPSNode parentNode = parentGuid.Equals(Guid.Empty)
                        ? null
                        : ps.FindNode(parentGuid, true);

                    // Workaround: we cannot directly pass the list as IEnumerable<IVirtualPSNode>
                    IVirtualPSRoot<VirtualPSNodeImpl> root = ps.CreateVirtualPSRoot(parentNode, vpsNode);
                    roots.Add(root);
                }
            }

            foreach (IVirtualPSNodeAdditionResult<VirtualPSNodeImpl> addResult in ps.AddMultipleObjects(roots, null, true, ActionContext.RestoreProject))
            {
                if (addResult.ExceptionDuringAddition != null)
                {
                    // As in Add, a failed addition is wrapped and thrown.
                    throw GitException.WrapException(addResult.ExceptionDuringAddition);
                }
            }
        }

        /// <summary>
        /// Replaces an existing <see cref="IObject"/> with the stored <see cref="IObject"/> contained in the <paramref name="nodeToReplace"/>.
        /// Stores the replacing <see cref="IObject"/>.
        /// </summary>
        public static void ReplaceObject(int projectHandle, VirtualPSNodeImpl nodeToReplace)
        {
            // Stays false if anything throws, so SetObject then discards the modification instead
            // of committing it.
            bool isReplaced = false;
            IMetaObject6 mo2mod = null;

            try
            {
                mo2mod = APEnvironment.ObjectMgr.GetObjectToModify(projectHandle, nodeToReplace.ObjectGuid) as IMetaObject6;
                IObject oFromPSN = nodeToReplace.GetObject();
                mo2mod.ReplaceObject(oFromPSN);

                // merge properties, the properties will NOT BE flushed
                foreach (var prop in mo2mod.Properties.ToList())
                {
                    // All existing properties are dropped so the object ends up with exactly the
                    // stored object's properties.
                    mo2mod.RemoveProperty(TypeGuidAttribute.FromObject(prop).Guid);
                }

                foreach (var prop in oFromPSN.MetaObject.Properties.ToList())
                {
                    mo2mod.AddProperty(prop);
                }

                isReplaced = true;
            }
            finally
            {
                // Releases the object taken for modification even on failure; null when
                // GetObjectToModify threw or returned a non IMetaObject6.
                if (mo2mod != null)
                {
                    // we don't need to flush the properties, since we cannot determine which property is dirty (property.Data.Param )
                    APEnvironment.ObjectMgr.SetObject(mo2mod, isReplaced, null);
                }
            }
        }

        /// <summary>
        /// Repository creation for the use case: initial sync of the remote repository.
        /// Ignores project elements not contained in the supplied collection of IGitNodes.
        /// </summary>
        public static VirtualPSNodeRepository CreateVirtualPSNodeRepository(IProjectStructure9 ps, ISet<IGitNode> gitNodeSet)
        {
            // Only nodes flagged as ElreVia objects take part; other repository entries are
            // ignored.
            LList<IGitNode> gitNodeList = gitNodeSet.Where((IGitNode gitNode) => gitNode.IsElreviaObject).ToLList();

            // Project elements missing from the Git nodes are deleted first, so the check below
            // expects none left over.
            Remove(ps, gitNodeList);

            // Transient objects are excluded here and in Remove, so they are neither matched nor
            // deleted.
            LDictionary<Guid, IPSNode> psNodeDict = ps.GetAllNodes()
                .Where(psn => !typeof(ITransientObject).IsAssignableFrom(psn.ObjectType))
                .Select(psn => new KeyValuePair<Guid, IPSNode>(psn.ObjectGuid, psn))
                .ToLDictionary();

            LDictionary<Guid, VirtualPSNodeImpl> vpsNodeGuidDict = new LDictionary<Guid, VirtualPSNodeImpl>();
            foreach (IGitNode gitNode in gitNodeList)
            {
                Guid guid = gitNode.ObjectGuid;
                IPSNode psNode;
                if (psNodeDict.TryGetValue(guid, out psNode))
                {
                    vpsNodeGuidDict[guid] = new VirtualPSNodeImpl(gitNode, psNode);
                    // Matched nodes are removed so that any remaining entries are project elements
                    // without a Git node.
                    psNodeDict.Remove(guid);
                }
                else
                {
                    vpsNodeGuidDict[guid] = new VirtualPSNodeImpl(gitNode);
                }
            }

            // Throws with the count of project elements that still have no Git node.
            if (psNodeDict.Any())
            {
                GitException.ThrowException(string.Format("Git Resynchronize: The project does contain {0} elements.", psNodeDict.Count));
            }

            // No clearing is needed, since the nodes were created just above.
            AddHierarchy(vpsNodeGuidDict, false);

            return new VirtualPSNodeRepository(ps, vpsNodeGuidDict);
        }

        /// <summary>
        /// Repository creation for use case: delete multiple project elements without parent GUIDs.
        /// </summary>
        private static void Remove(IProjectStructure9 ps, LList<IGitNode> gitNodeList)
        {
            LDictionary<Guid, IPSNode> psNodeDict = ps.GetAllNodes()
                .Where(psNode => !typeof(ITransientObject).IsAssignableFrom(psNode.ObjectType))
                .Select(psNode => new KeyValuePair<Guid, IPSNode>(psNode.ObjectGuid, psNode))
                .ToLDictionary();

            foreach (var gitNode in gitNodeList)
            {
                // Whatever remains after this loop exists in the project but not in Git and will
                // be deleted.
                psNodeDict.Remove(gitNode.ObjectGuid);
            }

            LList<IPSNode> topOfDeletions = new LList<IPSNode>();
            foreach (var psNode in psNodeDict.Values)
            {
                IPSNode parentNode = psNode.ParentNode;
                Guid parentGuid = parentNode?.ObjectGuid ?? Guid.Empty;
                if (parentGuid.Equals(Guid.Empty) || !psNodeDict.ContainsKey(parentGuid))
                {
                    topOfDeletions.Add(psNode);
                }
            }

            foreach (IPSNode topNode in topOfDeletions)
            {
                RemoveRecursivelyChildrenFirst(topNode);
            }
        }

        private static void RemoveRecursivelyChildrenFirst(IPSNode nodeToDelete)
        {
            // A node may already be gone because removing an ancestor also removed it; removing it
            // again is skipped.
            if (!IsAlive(nodeToDelete))
            {
                return;
            }

            IEnumerable<IPSNode> psChildEnumerable = nodeToDelete.GetNodes();
            foreach (var child in psChildEnumerable)
            {
                RemoveRecursivelyChildrenFirst(child);
            }

            // Children are removed before their parent, so the parent is empty when it goes.
            nodeToDelete.RemoveWithoutParentCheck();
        }

        /// <summary>
        /// Nodes can be automatically removed by ElreVia without updating the PSN. For example, deleting a folder will also remove it's childs.
        /// </summary>
        private static bool IsAlive(IPSNode nodeToCheck)
        {
            // ExistsObject(Guid objId) checks if the object is in the repository. And in the case of logical deletion, the object in the repository will be flagged as deleted.
            return APEnvironment.ObjectMgr.ExistsObject(nodeToCheck.ProjectHandle, nodeToCheck.ObjectGuid);
        }

        /// <summary>
        /// Creates a hierarchy accoring to the Guid's of the parent <see cref="IPSNode"/>'s.
        /// </summary>
        private static void AddHierarchy(LDictionary<Guid, VirtualPSNodeImpl> vpsNodeGuidDict, bool doClear)
        {
            // Clearing first stops stale links from an earlier hierarchy being kept or children
            // being added twice.
            if (doClear)
            {
                foreach (VirtualPSNodeImpl child in vpsNodeGuidDict.Values)
                {
                    child.ParentNode = null;
                    child.ClearChildNodes();
                }
            }

            foreach (VirtualPSNodeImpl child in vpsNodeGuidDict.Values)
            {
                Guid parentGuid = child.ParentObjectGuid;
                VirtualPSNodeImpl parent;
                // A parent outside the dictionary leaves the node as a root, which the root
                // building relies on.
                if (parentGuid.Equals(Guid.Empty) || !vpsNodeGuidDict.TryGetValue(parentGuid, out parent))
                {
                    child.ParentNode = null;
                }
                else
                {
                    child.ParentNode = parent;
                    // An existing parent takes every child; a parent still to be added takes only
                    // children also to be added, so existing children are not added again under
                    // it.
                    if (!parent.IsNonexistentInProject || child.IsNonexistentInProject)
                    {
                        parent.AddChildNode(child);
                    }
                }
            }
        }
    }
}
