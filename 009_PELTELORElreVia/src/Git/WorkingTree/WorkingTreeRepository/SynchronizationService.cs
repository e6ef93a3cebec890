/*
 * Writes the project structure's nodes into a working tree directory as files. A full run wipes
 * the directory and saves every node; a partial run applies only the changes of one completed
 * transaction. Both entry points run under one static lock, and both call the repository's
 * GitStorageUpdated in a finally block, so the notification is sent even when saving fails. A
 * partial run first maps the changes into three sets of git nodes, then deletes before it adds and
 * modifies. Transient object nodes are skipped at every stage.
 */
using ELREVIA.Git.GitArchive;
using System.IO;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitIntegration;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LibGit2Sharp;

namespace PELTELOR.ElreVia.Git.WorkingTree.WorkingTreeRepository
{
    static class SynchronizationService
    {
        /// <summary>
        /// The class is static, so this one lock is shared by every WorkingTreeRepository: at most
        /// one full or partial synchronization runs at a time in the process.
        /// </summary>
        static object m_syncLock = new object();

       
        public static void SynchronizeFull(WorkingTreeRepository repository, IProgressCallback progress = null)
        {
            lock (m_syncLock)
            {
                try
                {
                    // Wiping and recreating the directory drops files of nodes that no longer
                    // exist, so afterwards the files match the current structure only.
                    FileSystemService.DeleteDirectoryRecursive(repository.FullPath, false);
                    LongPathDirectory.CreateDirectory(repository.FullPath, true, false);
                    // The `as` cast yields null when the structure does not implement
                    // IProjectStructure8; that case is turned into the exception below.
                    IProjectStructure8 structure = APEnvironment.ObjectMgr.GetProjectStructure(repository.ProjectHandle) as IProjectStructure8;

                    if (structure == null)
                    {
                        throw new InvalidOperationException(String.Format("Project handle: '{0}' is invalid.", repository.ProjectHandle));
                    }

                    IEnumerable<IPSNode> nodes = structure.GetAllNodes();

                    if (progress != null)
                    {
                        // The progress total comes from Count() over all nodes, transient ones
                        // included, before the loop enumerates them again.
                        progress.NextTask(Strings.Task_Synchronize, nodes.Count(), "");
                    }

                    foreach (IPSNode node in nodes)
                    {
                        // dont sync "dynamic"
                        if (typeof(ITransientObject).IsAssignableFrom(node.ObjectType))
                        {
                            continue;
                        }

                        if (progress != null)
                        {
                            progress.TaskProgress(node.GetName(false));
                        }

                        repository.SaveToFile(node);
                    }
                }
                finally
                {
                    // This call passes no node lists, unlike the partial path, which reports its
                    // three sets.
                    repository.GitStorageUpdated(null, null, null);
                }
            }
        }

        public static void SynchronizePartially(WorkingTreeRepository repository, ICompletedPSTransaction completedTransaction, IProgressCallback progress)
        {
            lock (m_syncLock)
            {
                // The sets are created before the try block, so the finally block can report
                // whatever was collected even if mapping or applying stopped partway.
                ISet<IGitNode> unfoldedAdditions = new LHashSet<IGitNode>();
                ISet<IGitNode> deletions = new LHashSet<IGitNode>();
                ISet<IGitNode> modifications = new LHashSet<IGitNode>();

                try
                {
                    // The method only adds to these sets and never reassigns them.
                    MapTransactionChanges(repository.FullPath, completedTransaction, ref unfoldedAdditions, ref deletions, ref modifications);
                    ApplyTransactionChanges(repository, unfoldedAdditions, deletions, modifications, progress);
                }
                finally
                {
                    repository.GitStorageUpdated(unfoldedAdditions, modifications, deletions);
                }
            }
        }

