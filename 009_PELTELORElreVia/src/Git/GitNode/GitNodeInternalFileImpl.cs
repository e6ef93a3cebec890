using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitShared;
using System;

namespace PELTELOR.ElreVia.Git.GitNode
{
    /// <summary>
    /// Implementation of a Git worktree node that represents an internal file
    /// that is not a ELREVIA project object.
    /// </summary>
    public class GitNodeInternalFileImpl : AbstractGitNode
    {
        /// <summary>
        /// Creates a new Git worktree node
        /// that represents an internal file that is not a ELREVIA project object.
        /// </summary>
        /// <param name="projectHandle">The handle to the ELREVIA project owning the object represented by the Git worktree node.</param>
        /// <param name="uri">The URI of the location of the object represented by this Git worktree node on disk.</param>
        /// <returns>Returns a new Git worktree node that represents an internal file that is not a ELREVIA project object.</returns>
        public static GitNodeInternalFileImpl CreateGitNodeInternalFileImpl(int projectHandle, Uri uri)
        {
            // Only the bare file name is compared, so a .gitignore or .gitattributes in any
            // subfolder maps to the same fixed object GUID.
            var name = FileSystemService.GetFileName(uri);
            Guid objectGuid;
            // The comparison is ordinal and case-sensitive, so ".GitIgnore" falls through to the
            // exception.
            if (name.Equals(".gitignore"))
            {
                objectGuid = GitIgnoreService.GIT_IGNORE_OBJECT_GUID;
            }
            else if (name.Equals(".gitattributes"))
            {
                objectGuid = GitAttributesService.GIT_ATTRIBUTES_OBJECT_GUID;
            }
            else
            {
                // Any other internal file name is rejected rather than given an invalid GUID, so
                // every node of this type carries one of the two known GUIDs.
                throw new ArgumentException(nameof(uri) + ": '" + uri + "' is invalid.");
            }
            return new GitNodeInternalFileImpl(projectHandle, objectGuid, uri, name);
        }

        /// <summary>
        /// Placeholder state: handle -1, invalid GUID and null URI; only reachable from the copy
        /// constructor below.
        /// </summary>
        private GitNodeInternalFileImpl() : base(-1, Constants.INVALID_OBJECT_GUID, null)
        {
        }

        /// <summary>
        /// The copy constructor ignores its argument and yields the placeholder state, not a copy.
        /// </summary>
        private GitNodeInternalFileImpl(GitNodeInternalFileImpl gitNodeInternalFile) : this()
        {
        }

        private GitNodeInternalFileImpl(int projectHandle,
            Guid objectGuid,
            Uri uri,
            string name) : base(projectHandle, objectGuid, uri)
        {
            Name = name;
        }

        /// <inheritdoc/>
        public override bool IsElreviaObject => false;

        /// <inheritdoc/>
        public override bool IsInternalFile => true;
    }
}
