/*
 * Tracks each open diff view with the handles of the two shadow projects it shows, so that those
 * projects are closed when they are no longer needed. One lazily created instance hooks the
 * frame's view-closed event and the primary-project-closing notification as it is constructed.
 * AddDiffView registers a view once. Closing a registered view closes its two shadow projects and
 * drops its entry. Closing the primary project closes the shadow projects and views of every
 * remaining entry.
 */
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.ProjectCompare;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.GitIntegrationWin.Diff
{
    /// <summary>
    /// Class to collect DiffView Objects and provide the information to handle all open DiffViews with the shadow projects
    /// </summary>
    public class DiffProjectRepository
    {
        #region singleton

        /// <summary>
        /// Lazy&lt;T&gt; with its default mode runs the private constructor at most once, on the
        /// first read of Instance, even when called from several threads.
        /// </summary>
        private static readonly Lazy<DiffProjectRepository> lazy = new Lazy<DiffProjectRepository>(() => new DiffProjectRepository());
        /// <summary>
        /// Holds the primary-project-closing subscription so it can be disposed before being
        /// replaced.
        /// </summary>
        private CompositeDisposable m_subscription;

        public static DiffProjectRepository Instance { get { return lazy.Value; } }

        /// <summary>
        /// Item2 and Item3 are the shadow project handles passed to CloseShadowProject.
        /// </summary>
        private readonly LList<Tuple<IDiffView, int, int>> m_viewToProjectsList = new LList<Tuple<IDiffView, int, int>>(); //store View and PID1 and PID2
        #endregion singleton


        private DiffProjectRepository()
        {
            // The event hooks exist from the first access to Instance, so views registered later
            // are covered.
            APEnvironment.Engine.Frame.ViewClosed += OnViewClosed;
            SubscribeToObservables();
        }

        private void SubscribeToObservables()
        {
            // Disposing any earlier subscription first keeps a repeated call from leaving two
            // subscriptions that would both run CloseAllProjects.
            UnsubscribeFromObservables();
            // Only the next-value callback acts; the error and completion callbacks do nothing.
            m_subscription = new CompositeDisposable {
                APEnvironment.GitIntegration.Publisher.WhenObjMgrPrimaryProjectClosing.Subscribe(
                    project => CloseAllProjects(),
                    exception => { },
                    () => { })
            };
        }

        private void UnsubscribeFromObservables()
        {
            if (m_subscription != null)
            {
                m_subscription.Dispose();
                m_subscription = null;
            }
        }

        private void OnViewClosed(object sender, PELTELOR.ElreVia.Core.Views.ViewEventArgs e)
        {
            // Other view types and diff views never passed to AddDiffView find no entry and are
            // left alone.
            if(e.View is IDiffView)
            {
                Tuple<IDiffView, int, int> entry = m_viewToProjectsList.FirstOrDefault(candidate => candidate.Item1 == e.View);
                if (entry != null)
                {
                    // Close left and right shadow project 
                    APEnvironment.GitIntegration.CloseShadowProject(entry.Item2);
                    APEnvironment.GitIntegration.CloseShadowProject(entry.Item3);

                    m_viewToProjectsList.Remove(entry);
                }
            }
        }

        private void CloseAllProjects()
        {
            try
            {
                // Each pass removes one entry, so the loop ends once the list is empty.
                while (m_viewToProjectsList.Any())
                {
                    Tuple<IDiffView, int, int> entry = m_viewToProjectsList[0];
                    // The entry is removed before CloseView, so if closing the view raises
                    // ViewClosed, OnViewClosed finds no entry and does not close the projects
                    // again.
                    m_viewToProjectsList.Remove(entry);

                    // Close left and right shadow project 
                    APEnvironment.GitIntegration.CloseShadowProject(entry.Item2);
                    APEnvironment.GitIntegration.CloseShadowProject(entry.Item3);
                    // Any exception ends the loop and is swallowed; entries not yet reached stay
                    // in the list.
                    APEnvironment.Engine.Frame.CloseView(entry.Item1);
                }
            }
            catch
            {
            }
        }

        internal void AddDiffView(IDiffView view, int projectHandle1, int projectHandle2)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            //prevent adding two same views
            Tuple<IDiffView, int, int> entry = m_viewToProjectsList.FirstOrDefault(candidate => candidate.Item1 == view);
            if(entry != null)
            {
                // Only the view is checked for duplicates; the project handles are not.
                throw new ArgumentException("view: " + view.Caption + " is already in List.");
            }
            m_viewToProjectsList.Add(new Tuple<IDiffView, int, int>(view, projectHandle1, projectHandle2));
        }
    }
}