        /// <summary>
        /// Resolves the relevant changes out of the completed PS transaction
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="completedTransaction"></param>
        /// <param name="unfoldedAdditions">unfolded added node-subtrees</param>
        /// <param name="deletions">all nodes to delete: deleted objects, old objects in renamed and moved operations. semantic added child nodes are excluded</param>
        /// <param name="modifications"></param>
        static void MapTransactionChanges(string basePath, ICompletedPSTransaction completedTransaction, ref ISet<IGitNode> unfoldedAdditions, ref ISet<IGitNode> deletions, ref ISet<IGitNode> modifications)
        {
            foreach (IPSChange change in completedTransaction.Changes)
            {
                IPSNode affectedNode = change.AffectedNode;
                // don't sync "dynamic" (transient objects)
                if (typeof(ITransientObject).IsAssignableFrom(affectedNode.ObjectType))
                {
                    continue;
                }

                switch (change.Action)
                {
                    case PSChangeAction.Added:
                        // A new node's whole subtree is unfolded, because its descendants need
                        // files as well.
                        unfoldedAdditions.AddRangeOfGitNodeSyncImpl(NodeService.UnfoldNodeTree(affectedNode), basePath);
                        break;
                    case PSChangeAction.Changed:
                        IGitNode modifiedNode = GitNode.GitNodeFactory.CreateGitNodeSyncImpl(basePath, affectedNode);
                        modifications.Add(modifiedNode);
                        break;
                    case PSChangeAction.Moved:
                        IPSMove moved = ((IPSMove)change);
                        // The stub points at the node's place under its old parent. Deleting it
                        // removes the old directory with its subtree, and the subtree is then
                        // written again at the new location.
                        IGitNode deletedMovedNode = GitNode.GitNodeFactory.CreateOriginalGitNodeStubBeforeMoving(basePath, moved.AffectedNode, moved.OldParentNode);
                        deletions.Add(deletedMovedNode);

                        unfoldedAdditions.AddRangeOfGitNodeSyncImpl(NodeService.UnfoldNodeTree(affectedNode), basePath);
                        break;
                    case PSChangeAction.Renamed:
                        IPSRename rename = ((IPSRename)change);

                        // As with a move, the stub points at the file path under the old name; the
                        // subtree is written again under the new name.
                        IGitNode deletedRenamedNode = GitNode.GitNodeFactory.CreateOriginalGitNodeStubBeforeRenaming(basePath, rename.AffectedNode, rename.OldName);
                        deletions.Add(deletedRenamedNode);

                        unfoldedAdditions.AddRangeOfGitNodeSyncImpl(NodeService.UnfoldNodeTree(affectedNode), basePath);
                        break;
                    case PSChangeAction.Deleted:
                        // we don't need to add all children, because they are served in the subtree anyway
                        IGitNode gitNode = GitNode.GitNodeFactory.CreateGitNodeSyncImpl(basePath, change.AffectedNode);
                        deletions.Add(gitNode);
                        break;
                    // Any other action ends the mapping. The caller's finally block still reports
                    // the sets filled so far.
                    default: throw new InvalidOperationException(string.Format("{0} is not supported.", change.Action));
                }
            }
        }

        /// <summary>
        /// Transient nodes are filtered here again, because unfolding a non-transient node can
        /// yield transient descendants.
        /// </summary>
        static void AddRangeOfGitNodeSyncImpl(this ISet<IGitNode> gitNodeSet, IEnumerable<IPSNode> listOfPSNodes, string basePath)
        {
            foreach (IPSNode psNode in listOfPSNodes)
            {
                if (typeof(ITransientObject).IsAssignableFrom(psNode.ObjectType))
                {
                    continue;
                }

                IGitNode currentNode = GitNode.GitNodeFactory.CreateGitNodeSyncImpl(basePath, psNode);
                gitNodeSet.Add(currentNode);
            }
        }

        static void ApplyTransactionChanges(WorkingTreeRepository repository, ISet<IGitNode> additions, ISet<IGitNode> deletedSubtreeRoots, ISet<IGitNode> modifications, IProgressCallback progress = null)
        {
            // Progress covers every queued step; for example, 1 deletion, 3 additions and 2
            // modifications give a total of 6.
            int count = deletedSubtreeRoots.Count() + additions.Count() + modifications.Count();
            if (progress != null)
            {
                progress.NextTask(Strings.Task_Synchronize, count, string.Empty);
            }

            // Deletions run first. When a node's old and new paths coincide, deleting after saving
            // would remove the files just written.
            foreach (IGitNode gitNode in deletedSubtreeRoots)
            {
                if (progress != null)
                {
                    progress.TaskProgress(gitNode.Name);
                }
                repository.DeleteFileWithChildren(gitNode);
            }

            foreach (IGitNode gitNode in additions)
            {
                if (progress != null)
                {
                    progress.TaskProgress(gitNode.Name);
                }
                repository.SaveToFile(gitNode);
            }

            // A node that is both in additions and in modifications is written twice; the second
            // write overwrites the first.
            foreach (IGitNode gitNode in modifications)
            {
                if (progress != null)
                {
                    progress.TaskProgress(gitNode.Name);
                }
                repository.SaveToFile(gitNode);
            }
        }
    }
}
