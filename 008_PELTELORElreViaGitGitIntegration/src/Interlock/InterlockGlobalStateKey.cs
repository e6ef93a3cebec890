/*
 * Keys for the global interlock states that IInterlockState reads and sets without a project
 * handle.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Interlock
{
    public enum InterlockGlobalStateKey
    {
        [ReleasedEnumMember]
        LongPathSupported,
        [ReleasedEnumMember]
        HasPrimaryProject,
        [ReleasedEnumMember]
        HasLoggedInApplications,
        [ReleasedEnumMember]
        HasGitLicense,
    }
}
