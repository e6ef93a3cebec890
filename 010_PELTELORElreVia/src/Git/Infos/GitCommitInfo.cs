using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Infos
{
    /// <summary>A commit of a project's log; the texts are empty for no commit.</summary>
    public class GitCommitInfo
    {
        public GitCommitInfo(int nProjectHandle, IGitCommit gitCommit)
        {
            ProjectHandle = nProjectHandle;
            GitCommit = gitCommit;
        }

        public int ProjectHandle { get; }

        public IGitCommit GitCommit { get; }

        public string ShaString => GitCommit?.ShaString ?? string.Empty;

        public string AuthorString => GitCommit?.AuthorString ?? string.Empty;

        public string DateString => GitCommit?.DateString ?? string.Empty;

        public string MessageShortString => GitCommit?.MessageShortString ?? string.Empty;

        public string MessageString => GitCommit?.MessageString ?? string.Empty;
    }

    /// <summary>The log of a project or of one of its objects.</summary>
    public class GitCommitInfoList : ReadOnlyCollection<GitCommitInfo>
    {
        private GitCommitInfoList(string sDottedFullName, IEnumerable<GitCommitInfo> commits)
            : base(commits.ToList())
        {
            DottedFullName = sDottedFullName;
        }

        /// <summary>objectGuid: the object whose log it is, Guid.Empty for the whole project.</summary>
        public static GitCommitInfoList CreateGitCommitInfoList(int nProjectHandle, Guid objectGuid, IGitCommitLog gitCommitLog)
        {
            string sDottedFullName = objectGuid == Guid.Empty
                ? APEnvironment.Engine.Projects.GetProjectByHandle(nProjectHandle)?.Name
                : APEnvironment.GitIntegration.GetGitNode(nProjectHandle, objectGuid)?.DottedFullName;
            return new GitCommitInfoList(sDottedFullName ?? string.Empty, gitCommitLog.Select(commit => new GitCommitInfo(nProjectHandle, commit)));
        }

        /// <summary>The name of the project or object the log is of.</summary>
        public string DottedFullName { get; }
    }
}
