/*
 * Keeps one Git status per project handle, filled lazily and refreshed in the background. Reading
 * a missing handle first stores a pending placeholder that lists every project object as
 * suspended. It then starts a task that computes the real status and writes it back on the primary
 * thread through Update. Four publisher events (storage, head, branch tip and index changes) call
 * ForceRefresh, and every write or removal raises GitStatusCacheChanged through the same
 * publisher. Instance is the one shared cache; one non-recursive reader-writer lock guards the
 * dictionary, so members release it before calling each other.
 */
namespace PELTELOR.ElreVia.GitIntegrationWin
{
  using System;
  using System.Collections.Generic;
  using System.Reactive.Disposables;

  using PELTELOR.ElreVia.GitShared.Features;
  using APEnvironment = PELTELOR.ElreVia.Git.APEnvironment;
  using PELTELOR.ElreVia.Git.GitIntegration;
  using PELTELOR.ElreVia.Git.GitIntegration.Events;

  public class GitRepositoryStatusCache
  {
    public static GitRepositoryStatusCache Instance => lazy.Value;
    /// <summary>
    /// Values are wrapper objects that stay in place across updates, so a status handed out by the
    /// indexer reflects later refreshes.
    /// </summary>
    readonly IDictionary<int, GitRepositoryStatusCached> m_gitRepositoryStatusChacheDict = new System.Collections.Concurrent.ConcurrentDictionary<int, GitRepositoryStatusCached>();
    readonly System.Threading.ReaderWriterLockSlim m_lock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.NoRecursion);
    private System.IDisposable m_subscription;
    
    
    GitRepositoryStatusCache()
    {
      Subscribe();
    }

    public void Subscribe()
    {
      // Unsubscribe takes the write lock itself, so it has to finish before the lock is entered
      // here; with NoRecursion, nesting would throw. A second Subscribe therefore replaces the
      // event subscriptions rather than adding more.
      Unsubscribe();
      m_lock.EnterWriteLock();
      try
      {
        var subscription = new CompositeDisposable();
        // Errors and completion of the event streams are ignored; each event refreshes the status
        // of the project it carries.
        subscription.Add(APEnvironment.GitIntegration.Publisher.WhenStorageUpdated.Subscribe(project => ForceRefresh(project.ProjectHandle), onError: exception => { }, onCompleted: () => { }));
        subscription.Add(APEnvironment.GitIntegration.Publisher.WhenGitHeadChanged.Subscribe(project => ForceRefresh(project.ProjectHandle), onError: exception => { }, onCompleted: () => { }));
        subscription.Add(APEnvironment.GitIntegration.Publisher.WhenGitBranchTipChanged.Subscribe(project => ForceRefresh(project.ProjectHandle), onError: exception => { }, onCompleted: () => { }));
        subscription.Add(APEnvironment.GitIntegration.Publisher.WhenGitIndexChanged.Subscribe(project => ForceRefresh(project.ProjectHandle), onError: exception => { }, onCompleted: () => { }));
        m_subscription = subscription;
      }
      finally
      {
        m_lock.ExitWriteLock();
      }
    }

    public void Unsubscribe()
    {
      m_lock.EnterWriteLock();
      try
      {

        if (m_subscription != null)
        {
          m_subscription.Dispose();
          m_subscription = null;
        }
      }
      finally { m_lock.ExitWriteLock(); }
    }

    /// <summary>
    /// On a miss the getter returns the pending placeholder at once, while the real status is
    /// computed in the background.
    /// </summary>
    public IGitRepositoryStatus this[int nProjectHandle]
    {
      get
      {
        var gitStatusEntryExistsInCache = false;
        m_lock.EnterReadLock();
        try
        {
          gitStatusEntryExistsInCache = m_gitRepositoryStatusChacheDict.ContainsKey(nProjectHandle);
        }
        finally { m_lock.ExitReadLock(); }
        if (!gitStatusEntryExistsInCache)
        {
          RefreshWithGitStatusPendingSurrogate(nProjectHandle);

          TriggerAsyncRefreshWithActualGitStatus(nProjectHandle);
        }
        m_lock.EnterReadLock();
        try
        {
          return m_gitRepositoryStatusChacheDict[nProjectHandle];
        }
        finally { m_lock.ExitReadLock(); }
      }
    }

    void Update(int nProjectHandle, IGitRepositoryStatus updatedStatus)
    {
      m_lock.EnterWriteLock();
      try
      {
        GitRepositoryStatusCached value;
        // Replacing the inner status of an existing wrapper keeps references that callers already
        // hold current, instead of swapping the dictionary entry.
        if (m_gitRepositoryStatusChacheDict.TryGetValue(nProjectHandle, out value))
        {
          value.GitRepositoryStatus = updatedStatus;
        }
        else
        {
          value = new GitRepositoryStatusCached(updatedStatus);
          m_gitRepositoryStatusChacheDict[nProjectHandle] = value;
        }
      }
      finally { m_lock.ExitWriteLock(); }
      // Raised after the lock is released, so handlers can read the cache again without running
      // into the non-recursive lock.
      GitStatusCacheChanged(nProjectHandle);
    }

