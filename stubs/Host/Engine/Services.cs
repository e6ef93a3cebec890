// Stand-in of the host IDE: options, online manager, Subversion integration, project archive and licence dongle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Options
{
    /// <summary>The user's option storage (the plug-in asks for it but reads nothing from it).</summary>
    public interface IOptionStorage
    {
    }

    [TypeGuid("{2A9B3C4D-5E6F-4071-8293-A4B5C6D7E806}")]
    public class HostOptionStorage : IOptionStorage
    {
    }
}

namespace PELTELOR.ElreVia.Core.Online
{
    /// <summary>Connections of the host to running applications (devices).</summary>
    public interface IOnlineManager3
    {
        /// <summary>The GUIDs of the applications the host is logged in to.</summary>
        Guid[] GetLoggedInApplications(bool bIncludeSimulation);
    }

    /// <summary>The stand-in host talks to no device: it is never logged in to an application.</summary>
    [TypeGuid("{3B0C4D5E-6F70-4182-93A4-B5C6D7E8F907}")]
    public class HostOnlineManager : IOnlineManager3
    {
        private readonly List<Guid> m_loggedIn = new List<Guid>();

        public Guid[] GetLoggedInApplications(bool bIncludeSimulation) => m_loggedIn.ToArray();
    }
}

namespace PELTELOR.ElreVia.SubversionIntegration
{
    /// <summary>The host's Subversion integration; the stand-in has none (the plug-in takes it as optional).</summary>
    public interface ISvnIntegration
    {
        ISvnProjectServices ProjectServices { get; }
    }

    public interface ISvnProjectServices
    {
    }

    public interface ISvnProjectServices2 : ISvnProjectServices
    {
        bool IsSubversionActive(int nProjectHandle);
    }
}

namespace PELTELOR.ElreVia.ProjectArchive
{
    /// <summary>Told of what happens while a project archive is extracted.</summary>
    public interface IExtractProjectArchiveNotifyHandler
    {
    }

    /// <summary>A category of items a plug-in adds to a project archive and takes back on extraction.</summary>
    public interface IProjectArchiveCategory
    {
        string Name { get; }

        string Description { get; }

        bool SelectByDefault { get; }

        IEnumerable<string> GetArchiveItemIds(int nProjectHandle);

        string GetArchiveItemDisplayName(string stArchiveItemId);

        void SaveArchiveItem(int nProjectHandle, string stArchiveItemId, Stream stream);

        bool ExtractArchiveItem(string stProjectFilePath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler);

        void FinishArchiveItems(string stProjectFilePath, string[] stArchiveItemIds);
    }

    public interface IProjectArchiveCategory2 : IProjectArchiveCategory
    {
        bool ExtractArchiveItem(string stProjectFilePath, string stDeviceRepositoryPath, string stLibraryRepositoryPath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler);

        void FinishArchiveItems(string stProjectFilePath, string stDeviceRepositoryPath, string stLibraryRepositoryPath, string[] stArchiveItemIds);
    }
}

namespace PELTELOR.ElreVia.CodeMeter
{
    public enum LicenseState
    {
        Invalid,
        Valid,
        Expired,
    }

    /// <summary>A licence held by a dongle.</summary>
    public class CodeMeterLicenseInfo
    {
        public uint FirmCode { get; set; }

        public uint ProductCode { get; set; }

        public LicenseState State { get; set; }

        /// <summary>Days a time-limited licence runs; 0 for an unlimited one.</summary>
        public uint UsagePeriod { get; set; }
    }

    /// <summary>
    /// A licence dongle. The stand-in host has no dongle: FindByProductCode never finds one, so no
    /// instance exists and every licence check stays refused.
    /// </summary>
    public sealed class CodeMeterDongle
    {
        private readonly List<CodeMeterLicenseInfo> m_licenses = new List<CodeMeterLicenseInfo>();

        private CodeMeterDongle()
        {
        }

        /// <summary>The attached dongle holding a licence for the product, or null: the stand-in finds none.</summary>
        public static CodeMeterDongle FindByProductCode(uint nFirmCode, uint nProductCode, bool bLocal, bool bNetwork)
        {
            return null;
        }

        public IEnumerable<CodeMeterLicenseInfo> GetLicenses(uint[] firmCodes, bool bValidOnly)
        {
            return m_licenses.Where(l => firmCodes.Contains(l.FirmCode) && (!bValidOnly || l.State == LicenseState.Valid)).ToList();
        }

        /// <summary>Encrypts with the dongle's key; there is no dongle to do it.</summary>
        public void Encrypt(byte[] data)
        {
            throw new InvalidOperationException("No CodeMeter dongle is attached.");
        }

        public void Release()
        {
            m_licenses.Clear();
        }
    }
}
