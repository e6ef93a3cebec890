using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;
using System;

namespace PELTELOR.ElreVia.Git.GitNode
{
    /// <summary>
    /// Implementation of a Git worktree node representing a
    /// ELREVIA object that does not exist and is only declared as a dependency
    /// of another ELREVIA object that exists.
    /// </summary>
    public class GitNodeStub : AbstractGitNode
    {
        /// <summary>
        /// Creates a new Git worktree node
        /// representing a ELREVIA object that does not exist.
        /// </summary>
        /// <param name="projectHandle">The handle to the ELREVIA project owning the ELREVIA object represented by the Git worktree node.</param>
        /// <param name="uri">The Git URI of this Git worktree node.</param>
        /// <param name="objectGuid">The object GUID of the ELREVIA object represented.</param>
        /// <param name="name">The name of the object.</param>
        /// <param name="dottedFullName">The dotted system path of the object.</param>
        /// <returns>New Git node.</returns>
        public static GitNodeStub CreateGitNodeStub(
            int projectHandle,
            Guid objectGuid,
            Uri uri,
            string name,
            string dottedFullName)
        {
            // No argument checks: name and dottedFullName may be null and then replace the
            // property defaults.
            return new GitNodeStub(projectHandle, objectGuid, uri, name, dottedFullName);
        }

        private GitNodeStub() : base(-1, Constants.INVALID_OBJECT_GUID, null)
        {
        }

        /// <summary>
        /// The copy constructor ignores its argument and leaves the placeholder state.
        /// </summary>
        private GitNodeStub(GitNodeStub gitNodeStub) : this()
        {
        }

        private GitNodeStub(int projectHandle,
            Guid objectGuid,
            Uri uri,
            string name,
            string dottedFullName) : base(projectHandle, objectGuid, uri)
        {
            // These assignments override the initializers below, which apply only to the
            // placeholder constructors.
            Name = name;
            DottedFullName = dottedFullName;
        }

        /// <inheritdoc/>
        public override string Name { get; protected set; } = string.Empty;

        /// <inheritdoc/>
        public override string DottedFullName { get; protected set; } = INVALID_DOTTED_FULL_NAME;

        /// <inheritdoc/>
        public override bool IsElreviaObjectStub => true;
    }
}
