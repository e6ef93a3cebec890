using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;
using System;

namespace PELTELOR.ElreVia.Git.GitNode
{
    /// <summary>
    /// Implementation of a Git worktree node during a re-synchronization operation.
    /// </summary>
    /// 
    public class GitNodeReSyncImpl : AbstractGitNode
    {
        /// <summary>
        /// Both values are fixed at construction, so Name and ParentObjectGuid reflect the loaded
        /// meta-object, not the live project.
        /// </summary>
        private readonly IMetaObject m_metaObject;
        private readonly IObject m_object;

        /// <summary>
        /// Create a Git worktree node during a re-synchronization operation.
        /// </summary>
        /// <param name="projectHandle">The project handle of the node.</param>
        /// <param name="uri">The URI of the node.</param>
        /// <param name="metaObject">The meta object of the node.</param>
        /// <param name="obj">The object of the node.</param>
        /// <param name="objectDeserializedIncompletely">True if not all object member fields could be deserialized into the object or false if all object member fields could be deserialized into the object.</param>
        /// <returns>Returns a Git worktree node during a re-synchronization operation.</returns>
        public static GitNodeReSyncImpl CreateGitNodeReSyncImpl(
            int projectHandle,
            Uri uri,
            IMetaObject metaObject,
            IObject obj,
            bool objectDeserializedIncompletely = false)
        {
            // Both arguments are required because the node's GUID, Name and ParentObjectGuid are
            // all read from them.
            if (null == metaObject)
            {
                throw new ArgumentNullException(nameof(metaObject));
            }

            if (null == obj)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // The node's object GUID is taken from the meta-object, not passed separately, so the
            // two cannot disagree.
            return new GitNodeReSyncImpl(projectHandle,
                metaObject.ObjectGuid,
                uri,
                metaObject,
                obj,
                objectDeserializedIncompletely);
        }

        private GitNodeReSyncImpl() : base(-1, Constants.INVALID_OBJECT_GUID, null)
        {
        }

        /// <summary>
        /// The copy constructor ignores its argument and produces the placeholder state, with null
        /// meta-object and object.
        /// </summary>
        private GitNodeReSyncImpl(GitNodeReSyncImpl gitNodeReSyncImpl) : this()
        {
        }

        private GitNodeReSyncImpl(int projectHandle,
            Guid objectGuid,
            Uri uri,
            IMetaObject metaObject,
            IObject obj,
            bool objectDeserializedIncompletely) : base(projectHandle, objectGuid, uri)
        {
            m_metaObject = metaObject;
            m_object = obj;
            // This field is declared in the base class.
            m_objectDeserializedIncompletely = objectDeserializedIncompletely;
        }

        /// <inheritdoc/>
        public override string Name { get => MetaObject.Name; }

        /// <inheritdoc/>
        public override IMetaObject MetaObject { get => m_metaObject; }

        /// <inheritdoc/>
        public override IObject Object { get => m_object; }

        /// <summary>
        /// The object GUID of the parent of the object represented by this Git node.
        /// </summary>
        /// <returns>Returns the object GUID of the parent Git node.</returns>
        public Guid ParentObjectGuid { get => MetaObject.ParentObjectGuid; }
    }
}
