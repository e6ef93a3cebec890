/*
 * Represents a file in the working tree that is neither an object file nor a Git internal file. It
 * carries no object GUID, is never an object, and takes its name from the URI's file name.
 */
namespace PELTELOR.ElreVia.Git.GitNode {
    using System;

    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.Git.Services;
    using PELTELOR.ElreVia.GitShared;

    /// <summary>
    /// The GitNode is a foreign file.
    /// </summary>
    public class GitNodeForeignFileImpl : AbstractGitNode {

        private readonly Lazy<string> m_lazyFilename;

        private GitNodeForeignFileImpl()
            : base(-1, Constants.INVALID_OBJECT_GUID, null) {
        }

        private GitNodeForeignFileImpl(GitNodeForeignFileImpl gitNodeForeignFile)
            : this() {
        }

        private GitNodeForeignFileImpl(int projectHandle, Uri uri) 
            : base(projectHandle, Constants.INVALID_OBJECT_GUID, uri) {
            // The name is read from the URI only when Name is first accessed, and then cached.
            m_lazyFilename = new Lazy<string>(() => FileSystemService.GetFileName(uri));
        }

        #region IGitNode

        public override bool IsElreviaObject { get { return false; } }

        public override string Name { get { return m_lazyFilename.Value; } }

        #endregion

        #region Factory

        public static GitNodeForeignFileImpl CreateGitNodeForeignFileImpl(int projectHandle, Uri uri) {
            return new GitNodeForeignFileImpl(projectHandle, uri);
        }
        #endregion
    }
}
