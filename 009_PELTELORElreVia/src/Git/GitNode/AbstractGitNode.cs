using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitIntegration.GitNode;

namespace PELTELOR.ElreVia.Git.GitNode
{
    public abstract class AbstractGitNode : IGitNode, IStringRepresentableArgument, IComparable<IGitNode>, IComparable, IEquatable<IGitNode>
    {
        #region Const

        /// <summary>
        /// An empty string marks that no dotted full name has been set.
        /// </summary>
        public static readonly string INVALID_DOTTED_FULL_NAME = string.Empty;
        public static readonly string INVALID_RELATIVE_PATH = string.Empty;

        internal static class StringRepresentationParts
        {
            internal const string KEY_PROJECT_HANDLE = "ProjectHandle";
            internal const string KEY_OBJECT_GUID = "ObjectGuid";
            internal const string KEY_GIT_COMMIT_SHA1 = "GitSha1";
            internal const string KEY_GIT_COMMIT_PATH = "GitPath";

            /// <summary>
            /// Joins a key to its value, e.g. "ObjectGuid::&lt;guid&gt;".
            /// </summary>
            internal const string VALUE_SEPARATOR = "::";
            /// <summary>
            /// Separates key-value pairs inside a StringRepresentation.
            /// </summary>
            internal const string KVP_SEPARATOR = "||";
        }

        #endregion

        #region API
        /// <summary>
        /// Starts with source None, so no history suffix is written until a caller sets a history
        /// source.
        /// </summary>
        public IGitNodeSourceInfo SourceInfo { get; set; } = GitNodeSourceInfo.CreateGitNodeSourceInfo(GitNodeSource.None, string.Empty);
        #endregion

        #region Object initialisation

        /// <summary>
        /// Standard ctor for an empty node
        /// </summary>
        protected AbstractGitNode(int projectHandle, Guid objectGuid, Uri uri)
        {
            m_projectHandle = projectHandle;
            m_objectGuid = objectGuid;
            m_uri = uri;
        }

        #endregion

        #region Object state
        /// <summary>
        /// The node is a null-object, i.e. IGitNode = null not possible, because we need to define extension methods here (shall not be bothered for null)
        /// </summary>
        public virtual bool IsNull => false;

        /// <summary>
        /// The node belongs to a ELREVIA project
        /// </summary>
        public virtual bool IsElreviaObject => true;

        /// <summary>
        /// The node is a stub for a ELREVIA project
        /// </summary>
        public virtual bool IsElreviaObjectStub => false;

        /// <summary>
        /// The node refers to a known pseudo-object of the ELREVIA project, i.e. the associated file must not be touched because it is managed internally
        /// </summary>
        public virtual bool IsInternalFile => false;
        #endregion

        #region Git and ELREVIA Properties

        /// <summary>
        /// Name of the node
        /// </summary>
        public virtual string Name { get; protected set; } = string.Empty;

        /// <summary>
        /// The name of the corrseponding ELREVIA object, found by inspecting its position in the ELREVIA tree. Might throw if the object has been deleted, i.e. if the node is a <see cref="IGitStubNode"/>
        /// </summary>
        public virtual string DottedFullName { get; protected set; } = INVALID_DOTTED_FULL_NAME;

        /// <summary>
        /// Project handle
        /// </summary>
        public int ProjectHandle => m_projectHandle;
        protected readonly int m_projectHandle;

        /// <summary>
        /// Object guid. Might not work if the object has been deleted, i.e. if the node is a <see cref="IGitStubNode"/>
        /// </summary>
        public Guid ObjectGuid => m_objectGuid;
        private readonly Guid m_objectGuid;
        #endregion

        #region ELREVIA Access

        /// <summary>
        /// Uri of the ELREVIA object. Might not work if the object has been deleted, i.e. if the node is a <see cref="IGitStubNode"/>
        /// </summary>
        public virtual Uri Uri => m_uri;
        private readonly Uri m_uri;

        /// <summary>
        /// The object in meta representation. Might throw if the object has been deleted, i.e. if the node is a <see cref="IGitStubNode"/>
        /// </summary>
        public virtual IMetaObject MetaObject => null;

        /// <summary>
        /// The object itself, not rarely. Usage of <see cref="MetaObject"/> is preferred. Might throw if the object has been deleted, i.e. if the node is a <see cref="IGitStubNode"/>
        /// </summary>
        public virtual IObject Object => null;

