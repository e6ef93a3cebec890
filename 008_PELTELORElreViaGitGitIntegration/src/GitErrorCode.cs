/*
 * Codes carried by GitException.ErrorCode. Unknown is first, so it is the default value 0, and
 * GitException also starts with it. Each derived exception fixes its own code in its constructor:
 * HeadNotFound for a missing head tip, LongPathUnsupported for a path that is too long,
 * InvalidRepositoryPath for a failed copy, and ServerRequestFailure for an HTTP error status.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// The error codes of a GitException.
    /// </summary>
    public enum GitErrorCode
    {
        [ReleasedEnumMember]
        Unknown,
        /// <summary>
        /// GIT_ERROR is a separate member from Unknown, so a code that was set to it can be told
        /// apart from one that was never set.
        /// </summary>
        [ReleasedEnumMember]
        GIT_ERROR,
        [ReleasedEnumMember]
        PermissionDenied,
        [ReleasedEnumMember]
        CannotInitializeFile,
        [ReleasedEnumMember]
        DeserializedIncompletely,
        [ReleasedEnumMember]
        HeadNotFound,
        [ReleasedEnumMember]
        InvalidGitNode,
        [ReleasedEnumMember]
        InvalidProjectReference,
        [ReleasedEnumMember]
        InvalidRepositoryPath,
        [ReleasedEnumMember]
        LoadingFailed,
        [ReleasedEnumMember]
        LongPathUnsupported,
        [ReleasedEnumMember]
        PathNotAValidRepository,
        [ReleasedEnumMember]
        RepositoryAlreadyLocked,
        [ReleasedEnumMember]
        UncommitedMerge,
        [ReleasedEnumMember]
        UnknownObjects,
        [ReleasedEnumMember]
        CertificateError,
        [ReleasedEnumMember]
        EmptyRepository,
        [ReleasedEnumMember]
        InvalidUrlGiven,
        [ReleasedEnumMember]
        MethodNotInvokeable_Info,
        [ReleasedEnumMember]
        NoChangesMade_ObjectIgnored_Warning,
        [ReleasedEnumMember]
        ReceiveFromServerFailure,
        [ReleasedEnumMember]
        SendToServerFailure,
        [ReleasedEnumMember]
        ServerRequestFailure,
        [ReleasedEnumMember]
        TooManyRedirectsOrAuthRetries,
    }
}
