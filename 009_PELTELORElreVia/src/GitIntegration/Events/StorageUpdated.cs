namespace PELTELOR.ElreVia.GitIntegration.Events
{
    using System.Collections.Generic;
    using System.Linq;
    using PELTELOR.ElreVia.Git.GitIntegration;

    /// <summary>
    /// Event message: the files of a project's working tree were written. Without detailed changes
    /// (all three sets null) anything in the storage may have changed.
    /// </summary>
    public class StorageUpdated : Git.GitIntegration.Events.IStorageUpdated
    {
        public int ProjectHandle { get; private set; }

        public bool HasDetailedChanges { get; private set; }

        public IEnumerable<IGitNode> AddedNodes { get; private set; }

        public IEnumerable<IGitNode> ModifiedNodes { get; private set; }

        public IEnumerable<IGitNode> DeletedNodes { get; private set; }

        public StorageUpdated(int projectHandle, IEnumerable<IGitNode> addedNodes, IEnumerable<IGitNode> modifiedNodes, IEnumerable<IGitNode> deletedNodes)
        {
            this.ProjectHandle = projectHandle;
            this.HasDetailedChanges = addedNodes != null || modifiedNodes != null || deletedNodes != null;
            this.AddedNodes = addedNodes?.ToList() ?? new List<IGitNode>();
            this.ModifiedNodes = modifiedNodes?.ToList() ?? new List<IGitNode>();
            this.DeletedNodes = deletedNodes?.ToList() ?? new List<IGitNode>();
        }
    }
}
