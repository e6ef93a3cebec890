using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Views;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    /// <summary>
    /// The controller responsible for feeding the model into the git branch view.
    /// </summary>
    public class BranchViewController
    {
        private readonly BranchModel m_model;
        private readonly BranchView m_view;

        public BranchModel Model
        {
            get
            {
                return m_model;
            }
        }

        public BranchView View
        {
            get
            {
                return m_view;
            }
        }

        /// <summary>
        /// The parameterless form creates its own model and has no view, so model changes notify
        /// nobody.
        /// </summary>
        public BranchViewController() : this(new BranchModel(), null)
        {
        }

        /// <summary>
        /// Creates the  branch view controller
        /// </summary>
        /// <param name="model">branch model</param>
        /// <param name="view">branch view</param>
        public BranchViewController(BranchModel model, BranchView view)
        {
            m_model = model;
            m_view = view;
        }

        private int GetPrimaryProjectHandle()
        {
            IProject activeProject = APEnvironment.Engine.Projects.PrimaryProject;

            // With no primary project open the handle is -1, and that value is still passed to the
            // branch query in UpdateModel.
            return activeProject != null ? activeProject.Handle : -1;
        }

        /// <summary>
        /// Updates the model.
        /// </summary>
        public void UpdateModel()
        {
            int projectHandle = GetPrimaryProjectHandle();
            GitBranchInfoCollection gitBranchInfoCollection = GitBranchInfoCollection.CreateGitBranchInfoCollection(APEnvironment.GitIntegration.GitBranch(projectHandle));
            m_model.Update(gitBranchInfoCollection);
        }

        /// <summary>
        /// Update the model and post an event to notify the branch table
        /// </summary>
        public void RequestModelUpdate()
        {
            // The model must be refreshed before the view is notified, or the view would read the
            // previous branch list.
            UpdateModel();
            NotifyModelChanged();
        }

        private void NotifyModelChanged()
        {
            // A controller without a view only refreshes its model.
            View?.OnModelChangedNotification();
        }


    }
}
