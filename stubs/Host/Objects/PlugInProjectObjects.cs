// Stand-in of the host IDE: project object types of the host's object plug-ins (a device with connectors, slots and logic, a visualization, text lists, image pools, files).
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.External;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.ExternalFileObject;
using PELTELOR.ElreVia.ImagePool;
using PELTELOR.ElreVia.PlcLogicObject;
using PELTELOR.ElreVia.TextList;
using PELTELOR.ElreVia.VisualObject;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>A device; its connectors, slots and logic are added below it.</summary>
    [TypeGuid("{ED6E09C0-3EF6-404A-BE16-AC1DC3B5CA9A}")]
    public class Device : HostObject, IDeviceObject
    {
    }

    [TypeGuid("{7BFC034D-A9CB-4E4B-B195-8E26C5802B42}")]
    public class Connector : HostObject, IConnector
    {
    }

    [TypeGuid("{94E0553A-4CBA-4597-9B3D-C53328F58177}")]
    public class ExplicitConnector : Connector, IExplicitConnector
    {
    }

    [TypeGuid("{C78CA034-C2C6-43C4-ADA5-1D1E75C88FC3}")]
    public class SlotDevice : HostObject, ISlotDeviceObject
    {
    }

    [TypeGuid("{9A8B563B-99A3-466B-B183-6E7351EAE1CC}")]
    public class PlcLogic : HostObject, IPlcLogicObject
    {
    }

    /// <summary>A visualization: its visual elements by name.</summary>
    [TypeGuid("{C4D72FD6-7DCC-425F-AA69-5515A10D69DB}")]
    public class Visualization : HostObject, IVisualObject
    {
        [DefaultSerialization("Elements")]
        public List<string> Elements { get; set; } = new List<string>();
    }

    [TypeGuid("{DAB08FD6-42F2-40C1-B1BB-6F2AA8DA6867}")]
    public class GlobalTextList : HostObject, IGlobalTextListObject
    {
        [DefaultSerialization("Texts")]
        public List<string> Texts { get; set; } = new List<string>();
    }

    /// <summary>An image pool: each entry is the id (the object name) of an embedded file.</summary>
    [TypeGuid("{47CF23B4-076A-4CF9-A731-095BEC8C0105}")]
    public class ImagePool : HostObject, IImagePoolObject
    {
        [DefaultSerialization("FileIds")]
        public List<string> FileIds { get; set; } = new List<string>();

        public bool ContainsFileID(string fileId, out int index)
        {
            index = FileIds.FindIndex(id => string.Equals(id, fileId, StringComparison.OrdinalIgnoreCase));
            return index >= 0;
        }
    }

    [TypeGuid("{C342F435-6B79-4A0E-8CCA-0BFA7822F474}")]
    public class GlobalImagePool : ImagePool, IGlobalImagePoolObject
    {
    }

    /// <summary>A file stored in the project under its object name.</summary>
    [TypeGuid("{ED41EEBF-6FC6-4930-B58E-41475AF23673}")]
    public class EmbeddedFile : HostObject, IEmbeddedFileObject
    {
    }

    /// <summary>A link to a file outside the project, naming the embedded file it is kept with.</summary>
    [TypeGuid("{346D1A9D-21DE-4E0B-B0C4-DC014895572E}")]
    public class ExternalFile : HostObject, IExternalFileObject
    {
        [DefaultSerialization("FileId")]
        public string FileId { get; set; } = string.Empty;
    }
}
