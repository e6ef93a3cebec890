using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;

namespace PELTELOR.ElreVia.Git.Infos
{
    /// <summary>One status entry of an object: in the index (staged) or in the working tree.</summary>
    public class GitObjectStatusInfo
    {
        public GitObjectStatusInfo(IGitStatusEntry gitStatusEntry)
        {
            GitStatusEntry = gitStatusEntry;
        }

        public IGitStatusEntry GitStatusEntry { get; }

        public IGitNode GitNode => GitStatusEntry.GitNode;

        public GitObjectStatus GitObjectStatus => GitStatusEntry.GitObjectStatus;

        /// <summary>Whether the entry is a change of the index (staged for the next commit).</summary>
        public bool IsStaged => GitObjectStatus.HasIndexState();
    }

    /// <summary>The status entries of a project's repository, split into staged and unstaged changes.</summary>
    public class GitObjectStatusInfoList : ReadOnlyCollection<GitObjectStatusInfo>
    {
        private GitObjectStatusInfoList(IEnumerable<GitObjectStatusInfo> entries)
            : base(entries.ToList())
        {
            StagedChanges = this.Where(entry => entry.IsStaged).ToList();
            UnstagedChanges = this.Where(entry => !entry.IsStaged).ToList();
        }

        public static GitObjectStatusInfoList CreateGitObjectStatusInfoList(int nProjectHandle, IGitRepositoryStatus gitRepositoryStatus)
        {
            return new GitObjectStatusInfoList(gitRepositoryStatus.Select(entry => new GitObjectStatusInfo(entry)));
        }

        public static GitObjectStatusInfoList CreateEmptyGitObjectStatusInfoList()
        {
            return new GitObjectStatusInfoList(Enumerable.Empty<GitObjectStatusInfo>());
        }

        public IList<GitObjectStatusInfo> StagedChanges { get; }

        public IList<GitObjectStatusInfo> UnstagedChanges { get; }
    }
}
