using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Node in the Git view of a project, tied to one project handle; comparable and equatable so
    /// nodes can be sorted and matched across status queries.
    /// </summary>
    [ReleasedInterface]
    public interface IGitNode: IStringRepresentableArgument, IComparable<IGitNode>, IComparable, IEquatable<IGitNode>
    {
        /// <summary>
        /// True for a placeholder node standing in for "nothing found", so callers test this
        /// instead of null.
        /// </summary>
        bool IsNull { get; }

        bool IsInternalFile { get; }

        bool IsElreviaObject { get; }

        bool IsElreviaObjectStub { get; }

        /// <summary>
        /// Settable, unlike the other members, so the origin of the node can be attached after it
        /// is built.
        /// </summary>
        IGitNodeSourceInfo SourceInfo { get; set; }


        Uri Uri { get; }
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        /// <summary>
        /// Indicates whether this instance is based on at least one object that was deserialized given a <see cref="VersionMismatchStrategy"/>.
        /// </summary>
        bool DeserializedIncompletely { get; }

        string Name { get; }

        string DottedFullName { get; }

        IMetaObject MetaObject { get; }

        IObject Object { get; }
    }
}
