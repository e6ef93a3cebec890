using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// Knows every open <see cref="GitRepository"/>, so the LibGit2Sharp handles on a repository
    /// folder can be released before its files are copied, moved or deleted.
    /// </summary>
    public sealed class SessionRepository
    {
        private readonly List<GitRepository> m_sessions = new List<GitRepository>();

        public static SessionRepository Instance { get; } = new SessionRepository();

        private SessionRepository()
        {
        }

        internal void Register(GitRepository gitRepository)
        {
            lock (m_sessions)
            {
                m_sessions.Add(gitRepository);
            }
        }

        internal void Unregister(GitRepository gitRepository)
        {
            lock (m_sessions)
            {
                m_sessions.Remove(gitRepository);
            }
        }

        /// <summary>
        /// Releases the handles of every open repository whose working directory is the given
        /// path; each opens again on its next use.
        /// </summary>
        public void CleanupSession(string repositoryPath)
        {
            var fullPath = GitRepository.GetFullPath(repositoryPath);
            lock (m_sessions)
            {
                foreach (var session in m_sessions)
                {
                    if (string.Equals(session.WorkingDirectoryPath, fullPath, StringComparison.Ordinal))
                    {
                        session.Release();
                    }
                }
            }
        }
    }
}
