/*
 * Keeps one tree table model for the view's lifetime and refills it from RemoteModel's remotes on
 * each UpdateViewModel call.
 */
namespace PELTELOR.ElreVia.Git.Views.Remotes {
    public class RemoteViewModel {
        private readonly GitRemoteTreeTableModel m_gitRemoteTreeTableModel;

        public RemoteViewModel() {
            m_gitRemoteTreeTableModel = new GitRemoteTreeTableModel();
        }

        internal GitRemoteTreeTableModel GitRemoteModel { get { return m_gitRemoteTreeTableModel; } }

        internal void UpdateViewModel(RemoteModel model) {
            m_gitRemoteTreeTableModel.UpdateGitRemote(model.GitRemotes);
        }
    }
}
