// Stand-in of the host IDE: a project, its content and its file in the stand-in's own plain JSON format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>
    /// Values of archivable objects as JSON: an archivable as {"@Type": TypeGuid, "@Values": {…}},
    /// a list or array of archivables as {"@Type": type, "@Items": […]}, any other value as
    /// {"@Type": type, "@Value": …}.
    /// </summary>
    public static class HostValues
    {
        public static JToken ToToken(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            if (value is IArchivable archivable)
            {
                var values = new JObject();
                foreach (string name in archivable.SerializableValueNames)
                {
                    values[name] = ToToken(archivable.GetSerializableValue(name));
                }
                Guid typeGuid = TypeGuidAttribute.FromObject(value)?.Guid
                    ?? throw new InvalidOperationException($"{value.GetType()} has no TypeGuid.");
                return new JObject { ["@Type"] = typeGuid.ToString("B"), ["@Values"] = values };
            }
            string typeName = value.GetType().FullName + ", " + value.GetType().Assembly.GetName().Name;
            if (value is IList list && ElementType(value.GetType()) is Type element && typeof(IArchivable).IsAssignableFrom(element))
            {
                return new JObject { ["@Type"] = typeName, ["@Items"] = new JArray(list.Cast<object>().Select(ToToken)) };
            }
            return new JObject { ["@Type"] = typeName, ["@Value"] = JToken.FromObject(value) };
        }

        public static object FromToken(JToken token)
        {
            if (!(token is JObject obj))
            {
                return null;
            }
            string typeName = (string)obj["@Type"];
            if (obj["@Values"] is JObject values)
            {
                Type type = ComponentManager.Singleton.TryGetTypeInformation(new Guid(typeName))?.Type
                    ?? throw new InvalidOperationException($"No type with TypeGuid {typeName} is known.");
                var archivable = (IArchivable)ComponentModel.CreateInstance(type);
                foreach (JProperty value in values.Properties())
                {
                    archivable.SetSerializableValue(value.Name, FromToken(value.Value));
                }
                archivable.AfterDeserialize();
                return archivable;
            }
            Type valueType = FindType(typeName);
            if (obj["@Items"] is JArray items)
            {
                object[] elements = items.Select(FromToken).ToArray();
                if (valueType.IsArray)
                {
                    Array array = Array.CreateInstance(valueType.GetElementType(), elements.Length);
                    elements.CopyTo(array, 0);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(valueType);
                foreach (object element in elements)
                {
                    list.Add(element);
                }
                return list;
            }
            return obj["@Value"].ToObject(valueType);
        }

        /// <summary>A deep copy of a value (through its JSON form).</summary>
        public static object Copy(object value)
        {
            return FromToken(ToToken(value));
        }

        private static Type ElementType(Type listType)
        {
            return listType.IsArray ? listType.GetElementType() : listType.IsGenericType ? listType.GetGenericArguments()[0] : null;
        }

        private static Type FindType(string typeName)
        {
            string fullName = typeName.Split(',')[0];
            return Type.GetType(typeName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException($"Type {typeName} is not known.");
        }
    }

    /// <summary>One stored object of a project file: its place, name, object and properties.</summary>
    public class HostObjectRecord
    {
        public Guid Guid { get; set; }

        public Guid ParentGuid { get; set; }

        public string Name { get; set; }

        /// <summary>The object (HostValues form).</summary>
        public JToken Object { get; set; }

        /// <summary>The meta-object's properties (HostValues form).</summary>
        public JToken Properties { get; set; }
    }

    /// <summary>The content of a project file: the objects, parents before children, and the auxiliary entries.</summary>
    public class HostProjectFile
    {
        public List<HostObjectRecord> Objects { get; set; } = new List<HostObjectRecord>();

        public Dictionary<string, byte[]> AuxiliaryEntries { get; set; } = new Dictionary<string, byte[]>();

        public static HostProjectFile Read(string path)
        {
            return JsonConvert.DeserializeObject<HostProjectFile>(File.ReadAllText(path)) ?? new HostProjectFile();
        }

        public void Write(string path)
        {
            string directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            Directory.CreateDirectory(directory);
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }

    /// <summary>A project of the stand-in engine, holding its objects and auxiliary entries.</summary>
    public class HostProject : IProject
    {
        public HostProject(int handle, string path, bool readOnly = false)
        {
            Handle = handle;
            Path = System.IO.Path.GetFullPath(path);
            ReadOnly = readOnly;
            Structure = new HostProjectStructure(this);
            UndoManager = new HostUndoManager(Structure);
        }

        public int Handle { get; }

        public string Path { get; }

        public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

        public bool ReadOnly { get; }

        public bool Dirty { get; private set; }

        /// <summary>Set by the project tree of the main window.</summary>
        public ISVNode[] SelectedSVNodes { get; set; } = new ISVNode[0];

        public HostProjectStructure Structure { get; }

        public HostUndoManager UndoManager { get; }

        public Dictionary<string, byte[]> AuxiliaryEntries { get; } = new Dictionary<string, byte[]>();

        public void SetDirty()
        {
            Dirty = true;
        }

        public void ClearDirty()
        {
            Dirty = false;
        }

        /// <summary>Takes the objects and entries of a project file (no transaction is reported).</summary>
        public void Load(HostProjectFile file)
        {
            foreach (HostObjectRecord record in file.Objects)
            {
                var properties = (IObjectProperty[])HostValues.FromToken(record.Properties);
                var meta = new HostMetaObject(Handle, record.Guid, record.ParentGuid, record.Name, (IObject)HostValues.FromToken(record.Object), properties);
                Structure.Insert(meta, -1);
            }
            foreach (var entry in file.AuxiliaryEntries)
            {
                AuxiliaryEntries[entry.Key] = entry.Value;
            }
        }

        public HostProjectFile ToFile()
        {
            var file = new HostProjectFile();
            foreach (HostPSNode node in Structure.GetAllNodes())
            {
                file.Objects.Add(new HostObjectRecord
                {
                    Guid = node.ObjectGuid,
                    ParentGuid = node.Meta.ParentObjectGuid,
                    Name = node.Meta.Name,
                    Object = HostValues.ToToken(node.Meta.Object),
                    Properties = HostValues.ToToken(node.Meta.Properties),
                });
            }
            foreach (var entry in AuxiliaryEntries)
            {
                file.AuxiliaryEntries[entry.Key] = entry.Value;
            }
            return file;
        }

        public void Save()
        {
            if (ReadOnly)
            {
                throw new InvalidOperationException($"The project {Name} is read-only.");
            }
            ToFile().Write(Path);
            ClearDirty();
        }

        public bool Close()
        {
            return HostRuntime.Engine.HostProjects.CloseProject(this);
        }

        public override string ToString() => $"{Name} ({Path})";
    }
}
