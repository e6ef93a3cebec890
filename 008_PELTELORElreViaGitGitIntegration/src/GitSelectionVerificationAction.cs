/*
 * The action a selection request asks for. Undefined is -1, so the default value 0 is None rather
 * than Undefined, and Commit, Restore and FollowUp follow as 1 to 3.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// What a selection request asks for.
    /// </summary>
    public enum GitSelectionVerificationAction
    {
        [ReleasedEnumMember]
        Undefined = -1,
        [ReleasedEnumMember]
        None = 0,
        [ReleasedEnumMember]
        Commit,
        [ReleasedEnumMember]
        Restore,
        [ReleasedEnumMember]
        FollowUp,
    }
}
