/*
 * Enumerable remotes with lookup by name, and an Add that returns the remote built from a name and
 * URL.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IGitRemoteCollection : IEnumerable<IGitRemote>
    {
        IGitRemote this[string sName] { get; }

        IGitRemote Add(string sName, string sUrl);
    }
}
