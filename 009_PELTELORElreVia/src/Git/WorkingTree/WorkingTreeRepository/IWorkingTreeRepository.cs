using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;

namespace PELTELOR.ElreVia.Git.WorkingTree.WorkingTreeRepository
{
    /// <summary>
    /// The folder of a working tree that mirrors a project: one object file per project object.
    /// </summary>
    public interface IWorkingTreeRepository : IDisposable
    {
        int ProjectHandle { get; }

        string FullPath { get; }

        bool ContainsExactly(ISet<Guid> objectGuidSet);

        bool ContainsObject(Guid objectGuid);

        /// <summary>Writes every object of the project anew.</summary>
        void Synchronize(IProgressCallback progress = null);

        /// <summary>Writes what one completed project-structure transaction changed.</summary>
        void SynchronizePartially(ICompletedPSTransaction completedTransaction, IProgressCallback progress = null);

        /// <summary>Takes the files into the project; false with a message when that fails.</summary>
        bool Resynchronize(out string message);

        void SaveToFile(IGitNode gitNode);

        void DeleteFileWithChildren(IGitNode gitNode, bool ignoreNonExisting = false);

        ISet<IGitNode> LoadFromFile(bool throwException = false);
    }
}
