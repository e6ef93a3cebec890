/*
 * Why a selection verification failed. NoError is 0, so a default value means no error, and the
 * three causes follow as 1 to 3.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Why a selection verification failed.
    /// </summary>
    public enum GitSelectionVerificationErrorCause
    {
        [ReleasedEnumMember]
        NoError = 0,
        [ReleasedEnumMember]
        InvalidOperation,
        [ReleasedEnumMember]
        InvalidAction,
        [ReleasedEnumMember]
        InternalFile,
    }
}
