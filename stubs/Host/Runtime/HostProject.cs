// Stand-in of the host IDE: a project and its file in the stand-in's own plain JSON format.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>One stored object of a project file: its place, name, type and values.</summary>
    public class HostObjectRecord
    {
        public Guid Guid { get; set; }

        public Guid ParentGuid { get; set; }

        public string Name { get; set; }

        public Guid TypeGuid { get; set; }

        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>The content of a project file.</summary>
    public class HostProjectFile
    {
        public List<HostObjectRecord> Objects { get; set; } = new List<HostObjectRecord>();

        public Dictionary<string, byte[]> AuxiliaryEntries { get; set; } = new Dictionary<string, byte[]>();

        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
        };

        public static HostProjectFile Read(string path)
        {
            return JsonConvert.DeserializeObject<HostProjectFile>(File.ReadAllText(path), s_settings) ?? new HostProjectFile();
        }

        public void Write(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this, s_settings));
        }
    }

    /// <summary>A project of the stand-in engine.</summary>
    public class HostProject : IProject
    {
        public HostProject(int handle, string path)
        {
            Handle = handle;
            Path = System.IO.Path.GetFullPath(path);
        }

        public int Handle { get; }

        public string Path { get; }

        public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

        public bool Dirty { get; private set; }

        public void SetDirty()
        {
            Dirty = true;
        }

        public void ClearDirty()
        {
            Dirty = false;
        }

        public override string ToString() => $"{Name} ({Path})";
    }
}
