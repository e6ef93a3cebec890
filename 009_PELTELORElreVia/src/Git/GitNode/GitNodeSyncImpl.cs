using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;
using System;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.Git.GitNode
{
    /// <summary>
    /// Implementation of a Git worktree node during a synchronization operation.
    /// </summary>
    public class GitNodeSyncImpl : AbstractGitNode
    {
        /// <summary>
        /// Creates a Git worktree node during a synchronization operation.
        /// </summary>
        /// <param name="uri">The Git URI of the object represented by this Git worktree node.</param>
        /// <param name="psNode">The ELREVIA PSNode of the object represented by this Git worktree node.</param>
        /// <returns>New Git node.</returns>
        public static GitNodeSyncImpl CreateGitNodeSyncImpl(Uri uri, IPSNode psNode)
        {
            // The project handle and object GUID are taken from psNode, so it must be present.
            if (null == psNode)
            {
                throw new ArgumentNullException(nameof(psNode));
            }

            return new GitNodeSyncImpl(psNode.ProjectHandle, psNode.ObjectGuid, uri, psNode);
        }

        private GitNodeSyncImpl() : base(-1, Constants.INVALID_OBJECT_GUID, null)
        {
        }

        /// <summary>
        /// The parameter type is GitNodeReSyncImpl, and the argument is ignored.
        /// </summary>
        private GitNodeSyncImpl(GitNodeReSyncImpl gitNodeReSyncImpl) : this()
        {
        }

        private GitNodeSyncImpl(int projectHandle,
            Guid objectGuid,
            Uri uri,
            IPSNode psNode) : base(projectHandle, objectGuid, uri)
        {
            // Name, Object and MetaObject are read from this node on every access, so they follow
            // changes in the project.
            PSNode = psNode;
        }

        /// <inheritdoc/>
        public override string DottedFullName => PSNode.GetDottedFullName();

        /// <inheritdoc/>
        public override IMetaObject MetaObject => Object.MetaObject;

        /// <inheritdoc/>
        public override IObject Object => PSNode.GetObject(false);

        /// <inheritdoc/>
        public override string Name => PSNode.GetName(false);
        
        /// <summary>
        /// The ELREVIA PSNode of the object represented by this Git worktree node.
        /// </summary>
        public IPSNode PSNode { get; private set; }
    }
}
