using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PELTELOR.ElreVia.Git.Services;
using LibGit2Sharp;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// The Git repository of one working tree, over a LibGit2Sharp <see cref="LibGit2Sharp.Repository"/>.
    /// The native handle is opened on first use after a release, so SessionRepository can free the
    /// files of the repository without invalidating this wrapper.
    /// </summary>
    public sealed class GitRepository : IDisposable
    {
        private readonly object m_lock = new object();
        private LibGit2Sharp.Repository m_repository;
        private bool m_disposed;

        /// <summary>
        /// Opens the existing repository whose working directory is the given path.
        /// </summary>
        public GitRepository(string workingDirectoryPath)
        {
            WorkingDirectoryPath = GetFullPath(workingDirectoryPath);
            m_repository = new LibGit2Sharp.Repository(WorkingDirectoryPath);
            SessionRepository.Instance.Register(this);
        }

        /// <summary>
        /// The full path of the working directory, without a trailing separator.
        /// </summary>
        public string WorkingDirectoryPath { get; }

        public LibGit2Sharp.Repository Repository
        {
            get
            {
                lock (m_lock)
                {
                    if (m_disposed)
                    {
                        throw new ObjectDisposedException(WorkingDirectoryPath);
                    }
                    return m_repository ?? (m_repository = new LibGit2Sharp.Repository(WorkingDirectoryPath));
                }
            }
        }

        /// <summary>
        /// Closes the native handle; the next access to Repository opens it again.
        /// </summary>
        internal void Release()
        {
            lock (m_lock)
            {
                m_repository?.Dispose();
                m_repository = null;
            }
        }

        /// <summary>
        /// The full form of a path, without a trailing separator, in which repository paths are
        /// compared.
        /// </summary>
        internal static string GetFullPath(string path)
        {
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        public void Dispose()
        {
            Release();
            m_disposed = true;
            SessionRepository.Instance.Unregister(this);
        }

        /// <summary>
        /// The commits that changed the file at the relative path, newest first as the filter sorts,
        /// each with the path the file had in that commit, so the history goes on across renames.
        /// </summary>
        public static IEnumerable<GitLogEntry> FullHistory(LibGit2Sharp.Repository repository, string relativePath, CommitFilter commitFilter)
        {
            return repository.Commits.QueryBy(FileSystemService.UnifyPathSeparatorToUnix(relativePath), commitFilter)
                .Select(logEntry => new GitLogEntry { Path = logEntry.Path, Commit = logEntry.Commit });
        }
    }
}
