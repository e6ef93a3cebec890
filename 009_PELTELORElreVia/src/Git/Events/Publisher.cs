/*
 * A singleton event hub built on Rx subjects. Host events from the engine and the object manager,
 * and Git events that integration code reports through the public methods, are each pushed into
 * one Subject and exposed as an IObservable. Subscribe hooks the switch and closing events and
 * records the current primary handle. SubscribeToProjectStructureTransactions adds one transaction
 * handler per project handle, and closing the project removes it. The tracked primary handle
 * limits closing events to the primary project, and it delays closing a project that is asked to
 * close while its switch is being published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.GitIntegration.Events;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Events
{
    /// <summary>
    /// The plug-in's event hub. It turns the host's engine and object-manager events (primary
    /// project switched, before switching, primary project closing, completed project-structure
    /// transactions of the subscribed projects) into observables, and publishes the Git events.
    /// Observers are called synchronously on the thread that raises the event.
    /// </summary>
    public class Publisher : IPublisher
    {
        /// <summary>
        /// Created lazily in the thread-safe default mode, so Instance always returns the same
        /// object. The private constructor prevents a second instance.
        /// </summary>
        private static readonly Lazy<Publisher> s_instance = new Lazy<Publisher>(() => new Publisher());

        /// <summary>
        /// No subject here is ever completed. OnNext on a Subject calls each current observer in
        /// turn on the caller's thread, and an exception thrown by an observer escapes from that
        /// OnNext call.
        /// </summary>
        private readonly Subject<IGitIndexChanged> m_gitIndexChanged = new Subject<IGitIndexChanged>();
        private readonly Subject<IObjMgrPrimaryProjectClosing> m_primaryProjectClosing = new Subject<IObjMgrPrimaryProjectClosing>();
        private readonly Subject<IEnginePrimaryProjectSwitched> m_primaryProjectSwitched = new Subject<IEnginePrimaryProjectSwitched>();
        private readonly Subject<IEngineBeforePrimaryProjectSwitched> m_beforePrimaryProjectSwitched = new Subject<IEngineBeforePrimaryProjectSwitched>();
        private readonly Subject<ICompletedPSTransaction> m_transactionCompleted = new Subject<ICompletedPSTransaction>();
        private readonly Subject<IStorageUpdated> m_storageUpdated = new Subject<IStorageUpdated>();
        private readonly Subject<IGitStatusCacheChanged> m_gitStatusCacheChanged = new Subject<IGitStatusCacheChanged>();
        private readonly Subject<IGitBranchTipChanged> m_gitBranchTipChanged = new Subject<IGitBranchTipChanged>();
        private readonly Subject<IGitHeadChanged> m_gitHeadChanged = new Subject<IGitHeadChanged>();
        /// <summary>
        /// Carries the exception itself rather than a wrapping event object.
        /// </summary>
        private readonly Subject<GitException> m_gitExceptionOccurred = new Subject<GitException>();
        private readonly Subject<IGitRefChanged> m_gitRefChanged = new Subject<IGitRefChanged>();
        private readonly Subject<IGitDeinitialized> m_gitDeinitialized = new Subject<IGitDeinitialized>();

        /// <summary>The project structures whose transactions are published, by project handle.</summary>
        private readonly Dictionary<int, Tuple<IProjectStructure8, EventHandler<PSTransactionCompletedEventArgs>>> m_structureSubscriptions
            = new Dictionary<int, Tuple<IProjectStructure8, EventHandler<PSTransactionCompletedEventArgs>>>();

        /// <summary>Projects to close once the switch that loads them has been published.</summary>
        private readonly LHashSet<int> m_projectsToClose = new LHashSet<int>();

        /// <summary>
        /// True from Subscribe until Unsubscribe, so the host handlers are removed only after they
        /// were added.
        /// </summary>
        private bool m_subscribed;
        /// <summary>
        /// -1 means there is no primary project. The value is compared with the handles in closing
        /// and close requests.
        /// </summary>
        private int m_primaryProjectHandle = -1;

        public static Publisher Instance => s_instance.Value;

        private Publisher()
        {
        }

        #region host events

        /// <summary>Subscribes to the host's events; a second call replaces the first subscription.</summary>
        public void Subscribe()
        {
            // Clearing first means a repeated Subscribe does not add the same handlers twice,
            // which would publish every event twice. Note that this also drops all structure
            // subscriptions.
            Unsubscribe();
            APEnvironment.Engine.BeforePrimaryProjectSwitched += OnEngineBeforePrimaryProjectSwitched;
            APEnvironment.Engine.PrimaryProjectSwitched += OnEnginePrimaryProjectSwitched;
            APEnvironment.ObjectMgr.ProjectClosing += OnObjMgrProjectClosing;
            // Records the current primary so that closing events can be matched before any switch
            // is seen; -1 when there is none.
            m_primaryProjectHandle = APEnvironment.Engine.Projects.PrimaryProject?.Handle ?? -1;
            m_subscribed = true;
        }

        /// <summary>Drops the host subscriptions, including those to project structures.</summary>
        public void Unsubscribe()
        {
            if (m_subscribed)
            {
                APEnvironment.Engine.BeforePrimaryProjectSwitched -= OnEngineBeforePrimaryProjectSwitched;
                APEnvironment.Engine.PrimaryProjectSwitched -= OnEnginePrimaryProjectSwitched;
                APEnvironment.ObjectMgr.ProjectClosing -= OnObjMgrProjectClosing;
                m_subscribed = false;
            }
            // ToList copies the keys first, because UnsubscribeFromProjectStructureTransactions
            // removes entries and a Dictionary cannot change while its keys are being enumerated.
            foreach (int projectHandle in m_structureSubscriptions.Keys.ToList())
            {
                UnsubscribeFromProjectStructureTransactions(projectHandle);
            }
        }

        private void OnEngineBeforePrimaryProjectSwitched(object sender, PrimaryProjectSwitchedEventArgs e)
        {
            // Only the old and new handles are passed on, in a new event object; the host's args
            // object is not.
            m_beforePrimaryProjectSwitched.OnNext(new EngineBeforePrimaryProjectSwitched(e.OldProjectHandle, e.NewProjectHandle));
        }

        private void OnEnginePrimaryProjectSwitched(object sender, PrimaryProjectSwitchedEventArgs e)
        {
            PublishPrimaryProjectSwitched(e.OldProjectHandle, e.NewProjectHandle);
        }

        /// <summary>Only the primary project's closing is published; a closing that goes on ends its subscriptions.</summary>
        private void OnObjMgrProjectClosing(object sender, ProjectClosingEventArgs e)
        {
            // Only the primary project's closing is published, and its event object is built from
            // the host's args e.
            if (e.ProjectHandle == m_primaryProjectHandle)
            {
                m_primaryProjectClosing.OnNext(new ObjMgrPrimaryProjectClosing(e));
            }
            // Checked after publishing, so whatever Cancelled holds once the observers return
            // decides whether the project's subscriptions end.
            if (!e.Cancelled)
            {
                ProjectClosed(e.ProjectHandle);
            }
        }

        /// <summary>
        /// Also callable without a closing event. A handle with no subscription and no pending
        /// close changes nothing.
        /// </summary>
        public void ProjectClosed(int nProjectHandle)
        {
            UnsubscribeFromProjectStructureTransactions(nProjectHandle);
            m_projectsToClose.Remove(nProjectHandle);
        }

        /// <summary>Publishes that the given project (null: none) is now the primary project.</summary>
        public void PrimaryProjectSwitched(IProject project)
        {
            // The tracked handle is used as the old value. With a null project, the switch is
            // reported from the current primary to -1.
            PublishPrimaryProjectSwitched(m_primaryProjectHandle, project?.Handle ?? -1);
        }

        private void PublishPrimaryProjectSwitched(int oldProjectHandle, int newProjectHandle)
        {
            // Set before publishing, so an observer that calls CloseProjectWhenLoadFinished during
            // OnNext already sees the new handle as primary and has its close deferred.
            m_primaryProjectHandle = newProjectHandle;
            m_primaryProjectSwitched.OnNext(new EnginePrimaryProjectSwitched(oldProjectHandle, newProjectHandle));
            // Loading the project is finished once every observer has seen the switch.
            if (m_projectsToClose.Remove(newProjectHandle))
            {
                // Remove returns true only when a close is pending, so the project closes at most
                // once. Example: while the switch to handle 7 is published, an observer asks to
                // close 7; 7 is queued, removed here, and project 7 closes. The ?. skips a handle
                // the engine no longer resolves.
                APEnvironment.Engine.Projects.GetProjectByHandle(newProjectHandle)?.Close();
            }
        }

        /// <summary>
        /// Closes the project after the switch that is loading it has been published; a project
        /// that is not being loaded is closed at once.
        /// </summary>
        public void CloseProjectWhenLoadFinished(int projectHandle)
        {
            // A handle equal to the tracked primary is only queued, and it closes when a switch to
            // that same handle is next published. Any other handle closes immediately.
            if (projectHandle == m_primaryProjectHandle)
            {
                m_projectsToClose.Add(projectHandle);
            }
            else
            {
                APEnvironment.Engine.Projects.GetProjectByHandle(projectHandle)?.Close();
            }
        }

        public void SubscribeToProjectStructureTransactions(int projectHandle)
        {
            // At most one subscription per handle; a repeated call returns without adding a second
            // handler.
            if (m_structureSubscriptions.ContainsKey(projectHandle))
            {
                return;
            }
            IProjectStructure8 structure = APEnvironment.ObjectMgr.GetProjectStructure(projectHandle);
            // Nothing is recorded without a structure, so a later call for the same handle tries
            // again.
            if (structure == null)
            {
                return;
            }
            // Each completed transaction is published as a ConsolidatedPSTransaction with the
            // args' project handle and their Changes converted by ToLList.
            EventHandler<PSTransactionCompletedEventArgs> handler = (sender, e) =>
                m_transactionCompleted.OnNext(new ConsolidatedPSTransaction(e.ProjectHandle) { Changes = e.Changes.ToLList() });
            structure.TransactionCompleted += handler;
            // The structure and the handler are kept together so that unsubscribing can remove
            // exactly this lambda. A lambda can only be removed through a reference to the same
            // delegate.
            m_structureSubscriptions[projectHandle] = Tuple.Create(structure, handler);
        }

        public void UnsubscribeFromProjectStructureTransactions(int projectHandle)
        {
            if (m_structureSubscriptions.TryGetValue(projectHandle, out var subscription))
            {
                // Removes the same delegate instance from the same structure object it was added
                // to.
                subscription.Item1.TransactionCompleted -= subscription.Item2;
                m_structureSubscriptions.Remove(projectHandle);
            }
        }

        public IObservable<IObjMgrPrimaryProjectClosing> WhenObjMgrPrimaryProjectClosing => m_primaryProjectClosing;

        public IObservable<IEnginePrimaryProjectSwitched> WhenEnginePrimaryProjectSwitched => m_primaryProjectSwitched;

        public IObservable<IEngineBeforePrimaryProjectSwitched> BeforePrimaryProjectSwitched => m_beforePrimaryProjectSwitched;

        public IObservable<ICompletedPSTransaction> WhenTransactionCompleted => m_transactionCompleted;

        #endregion

        #region Git events

        public void GitIndexChanged(int nProjectHandle)
        {
            m_gitIndexChanged.OnNext(new GitIndexChanged(nProjectHandle));
        }

        public IObservable<IGitIndexChanged> WhenGitIndexChanged => m_gitIndexChanged;

        public void StorageUpdated(int projectHandle, IEnumerable<IGitNode> addedNodes = null, IEnumerable<IGitNode> modifiedNodes = null, IEnumerable<IGitNode> deletedNodes = null)
        {
            m_storageUpdated.OnNext(new StorageUpdated(projectHandle, addedNodes, modifiedNodes, deletedNodes));
        }

        public IObservable<IStorageUpdated> WhenStorageUpdated => m_storageUpdated;

        public void GitStatusCacheChanged(int projectHandle)
        {
            m_gitStatusCacheChanged.OnNext(new GitStatusCacheChanged(projectHandle));
        }

        public IObservable<IGitStatusCacheChanged> WhenGitStatusCacheChanged => m_gitStatusCacheChanged;

        public void GitBranchTipChanged(int projectHandle)
        {
            m_gitBranchTipChanged.OnNext(new GitBranchTipChanged(projectHandle));
        }

        /// <summary>Publishes only when the tip commit really changed.</summary>
        public void GitBranchTipChanged(int nProjectHandle, IGitCommit oldHeadTip, IGitCommit newHeadTip)
        {
            // Compares SHA strings with ?., so null to null counts as no change, while null to a
            // commit, or a commit to null, publishes. Two tips with the same SHA publish nothing.
            if (oldHeadTip?.ShaString != newHeadTip?.ShaString)
            {
                GitBranchTipChanged(nProjectHandle);
            }
        }

        public IObservable<IGitBranchTipChanged> WhenGitBranchTipChanged => m_gitBranchTipChanged;

        public void GitHeadChanged(int nProjectHandle)
        {
            m_gitHeadChanged.OnNext(new GitHeadChanged(nProjectHandle));
        }

        /// <summary>Publishes only when the head is another branch than before.</summary>
        public void GitHeadChanged(int nProjectHandle, IGitBranch oldHead, IGitBranch newHead)
        {
            // Besides comparing canonical names, the second test catches one side being null while
            // the other is a branch whose CanonicalName is null. The name test alone would treat
            // those as equal.
            if (oldHead?.CanonicalName != newHead?.CanonicalName || (oldHead == null) != (newHead == null))
            {
                GitHeadChanged(nProjectHandle);
            }
        }

        public IObservable<IGitHeadChanged> WhenGitHeadChanged => m_gitHeadChanged;

        /// <summary>
        /// Publishes the given exception unchanged.
        /// </summary>
        public void GitExceptionOccurred(GitException gitException)
        {
            m_gitExceptionOccurred.OnNext(gitException);
        }

        public IObservable<GitException> WhenGitExceptionOccurs => m_gitExceptionOccurred;

        public void GitRefChanged(int nProjectHandle)
        {
            m_gitRefChanged.OnNext(new GitRefChanged(nProjectHandle));
        }

        public IObservable<IGitRefChanged> WhenGitRefChanged => m_gitRefChanged;

        public void GitDeinitialized(int projectHandle)
        {
            m_gitDeinitialized.OnNext(new GitDeinitialized(projectHandle));
        }

        /// <summary>
        /// Despite the Before prefix, the event is sent whenever GitDeinitialized is called, so its
        /// timing is set by the caller.
        /// </summary>
        public IObservable<IGitDeinitialized> BeforeGitDeinitialized => m_gitDeinitialized;

        #endregion
    }
}
