using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.NavigatorControl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;

namespace PELTELOR.ElreVia.GitIntegrationWin
{
    /// <summary>
    /// Navigator Extension.
    /// </summary>
    [TypeGuid("{E84D7F05-9A43-4BDB-AB20-3E26E361A35D}")]
    public class NavigatorControlExtension : INavigatorControlExtension4
    {
        #region INavigatorControlExtension Members

        /// <summary>
        /// Gets an action button callback.
        /// </summary>
        /// <param name="control">The NavigatorControl.</param>
        /// <returns>The callback or <c>null</c>.</returns>
        public NavigatorActionButtonCallback GetAdditionalActionButtonCallback(INavigatorControl control)
        {
            return null;
        }

        /// <summary>
        /// Gets a project rendering callback.
        /// </summary>
        /// <param name="control">The NavigatorControl.</param>
        /// <returns>The callback or <c>null</c>.</returns>
        public NavigatorProjectRenderingCallback GetProjectRenderingCallback(INavigatorControl control)
        {
            return this.RootRenderingCallback;
        }

        /// <summary>
        /// Puts one icon on the whole project. Transient entries are ignored, and any other entry
        /// not Unaltered marks the project as changed. For example, {Transient, Unaltered} gives the
        /// normal icon and {Unaltered, ModifiedInWorkdir} gives the modified icon.
        /// </summary>
        private void RootRenderingCallback(INavigatorControl control, int nProjectHandle, ref String stText, ref Color foreColor, ref Color backColor, ref FontStyle fontStyle, ref Icon[] decoratingIcons)
        {
            if (APEnvironment.GitIntegration.HasGitWorkingTree(nProjectHandle))
            {
                Boolean hasChangedObjects = m_gitRepositoryStatusCache[nProjectHandle].Where(s => s.GitObjectStatus != GitObjectStatus.Transient).
                                                                    Any(s => s.GitObjectStatus != GitObjectStatus.Unaltered);
                Icon icon;
                if (hasChangedObjects)
                {
                    icon = GitObjectWorkingTreeStatusToIcon(GitObjectStatus.HasChanges);
                }
                else
                {
                    icon = GitObjectWorkingTreeStatusToIcon(GitObjectStatus.Unaltered);
                }
                AddIcon(ref decoratingIcons, icon);
            }
        }

        /// <summary>
        /// Gets a icon callback.
        /// </summary>
        /// <param name="control">The NavigatorControl.</param>
        /// <returns>The callback or <c>null</c>.</returns>
        public NavigatorIconCallback GetAdditionalIconCallback(INavigatorControl control)
        {
            return null;
        }

        /// <summary>
        /// Gets a filter callback.
        /// </summary>
        /// <param name="control">The NavigatorControl.</param>
        /// <returns>The callback or <c>null</c>.</returns>
        public NavigatorControlFilterCallback GetAdditionalFilterCallback(INavigatorControl control)
        {
            return null;
        }

        /// <summary>
        /// Gets a rendering callback.
        /// </summary>
        /// <param name="control">The NavigatorControl.</param>
        /// <returns>The callback or <c>null</c>.</returns>
        public NavigatorRenderingCallback GetAdditionalRenderingCallback(INavigatorControl control)
        {
            return this.NavigatorRenderingCallback;
        }

        /// <summary>
        /// Each status resolves its icon once. Every later render reuses the stored instance.
        /// </summary>
        private readonly Dictionary<GitObjectStatus, Icon> m_iconCache = new Dictionary<GitObjectStatus, Icon>();
        private readonly GitRepositoryStatusCache m_gitRepositoryStatusCache;
        private IDisposable m_subscription;

