using PELTELOR.ElreVia.Core.Components;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Implementation of the <see cref="IFeatures"/> interface following a <see href="https://en.wikipedia.org/wiki/Feature_toggle#Feature_toggle_questions">feature toggle</see>-like decision strategy.
    /// </summary>
    /// <remarks>If a feature flag is set to true in any installed module that extends the <see cref="TrustedExtensibleFeaturesContext"/>,
    /// the feature flag is considered enabled; except for <see cref="FeatureFlags.SoftwareLicense"/> which is always a trusted feature.
    /// Hence requiring software license does only work as expected if this trusted feature context is also used.</remarks>
    public class TrustedExtensibleFeaturesContext : IFeatures
    {
        private static List<IFeatures> m_trustedFeatureToggles = new List<IFeatures>();
        private static List<IFeatures> m_allFeatureToggles = new List<IFeatures>();

        /// <summary>
        /// Constructing the trusted toggles here runs the synchronous dongle check and starts the
        /// timer once per AppDomain.
        /// </summary>
        static TrustedExtensibleFeaturesContext()
        {
            //1.) Initialize the trusted features.
            m_trustedFeatureToggles.Add(new StorageFeatures());
            m_trustedFeatureToggles.Add(new LicenseProtectedFeatures());

            // Ensure all trusted features are always part of all features.
            m_allFeatureToggles.AddRange(m_trustedFeatureToggles);
        }

        /// <inheritdoc/>
        public bool IsEnabled(FeatureFlags featureFlag)
        {
            // SoftwareLicense is answered only by trusted toggles, so extension modules cannot
            // enable it; every other flag is on if any toggle says so.
            var universalFeatureToggles = AllowOverride(featureFlag) ? m_allFeatureToggles : m_trustedFeatureToggles;

            return universalFeatureToggles
                .Any(f => f.IsEnabled(featureFlag));
        }

        private static bool AllowOverride(FeatureFlags featureFlag)
        {
            return FeatureFlags.SoftwareLicense != featureFlag;
        }

        /// <summary>
        /// Not synchronized; additions happen during system initialization and could race with
        /// IsEnabled.
        /// </summary>
        internal static void AddFeatures(IFeatures feature)
        {
            m_allFeatureToggles.Add(feature);
        }

        [TypeGuid("{0654EB25-4488-4177-9B0F-2EFFF3F6BC26}")]
        [SystemInterface("PELTELOR.CoDeSe.Git.GitIntegration.TrustedExtensibleFeaturesContext.FeatureContextExtension")]
        public class FeatureContextExtension : ISystemInstanceRequiresInitialization
        {
            public void OnAllSystemInstancesAvailable()
            {
                // If APEnvironment.Features also contains trusted instances, they are added a
                // second time; that is harmless for an Any check.
                foreach (var f in APEnvironment.Features)
                {
                    AddFeatures(f);
                }
            }
        }
    }
}
