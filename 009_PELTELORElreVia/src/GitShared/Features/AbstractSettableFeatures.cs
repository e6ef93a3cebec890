/*
 * Base for feature sets that can change at run time. Derived classes supply reading (IsEnabled,
 * IsSet) and writing (Set, Unset, Clear), while SetEnabled and SetDisabled are fixed shorthands
 * that call Set with true or false.
 */
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitShared.Features
{
    public abstract class AbstractSettableFeatures : IFeatures
    {
        public abstract bool IsEnabled(FeatureFlags featureFlag);

        public abstract bool IsSet(FeatureFlags featureFlag);

        public void SetEnabled(FeatureFlags featureFlag)
        {
            Set(featureFlag, true);
        }

        public void SetDisabled(FeatureFlags featureFlag)
        {
            Set(featureFlag, false);
        }

        public abstract void Set(FeatureFlags featureFlag, bool isEnabled);

        public abstract void Unset(FeatureFlags featureFlag);

        public abstract void Clear();

    }
}
