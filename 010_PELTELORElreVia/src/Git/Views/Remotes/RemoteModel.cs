/*
 * Holds the latest remote info collection for the remote view; because Update rejects null,
 * GitRemotes is null only before the first Update.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using System;

namespace PELTELOR.ElreVia.Git.Views.Remotes
{
    public class RemoteModel
    {
        public GitRemoteInfoCollection GitRemotes => m_gitRemoteInfos;

        private GitRemoteInfoCollection m_gitRemoteInfos;

        public void Update(GitRemoteInfoCollection gitRemoteInfos)
        {
            if (gitRemoteInfos == null)
                throw new ArgumentNullException(nameof(gitRemoteInfos));

            m_gitRemoteInfos = gitRemoteInfos;
        }
    }
}
