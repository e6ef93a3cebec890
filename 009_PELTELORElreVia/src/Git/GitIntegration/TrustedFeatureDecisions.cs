using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Implementation of the <see cref="IFeatureDecisions"/> interface that decides whether to allow using certain features based on whether they are trusted.
    /// </summary>
    [TypeGuid("{7500247B-4208-473A-88B7-810303BAB434}")]
    public class TrustedFeatureDecisions : IFeatureDecisions
    {
        private readonly IFeatures m_featureContext;

        /// <summary>
        /// Create a default initialized feature decision object.
        /// </summary>
        public TrustedFeatureDecisions() : this(new TrustedExtensibleFeaturesContext()) { }

        private TrustedFeatureDecisions(IFeatures features)
        {
            m_featureContext = features;
        }

        /// <inheritdoc/>
        public bool StorageWithChecksum => m_featureContext.IsEnabled(FeatureFlags.PersistentChecksumNotImplemented);

        /// <inheritdoc/>
        public bool LongPathUnsupported => m_featureContext.IsEnabled(FeatureFlags.SystemLongPathSupported);

        /// <inheritdoc/>
        public bool StorageWithFormatVersion => m_featureContext.IsEnabled(FeatureFlags.PersistentChecksum);

        /// <inheritdoc/>
        public bool StorageWithEnvelopedPayload => m_featureContext.IsEnabled(FeatureFlags.PersistentInfoJsonPayloadEnvelope);

        /// <inheritdoc/>
        public bool StorageWithIndentation => m_featureContext.IsEnabled(FeatureFlags.PersistentInfoJsonODFIndentation);

        /// <inheritdoc/>
        public bool LicensePresent => m_featureContext.IsEnabled(FeatureFlags.SoftwareLicense);
    }
}