    public void Remove(int nProjectHandle)
    {
      m_lock.EnterWriteLock();
      try
      {
        if (m_gitRepositoryStatusChacheDict.ContainsKey(nProjectHandle))
        {
          m_gitRepositoryStatusChacheDict.Remove(nProjectHandle);
        }
      }
      finally { m_lock.ExitWriteLock(); }
      // The change is raised even when the handle was not cached.
      GitStatusCacheChanged(nProjectHandle);
    }

    /// <summary>
    /// Clear raises no change notification, unlike Update and Remove.
    /// </summary>
    public void Clear()
    {
      m_lock.EnterWriteLock();
      try
      {
        m_gitRepositoryStatusChacheDict.Clear();
      }
      finally { m_lock.ExitWriteLock(); }
    }

    public void ForceRefresh(int nProjectHandle)
    {
      // Any exception from the working-tree check, the placeholder or the task setup is swallowed,
      // so the event handlers that call this never throw.
      try
      {
          
        // A project without a working tree is dropped from the cache instead of refreshed.
        if (APEnvironment.GitIntegration.HasGitWorkingTree(nProjectHandle))
        {
          var gitStatusEntryExistsInCache = false;
          m_lock.EnterReadLock();
          try
          {
            gitStatusEntryExistsInCache = m_gitRepositoryStatusChacheDict.ContainsKey(nProjectHandle);
          }
          finally { m_lock.ExitReadLock(); }
          // An existing entry keeps its last status until the background task replaces it; only a
          // missing entry gets the placeholder first.
          if (!gitStatusEntryExistsInCache)
          {
            RefreshWithGitStatusPendingSurrogate(nProjectHandle);
          }
          TriggerAsyncRefreshWithActualGitStatus(nProjectHandle);
        }
        else
        {
          Remove(nProjectHandle);
        }
      }
      catch
      { 

      }
    }

    void RefreshWithGitStatusPendingSurrogate(int nProjectHandle)
    {
      var gitRepositoryStatusPendingSurrogate = GitRepositoryStatusPendingSurrogate.CreateGitRepositoryStatusPendingSurrogate(nProjectHandle);
      Update(nProjectHandle, gitRepositoryStatusPendingSurrogate);
    }

    void TriggerAsyncRefreshWithActualGitStatus(int nProjectHandle)
    {
      // The continuation runs on the scheduler that is current at call time. The task is created
      // cold, so the continuation is attached before Start runs it.
      var taskScheduler = System.Threading.Tasks.TaskScheduler.Current;
      var gitStatusTask = CreateSuspendedGitStatusTaskAsync(nProjectHandle);
      gitStatusTask.ConfigureAwait(false);
      gitStatusTask.ContinueWith(
        updatedStatus =>
        {
          // A failed or cancelled status keeps what the cache holds; reading Exception marks the
          // failure as observed.
          if (updatedStatus.IsFaulted || updatedStatus.IsCanceled)
          {
            _ = updatedStatus.Exception;
            return;
          }
          // The result is written through Update on the primary thread, and Update then raises the
          // change event.
          APEnvironment.Engine.InvokeInPrimaryThread(new System.Action(() => { Update(nProjectHandle, updatedStatus.Result); }), null, true);
        }, taskScheduler);
      gitStatusTask.Start();
    }

    /// <summary>
    /// Returns an unstarted task. If the project has no working tree when this runs, the task
    /// yields a fresh placeholder instead of a real status.
    /// </summary>
    static System.Threading.Tasks.Task<IGitRepositoryStatus> CreateSuspendedGitStatusTaskAsync(int nProjectHandle)
    {
      System.Threading.Tasks.Task<IGitRepositoryStatus> gitStatusTaskAsync = null;
      if (APEnvironment.GitIntegration.HasGitWorkingTree(nProjectHandle))
      {
        gitStatusTaskAsync = new System.Threading.Tasks.Task<IGitRepositoryStatus>(() => APEnvironment.GitIntegration.GitStatus(nProjectHandle, bWithoutPayload: false));
      }
      else
      {
        gitStatusTaskAsync = new System.Threading.Tasks.Task<IGitRepositoryStatus>(() => GitRepositoryStatusPendingSurrogate.CreateGitRepositoryStatusPendingSurrogate(nProjectHandle));
      }
      return gitStatusTaskAsync;
    }

    /// <summary>
    /// Completes immediately without checking anything.
    /// </summary>
    internal System.Threading.Tasks.Task IsUpToDateAsync(int nProjectHandle)
    {
      return System.Threading.Tasks.Task.CompletedTask;
    }

    public void GitStatusCacheChanged(int nProjectHandle)
    {
      APEnvironment.GitIntegration.Publisher.GitStatusCacheChanged(nProjectHandle);
    }

    

    /// <summary>
    /// Lazy's default thread-safe mode runs the private constructor, and with it the event
    /// subscription, once on first access to Instance.
    /// </summary>
    static readonly System.Lazy<GitRepositoryStatusCache> lazy = new System.Lazy<GitRepositoryStatusCache>(() => new GitRepositoryStatusCache());
  }
}
