/*
 * Rejects any value that is not a defined member of FeatureFlags by throwing ArgumentException
 * that names the value.
 */
namespace PELTELOR.ElreVia.GitShared.Features
{
  using System;

  using PELTELOR.ElreVia.Git.GitIntegration;

  public static class FeatureFlagsCheck
  {
    public static void Check(object featureFlag)
    {
      if (!Enum.IsDefined(typeof(FeatureFlags), featureFlag))
      {
        throw new ArgumentException("featureFlag: " + featureFlag.ToString() + " is invalid");
      }
    }
  }
}
