using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitShared
{
  public static class GitStatusEntryExtension
  {
    /// <summary>
    /// Return only the "index" GitStatusEntry from a list of GitStatusEntries
    /// </summary>
    /// <param name="statusList"></param>
    /// <returns></returns>
    public static IGitStatusEntry GetIndexStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      // Entries describing an object stub are skipped here; the Previous variants below return
      // exactly those instead.
      return statusList.FirstOrDefault(statusEntry =>
                  HasIndexState(statusEntry.GitObjectStatus) && (statusEntry.GitNode.IsElreviaObjectStub == false)
                  );
    }

    /// <summary>
    /// Return only the "index" GitStatusEntry that is a ElreviaObjectStub from a list of GitStatusEntries
    /// </summary>
    /// <param name="statusList"></param>
    /// <returns></returns>
    public static IGitStatusEntry GetPreviousIndexStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      return statusList.FirstOrDefault(statusEntry =>
                  HasIndexState(statusEntry.GitObjectStatus) && (true == statusEntry.GitNode.IsElreviaObjectStub)
                  );
    }

    /// <summary>
    /// Return only the "working tree" GitStatusEntry from a list of GitStatusEntries
    /// </summary>
    /// <param name="statusList"></param>
    /// <returns></returns>
    public static IGitStatusEntry GetWorkingTreeStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      // Anything without an index state counts as working tree here, including Unaltered, so this
      // may return an unchanged entry.
      return statusList.FirstOrDefault(statusEntry =>
                  !HasIndexState(statusEntry.GitObjectStatus) && (false == statusEntry.GitNode.IsElreviaObjectStub)
                  );
    }

    /// <summary>
    /// Return only the "working tree" GitStatusEntry that is a ElreviaObjectStub from a list of GitStatusEntries
    /// </summary>
    /// <param name="statusList"></param>
    /// <returns></returns>
    public static IGitStatusEntry GetPreviousWorkingTreeStatus(this IEnumerable<IGitStatusEntry> statusList)
    {
      return statusList.FirstOrDefault(statusEntry =>
                  !HasIndexState(statusEntry.GitObjectStatus) && (true == statusEntry.GitNode.IsElreviaObjectStub)
                  );
    }

    /// <summary>
    /// Return whether the passed GitObjectStatus has an index state
    /// </summary>
    /// <param name="gitObjectStatus"></param>
    /// <returns></returns>
    public static bool HasIndexState(this GitObjectStatus gitObjectStatus)
    {
      // Only the five index states count; working-tree states, Unreadable, Ignored and Unaltered all
      // return false.
      if (gitObjectStatus == GitObjectStatus.NewInIndex ||
          gitObjectStatus == GitObjectStatus.DeletedFromIndex ||
          gitObjectStatus == GitObjectStatus.ModifiedInIndex ||
          gitObjectStatus == GitObjectStatus.RenamedInIndex ||
          gitObjectStatus == GitObjectStatus.TypeChangeInIndex)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Return whether the passed GitObjectStatus has a working tree state
    /// </summary>
    /// <param name="gitObjectStatus"></param>
    /// <returns></returns>
    public static bool HasWorkingTreeState(this GitObjectStatus gitObjectStatus)
    {
      // Unreadable and Ignored are grouped with the working tree states, so they are never
      // reported as index changes.
      if (gitObjectStatus == GitObjectStatus.NewInWorkdir ||
          gitObjectStatus == GitObjectStatus.DeletedFromWorkdir ||
          gitObjectStatus == GitObjectStatus.ModifiedInWorkdir ||
          gitObjectStatus == GitObjectStatus.RenamedInWorkdir ||
          gitObjectStatus == GitObjectStatus.TypeChangeInWorkdir ||
          gitObjectStatus == GitObjectStatus.Unreadable ||
          gitObjectStatus == GitObjectStatus.Ignored)
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Return whether the passed GitObjectStatus is unaltered
    /// </summary>
    /// <param name="gitObjectStatus"></param>
    /// <returns></returns>
    public static bool IsUnaltered(GitObjectStatus gitObjectStatus)
    {
      return gitObjectStatus == GitObjectStatus.Unaltered;
    }

  } // class GitStatusEntryExtension

  /// <summary>
  /// Private constructors force creation through CreateUriComparer.
  /// </summary>
  public sealed class UriComparer : IEqualityComparer<Uri>, IComparer<Uri>
  {
    #region Constructors
    private UriComparer() { }

    private UriComparer(UriComparer uriComparer)
    {     
    }
    #endregion Constructors

    #region IEqualityComparer<Uri> Members

    public bool Equals(Uri x, Uri y)
    {
      return CompareUri(x, y) == 0;
    }

    public int GetHashCode(Uri obj)
    {
      // Hashes the same form that CompareUri compares, without regard to case, so Uris that
      // compare equal here hash the same.
      if (null == obj)
        return (17 * 23) + 1;
      string form = obj.IsAbsoluteUri
        ? obj.GetComponents(UriComponents.SerializationInfoString, UriFormat.UriEscaped)
        : obj.OriginalString;
      return (17 * 23) + StringComparer.OrdinalIgnoreCase.GetHashCode(form);
    }
    #endregion IEqualityComparer<Uri> Members

    #region IComparer<Uri> Members

    public int Compare(Uri x, Uri y)
    {
      return CompareUri(x, y);
    }

    #endregion IComparer<Uri> Members

    #region CompareUri Method

    public static int CompareUri(Uri x, Uri y)
    {
      // Nulls sort first: two nulls are equal and a null is less than any Uri.
      if (null == x && null == y)
        return 0;

      if (null == x)
        return -1;

      if (null == y)
        return 1;

      // Compares the full escaped serialized form without regard to case, so addresses differing
      // only in letter case are equal.
      return Uri.Compare(x, y, UriComponents.SerializationInfoString, UriFormat.UriEscaped, StringComparison.OrdinalIgnoreCase);
    }

    #endregion CompareUri Method

    #region CreateUriComparer Method
    public static UriComparer CreateUriComparer()
    {
      return new UriComparer();
    }
    #endregion CreateUriComparer Method
  }
}
