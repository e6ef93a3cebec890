// Stand-in of the host IDE: objects and project-structure changes (PELTELOR.ElreVia.Core.Objects).
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Objects
{
    /// <summary>The content of a project object.</summary>
    public interface IObject : IArchivable
    {
        IMetaObject MetaObject { get; set; }
    }

    /// <summary>The description of a project object: name, GUID, parent and type.</summary>
    public interface IMetaObject
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        string Name { get; }

        Type ObjectType { get; }

        IObject Object { get; }
    }

    public enum PSChangeAction
    {
        Added,
        Changed,
        Moved,
        Renamed,
        Deleted,
    }

    /// <summary>One change of a completed project-structure transaction.</summary>
    public interface IPSChange
    {
        PSChangeAction Action { get; }
    }
}
