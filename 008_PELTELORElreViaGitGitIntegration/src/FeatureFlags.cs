/*
 * Lists the toggles that an IFeatures set is asked about through IsEnabled. They cover the
 * persistent checksum, the JSON storage format, long path support and the software license.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The feature toggles of the integration.
    /// </summary>
    public enum FeatureFlags
    {
        [ReleasedEnumMember]
        PersistentChecksum,
        [ReleasedEnumMember]
        PersistentChecksumNotImplemented,
        [ReleasedEnumMember]
        PersistentInfoJsonPayloadEnvelope,
        [ReleasedEnumMember]
        PersistentInfoJsonODFIndentation,
        [ReleasedEnumMember]
        SystemLongPathSupported,
        [ReleasedEnumMember]
        SoftwareLicense,
    }
}
