/*
 * Central event hub for the Git integration. Most notifications come as a void method taking a
 * project handle, placed next to an IObservable of the matching event interface that consumers
 * subscribe to. Subscribe and Unsubscribe bracket the whole hub. Project-structure transactions
 * are subscribed per project handle and surface on WhenTransactionCompleted. Three streams have no
 * raising method here: object-manager closing, engine switched and before-switch.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Git.GitIntegration.Events
{
    [ReleasedInterface]
    public interface IPublisher
    {
        void Subscribe();
        void Unsubscribe();

        void ProjectClosed(int nProjectHandle);
        void PrimaryProjectSwitched(IProject project);

        void GitIndexChanged(int nProjectHandle);
        IObservable<IGitIndexChanged> WhenGitIndexChanged { get; }

        IObservable<IObjMgrPrimaryProjectClosing> WhenObjMgrPrimaryProjectClosing { get; }

        IObservable<IEnginePrimaryProjectSwitched> WhenEnginePrimaryProjectSwitched { get; }

        void SubscribeToProjectStructureTransactions(int projectHandle);
        void UnsubscribeFromProjectStructureTransactions(int projectHandle);
        IObservable<ICompletedPSTransaction> WhenTransactionCompleted { get; }

        /// <summary>
        /// All three node lists default to null, so a caller may report an update with the project
        /// handle alone.
        /// </summary>
        void StorageUpdated(int projectHandle, IEnumerable<IGitNode> addedNodes = null, IEnumerable<IGitNode> modifiedNodes = null, IEnumerable<IGitNode> deletedNodes = null);
        IObservable<IStorageUpdated> WhenStorageUpdated { get; }

        void GitStatusCacheChanged(int projectHandle);
        IObservable<IGitStatusCacheChanged> WhenGitStatusCacheChanged { get; }

        /// <summary>
        /// Branch-tip and HEAD changes each have two overloads: one takes only a handle, and the
        /// other also passes the old and new commit or branch.
        /// </summary>
        void GitBranchTipChanged(int projectHandle);
        void GitBranchTipChanged(int nProjectHandle, IGitCommit oldHeadTip, IGitCommit newHeadTip);
        IObservable<IGitBranchTipChanged> WhenGitBranchTipChanged { get; }

        void GitHeadChanged(int nProjectHandle);
        void GitHeadChanged(int nProjectHandle, IGitBranch oldHead, IGitBranch newHead);
        IObservable<IGitHeadChanged> WhenGitHeadChanged { get; }

        void GitExceptionOccurred(GitException gitException);
        IObservable<GitException> WhenGitExceptionOccurs { get; }

        void GitRefChanged(int nProjectHandle);
        IObservable<IGitRefChanged> WhenGitRefChanged { get; }

        void CloseProjectWhenLoadFinished(int projectHandle);

        IObservable<IEngineBeforePrimaryProjectSwitched> BeforePrimaryProjectSwitched { get; }

        void GitDeinitialized(int projectHandle);
        IObservable<IGitDeinitialized> BeforeGitDeinitialized { get; }
    }
}
