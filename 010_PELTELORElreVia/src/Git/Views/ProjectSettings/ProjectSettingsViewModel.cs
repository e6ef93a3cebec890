/*
 * Owns one GitProjectSettingsModel for the view's lifetime and updates it in place instead of
 * replacing it, so any reference to it stays current.
 */
namespace PELTELOR.ElreVia.Git.Views.ProjectSettings {
    using PELTELOR.ElreVia.Git.GitIntegration;

    public class ProjectSettingsViewModel
    {
        public ProjectSettingsViewModel()
        {
            GitProjectSettingsModel = new GitProjectSettingsModel();
        }

        public GitProjectSettingsModel GitProjectSettingsModel { get; private set; }

        public void Update(IGitProjectSettings gitProjectSettings) {
            GitProjectSettingsModel.Update(gitProjectSettings);
        }
    }
}
