using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// What the integration may use, decided from the feature toggles.
    /// </summary>
    [ReleasedInterface]
    public interface IFeatureDecisions
    {
        bool StorageWithChecksum { get; }

        bool StorageWithFormatVersion { get; }

        bool StorageWithEnvelopedPayload { get; }

        bool StorageWithIndentation { get; }

        bool LongPathUnsupported { get; }

        bool LicensePresent { get; }
    }
}
