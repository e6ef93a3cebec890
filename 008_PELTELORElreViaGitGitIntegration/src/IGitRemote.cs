/*
 * A named remote with its URL, disposable so that holders can release it.
 */
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IGitRemote: IDisposable
    {
        string Name { get; }
        
        string Url { get; }
    }
}
