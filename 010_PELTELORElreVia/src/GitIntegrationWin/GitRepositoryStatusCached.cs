/*
 * Wraps one repository status so the cache can swap it in place while readers keep using the same
 * object. The inner status has its own recursion-allowing reader-writer lock. Each query takes the
 * read lock and forwards to whichever status is current, so a caller sees the placeholder until
 * the real status is assigned.
 */
namespace PELTELOR.ElreVia.GitIntegrationWin
{
  using System;
  using System.Collections.Generic;
  using PELTELOR.ElreVia.Git.GitIntegration;

  class GitRepositoryStatusCached : IGitRepositoryStatus
  {
    IGitRepositoryStatus m_gitRepositoryStatus;

    public GitRepositoryStatusCached(IGitRepositoryStatus gitRepositoryStatus)
    {
      m_gitRepositoryStatus = gitRepositoryStatus;
    }

    public IGitRepositoryStatus GitRepositoryStatus
    {
      get
      {
        m_lock.EnterReadLock();
        try
        {
          return m_gitRepositoryStatus;
        }
        finally { m_lock.ExitReadLock(); }
      }
      // Assignment takes the write lock, so it waits until any read already running on this
      // wrapper has left.
      set
      {
        m_lock.EnterWriteLock();
        try
        {
          m_gitRepositoryStatus = value;
        }
        finally { m_lock.ExitWriteLock(); }
      }
    }

    readonly System.Threading.ReaderWriterLockSlim m_lock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

    public bool Contains(Guid objectGuid)
    {
      m_lock.EnterReadLock();
      try
      {
        return m_gitRepositoryStatus.Contains(objectGuid);
      }
      finally { m_lock.ExitReadLock(); }
    }

    public IList<IGitStatusEntry> this[Guid objectGuid]
    {
      get
      {
        m_lock.EnterReadLock();
        try
        {
          return m_gitRepositoryStatus[objectGuid];
        }
        finally { m_lock.ExitReadLock(); }
      }
    }

    public bool TryGetValue(Guid objectGuid, out IList<IGitStatusEntry> gitStatusEntries)
    {
      m_lock.EnterReadLock();
      try
      {
        return m_gitRepositoryStatus.TryGetValue(objectGuid, out gitStatusEntries);
      }
      finally { m_lock.ExitReadLock(); }
    }

    public IEnumerator<IGitStatusEntry> GetEnumerator()
    {
      m_lock.EnterReadLock();
      try
      {
        // The enumerator comes from the status that is current at this call; a later swap does not
        // change an enumeration already obtained.
        return ((IEnumerable<IGitStatusEntry>)m_gitRepositoryStatus).GetEnumerator();
      }
      finally { m_lock.ExitReadLock(); }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
