using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Services;
using LibGit2Sharp;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// Represents a <see cref="GitRemoteCollection"/>.
    /// </summary>
    public class GitRemoteCollection : IGitRemoteCollection
    {
        /// <summary>
        /// The LibGit2Sharp <see cref="RemoteCollection"/>.
        /// </summary>
        private readonly RemoteCollection m_remoteCollection;

        #region Constructors

        /// <summary>
        /// The parameterless and copy constructors leave the library collection null, and every
        /// member then throws on first use.
        /// </summary>
        private GitRemoteCollection()
        {
            // needed for copy
        }

        private GitRemoteCollection(GitRemoteCollection gitRemoteCollection)
        {
            // needed for copy
        }

        private GitRemoteCollection(RemoteCollection remoteCollection) : this()
        {
            m_remoteCollection = remoteCollection;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Gets the remote for the passed name.
        /// </summary>
        /// <param name="sName">Name of the remote.</param>
        /// <returns>GitRemote</returns>
        public IGitRemote this[string sName]
        {
            get
            {
                // A name that does not exist yields null from the library, which is passed on as
                // null instead of throwing.
                var remote = m_remoteCollection[sName];
                // Each read creates a new disposable wrapper around a new library remote; callers
                // own it and should dispose it.
                return null != remote
                    ? GitRemote.CreateGitRemote(remote)
                    : null;
            }
        }

        /// <summary>
        /// Adds a new remote with the passed name and URL to the Git repository.
        /// </summary>
        /// <param name="sName">The name of the remote.</param>
        /// <param name="sUrl">The URL of the remote.</param>
        /// <returns><see cref="IGitRemote"/></returns>
        public IGitRemote Add(string sName, string sUrl)
        {
            // The name is checked before the URL, so a call where both are wrong reports only the
            // name.
            if (string.IsNullOrWhiteSpace(sName))
                throw new ArgumentException($"{nameof(sName)}: '{sName}' is not a valid name.");

            // URL form is decided by UtilsService; the library is reached only after both checks
            // pass.
            if (!UtilsService.IsValidRemoteUrl(sUrl))
                throw new ArgumentException($"{nameof(sUrl)}: '{sUrl}' is not a valid URL.");

            var remote = m_remoteCollection.Add(sName, sUrl);

            return GitRemote.CreateGitRemote(remote);
        }

        /// <summary>
        /// Deletes the remote with the passed name.
        /// </summary>
        /// <param name="sName">Name of the remote to be deleted.</param>
        public void Remove(string sName)
        {
            if (string.IsNullOrWhiteSpace(sName))
                throw new ArgumentException($"{nameof(sName)}: '{sName}' is not a valid name.");

            // Existence is checked up front so a missing remote gives a clear message rather than
            // a library error. The wrapper built for this check is not disposed.
            if (null == this[sName])
                throw new ArgumentException($"{nameof(sName)}: '{sName}' is not a valid remote.");

            m_remoteCollection.Remove(sName);
        }

        /// <summary>
        /// Renames an existing <see cref="GitRemote"/> and replaces the name with the passed name.
        /// </summary>
        /// <param name="sOldName">Old name of the remote.</param>
        /// <param name="sNewName">New name the remote is changed to.</param>
        /// <returns>GitRemote</returns>
        public IGitRemote Rename(string sOldName, string sNewName)
        {
            // Order matters for the message: old name first, then new name, then a clash, and
            // sameness last. The identical-name case is therefore already caught as "already
            // exists" and the last check is never reached.
            if (string.IsNullOrWhiteSpace(sOldName))
                throw new ArgumentException($"{nameof(sOldName)}: '{sOldName}' is not a valid name.");

            if (null == this[sOldName])
                throw new ArgumentException($"{nameof(sOldName)}: '{sOldName}' is not a valid remote.");

            if (string.IsNullOrWhiteSpace(sNewName))
                throw new ArgumentException($"{nameof(sNewName)}: '{sNewName}' is not a valid name.");

            if (null != this[sNewName])
                throw new ArgumentException($"{nameof(sNewName)}: '{sNewName}' already exists.");

            // Ordinal, case-sensitive compare.
            if (string.Equals(sOldName, sNewName))
                throw new ArgumentException($"{nameof(sNewName)}: '{sNewName}' is identical to {nameof(sOldName)}: '{sOldName}'.");

            var remote = m_remoteCollection.Rename(sOldName, sNewName);

            return GitRemote.CreateGitRemote(remote);
        }

        /// <summary>
        /// Setzt einen bestehende <see cref="GitRemote"/> neue URL.
        /// </summary>
        /// <param name="sName">sName</param>
        /// <param name="sUrl">sUrl</param>
        public void SetURL(string sName, string sUrl)
        {
            // Unlike Add and Remove, these exceptions also set ParamName.
            if (string.IsNullOrWhiteSpace(sName))
                throw new ArgumentException($"{nameof(sName)}: '{sName}' is not a valid name.", nameof(sName));

            if (null == this[sName])
                throw new ArgumentException($"{nameof(sName)}: '{sName}' is not a valid remote.", nameof(sName));

            if (!UtilsService.IsValidRemoteUrl(sUrl))
                throw new ArgumentException($"{nameof(sUrl)}: '{sUrl}' is not a valid URL.", nameof(sUrl));

            // The library applies the change to the repository configuration through the updater;
            // only the URL is touched.
            m_remoteCollection.Update(sName, r => r.Url = sUrl);
        }

        /// <summary>
        /// Creates the enumerable.
        /// </summary>
        private IEnumerable<GitRemote> CreateEnumerable()
        {
            // Lazy: remotes are read from the library only while enumerating, and each yielded
            // wrapper is new and must be disposed by the caller.
            foreach (var remote in m_remoteCollection)
            {
                yield return GitRemote.CreateGitRemote(remote);
            }
        }

        /// <summary>
        /// A <see cref="IEnumerator{GitRemote}"/> to loop over the Path
        /// </summary>
        /// <returns><see cref="IEnumerator{GitRemote}"/></returns>
        public IEnumerator<IGitRemote> GetEnumerator()
        {
            return this.CreateEnumerable().GetEnumerator();
        }

        /// <summary>
        /// A <see cref="IEnumerator"/> to loop over the Path.
        /// </summary>
        /// <returns><see cref="IEnumerator"/></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Creates a remote-collection.
        /// </summary>
        /// <param name="remoteCollection">The libgit2sharp <see cref="RemoteCollection"/>.</param>
        /// <returns><see cref="IGitRemoteCollection"/></returns>
        public static GitRemoteCollection CreateGitRemoteCollection(RemoteCollection remoteCollection)
        {
            // A null collection is refused here because the indexer and every method use it
            // without checks.
            if (null == remoteCollection)
                throw new ArgumentNullException(nameof(remoteCollection));

            return new GitRemoteCollection(remoteCollection);
        }

        #endregion Methods
    }
}
