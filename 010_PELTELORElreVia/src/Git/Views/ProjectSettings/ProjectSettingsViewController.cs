/*
 * Reloads the Git settings of the current primary project into the view model and then tells the
 * view to redraw; RequestModelUpdate runs these two steps in that order.
 */
namespace PELTELOR.ElreVia.Git.Views.ProjectSettings {
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Git.GitIntegration;

    public class ProjectSettingsViewController {
        private readonly ProjectSettingsViewModel m_model;
        private readonly ProjectSettingsView m_view;

        public ProjectSettingsViewModel Model { get { return this.m_model; } }
        public ProjectSettingsView View { get { return this.m_view; } }

        public ProjectSettingsViewController(ProjectSettingsViewModel model, ProjectSettingsView view){
            this.m_model = model;
            this.m_view = view;
        }

        public void UpdateModel() {
            IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
            // With no primary project the handle -1 is passed on, and the result goes to
            // Model.Update, which stores an empty path when that result is null.
            int deviceHandle = primaryProject == null ? -1 : primaryProject.Handle;
            IGitProjectSettings gitProjectSettings = APEnvironment.GitIntegration.GetGitProjectSettings(deviceHandle);
            Model.Update(gitProjectSettings);
        }

        public void NotifyOnModelChanged() {
            View.OnModelChangedNotification();
        }

        public void RequestModelUpdate() {
            this.UpdateModel();
            this.NotifyOnModelChanged();
        }
    }
}
