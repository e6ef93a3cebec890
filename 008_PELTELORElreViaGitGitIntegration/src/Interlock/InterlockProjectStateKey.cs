/*
 * Keys for per-project interlock states, used by the IInterlockState overloads that take a project
 * handle first.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Interlock
{
    public enum InterlockProjectStateKey
    {
        [ReleasedEnumMember]
        UnderSVNVersionControl,
        [ReleasedEnumMember]
        UnderGitVersionControl,
        [ReleasedEnumMember]
        Conflicted,
        [ReleasedEnumMember]
        ContainsUnknownObjects,
        [ReleasedEnumMember]
        HasCorruptedWorkingTree,
    }
}
