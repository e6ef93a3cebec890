using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// What to do with a project whose repository cannot be loaded.
    /// </summary>
    public enum GitRecoveryStrategy
    {
        [ReleasedEnumMember]
        CancelLoadingProject,
        [ReleasedEnumMember]
        ContinueLoadingProject,
        [ReleasedEnumMember]
        SelectNewRepositoryPath,
    }
}
