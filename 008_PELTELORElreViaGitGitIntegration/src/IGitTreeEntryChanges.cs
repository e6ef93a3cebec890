/*
 * Describes one changed tree entry as two parallel sets of facts: the current name, path, type,
 * type name, embedded types, mode and node, and their Old counterparts. It also gives the change
 * as both a display string and a GitChangeKind, plus the parent commit SHA.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IGitTreeEntryChanges
    {
        string Name { get; }

        string Path { get; }

        Type ObjectType { get; }

        string ObjectTypeName { get; }

        IEnumerable<Type> EmbeddedObjectTypes { get; }

        string ModeString { get; }

        IGitNode GitNode { get; }


        string OldName { get; }

        string OldPath { get; }

        Type OldObjectType { get; }

        string OldObjectTypeName { get; }

        IEnumerable<Type> OldEmbeddedObjectTypes { get; }

        string OldModeString { get; }

        IGitNode OldGitNode { get; }


        string StatusString { get; }

        GitChangeKind Status { get; }

        string ParentSha { get; }
    }
}
