using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The branches of a repository, addressed by name.
    /// </summary>
    [ReleasedInterface]
    public interface IGitBranchCollection : IEnumerable<IGitBranch>
    {
        IGitBranch this[string sName] { get; }

        bool TryGet(string sName, out IGitBranch branch);

        bool Contains(string sName);

        IGitBranch CurrentRepositoryHead { get; }
    }
}
