using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// A set of feature toggles.
    /// </summary>
    [ReleasedInterface]
    public interface IFeatures
    {
        bool IsEnabled(FeatureFlags featureFlag);
    }
}
