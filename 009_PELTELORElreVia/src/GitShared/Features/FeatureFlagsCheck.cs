/*
 * Throws ArgumentException unless the value is a defined FeatureFlags member, so a combination of
 * flags that is not itself declared also fails.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using System;

namespace PELTELOR.ElreVia.GitShared.Features
{
    public static class FeatureFlagsCheck
    {
        public static void Check(object featureFlag)
        {
            if (false == Enum.IsDefined(typeof(FeatureFlags), featureFlag))
            {
                throw new ArgumentException("featureFlag: " + featureFlag.ToString() + " is invalid");
            }
        }
    }
}
