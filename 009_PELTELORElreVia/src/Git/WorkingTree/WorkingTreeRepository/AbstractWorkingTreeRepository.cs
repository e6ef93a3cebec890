using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Git.WorkingTree.WorkingTreeRepository
{
    /// <summary>
    /// A repository of nodes notified by the project server.
    /// </summary>
    public abstract class AbstractWorkingTreeRepository : IWorkingTreeRepository, IDisposable
    {
        /// <summary>
        /// Returns the associated project handle.
        /// </summary>
        public int ProjectHandle { get; private set; } = -1;

        /// <summary>
        /// Returns the full path of the associated project.
        /// </summary>
        public string FullPath { get; private set; } = string.Empty;

        private bool disposedValue = false;

        /// <summary>
        /// Private, so every derived class has to go through the protected constructor and supply a
        /// project handle and path.
        /// </summary>
        private AbstractWorkingTreeRepository()
        { }

        private AbstractWorkingTreeRepository(AbstractWorkingTreeRepository workingTreeRepository)
        { }

        /// <summary>
        /// Initializes the project handle and path.
        /// </summary>
        /// <param name="projectHandle">Associated project handle.</param>
        /// <param name="fullPath">Path of the project.</param>
        protected AbstractWorkingTreeRepository(int projectHandle, string fullPath)
        {
            // The setters are private and this is the only place they are assigned, so the handle
            // and path stay fixed for the object's lifetime. Neither value is checked here; a null
            // path is stored as given.
            ProjectHandle = projectHandle;
            FullPath = fullPath;
        }

        /// <summary>
        /// Overrides should release their own resources and then call this base method, which only
        /// records that disposal happened.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag is set once and never cleared, so repeated Dispose calls do nothing further
            // at this level.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Passing true tells overrides the call came from user code, so managed members may
            // still be touched.
            Dispose(true);
            // Tells the garbage collector not to run a finalizer for this object, because cleanup
            // has already been done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checks whether working tree repository contains the object guids precisely and not a subset or superset of the object guids.
        /// </summary>
        /// <param name="objectGuidSet">The object set to check the match for.</param>
        /// <returns>True if the repository holds exactly the given project object guids. Otherwise returns with false.</returns>
        public abstract bool ContainsExactly(ISet<Guid> objectGuidSet);

        /// <summary>
        /// Indicates whether the working tree repository contains the object.
        /// </summary>
        /// <param name="objectGuid">The project object guid to check the node for.</param>
        /// <returns>True if the project node is exists. Otherwise returns with false.</returns>
        public abstract bool ContainsObject(Guid objectGuid);

        /// <summary>
        /// Updates status of nodes from project.
        /// </summary>
        public abstract void Synchronize(IProgressCallback progress = null);

        /// <summary>
        /// Updates status of nodes in the working tree about the completed transaction.
        /// </summary>
        /// <param name="completedTransaction">Completed transaction.</param>
        /// <param name="progress">Progress callback object.</param>
        public abstract void SynchronizePartially(ICompletedPSTransaction completedTransaction, IProgressCallback progress = null);

        /// <summary>
        /// Unconditional updates nodes and file statuses from project.
        /// </summary>
        /// <returns>True if successful, otherwise false and error message.</returns>
        public abstract bool Resynchronize(out string message);

        /// <summary>
        /// Saves or updates a node to file.
        /// </summary>
        /// <param name="gitNode">Node to save.</param>
        public abstract void SaveToFile(IGitNode gitNode);

        /// <summary>
        /// Deletes a node with children to file.
        /// </summary>
        /// <param name="gitNode">Node to delete.</param>
        /// <param name="ignoreNonExisting">Indicates whether ignore throwing exception if the file is missing.</param>
        public abstract void DeleteFileWithChildren(IGitNode gitNode, bool ignoreNonExisting = false);

        /// <summary>
        /// Loads the nodes from file.
        /// </summary>
        /// <param name="throwException">Throw exception if saved format is not compatible with the actual.</param>
        /// <returns>Set of nodes loaded from file.</returns>
        public abstract ISet<IGitNode> LoadFromFile(bool throwException = false);
    }
}
