/*
 * Loads the primary project's Git remotes into the model and then tells the view.
 * RequestModelUpdate is the entry point; a controller built without a view only refreshes the
 * model.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.Views.Remotes
{
    public class RemoteViewController
    {
        private readonly RemoteModel m_model;
        private readonly RemoteView m_view;

        private RemoteModel Model => m_model;
        private RemoteView View => m_view;

        public RemoteViewController() : this(new RemoteModel(), null)
        {
        }

        public RemoteViewController(RemoteModel model, RemoteView view)
        {
            m_model = model;
            m_view = view;
        }

        private int GetPrimaryProjectHandle()
        {
            IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
            return primaryProject != null ? primaryProject.Handle : -1;
        }

        private void UpdateModel()
        {
            IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;

            // With no primary project the handle is -1, and that same value goes to both the
            // remote query and the info collection.
            int nProjectHandle = primaryProject == null ? -1 : primaryProject.Handle;

            IGitRemoteCollection gitRemoteCollection = APEnvironment.GitIntegration.GitRemotes(GetPrimaryProjectHandle());
            GitRemoteInfoCollection gitRemoteInfos = GitRemoteInfoCollection.CreateGitRemoteInfoCollection(nProjectHandle, gitRemoteCollection);

            Model.Update(gitRemoteInfos);
        }

        internal void RequestModelUpdate()
        {
            // The model is refreshed before the notification so the view reads the new remotes
            // when it handles it.
            UpdateModel();
            NotifyOnModelChanged();
        }

        private void NotifyOnModelChanged() => View?.OnModelChangedNotification();
    }
}
