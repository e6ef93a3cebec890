// Stand-in of the host IDE: the object manager, the project structure, its transactions and the undo manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>A node of a project's structure; a removed node keeps its name and parent.</summary>
    public class HostPSNode : IPSNode
    {
        private readonly HostProjectStructure m_structure;

        internal HostPSNode(HostProjectStructure structure, HostMetaObject meta)
        {
            m_structure = structure;
            Meta = meta;
        }

        public HostMetaObject Meta { get; internal set; }

        internal HostPSNode Parent { get; set; }

        internal List<HostPSNode> Children { get; } = new List<HostPSNode>();

        public int ProjectHandle => m_structure.ProjectHandle;

        public Guid ObjectGuid => Meta.ObjectGuid;

        public Type ObjectType => Meta.ObjectType;

        public IPSNode ParentNode => Parent;

        public string GetName(bool bWithTypeName) => bWithTypeName ? $"{Meta.Name} ({ObjectType?.Name})" : Meta.Name;

        public string GetFullName() => Parent == null ? Meta.Name : Parent.GetFullName() + "/" + Meta.Name;

        public string GetDottedFullName() => Parent == null ? Meta.Name : Parent.GetDottedFullName() + "." + Meta.Name;

        public IPSNode[] GetNodes() => Children.ToArray<IPSNode>();

        public IObject GetObject(bool bCopy) => bCopy ? (IObject)HostValues.Copy(Meta.Object) : Meta.Object;

        public void RemoveWithoutParentCheck() => m_structure.Remove(new[] { this });

        public override string ToString() => GetFullName();
    }

    internal class HostPSChange : IPSMove, IPSRename
    {
        public PSChangeAction Action { get; set; }

        public IPSNode AffectedNode { get; set; }

        public IPSNode OldParentNode { get; set; }

        public string OldName { get; set; }
    }

    internal class HostVirtualPSRoot<T> : IVirtualPSRoot<T> where T : IVirtualPSNode
    {
        public IPSNode ParentNode { get; set; }

        public T Node { get; set; }
    }

    internal class HostVirtualPSNodeAdditionResult<T> : IVirtualPSNodeAdditionResult<T> where T : IVirtualPSNode
    {
        public T VirtualNode { get; set; }

        public IPSNode RealNode { get; set; }

        public Exception ExceptionDuringAddition { get; set; }
    }

    /// <summary>
    /// The objects of one project as a tree. Every change belongs to a transaction: a single call,
    /// or everything between the undo manager's BeginCompoundAction and EndCompoundAction; when the
    /// outermost one ends, its changes are reported by TransactionCompleted.
    /// </summary>
    public class HostProjectStructure : IProjectStructure9
    {
        private readonly HostProject m_project;
        private readonly List<HostPSNode> m_roots = new List<HostPSNode>();
        private readonly Dictionary<Guid, HostPSNode> m_nodes = new Dictionary<Guid, HostPSNode>();
        private List<IPSChange> m_changes = new List<IPSChange>();
        private int m_depth;
        private ActionContext m_context = ActionContext.UserAction;
        private string m_description;

        internal HostProjectStructure(HostProject project)
        {
            m_project = project;
        }

        public event EventHandler<PSTransactionCompletedEventArgs> TransactionCompleted;

        public int ProjectHandle => m_project.Handle;

        public IPSNode[] RootNodes => m_roots.ToArray<IPSNode>();

        public HostPSNode Find(Guid objectGuid) => m_nodes.TryGetValue(objectGuid, out HostPSNode node) ? node : null;

        public IPSNode FindNode(Guid objectGuid, bool bRecursive)
        {
            HostPSNode node = Find(objectGuid);
            return node != null && (bRecursive || node.Parent == null) ? node : null;
        }

        public IPSNode[] GetAllNodes()
        {
            var all = new List<IPSNode>();
            void Add(HostPSNode node)
            {
                all.Add(node);
                node.Children.ForEach(Add);
            }
            m_roots.ForEach(Add);
            return all.ToArray();
        }

        internal void BeginTransaction(string stDescription, ActionContext context)
        {
            if (m_depth++ == 0)
            {
                m_description = stDescription;
                m_context = context;
            }
        }

        internal void EndTransaction()
        {
            if (m_depth == 0 || --m_depth > 0)
            {
                return;
            }
            List<IPSChange> changes = m_changes;
            m_changes = new List<IPSChange>();
            if (changes.Count > 0)
            {
                m_project.SetDirty();
                m_project.UndoManager.Record(m_description);
                TransactionCompleted?.Invoke(this, new PSTransactionCompletedEventArgs(ProjectHandle, changes, m_context));
            }
        }

        private void Change(Action change, string stDescription, ActionContext context = ActionContext.UserAction)
        {
            if (m_project.ReadOnly)
            {
                throw new InvalidOperationException($"The project {m_project.Name} is read-only.");
            }
            BeginTransaction(stDescription, context);
            try
            {
                change();
            }
            finally
            {
                EndTransaction();
            }
        }

        private List<HostPSNode> Siblings(HostPSNode parent) => parent?.Children ?? m_roots;

        /// <summary>Puts a node among the parent's children at the index (at the end when out of range).</summary>
        private void Place(HostPSNode node, HostPSNode parent, int nIndex)
        {
            List<HostPSNode> siblings = Siblings(parent);
            siblings.Insert(nIndex < 0 || nIndex > siblings.Count ? siblings.Count : nIndex, node);
            node.Parent = parent;
        }

        private void CheckName(HostPSNode parent, string stName, Guid objectGuid)
        {
            HostPSNode existing = Siblings(parent).FirstOrDefault(n => n.ObjectGuid != objectGuid && string.Equals(n.Meta.Name, stName, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                throw new ObjectNameNotUniqueException2(stName, existing.ObjectGuid);
            }
        }

        /// <summary>Puts a meta-object into the tree under its parent (no checks, no change reported).</summary>
        internal HostPSNode Insert(HostMetaObject meta, int nIndex)
        {
            HostPSNode parent = meta.ParentObjectGuid == Guid.Empty ? null : Find(meta.ParentObjectGuid)
                ?? throw new ArgumentException($"The parent {meta.ParentObjectGuid} of {meta.Name} does not exist.");
            var node = new HostPSNode(this, meta);
            Place(node, parent, nIndex);
            m_nodes[meta.ObjectGuid] = node;
            return node;
        }

        /// <summary>Puts a new object into the tree after checking name, GUID and parent (within a change, or while a created project is filled).</summary>
        internal HostPSNode Add(Guid parentObjectGuid, Guid objectGuid, IObject obj, string stName, IObjectProperty[] properties, int nIndex)
        {
            if (string.IsNullOrWhiteSpace(stName))
            {
                throw new ArgumentException("An object needs a name.", nameof(stName));
            }
            if (m_nodes.ContainsKey(objectGuid))
            {
                throw new ArgumentException($"The project holds an object {objectGuid} already.", nameof(objectGuid));
            }
            if (parentObjectGuid != Guid.Empty && Find(parentObjectGuid) == null)
            {
                throw new ArgumentException($"The parent {parentObjectGuid} does not exist.", nameof(parentObjectGuid));
            }
            CheckName(Find(parentObjectGuid), stName, objectGuid);
            return Insert(new HostMetaObject(ProjectHandle, objectGuid, parentObjectGuid, stName, obj, properties), nIndex);
        }

        internal void AddObject(Guid parentObjectGuid, Guid objectGuid, IObject obj, string stName, int nIndex)
        {
            Change(() =>
            {
                HostPSNode node = Add(parentObjectGuid, objectGuid, obj, stName, null, nIndex);
                m_changes.Add(new HostPSChange { Action = PSChangeAction.Added, AffectedNode = node });
            }, "Add " + stName);
        }

        public void RemoveNodes(IPSNode[] nodes)
        {
            Remove(nodes.Select(n => Find(n.ObjectGuid)).Where(n => n != null));
        }

        internal void Remove(IEnumerable<HostPSNode> nodes)
        {
            Change(() =>
            {
                foreach (HostPSNode node in nodes.ToList())
                {
                    if (Find(node.ObjectGuid) != node)
                    {
                        continue;
                    }
                    Siblings(node.Parent).Remove(node);
                    void Forget(HostPSNode n)
                    {
                        m_nodes.Remove(n.ObjectGuid);
                        n.Children.ForEach(Forget);
                    }
                    Forget(node);
                    m_changes.Add(new HostPSChange { Action = PSChangeAction.Deleted, AffectedNode = node });
                }
            }, "Remove");
        }

        internal void Rename(HostPSNode node, string stNewName)
        {
            Change(() =>
            {
                CheckName(node.Parent, stNewName, node.ObjectGuid);
                string oldName = node.Meta.Name;
                node.Meta.Name = stNewName;
                m_changes.Add(new HostPSChange { Action = PSChangeAction.Renamed, AffectedNode = node, OldName = oldName });
            }, "Rename " + node.Meta.Name);
        }

        internal void Move(HostPSNode node, Guid newParentObjectGuid, int nIndex)
        {
            Change(() =>
            {
                HostPSNode newParent = newParentObjectGuid == Guid.Empty ? null : Find(newParentObjectGuid)
                    ?? throw new ArgumentException($"The parent {newParentObjectGuid} does not exist.");
                for (HostPSNode ancestor = newParent; ancestor != null; ancestor = ancestor.Parent)
                {
                    if (ancestor == node)
                    {
                        throw new InvalidOperationException($"{node.Meta.Name} cannot be moved below itself.");
                    }
                }
                CheckName(newParent, node.Meta.Name, node.ObjectGuid);
                HostPSNode oldParent = node.Parent;
                Siblings(oldParent).Remove(node);
                Place(node, newParent, nIndex);
                node.Meta.ParentObjectGuid = newParentObjectGuid;
                m_changes.Add(new HostPSChange { Action = PSChangeAction.Moved, AffectedNode = node, OldParentNode = oldParent });
            }, "Move " + node.Meta.Name);
        }

        /// <summary>Stores a modified meta-object (from GetObjectToModify) in place of the node's.</summary>
        internal void SetObject(HostMetaObject meta)
        {
            HostPSNode node = Find(meta.ObjectGuid) ?? throw new ArgumentException($"The object {meta.ObjectGuid} does not exist.");
            Change(() =>
            {
                meta.ParentObjectGuid = node.Meta.ParentObjectGuid;
                if (!string.Equals(meta.Name, node.Meta.Name, StringComparison.Ordinal))
                {
                    CheckName(node.Parent, meta.Name, node.ObjectGuid);
                }
                node.Meta = meta;
                meta.ReplaceObject(meta.Object);
                m_changes.Add(new HostPSChange { Action = PSChangeAction.Changed, AffectedNode = node });
            }, "Change " + meta.Name);
        }

        public IVirtualPSRoot<T> CreateVirtualPSRoot<T>(IPSNode parentNode, T node) where T : IVirtualPSNode
        {
            return new HostVirtualPSRoot<T> { ParentNode = parentNode, Node = node };
        }

        public IEnumerable<IVirtualPSNodeAdditionResult<T>> AddMultipleObjects<T>(IEnumerable<IVirtualPSRoot<T>> roots, IProgressCallback progress, bool bContinueOnError, ActionContext context)
            where T : IVirtualPSNode
        {
            var results = new List<IVirtualPSNodeAdditionResult<T>>();
            var rootList = roots.ToList();
            progress?.NextTask("Add objects", rootList.Count, "objects");
            bool AddTree(Guid parentGuid, T virtualNode)
            {
                var result = new HostVirtualPSNodeAdditionResult<T> { VirtualNode = virtualNode };
                results.Add(result);
                try
                {
                    progress?.TaskProgress(virtualNode.Name);
                    result.RealNode = Add(parentGuid, virtualNode.ObjectGuid, virtualNode.GetObject(), virtualNode.Name, virtualNode.GetProperties(), -1);
                }
                catch (Exception ex) when (bContinueOnError)
                {
                    result.ExceptionDuringAddition = ex;
                    return false;
                }
                foreach (T child in virtualNode.ChildNodes.OfType<T>())
                {
                    AddTree(virtualNode.ObjectGuid, child);
                }
                return true;
            }
            Change(() =>
            {
                foreach (IVirtualPSRoot<T> root in rootList)
                {
                    if (AddTree(root.ParentNode?.ObjectGuid ?? Guid.Empty, root.Node))
                    {
                        m_changes.Add(new HostPSChange { Action = PSChangeAction.Added, AffectedNode = Find(root.Node.ObjectGuid) });
                    }
                }
            }, "Add objects", context);
            progress?.Finish();
            return results;
        }
    }

    /// <summary>The undo manager of a project: compound actions make one transaction; it records their descriptions.</summary>
    public class HostUndoManager : IUndoManager
    {
        private readonly HostProjectStructure m_structure;

        internal HostUndoManager(HostProjectStructure structure)
        {
            m_structure = structure;
        }

        public IList<string> Actions { get; } = new List<string>();

        public void BeginCompoundAction(string stDescription) => m_structure.BeginTransaction(stDescription, ActionContext.UserAction);

        public void EndCompoundAction() => m_structure.EndTransaction();

        public void Clear() => Actions.Clear();

        internal void Record(string stDescription) => Actions.Add(stDescription);
    }

    /// <summary>The object manager: the objects of the engine's open projects.</summary>
    [TypeGuid("{1F8A2B3C-4D5E-4F60-8172-93A4B5C6D705}")]
    public class HostObjectManager : IObjectManager20
    {
        /// <summary>The stand-in's object types come without factories.</summary>
        private class NoObjectFactories : IObjectFactoryManager
        {
            public IObjectFactory[] GetFactories(Type objectType) => new IObjectFactory[0];
        }

        public IObjectFactoryManager ObjectFactoryManager { get; } = new NoObjectFactories();

        private static HostProject TryProject(int nProjectHandle) => HostRuntime.Engine?.HostProjects.GetHostProject(nProjectHandle);

        private static HostProject Project(int nProjectHandle)
        {
            return TryProject(nProjectHandle)
                ?? throw new ArgumentException($"No project with handle {nProjectHandle} is open.", nameof(nProjectHandle));
        }

        private static HostPSNode Node(int nProjectHandle, Guid objectGuid)
        {
            return Project(nProjectHandle).Structure.Find(objectGuid)
                ?? throw new ArgumentException($"The project holds no object {objectGuid}.", nameof(objectGuid));
        }

        public event EventHandler<ProjectClosingEventArgs> ProjectClosing
        {
            add => HostRuntime.Engine.HostProjects.ProjectClosing += value;
            remove => HostRuntime.Engine.HostProjects.ProjectClosing -= value;
        }

        public bool ExistsProject(int nProjectHandle) => TryProject(nProjectHandle) != null;

        public bool ExistsObject(int nProjectHandle, Guid objectGuid) => TryProject(nProjectHandle)?.Structure.Find(objectGuid) != null;

        public Guid[] GetAllObjects(int nProjectHandle) => Project(nProjectHandle).Structure.GetAllNodes().Select(n => n.ObjectGuid).ToArray();

        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid) => Node(nProjectHandle, objectGuid).Meta;

        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid) => Node(nProjectHandle, objectGuid).Meta;

        public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
        {
            HostProject project = Project(nProjectHandle);
            if (project.ReadOnly)
            {
                throw new InvalidOperationException($"The project {project.Name} is read-only.");
            }
            return Node(nProjectHandle, objectGuid).Meta.Copy();
        }

        public void SetObject(IMetaObject metaObject, bool bModified, object modificationData)
        {
            if (bModified)
            {
                Project(metaObject.ProjectHandle).Structure.SetObject((HostMetaObject)metaObject);
            }
        }

        public Guid AddObject(int nProjectHandle, Guid parentObjectGuid, Guid objectGuid, IObject obj, string stName, int nIndex)
        {
            objectGuid = objectGuid == Guid.Empty ? Guid.NewGuid() : objectGuid;
            Project(nProjectHandle).Structure.AddObject(parentObjectGuid, objectGuid, obj, stName, nIndex);
            return objectGuid;
        }

        public void RemoveObject(int nProjectHandle, Guid objectGuid) => Node(nProjectHandle, objectGuid).RemoveWithoutParentCheck();

        public void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName) => Project(nProjectHandle).Structure.Rename(Node(nProjectHandle, objectGuid), stNewName);

        public void MoveObject(int nProjectHandle, Guid objectGuid, Guid newParentObjectGuid, int nIndex)
            => Project(nProjectHandle).Structure.Move(Node(nProjectHandle, objectGuid), newParentObjectGuid, nIndex);

        public IProjectStructure9 GetProjectStructure(int nProjectHandle) => TryProject(nProjectHandle)?.Structure;

        public IUndoManager GetUndoManager(int nProjectHandle) => Project(nProjectHandle).UndoManager;

        public bool ExistsAuxiliaryFileEntry(int nProjectHandle, string stName) => Project(nProjectHandle).AuxiliaryEntries.ContainsKey(stName);

        public void GetAuxiliaryFileEntry(int nProjectHandle, string stName, Stream target)
        {
            if (!Project(nProjectHandle).AuxiliaryEntries.TryGetValue(stName, out byte[] data))
            {
                throw new ArgumentException($"The project has no auxiliary entry '{stName}'.", nameof(stName));
            }
            target.Write(data, 0, data.Length);
        }

        public void PutAuxiliaryFileEntry(int nProjectHandle, string stName, Stream source)
        {
            HostProject project = Project(nProjectHandle);
            if (source == null)
            {
                project.AuxiliaryEntries.Remove(stName);
            }
            else
            {
                var data = new MemoryStream();
                source.CopyTo(data);
                project.AuxiliaryEntries[stName] = data.ToArray();
            }
            project.SetDirty();
        }
    }
}
