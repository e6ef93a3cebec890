/*
 * Picks entries out of one object's status list along two axes: whether the status is an index
 * state, and whether the entry's Git node is an object stub, which the Previous variants select.
 * Each picker returns the first match, or null when nothing matches.
 */
namespace PELTELOR.ElreVia.GitShared
{
  using System.Collections.Generic;
  using System.Linq;

  using PELTELOR.ElreVia.Git.GitIntegration;

  public static class GitStatusEntryExtension
  {
    public static IGitStatusEntry GetIndexStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      // Every predicate reads GitNode, so for pending placeholder entries each entry tested costs
      // a node lookup.
      return statusList.FirstOrDefault(statusEntry => HasIndexState(statusEntry.GitObjectStatus) && !statusEntry.GitNode.IsElreviaObjectStub);
    }

    public static IGitStatusEntry GetPreviousIndexStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      return statusList.FirstOrDefault(statusEntry => HasIndexState(statusEntry.GitObjectStatus) && statusEntry.GitNode.IsElreviaObjectStub);
    }

    public static IGitStatusEntry GetWorkingTreeStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      // Any non-index status qualifies here, including Unaltered and Suspended, not only the
      // states HasWorkingTreeState lists. Example: for entries IndexModified and WorkDirModified
      // on non-stub nodes, GetIndexStatus returns the first and this returns the second.
      return statusList.FirstOrDefault(statusEntry => !HasIndexState(statusEntry.GitObjectStatus) && !statusEntry.GitNode.IsElreviaObjectStub);
    }

    public static IGitStatusEntry GetPreviousWorkingTreeStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      return statusList.FirstOrDefault(statusEntry => !HasIndexState(statusEntry.GitObjectStatus) && statusEntry.GitNode.IsElreviaObjectStub);
    }

    public static bool HasIndexState(GitObjectStatus gitObjectStatus)
    {
      if (gitObjectStatus == GitObjectStatus.IndexNew || gitObjectStatus == GitObjectStatus.IndexTypeChange || gitObjectStatus == GitObjectStatus.IndexModified || gitObjectStatus == GitObjectStatus.IndexDeleted || gitObjectStatus == GitObjectStatus.IndexRenamed)
        return true;

      return false;
    }

    public static bool HasWorkingTreeState(GitObjectStatus gitObjectStatus)
    {
      if (gitObjectStatus == GitObjectStatus.Untracked || gitObjectStatus == GitObjectStatus.Ignored || gitObjectStatus == GitObjectStatus.WorkDirModified || gitObjectStatus == GitObjectStatus.WorkDirDeleted || gitObjectStatus == GitObjectStatus.WorkDirTypeChange || gitObjectStatus == GitObjectStatus.WorkDirRenamed || gitObjectStatus == GitObjectStatus.Taken)
        return true;

      return false;
    }

    public static bool IsUnaltered(GitObjectStatus gitObjectStatus)
    {
      return (gitObjectStatus == GitObjectStatus.Unaltered);
    }
  }
}