        /// <summary>
        /// Indicates that the object has been imported but not completely, e.g. due to an inconsistency in the import file or an exception while importing.
        /// </summary>
        public virtual bool DeserializedIncompletely { get { return m_objectDeserializedIncompletely; } }
        protected bool m_objectDeserializedIncompletely = false;
        #endregion

        #region IStringPresentableArgument

        private string ElreviaObjectStringRepresentation
        {
            get
            {
                // Example with handle 3 and source None: "ProjectHandle::3||ObjectGuid::<guid>". A
                // history node appends "||GitSha1::<sha>||GitPath::<path>".
                return $"{StringRepresentationParts.KEY_PROJECT_HANDLE}" +
                        $"{StringRepresentationParts.VALUE_SEPARATOR}" +
                        $"{ProjectHandle}" +
                        $"{StringRepresentationParts.KVP_SEPARATOR}" +
                        $"{StringRepresentationParts.KEY_OBJECT_GUID}" +
                        $"{StringRepresentationParts.VALUE_SEPARATOR}" +
                        $"{ObjectGuid}" +
                        $"{HistoryInfoStringRepresentation}";
            }
        }

        private string PlainFileStringRepresentation => $"{StringRepresentationParts.KEY_PROJECT_HANDLE}" +
            $"{StringRepresentationParts.VALUE_SEPARATOR}" +
            $"{ProjectHandle}" +
            $"{StringRepresentationParts.KVP_SEPARATOR}" +
            $"{StringRepresentationParts.KEY_GIT_COMMIT_PATH}" +
            $"{StringRepresentationParts.VALUE_SEPARATOR}" +
            $"{FileSystemService.GetFilePath(Uri)}" +
            $"{HistoryInfoStringRepresentation}";

        private string HistoryInfoStringRepresentation
        {
            get
            {
                // Only nodes taken from history get the commit suffix, so the same object read
                // from the working tree and from a commit yield different keys.
                if (SourceInfo.NodeSource == GitNodeSource.History)
                {
                    return $"" +
                        $"{StringRepresentationParts.KVP_SEPARATOR}" +
                        $"{StringRepresentationParts.KEY_GIT_COMMIT_SHA1}" +
                        $"{StringRepresentationParts.VALUE_SEPARATOR}" +
                        $"{SourceInfo.CommitSha}" +
                        $"{StringRepresentationParts.KVP_SEPARATOR}" +
                        $"{StringRepresentationParts.KEY_GIT_COMMIT_PATH}" +
                        $"{StringRepresentationParts.VALUE_SEPARATOR}" +
                        $"{FileSystemService.GetFilePath(Uri)}";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Elrevia objects are keyed by their object guid and plain files by their file path, so a
        /// plain file keeps a stable key without a meaningful guid.
        /// </summary>
        public virtual string StringRepresentation => IsElreviaObject ? ElreviaObjectStringRepresentation : PlainFileStringRepresentation;
        #endregion

        #region IComparable
        public int CompareTo(IGitNode other)
        {
            // A missing node sorts before any node, including a null-object.
            if (other == null)
            { return 1; }

            // Same instance short-circuits before the IsNull checks and the guid comparison.
            if (this == other)
            { return 0; }

            // Null-objects sort before every real node, and two null-objects compare equal
            // whatever their guids.
            if (IsNull)
            { return other.IsNull ? 0 : -1; }

            if (other.IsNull)
            { return 1; }

            return ObjectGuid.CompareTo(other.ObjectGuid);
        }

        /// <summary>
        /// An argument that is not an IGitNode turns into null here and so always compares as
        /// smaller than this node.
        /// </summary>
        public int CompareTo(object obj) => CompareTo(obj as IGitNode);
        #endregion

        #region EqualityComparer

        /// <summary>
        /// Equality goes through CompareTo, so two nodes with the same object guid are equal even
        /// when their source info, and thus their StringRepresentation, differ.
        /// </summary>
        public bool Equals(IGitNode other) => CompareTo(other) == 0;

        public override bool Equals(object obj) => Equals(obj as IGitNode);

        /// <summary>
        /// The hash uses only ObjectGuid, the same field CompareTo orders by, so nodes that compare
        /// equal by guid land in the same bucket.
        /// </summary>
        public override int GetHashCode() => unchecked(17 * 23) + ObjectGuid.GetHashCode();
        #endregion

        #region ToString overrides

        /// <summary>
        /// use carefully. REturns object guid, i.e. a meaningless sequence of numbers, letter, and 4 separators.
        /// Preferred use: <see cref="MessageLogger.Format(IMessageObject)"/>
        /// </summary>
        public override string ToString() => ObjectGuid.ToString();
        #endregion
    }
}
