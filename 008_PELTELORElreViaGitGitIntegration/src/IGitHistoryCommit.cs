/*
 * A commit in the history graph, with author and committer kept apart by name, mail and date. It
 * also carries branch tip, remote branch tip and tag labels. The label lists have setters, so
 * whoever builds the graph can attach or replace them after the commit exists.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// A commit of the history graph with its branch, tip and tag labels.
    /// </summary>
    [ReleasedInterface]
    public interface IGitHistoryCommit
    {
        string AuthorName { get; }

        string AuthorMail { get; }

        DateTimeOffset AuthoredDate { get; }

        string CommitterName { get; }

        string CommitterMail { get; }

        DateTimeOffset CommittedDate { get; }

        string ShortMessage { get; }

        string Message { get; }

        string Branch { get; }

        string Sha { get; }

        List<string> BranchTipLabels { get; set; }

        List<string> RemoteBranchTipLabels { get; set; }

        List<string> Tags { get; set; }

        IList<IGitTreeEntryChanges> GetTreeEntryChangesList();
    }
}
