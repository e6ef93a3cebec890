/*
 * Tells where a Git node came from, as a source kind and a commit SHA.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IGitNodeSourceInfo
    {
        GitNodeSource NodeSource { get; }

        string CommitSha { get; }
    }
}
