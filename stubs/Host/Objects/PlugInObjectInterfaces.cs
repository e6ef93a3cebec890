// Stand-in of the host IDE: the object interfaces of the host's object plug-ins (devices, PLC logic, visualizations, text lists, image pools, files).
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.DeviceObject
{
    /// <summary>A device of the device tree; its connectors and slots are its child objects.</summary>
    public interface IDeviceObject : IObject
    {
    }

    /// <summary>A connector of a device, by which devices are linked.</summary>
    public interface IConnector : IObject
    {
    }

    /// <summary>A connector fixed to its device by the device description.</summary>
    public interface IExplicitConnector : IConnector
    {
    }

    /// <summary>A slot of a device into which another device is plugged.</summary>
    public interface ISlotDeviceObject : IObject
    {
    }
}

namespace PELTELOR.ElreVia.PlcLogicObject
{
    /// <summary>The logic of a controller, below its device.</summary>
    public interface IPlcLogicObject : IObject
    {
    }
}

namespace PELTELOR.ElreVia.VisualObject
{
    /// <summary>A visualization (a screen of visual elements).</summary>
    public interface IVisualObject : IObject
    {
    }
}

namespace PELTELOR.ElreVia.TextList
{
    /// <summary>The text list shared by all visualizations.</summary>
    public interface IGlobalTextListObject : IObject
    {
    }
}

namespace PELTELOR.ElreVia.ImagePool
{
    /// <summary>A pool of images, each entry naming an embedded file by its id.</summary>
    public interface IImagePoolObject : IObject
    {
        /// <summary>Whether an entry names the file (ids compared ignoring case); index is the entry's position, else -1.</summary>
        bool ContainsFileID(string fileId, out int index);
    }

    /// <summary>The image pool shared by all visualizations.</summary>
    public interface IGlobalImagePoolObject : IImagePoolObject
    {
    }
}

namespace PELTELOR.ElreVia.Core.External
{
    /// <summary>A file stored in the project; its object name is its file id.</summary>
    public interface IEmbeddedFileObject : IObject
    {
    }
}

namespace PELTELOR.ElreVia.ExternalFileObject
{
    /// <summary>A link to a file outside the project, kept with the embedded file whose id it names.</summary>
    public interface IExternalFileObject : IObject
    {
        string FileId { get; }
    }
}
