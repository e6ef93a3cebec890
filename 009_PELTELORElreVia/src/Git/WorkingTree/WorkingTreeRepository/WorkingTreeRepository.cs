/*
 * Stores a project's structure as files below FullPath, one ".object" file per node, holding its
 * meta object and object as JSON under the keys "meta" and "object", and reads them back. Writing
 * project changes to files is delegated to SynchronizationService. Reading files back either
 * merges the loaded nodes through VirtualPSNodeRepository or tears down and rebuilds the
 * structure. Both read paths hold resyncLock, and the synchronize methods return at once when the
 * calling thread already holds it. Both write and read paths end by notifying the git integration
 * publisher through GitStorageUpdated.
 */
using ELREVIA.Git.GitArchive;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitIntegration;
using PELTELOR.ElreVia.GitIntegration.GitNode;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace PELTELOR.ElreVia.Git.WorkingTree.WorkingTreeRepository
{
    /// <summary>
    /// The working tree is a representation of the working directory of the project in git. 
    /// It is the local copy of the project. Every file here is a serialized IProjectStructureNode in JSON format.
    /// 
    /// A node may be a Folder with sub nodes, or an IMetaObject, which can have an underlying IObject.
    /// </summary>
    public class WorkingTreeRepository : AbstractWorkingTreeRepository
    {
        /// <summary>
        /// GetGuids parses every file name without this extension as a Guid, so each file is named
        /// after its node's object guid.
        /// </summary>
        public const string OBJECT_FILE_EXTENSION = ".object";
        public const char PATH_GUID_SEPERATOR = '_';
        public const string OBJECT_ID_META = "meta";
        public const string OBJECT_ID_OBJECT = "object";

        /// <summary>
        /// Per-instance lock held by both resynchronization paths. Its only other use is the
        /// Monitor.IsEntered checks in the synchronize methods.
        /// </summary>
        private readonly object resyncLock = new object();

        /// <summary>
        /// The objects a forced resynchronization keeps, because removing them fails; their content
        /// is overwritten from the files instead.
        /// </summary>
        private static readonly Guid[] keptObjectGuids =
        {
            Constants.GUID_WORKSPACEOBJECT,
            Constants.GUID_PROJECTINFOOBJECT,
            Constants.GUID_PROJECTINFOFOLDEROBJECT,
            Constants.GUID_LIBRARYINFOFOLDEROBJECT
        };

        public WorkingTreeRepository(int projectHandle, string fullPath) : base(projectHandle, fullPath)
        {

        }

        public static ISet<Guid> GetGuids(string fullPath)
        {
            ISet<Guid> guids = new HashSet<Guid>();
            // Scans all subdirectories. Guid.Parse throws a FormatException for any ".object" file
            // whose name is not a guid, and the same guid found in two directories counts once.
            foreach (string file in LongPathDirectory.GetFiles(fullPath, "*" + OBJECT_FILE_EXTENSION, SearchOption.AllDirectories))
            {
                var fileName = LongPath.GetFileName(file);
                var ext = Path.GetExtension(fileName);
                fileName = fileName.Substring(0, fileName.Length - ext.Length);
                Guid guid = Guid.Parse(fileName);
                guids.Add(guid);
            }
            return guids;
        }

        public ISet<Guid> GetGuids()
        {
            return GetGuids(FullPath);
        }

        public override Boolean ContainsExactly(ISet<Guid> objectGuidSet)
        {
            // True only when both sets hold the same guids: every file guid is in the set and
            // every set member has a file. Each call rescans the disk.
            return objectGuidSet.SetEquals(GetGuids());
        }

        public override Boolean ContainsObject(Guid objectGuid)
        {
            // Rescans the whole tree on every call.
            return GetGuids().Contains(objectGuid);
        }

        #region synchronization

        /// <summary>
        /// deletes all nodes of this project,
        /// then saves all IPSNodes again
        /// </summary>
        /// <param name="progress"></param>
        public override void Synchronize(IProgressCallback progress = null)
        {
            // Monitor.IsEntered is true only for the thread that holds resyncLock. Project changes
            // made by a resynchronization on this thread are therefore not written back into the
            // files being read; other threads are not stopped here.
            if (Monitor.IsEntered(resyncLock))
            {
                return;
            }

            SynchronizationService.SynchronizeFull(this, progress);
        }

        public override void SynchronizePartially(ICompletedPSTransaction completedTransaction, IProgressCallback progress = null)
        {
            if (Monitor.IsEntered(resyncLock))
            {
                return;
            }

            SynchronizationService.SynchronizePartially(this, completedTransaction, progress);
        }

        /// <summary>
        /// Turns any failure of the delta resynchronization into false plus a message for the user,
        /// instead of an exception.
        /// </summary>
        public override bool Resynchronize(out string message)
        {
            message = String.Empty;

            try
            {
                ResynchronizeNew();
                return true;
            }
            catch (Exception ex)
            {
                // Only an ObjectNameNotUniqueException2 wrapped as the inner exception is
                // recognised. The existing object's node is looked up to name it in the message.
                if (ex.InnerException is ObjectNameNotUniqueException2)
                {
                    ObjectNameNotUniqueException2 onnue = ex.InnerException as ObjectNameNotUniqueException2;
                    IPSNode node = APEnvironment.ObjectMgr.GetProjectStructure(ProjectHandle).FindNode(onnue.ExistingObjectGuid, true);
                    if (node != null)
                    {
                        message = String.Format(Strings.Error_ObjectNotUnique, node.GetFullName(), node.GetName(false));
                    }
                }

                // Falls back to the generic internal error text with the exception's message. This
                // covers other exceptions and the case where the conflicting node is not found.
                message = String.IsNullOrEmpty(message) ? String.Format(Strings.Error_InternalError, ex.Message) : message;
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the structure from the files. It removes every node except the kept objects,
        /// loads all files without throwing, reports incompletely loaded nodes, merges the kept
        /// objects into the existing ones, and adds all other nodes in one call. The undo history
        /// is cleared in the finally block on success or failure, so the rebuild cannot be undone
        /// step by step.
        /// </summary>
        public void ForcedResynchronize()
        {
            lock (resyncLock)
            {
                try
                {
                    APEnvironment.ObjectMgr.GetUndoManager(ProjectHandle).BeginCompoundAction("Git Resyncronization");

                    IProjectStructure9 structure = APEnvironment.ObjectMgr.GetProjectStructure(ProjectHandle) as IProjectStructure9;


                    // Remove the whole project structure (logs an exception when WorkspaceObject is removed)
                    ISet<IPSNode> ps9RemoveSet = new HashSet<IPSNode>();
                    foreach (IPSNode node in structure.GetAllNodes())
                    {
                        // The kept objects' content is instead overwritten by ReplaceObject below.
                        if (keptObjectGuids.Contains(node.ObjectGuid))
                            continue;

                        ps9RemoveSet.Add(node);
                    }
                    // All nodes are removed in a single RemoveNodes call.
                    structure.RemoveNodes(ps9RemoveSet.ToArray());

                    // Recreate project structure from git
                    ISet<IGitNode> gsIgitNode = LoadFromFile(false);
                    // Incompletely loaded nodes are reported to the publisher one by one; the
                    // rebuild continues with them.
                    CheckForIncompleteDeserialization(gsIgitNode);
                    IList<VirtualPSNodeImpl> virtualPSNodeList = VirtualPSNodeImpl.CreateVirtualPSNodeList(gsIgitNode);
                    // The kept objects' nodes are taken out of the list and merged into the existing
                    // objects, since adding them again would duplicate objects that were never removed.
                    foreach (Guid keptObjectGuid in keptObjectGuids)
                    {
                        // Only the first node with the guid is merged. When no file holds a kept
                        // guid, the existing object stays unchanged.
                        VirtualPSNodeImpl keptObject = virtualPSNodeList.FirstOrDefault(delegate (VirtualPSNodeImpl vpsNode) { return vpsNode.ObjectGuid.Equals(keptObjectGuid); });
                        if (keptObject != null)
                        {
                            ReplaceObject(virtualPSNodeList, keptObject);
                        }
                    }

                    List<IVirtualPSRoot<VirtualPSNodeImpl>> rootNodes = new List<IVirtualPSRoot<VirtualPSNodeImpl>>();
                    foreach (VirtualPSNodeImpl vpsNode in virtualPSNodeList)
                    {
                        // Each remaining virtual node becomes a root entry of its own for the
                        // single AddMultipleObjects call below.
                        IVirtualPSRoot<VirtualPSNodeImpl> root = structure.CreateVirtualPSRoot(null, vpsNode);
                        rootNodes.Add(root);
                    }

                    // Add the reconstructed project structure
                    structure.AddMultipleObjects(rootNodes, null, true, ActionContext.InternalAction);

                    // Reached only when every step above succeeded; the finally block runs in
                    // either case.
                    APEnvironment.ObjectMgr.GetUndoManager(ProjectHandle).EndCompoundAction();

                    GitStorageUpdated();
                }
                finally
                {
                    APEnvironment.ObjectMgr.GetUndoManager(ProjectHandle).Clear();
                }
            }
        }

        private void ResynchronizeNew()
        {
            lock (resyncLock)
            {
                IProjectStructure9 structure = APEnvironment.ObjectMgr.GetProjectStructure(ProjectHandle) as IProjectStructure9;

                // Loading with throwException true makes a faulty file abort the
                // resynchronization, which Resynchronize turns into a message. Add runs before
                // Replace on the repository built from the loaded nodes.
                ISet<IGitNode> delta = LoadFromFile(true);

                VirtualPSNodeRepository repository = VirtualPSNodeRepository.CreateVirtualPSNodeRepository(structure, delta);
                repository.Add();
                repository.Replace();

                GitStorageUpdated();
            }
        }

        private void ReplaceObject(IList<VirtualPSNodeImpl> virtualPSNodeList, VirtualPSNodeImpl nodeToReplace)
        {
            // Taking the node out of the list keeps it from being added a second time as a new
            // root.
            virtualPSNodeList.Remove(nodeToReplace);
            bool objectModified = false;
            IMetaObject6 metaObjectToModify = null;
            try
            {
                metaObjectToModify = APEnvironment.ObjectMgr.GetObjectToModify(ProjectHandle, nodeToReplace.ObjectGuid) as IMetaObject6;
                IObject objectWithContent = nodeToReplace.GetObject();
                metaObjectToModify.ReplaceObject(objectWithContent);

                // ToList takes a snapshot, because properties are removed from the same collection
                // while it is iterated. Every existing property is removed by its type guid before
                // the loaded ones are added, so the result carries exactly the loaded property
                // set.
                foreach (IObjectProperty objectProperty in metaObjectToModify.Properties.ToList())
                {
                    metaObjectToModify.RemoveProperty(TypeGuidAttribute.FromObject(objectProperty).Guid);
                }
                foreach (IObjectProperty objectProperty in objectWithContent.MetaObject.Properties.ToList())
                {
                    metaObjectToModify.AddProperty(objectProperty);
                }

                objectModified = true;
            }
            finally
            {
                // If any step after GetObjectToModify fails, the object is still handed back to
                // SetObject, with objectModified false.
                if (metaObjectToModify != null)
                {
                    APEnvironment.ObjectMgr.SetObject(metaObjectToModify, objectModified, /* modificationData */ null);
                }
            }
        }
        #endregion

        /// <summary>
        /// informs gitintegrationplugin to update its storage object
        /// </summary>
        /// <param name="addedNodes"></param>
        /// <param name="modifiedNodes"></param>
        /// <param name="deletedNodes"></param>
        public void GitStorageUpdated(IEnumerable<IGitNode> addedNodes = null, IEnumerable<IGitNode> modifiedNodes = null, IEnumerable<IGitNode> deletedNodes = null)
        {
            APEnvironment.GitIntegration.Publisher.StorageUpdated(ProjectHandle, addedNodes, modifiedNodes, deletedNodes);
        }

        #region git repository related

        public override void DeleteFileWithChildren(IGitNode gitNode, Boolean ignoreNonExisting = false)
        {
            Int32 count = 10;
            var directory = LongPath.GetDirectoryName(gitNode.Uri.LocalPath);

            // Deletes the directory that holds the node's file, so the file and every file below
            // it go together. ignoreNonExisting is passed through unchanged.
            LongPathDirectory.DeleteStubbornly(directory, true, false, ignoreNonExisting, false, count);
        }
        #endregion

        #region IFileSystemRepository

        public void SaveToFile(IPSNode psNode)
        {
            // Builds the git node under this working tree's FullPath, then saves it like any other
            // git node.
            IGitNode gitNode = GitNodeFactory.CreateGitNodeSyncImpl(FullPath, psNode);
            SaveToFile(gitNode);
        }

        public override void SaveToFile(IGitNode gitNode)
        {
            // The path below the working tree is derived in lower case (GitNodeFactory), so names
            // differing only in case map to the same file; the working tree's own path keeps its
            // case.
            SaveToFile(gitNode, gitNode.Uri.LocalPath);
        }

        /// <summary>
        /// Static, so any path can be written. Missing directories are created first, and
        /// FileMode.Create truncates an existing file. The file is a UTF-8 JSON archive with two
        /// entries.
        /// </summary>
        public static void SaveToFile(IGitNode gitNode, string fullFilePath)
        {
            string dir = LongPath.GetDirectoryName(fullFilePath);
            if (!LongPathDirectory.Exists(dir))
            {
                LongPathDirectory.CreateDirectory(dir, true, false);
            }

            IDictionary<string, IArchivable> metaAndObject = new Dictionary<string, IArchivable>();
            metaAndObject[OBJECT_ID_META] = gitNode.MetaObject;
            metaAndObject[OBJECT_ID_OBJECT] = gitNode.Object;

            IMultipleObjectArchiveWriter writer = APEnvironment.CreateJsonMultipleObjectArchiveWriter();

            using (FileStream fs = LongPathFile.Open(fullFilePath, FileMode.Create))
            {
                writer.Initialize(fs, Encoding.UTF8);
                writer.Save(metaAndObject, APEnvironment.Profile);
            }
        }

        public override ISet<IGitNode> LoadFromFile(Boolean throwException = false)
        {
            // A SortedSet returns the nodes in the order of its default comparer, and nodes that
            // compare as equal are kept only once.
            SortedSet<IGitNode> gitNodeSortedSet = new SortedSet<IGitNode>();
            foreach (String file in LongPathDirectory.GetFiles(FullPath, "*.object", System.IO.SearchOption.AllDirectories))
            {
                IGitNode gitNode = GitNodeFactory.LoadFromFile(ProjectHandle, file, throwException, true, false);
                gitNodeSortedSet.Add(gitNode);
            }
            return gitNodeSortedSet;
        }

        /// <summary>
        /// loads and deserializes a IEnumerable of IGitNode from a JSON file
        /// </summary>
        /// <param name="sRepositoryPath">path of the repository</param>
        /// <returns>returns a IEnumerable of IGitNode from the given repository path</returns>
        public static IEnumerable<IGitNode> LoadFromFiles(string sRepositoryPath)
        {
            // Lazy: files are read only as the sequence is enumerated, and each enumeration reads
            // them again. The nodes are loaded with project handle -1 and without throwing.
            return LongPathDirectory.EnumerateFiles(sRepositoryPath, "*.object", System.IO.SearchOption.AllDirectories)
                .Select((dir) => dir)
                .Select((fileName) => GitNodeFactory.LoadFromFile(-1, fileName, false, true, false));
        }

        /// <summary>
        /// Checks the deserialized IGitNodes if properties are loaded incompletely.
        /// Wrong/empty metaobjects may be a reason for this.
        /// </summary>
        /// <param name="nodeList"></param>
        public static void CheckForIncompleteDeserialization(IEnumerable<IGitNode> nodeList)
        {
            // Nothing is thrown: each incompletely loaded node is reported to the publisher as a
            // separate GitException with its object guid. An empty list reports nothing.
            foreach (IGitNode node in nodeList.Where(node => node.DeserializedIncompletely))
            {
                GitException ex = GitObjectException.CreateGitObjectException(Strings.Error_DeserializedIncompletely,
                                                                              null,
                                                                              node.ProjectHandle,
                                                                              node.ObjectGuid,
                                                                              GitErrorCode.DeserializedIncompletely);
                APEnvironment.GitIntegration.Publisher.GitExceptionOccurred(ex);
            }
        }
        #endregion
    }
}
