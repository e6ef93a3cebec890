/*
 * A tri-state value for interlock states.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Interlock
{
    public enum InterlockStateValue
    {
        /// <summary>
        /// None is 0, so default(InterlockStateValue) and unset fields read None, not False.
        /// </summary>
        [ReleasedEnumMember]
        None,
        [ReleasedEnumMember]
        True,
        [ReleasedEnumMember]
        False,
    }
}
