using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The commits of a log, newest first.
    /// </summary>
    [ReleasedInterface]
    public interface IGitCommitLog : IEnumerable<IGitCommit>
    {
        IGitCommit this[int nIndex] { get; }
    }
}
