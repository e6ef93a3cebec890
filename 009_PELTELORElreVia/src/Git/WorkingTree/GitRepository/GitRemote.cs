using PELTELOR.ElreVia.Git.GitIntegration;
using LibGit2Sharp;
using System;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// A representation of a remote reference.
    /// </summary>
    public class GitRemote : IGitRemote, IDisposable
    {
        #region Fields

        /// <summary>
        /// Null only when built through the parameterless or copy constructor; Name and Url then
        /// return empty strings.
        /// </summary>
        private readonly Remote m_remote;
        private bool disposedValue = false; // To detect redundant calls

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The copy constructor does not copy the wrapped remote, so its result behaves like an
        /// empty remote.
        /// </summary>
        private GitRemote()
        {
            // needed for copy
        }

        private GitRemote(GitRemote gitRemote)
        {
            // needed for copy
        }

        private GitRemote(Remote remote) : this()
        {
            m_remote = remote;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The <see cref="Remote"/>.
        /// </summary>
        public Remote Remote
        {
            get { return m_remote; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The name of the remote.
        /// </summary>
        public string Name
        {
            get
            {
                // Empty string rather than null lets callers compare or display the name without a
                // null check.
                return null != m_remote
                    ? m_remote.Name
                    : string.Empty;
            }
        }

        /// <summary>
        /// The URL if the remote.
        /// </summary>
        public string Url
        {
            get
            {
                return null != m_remote
                    ? m_remote.Url
                    : string.Empty;
            }
        }

        /// <summary>
        /// Creates a remote.
        /// </summary>
        /// <param name="remote">The libgit2sharp <see cref="Remote"/>.</param>
        /// <returns><see cref="IGitRemote"/></returns>
        public static GitRemote CreateGitRemote(Remote remote)
        {
            // A null remote is accepted and yields a wrapper whose Name and Url are empty.
            return new GitRemote(remote);
        }

        /// <summary>
        /// Dispose of remote.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against releasing the native remote twice when Dispose is called repeatedly.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (null != m_remote)
                    {
                        // The library remote wraps a native handle, so this wrapper owns it and
                        // releases it here.
                        m_remote.Dispose(); // dispose the native component
                    }
                }

                // Set even when disposing is false, so a later Dispose(true) does not release the
                // remote.
                disposedValue = true;
            }
        }

        /// <summary>
        /// Dispose of remote.
        /// </summary>
        public void Dispose()
        {
            // No finalizer exists, so the native remote is released only if this is called.
            Dispose(true);
        }

        #endregion
    }
}
