/*
 * One row of repository status: the object's Git status, its file path and its node.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IGitStatusEntry
    {
        GitObjectStatus GitObjectStatus { get; }

        string ObjectFilePath { get; }

        IGitNode GitNode { get; }
    }
}
