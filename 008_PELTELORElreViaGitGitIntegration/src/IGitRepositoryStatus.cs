using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Represents the status of the Git repository.
    /// </summary>
    /// <remarks>
    /// Git compares per object the versions that are referred to in the HEAD (index), index (staging area), and the working tree of the Git repository.
    /// Based on this comparison, Git determines how the objects are linked to the repository that is being examined.
    /// 
    /// Documentation of the status:
    /// http://git-scm.com/docs/git-status
    /// </remarks>
    [ReleasedInterface]
    public interface IGitRepositoryStatus: IEnumerable<IGitStatusEntry>
    {
        /// <summary>
        /// Whether any status entry exists for the object with this Guid.
        /// </summary>
        bool Contains(Guid objectGuid);

        /// <summary>
        /// One object can map to several entries, so a list is returned rather than a single entry.
        /// </summary>
        IList<IGitStatusEntry> this[Guid objectGuid]
        {
            get;
        }

        /// <summary>
        /// Lookup without exceptions; false when the Guid has no entries.
        /// </summary>
        bool TryGetValue(Guid objectGuid, out IList<IGitStatusEntry> gitStatusEntries);
    }
}
