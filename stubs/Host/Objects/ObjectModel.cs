// Stand-in of the host IDE: objects, meta-objects, the project structure and the object manager (PELTELOR.ElreVia.Core.Objects).
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Core.Objects
{
    /// <summary>The content of a project object.</summary>
    public interface IObject : IArchivable
    {
        IMetaObject MetaObject { get; set; }

        /// <summary>Objects stored inside this one (empty when none).</summary>
        IEmbeddedObject[] EmbeddedObjects { get; }
    }

    /// <summary>An object stored inside another object.</summary>
    public interface IEmbeddedObject : IArchivable
    {
    }

    /// <summary>A property attached to a meta-object; identified by the [TypeGuid] of its class.</summary>
    public interface IObjectProperty : IArchivable
    {
    }

    /// <summary>An object that lives only while the project is open and is never stored.</summary>
    public interface ITransientObject : IObject
    {
    }

    /// <summary>Stands for an object whose type could not be loaded.</summary>
    public interface IUnknownObject : IObject
    {
    }

    /// <summary>The parent folders of an object in the navigators other than the project structure.</summary>
    public interface ISVFoldersProperty : IObjectProperty
    {
        Guid GetParentObject(Guid navigatorFactoryGuid);
    }

    /// <summary>What is known of a project object without loading its content.</summary>
    public interface IMetaObjectStub
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        string Name { get; }

        Type ObjectType { get; }
    }

    /// <summary>A node selected in the project tree.</summary>
    public interface ISVNode
    {
        Guid ObjectGuid { get; }

        Type ObjectType { get; }
    }

    /// <summary>The description of a project object: name, GUID, parent, properties and its content.</summary>
    public interface IMetaObject : IMetaObjectStub, IArchivable
    {
        IObject Object { get; }

        IObjectProperty[] Properties { get; }

        /// <summary>The property whose class has the given TypeGuid, or null.</summary>
        IObjectProperty GetProperty(Guid propertyTypeGuid);
    }

    /// <summary>A meta-object taken for modification (IObjectManager.GetObjectToModify).</summary>
    public interface IMetaObject6 : IMetaObject
    {
        void AddProperty(IObjectProperty property);

        void RemoveProperty(Guid propertyTypeGuid);

        void ReplaceObject(IObject obj);
    }

    /// <summary>Thrown when an object would get the name of a sibling.</summary>
    public class ObjectNameNotUniqueException2 : Exception
    {
        public ObjectNameNotUniqueException2(string stName, Guid existingObjectGuid)
            : base($"An object named '{stName}' exists already.")
        {
            ExistingObjectGuid = existingObjectGuid;
        }

        public Guid ExistingObjectGuid { get; }
    }

    public enum PSChangeAction
    {
        Added,
        Changed,
        Moved,
        Renamed,
        Deleted,
    }

    /// <summary>One change of a completed project-structure transaction.</summary>
    public interface IPSChange
    {
        PSChangeAction Action { get; }

        IPSNode AffectedNode { get; }
    }

    public interface IPSMove : IPSChange
    {
        IPSNode OldParentNode { get; }
    }

    public interface IPSRename : IPSChange
    {
        string OldName { get; }
    }

    /// <summary>A node of the project structure: one project object in its place in the tree.</summary>
    public interface IPSNode
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        Type ObjectType { get; }

        /// <summary>Null for a top-level node.</summary>
        IPSNode ParentNode { get; }

        /// <summary>The name; with the type name in brackets when asked.</summary>
        string GetName(bool bWithTypeName);

        /// <summary>The names from the top down, separated by '/'.</summary>
        string GetFullName();

        /// <summary>The names from the top down, separated by '.'.</summary>
        string GetDottedFullName();

        IPSNode[] GetNodes();

        /// <summary>The object; a copy of it when asked (changes to a copy stay in the copy).</summary>
        IObject GetObject(bool bCopy);

        /// <summary>Removes the node and its subtree.</summary>
        void RemoveWithoutParentCheck();
    }

    /// <summary>A node to be added to a project with its subtree (IProjectStructure9.AddMultipleObjects).</summary>
    public interface IVirtualPSNode
    {
        Guid ObjectGuid { get; }

        string Name { get; }

        Type ObjectType { get; }

        IEnumerable<IVirtualPSNode> ChildNodes { get; }

        IObject GetObject();

        IObjectProperty[] GetProperties();
    }

    /// <summary>A virtual node and the existing node it is to be added under (null: top level).</summary>
    public interface IVirtualPSRoot<T> where T : IVirtualPSNode
    {
        IPSNode ParentNode { get; }

        T Node { get; }
    }

    /// <summary>The outcome of adding one virtual node.</summary>
    public interface IVirtualPSNodeAdditionResult<T> where T : IVirtualPSNode
    {
        T VirtualNode { get; }

        /// <summary>The node created in the project; null when the addition failed.</summary>
        IPSNode RealNode { get; }

        Exception ExceptionDuringAddition { get; }
    }

    /// <summary>Why a change is made; reported with the completed transaction.</summary>
    public enum ActionContext
    {
        UserAction,
        InternalAction,
        RestoreProject,
    }

    /// <summary>A completed project-structure transaction: all changes made in one action.</summary>
    public class PSTransactionCompletedEventArgs : EventArgs
    {
        public PSTransactionCompletedEventArgs(int nProjectHandle, IList<IPSChange> changes, ActionContext context)
        {
            ProjectHandle = nProjectHandle;
            Changes = changes;
            Context = context;
        }

        public int ProjectHandle { get; }

        public IList<IPSChange> Changes { get; }

        public ActionContext Context { get; }
    }

    public interface IProjectStructure
    {
        int ProjectHandle { get; }

        IPSNode[] RootNodes { get; }

        /// <summary>The node of an object; among the top-level nodes only unless recursive.</summary>
        IPSNode FindNode(Guid objectGuid, bool bRecursive);

        /// <summary>Every node, parents before children.</summary>
        IPSNode[] GetAllNodes();
    }

    public interface IProjectStructure8 : IProjectStructure
    {
        /// <summary>Raised after each completed transaction (a single change or an undo compound action).</summary>
        event EventHandler<PSTransactionCompletedEventArgs> TransactionCompleted;
    }

    public interface IProjectStructure9 : IProjectStructure8
    {
        void RemoveNodes(IPSNode[] nodes);

        IVirtualPSRoot<T> CreateVirtualPSRoot<T>(IPSNode parentNode, T node) where T : IVirtualPSNode;

        /// <summary>
        /// Adds the virtual nodes with their subtrees in one transaction, keeping their GUIDs. One
        /// result per added or failed node; with bContinueOnError a failed node (and its subtree)
        /// is reported in its result, otherwise its exception is thrown.
        /// </summary>
        IEnumerable<IVirtualPSNodeAdditionResult<T>> AddMultipleObjects<T>(IEnumerable<IVirtualPSRoot<T>> roots, IProgressCallback progress, bool bContinueOnError, ActionContext context)
            where T : IVirtualPSNode;
    }

    /// <summary>Groups the changes of a project into compound actions.</summary>
    public interface IUndoManager
    {
        /// <summary>Changes up to the matching EndCompoundAction form one transaction.</summary>
        void BeginCompoundAction(string stDescription);

        void EndCompoundAction();

        /// <summary>Forgets the recorded actions.</summary>
        void Clear();

        IList<string> Actions { get; }
    }

    /// <summary>Raised before a project closes; a handler may cancel the closing.</summary>
    public class ProjectClosingEventArgs : EventArgs
    {
        public ProjectClosingEventArgs(int nProjectHandle)
        {
            ProjectHandle = nProjectHandle;
        }

        public int ProjectHandle { get; }

        /// <summary>The reason given by the handler that cancelled; null while not cancelled.</summary>
        public Exception CancelReason { get; private set; }

        public bool Cancelled => CancelReason != null;

        public void Cancel(Exception reason)
        {
            CancelReason = reason ?? new OperationCanceledException();
        }
    }

    /// <summary>The objects of the open projects.</summary>
    public interface IObjectManager
    {
        bool ExistsProject(int nProjectHandle);

        bool ExistsObject(int nProjectHandle, Guid objectGuid);

        Guid[] GetAllObjects(int nProjectHandle);

        IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);

        /// <summary>The stored meta-object with its object (read only: use GetObjectToModify to change it).</summary>
        IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);

        /// <summary>A copy of the meta-object and its object; SetObject stores or discards it.</summary>
        IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);

        void SetObject(IMetaObject metaObject, bool bModified, object modificationData);

        /// <summary>Adds an object under a parent (Guid.Empty: top level); an empty GUID gets a new one.</summary>
        Guid AddObject(int nProjectHandle, Guid parentObjectGuid, Guid objectGuid, IObject obj, string stName, int nIndex);

        void RemoveObject(int nProjectHandle, Guid objectGuid);

        void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName);

        void MoveObject(int nProjectHandle, Guid objectGuid, Guid newParentObjectGuid, int nIndex);

        IProjectStructure9 GetProjectStructure(int nProjectHandle);

        IUndoManager GetUndoManager(int nProjectHandle);

        bool ExistsAuxiliaryFileEntry(int nProjectHandle, string stName);

        /// <summary>Copies the entry's bytes into the stream.</summary>
        void GetAuxiliaryFileEntry(int nProjectHandle, string stName, Stream target);

        /// <summary>Stores the stream's bytes from its position on; null removes the entry.</summary>
        void PutAuxiliaryFileEntry(int nProjectHandle, string stName, Stream source);

        /// <summary>Raised before a project closes.</summary>
        event EventHandler<ProjectClosingEventArgs> ProjectClosing;
    }

    public interface IObjectManager20 : IObjectManager
    {
        IObjectFactoryManager ObjectFactoryManager { get; }
    }

    /// <summary>Creates objects of a type; its icon stands for the type.</summary>
    public interface IObjectFactory
    {
        Icon SmallIcon { get; }
    }

    public interface IObjectFactoryManager
    {
        /// <summary>The factories of objects of the type (empty when none).</summary>
        IObjectFactory[] GetFactories(Type objectType);
    }

    /// <summary>A node offered by an IProjectSource; the host takes its object into the new project.</summary>
    public interface IProjectSourceNode : IVirtualPSNode
    {
        IProjectSourceNode Parent { get; }

        Type[] EmbeddedObjectTypes { get; }

        bool Accessed { get; }

        bool WasTaken { get; }

        void MarkAsTaken();
    }

    /// <summary>The content a project is created from (IProjects5.CreateProject).</summary>
    public interface IProjectSource
    {
        IEnumerable<IProjectSourceNode> RootNodes { get; }
    }
}
