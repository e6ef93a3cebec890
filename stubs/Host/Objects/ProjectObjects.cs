// Stand-in of the host IDE: the meta-object and the stand-in's own project object types (a folder, a text object).
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>
    /// The meta-object of a project object: stored values are the name, the GUIDs and the
    /// properties; the project handle and the object are set by the object manager.
    /// </summary>
    [TypeGuid("{0C4C3F1E-6E4B-4B8E-9D8B-3A1F5E7B2C01}")]
    public class HostMetaObject : GenericObject2, IMetaObject6
    {
        [DefaultSerialization("Name")]
        private string m_name;

        [DefaultSerialization("ObjectGuid")]
        private Guid m_objectGuid;

        [DefaultSerialization("ParentObjectGuid")]
        private Guid m_parentObjectGuid;

        [DefaultSerialization("Properties")]
        private IObjectProperty[] m_properties = new IObjectProperty[0];

        public HostMetaObject()
        {
        }

        public HostMetaObject(int nProjectHandle, Guid objectGuid, Guid parentObjectGuid, string stName, IObject obj, IObjectProperty[] properties)
        {
            ProjectHandle = nProjectHandle;
            m_objectGuid = objectGuid;
            m_parentObjectGuid = parentObjectGuid;
            m_name = stName;
            m_properties = properties?.ToArray() ?? new IObjectProperty[0];
            ReplaceObject(obj);
        }

        public int ProjectHandle { get; internal set; } = -1;

        public Guid ObjectGuid => m_objectGuid;

        public Guid ParentObjectGuid
        {
            get => m_parentObjectGuid;
            internal set => m_parentObjectGuid = value;
        }

        public string Name
        {
            get => m_name;
            internal set => m_name = value;
        }

        public Type ObjectType => Object?.GetType();

        public IObject Object { get; private set; }

        public IObjectProperty[] Properties => m_properties.ToArray();

        public IObjectProperty GetProperty(Guid propertyTypeGuid)
        {
            return m_properties.FirstOrDefault(p => TypeGuidAttribute.FromObject(p)?.Guid == propertyTypeGuid);
        }

        public void AddProperty(IObjectProperty property)
        {
            RemoveProperty(TypeGuidAttribute.FromObject(property).Guid);
            m_properties = m_properties.Concat(new[] { property }).ToArray();
        }

        public void RemoveProperty(Guid propertyTypeGuid)
        {
            m_properties = m_properties.Where(p => TypeGuidAttribute.FromObject(p)?.Guid != propertyTypeGuid).ToArray();
        }

        public void ReplaceObject(IObject obj)
        {
            Object = obj;
            if (obj != null)
            {
                obj.MetaObject = this;
            }
        }

        /// <summary>A copy with a deep copy of the object (what GetObjectToModify hands out).</summary>
        internal HostMetaObject Copy()
        {
            return new HostMetaObject(ProjectHandle, m_objectGuid, m_parentObjectGuid, m_name, (IObject)HostValues.Copy(Object), m_properties);
        }

        public override string ToString() => $"{m_name} {{{m_objectGuid}}}";
    }

    /// <summary>Base of the stand-in's object types: the values are the [DefaultSerialization] members.</summary>
    public abstract class HostObject : GenericObject2, IObject
    {
        public IMetaObject MetaObject { get; set; }

        public virtual IEmbeddedObject[] EmbeddedObjects => new IEmbeddedObject[0];
    }

    /// <summary>A folder: an object that only holds other objects.</summary>
    [TypeGuid("{6D1A3B52-0F3E-4C7A-8E11-2B9C4D5E6F02}")]
    public class FolderObject : HostObject
    {
    }

    public enum TextKind
    {
        Plain,
        Note,
        Code,
    }

    /// <summary>A plain object: a text with lines, a kind, a reference to another object and details.</summary>
    [TypeGuid("{7E2B4C63-1A4F-4D8B-9F22-3CAD5E6F7003}")]
    public class TextObject : HostObject
    {
        [DefaultSerialization("Text")]
        public string Text { get; set; } = string.Empty;

        [DefaultSerialization("Lines")]
        public List<string> Lines { get; set; } = new List<string>();

        [DefaultSerialization("Kind")]
        public TextKind Kind { get; set; }

        /// <summary>The GUID of another object of the project (Guid.Empty for none).</summary>
        [DefaultSerialization("Reference")]
        public Guid Reference { get; set; }

        [DefaultSerialization("Details")]
        public TextDetails Details { get; set; } = new TextDetails();
    }

    /// <summary>A value of a text object that is itself archivable.</summary>
    [TypeGuid("{8F3C5D74-2B50-4E9C-A033-4DBE6F708104}")]
    public class TextDetails : GenericObject2
    {
        [DefaultSerialization("Author")]
        public string Author { get; set; } = string.Empty;

        [DefaultSerialization("Revision")]
        public int Revision { get; set; }
    }

    /// <summary>Stands for an object whose type could not be loaded (created by its TypeGuid).</summary>
    [TypeGuid("{5B880F90-ED88-492b-9DEC-5E72801AA77C}")]
    public class UnknownObject : HostObject, IUnknownObject
    {
    }
}