        /// <summary>
        /// Default-Constructor.
        /// </summary>
        public NavigatorControlExtension()
        {
            this.m_gitRepositoryStatusCache = GitRepositoryStatusCache.Instance;
            // The extension starts listening as soon as it is built, so the tree redraws on the
            // first cache change.
            this.Subscribe();
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        public void Subscribe()
        {
            // Disposes any earlier subscription first, so calling Subscribe again never leaves two
            // live subscriptions that would refresh twice.
            this.Unsubscribe();

            this.m_subscription = new CompositeDisposable
            {
                APEnvironment.GitIntegration.Publisher.WhenGitStatusCacheChanged.Subscribe(
                                 p =>
                                 {
                                     this.UpdateNavigatorControls(p.ProjectHandle);
                                 },
                                 e =>
                                 {
                                     // Errors and completion carry no project handle, so only the
                                     // primary project is refreshed. After either one the stream
                                     // ends, and no further changes arrive until Subscribe is
                                     // called again.
                                     this.UpdateNavigatorControls();
                                 },
                                 () =>
                                 {
                                     this.UpdateNavigatorControls();
                                 }
                        ),
            };
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        public void Unsubscribe()
        {
            if (this.m_subscription != null)
            {
                this.m_subscription.Dispose();
                // Cleared so that a second Unsubscribe call does nothing.
                this.m_subscription = null;
            }
        }

        /// <summary>
        /// Update all project structure nodes for all navigator controls.
        /// </summary>
        /// <param name="nProjectHandle">Project handle.</param>
        public void UpdateNavigatorControls(Int32 nProjectHandle)
        {
            HashSet<Guid> guidSet = new HashSet<Guid>();

            IProjectStructure projectStructure = APEnvironment.ObjectMgr.GetProjectStructure(nProjectHandle);
            // Nothing is updated when the handle has no project structure.
            if (projectStructure != null)
            {
                // Guid.Empty is sent along with every node guid. The set drops duplicates, so each
                // guid is updated once per call.
                guidSet.Add(Guid.Empty);

                foreach (IPSNode node in projectStructure.GetAllNodes())
                {
                    guidSet.Add(node.ObjectGuid);
                }
                
                Guid[] guids = guidSet.ToArray();

                // Every open navigator view receives the same guid list.
                IEnumerable<INavigatorControl> navigatorControls = APEnvironment.Engine.Frame.GetViews().OfType<INavigatorControl>();
                foreach (INavigatorControl control in navigatorControls)
                {
                    control.UpdateNodes(guids);
                }
            }
        }

        /// <summary>
        /// Update all project structure nodes for all navigator controls.
        /// </summary>
        public void UpdateNavigatorControls()
        {
            IProject project = APEnvironment.Engine.Projects.PrimaryProject;
            if (project != null)
            {
                Int32 nProjectHandle = project.Handle;
                this.UpdateNavigatorControls(nProjectHandle);
            }
        }

        /// <summary>
        /// Navigator Rendering Callback.
        /// </summary>
        public void NavigatorRenderingCallback(INavigatorControl control, IMetaObjectStub metaObject, Object data, ref String stText, ref Color foreColor, ref Color backColor, ref FontStyle fontStyle, ref Icon[] decoratingIcons)
        {
            // Without a meta object the decorations are left unchanged.
            if (metaObject == null)
            {
                return;
            }

            Int32 nProjectHandle = metaObject.ProjectHandle;
            Guid objectGuid = metaObject.ObjectGuid;
            this.NavigatorRenderingCallback(nProjectHandle, objectGuid, ref decoratingIcons);
        }

        /// <summary>
        /// Navigator Rendering Callback.
        /// </summary>
        public void NavigatorRenderingCallback(Int32 nProjectHandle, Guid objectGuid, ref Icon[] decoratingIcons)
        {
            // Projects without a working tree get no status icons at all.
            if (!APEnvironment.GitIntegration.HasGitWorkingTree(nProjectHandle))
            {
                return;
            }

            // Transient objects get their own icon and skip the status-cache lookup.
            if (UtilsService.IsObjectTransient(nProjectHandle, objectGuid))
            {
                AddIcon(ref decoratingIcons, Resources.Ico_Status_Transient);
            }
            else
            {
                GitObjectStatus gitObjectStatus;
                IList<IGitStatusEntry> gitStatusEntries;
                if (m_gitRepositoryStatusCache[nProjectHandle].TryGetValue(objectGuid, out gitStatusEntries))
                {
                    gitObjectStatus = GetDominantStatus(gitStatusEntries);
                }
                else
                {
                    // The status holds changed files only: an object with no entry is unaltered.
                    gitObjectStatus = GitObjectStatus.Unaltered;
                }

                Icon icon = this.GitObjectWorkingTreeStatusToIcon(gitObjectStatus);
                AddIcon(ref decoratingIcons, icon);
            }
        }

        /// <summary>
        /// Get the dominant status of the entries.
        /// </summary>
        /// <param name="gitStatusEntries">Git status entry list.</param>
        /// <returns>Dominant status.</returns>
        static private GitObjectStatus GetDominantStatus(IList<IGitStatusEntry> gitStatusEntries)
        {
            // Priority order: working-tree Conflicted or DeletedFromWorkdir first, then a NewInIndex
            // entry, then ModifiedInWorkdir, then the previous index entry DeletedFromIndex.
            // Otherwise the working-tree status is returned, or Unaltered if there is no
            // working-tree entry. For example, ModifiedInWorkdir with NewInIndex gives NewInIndex.
            GitObjectStatus screenStatus = gitStatusEntries.GetWorkingTreeStatus()?.GitObjectStatus ?? GitObjectStatus.Unaltered;

            if (screenStatus == GitObjectStatus.Conflicted ||
                screenStatus == GitObjectStatus.DeletedFromWorkdir)
            {
                return screenStatus;
            }

            IGitStatusEntry indexStatus = gitStatusEntries.GetIndexStatus();
            if (indexStatus != null && indexStatus.GitObjectStatus == GitObjectStatus.NewInIndex)
            {
                return indexStatus.GitObjectStatus;
            }

            if (screenStatus == GitObjectStatus.ModifiedInWorkdir)
            {
                return screenStatus;
            }

            IGitStatusEntry headStatus = gitStatusEntries.GetPreviousIndexStatus();
            if (headStatus != null && headStatus.GitObjectStatus == GitObjectStatus.DeletedFromIndex)
            {
                return headStatus.GitObjectStatus;
            }

            return screenStatus;
        }
        
        /// <summary>
        /// Appends to the array, growing it by one; for example, 2 icons become 3. A null icon
        /// leaves the array, even a null one, untouched.
        /// </summary>
        private static void AddIcon(ref Icon[] decoratingIcons, Icon icon)
        {
            if (icon == null)
            {
                return;
            }

            if (decoratingIcons == null)
            {
                decoratingIcons = new Icon[1];
            }
            else
            {
                Array.Resize(ref decoratingIcons, decoratingIcons.Length + 1);
            }

            decoratingIcons[decoratingIcons.Length - 1] = icon;
        }

        /// <summary>
        /// Returns the icon that shows the given working tree status.
        /// </summary>
        public Icon GitObjectWorkingTreeStatusToIcon(GitObjectStatus gitObjectStatus)
        {
            Icon ico = null;
            
            // The switch runs only on a cache miss. Its result, including the fallback icon, is
            // stored under the status.
            if (!m_iconCache.TryGetValue(gitObjectStatus, out ico))
            {
                switch (gitObjectStatus)
                {
                    case GitObjectStatus.Unaltered:
                        ico = Resources.Ico_Status_Normal;
                        break;
                    case GitObjectStatus.NewInIndex:
                        ico = Resources.Ico_Status_Added;
                        break;
                    case GitObjectStatus.DeletedFromIndex:
                    case GitObjectStatus.ModifiedInWorkdir:
                    case GitObjectStatus.HasChanges:
                        ico = Resources.Ico_Status_Modified;
                        break;
                    case GitObjectStatus.NewInWorkdir:
                        ico = Resources.Refresh;
                        break;
                    case GitObjectStatus.Conflicted:
                    case GitObjectStatus.DeletedFromWorkdir:
                        ico = Resources.Ico_Status_Conflict_Red;
                        break;
                    // Any status not listed here, Transient among them, gets the error icon.
                    default:
                        ico = Resources.Error;
                        break;
                }

                m_iconCache[gitObjectStatus] = ico;
            }

            return ico;
        }

        #endregion //INavigatorControlExtension Members
    }
}
