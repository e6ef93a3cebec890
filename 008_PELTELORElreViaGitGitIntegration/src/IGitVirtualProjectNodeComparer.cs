using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Orders and compares virtual project nodes by their Uri.
    /// </summary>
    [ReleasedInterface]
    public interface IGitVirtualProjectNodeComparer : IEqualityComparer<IGitVirtualProjectNode>, IComparer<IGitVirtualProjectNode>
    {
    }
}
