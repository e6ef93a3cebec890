using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitShared.Features
{
    /// <summary>
    /// Realizes the feature flags as settable flags.
    /// </summary>
    public abstract class AbstractSettableFeatures : IFeatures
    {
        /// <summary>
        /// Checks if the given FeatureFlag is enabled.
        /// </summary>
        /// <param name="featureFlag"></param>
        public abstract bool IsEnabled(FeatureFlags featureFlag);

        /// <summary>
        /// Checks if the given FeatureFlag is set.
        /// </summary>
        /// <param name="featureFlag"></param>
        public abstract bool IsSet(FeatureFlags featureFlag);

        /// <summary>
        /// Sets the FeatureFlag.
        /// </summary>
        /// <param name="featureFlag"></param>
        /// <param name="isEnabled"></param>
        public abstract void Set(FeatureFlags featureFlag, bool isEnabled);

        /// <summary>
        /// Shortcut to set the feature to enabled.
        /// </summary>
        /// <param name="featureFlag"></param>
        public void SetEnabled(FeatureFlags featureFlag)
        {
            // Equivalent to Set with true; derived classes only implement Set.
            Set(featureFlag, true);
        }

        /// <summary>
        /// Shortcut to set the feature to disabled.
        /// </summary>
        /// <param name="featureFlag"></param>
        public void SetDisabled(FeatureFlags featureFlag)
        {
            // Equivalent to Set with false; disabling keeps the flag set, unlike Unset.
            Set(featureFlag, false);
        }

        /// <summary>
        /// Unset the FeatureFlag.
        /// </summary>
        /// <param name="featureFlag"></param>
        public abstract void Unset(FeatureFlags featureFlag);

        /// <summary>
        /// Clear all Flags.
        /// </summary>
        public abstract void Clear();
    }
}
