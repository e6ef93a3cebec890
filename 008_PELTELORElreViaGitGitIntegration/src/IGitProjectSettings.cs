/*
 * Settings for a Git project, comparable for equality and exposing the storage path.
 */
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IGitProjectSettings : IEquatable<IGitProjectSettings>
    {
        string GitProjectStoragePath { get; }
    }
}
