using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Infos
{
    /// <summary>A remote of a project's repository: its name and URL.</summary>
    public class GitRemoteInfo
    {
        public GitRemoteInfo(string name, string url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; }

        public string Url { get; }
    }

    public class GitRemoteInfoCollection : ReadOnlyCollection<GitRemoteInfo>
    {
        private GitRemoteInfoCollection(IEnumerable<GitRemoteInfo> remotes)
            : base(remotes.ToList())
        {
        }

        /// <summary>Reads name and URL of each remote, so the remotes may be disposed afterwards.</summary>
        public static GitRemoteInfoCollection CreateGitRemoteInfoCollection(int nProjectHandle, IGitRemoteCollection gitRemoteCollection)
        {
            return new GitRemoteInfoCollection(gitRemoteCollection.Select(remote => new GitRemoteInfo(remote.Name, remote.Url)));
        }

        public static GitRemoteInfoCollection CreateEmptyGitRemoteInfoCollection()
        {
            return new GitRemoteInfoCollection(Enumerable.Empty<GitRemoteInfo>());
        }
    }
}
