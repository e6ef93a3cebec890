/*
 * One commit: its SHA, author, date and message as display strings, plus its date as a
 * DateTimeOffset. ObjectGuid gives the object the commit is seen from, and GetTreeEntryChangesList
 * returns the entry changes it contains.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// One commit, optionally seen from one object (ObjectGuid).
    /// </summary>
    [ReleasedInterface]
    public interface IGitCommit
    {
        Guid ObjectGuid { get; }

        string ShaString { get; }

        string AuthorString { get; }

        string DateString { get; }

        string MessageShortString { get; }

        string MessageString { get; }

        DateTimeOffset DateTimeOffset { get; }

        IList<IGitTreeEntryChanges> GetTreeEntryChangesList();
    }
}
