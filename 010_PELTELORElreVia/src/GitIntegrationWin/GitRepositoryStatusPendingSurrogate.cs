/*
 * Stands in for a project's Git status while the real one is computed. It takes a snapshot of the
 * project's object GUIDs at creation and answers every query from that list. A known object gets
 * an entry with status Suspended, and an unknown one gets nothing. Entries are built on demand and
 * look up their Git node only when asked.
 */
namespace PELTELOR.ElreVia.GitIntegrationWin
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  using APEnvironment = PELTELOR.ElreVia.Git.APEnvironment;
  using PELTELOR.ElreVia.Git.GitIntegration;
  using PELTELOR.ElreVia.Utilities;

  class GitRepositoryStatusPendingSurrogate : IGitRepositoryStatus
  {
    readonly IList<Guid> m_objectGuids;
    readonly int m_projectHandle;

    GitRepositoryStatusPendingSurrogate(int projectHandle, IList<Guid> objectGuids)
    {
      m_objectGuids = objectGuids;
      m_projectHandle = projectHandle;
    }

    public static IGitRepositoryStatus CreateGitRepositoryStatusPendingSurrogate(int projectHandle)
    {
      // The GUID list is taken once here; objects added later are unknown to this instance.
      var allObjectGuids = APEnvironment.ObjectMgr.GetAllObjects(projectHandle).ToLList();
      return new GitRepositoryStatusPendingSurrogate(projectHandle, allObjectGuids);
    }

    public IList<IGitStatusEntry> this[Guid objectGuid]
    {
      get
      {
        IList<IGitStatusEntry> gitStatusEntries = null;
        if (m_objectGuids.Contains(objectGuid))
        {
          var gitStatusEntry = new GitStatusEntryPendingSurrogate(m_projectHandle, objectGuid);
          // The list holds the same suspended entry twice. An unknown GUID yields null, which
          // TryGetValue turns into false.
          gitStatusEntries = new List<IGitStatusEntry>() { gitStatusEntry, gitStatusEntry };
        }
        return gitStatusEntries;
      }
    }

    public bool Contains(Guid objectGuid)
    {
      return m_objectGuids.Contains(objectGuid);
    }

    public bool TryGetValue(Guid objectGuid, out IList<IGitStatusEntry> gitStatusEntries)
    {
      gitStatusEntries = this[objectGuid];
      return (gitStatusEntries != null);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    class GitStatusEntryPendingSurrogate : IGitStatusEntry
    {
      public GitStatusEntryPendingSurrogate(int projectHandle, Guid objectGuid)
      {
        m_projectHandle = projectHandle;
        m_objectGuid = objectGuid;
      }

      public GitObjectStatus GitObjectStatus => GitObjectStatus.Suspended;

      public string ObjectFilePath => string.Empty;
      
      readonly int m_projectHandle;
      readonly Guid m_objectGuid;

      /// <summary>
      /// The node is looked up on every access, not stored.
      /// </summary>
      public IGitNode GitNode => APEnvironment.GitIntegration.GetGitNode(m_projectHandle, m_objectGuid);
    }

    /// <summary>
    /// Enumeration yields one new entry per GUID, in list order, so each enumeration builds new
    /// objects.
    /// </summary>
    public IEnumerator<IGitStatusEntry> GetEnumerator()
    {
      foreach (var objectGuid in m_objectGuids)
      {
        yield return new GitStatusEntryPendingSurrogate(m_projectHandle, objectGuid);
      }
    }
  }
}
