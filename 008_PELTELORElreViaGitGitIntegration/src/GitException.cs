/*
 * Defines GitException, which carries a GitErrorCode, and five subclasses. Each subclass fixes its
 * code and message in its constructor and may keep extra data: a project handle and object Guid,
 * an HTTP status, or a full path. Static helpers build or throw these exceptions, and
 * WrapException turns any exception into a GitException and writes it to the trace.
 */
using System;
using System.Net;
using System.Diagnostics;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// A failure of the Git integration, with its error code.
    /// </summary>
    [ReleasedClass]
    public class GitException : Exception
    {
        /// <summary>
        /// Starts as Unknown. Because the setter is protected, only the four-argument constructor
        /// and subclasses can change it.
        /// </summary>
        public GitErrorCode ErrorCode { get; protected set; } = GitErrorCode.Unknown;

        public GitException()
        {
        }

        public GitException(string message) : base(message)
        {
        }

        public GitException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public GitException(string message, Exception innerException, GitErrorCode errorCode) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Unlike the constructor, this factory lets errorCode be left out, in which case it
        /// defaults to Unknown.
        /// </summary>
        public static GitException CreateException(string message, Exception innerException, GitErrorCode errorCode = GitErrorCode.Unknown)
        {
            return new GitException(message, innerException, errorCode);
        }

        /// <summary>
        /// Always throws, yet it is declared void, so the compiler does not know that. A caller
        /// inside a value-returning method still needs a return or throw after the call.
        /// </summary>
        public static void ThrowException(string message, Exception innerException = null, GitErrorCode errorCode = GitErrorCode.Unknown)
        {
            throw CreateException(message, innerException, errorCode);
        }

        /// <summary>
        /// Returns the exception as a GitException, wrapping any other exception, and traces it.
        /// </summary>
        public static GitException WrapException(Exception exception)
        {
            // A GitException, including any subclass, is returned unchanged with its own code. Any
            // other exception is wrapped with its message and code Unknown. For null input the ?.
            // gives a null message and a null inner exception, and a new GitException is still
            // returned.
            GitException gitException = exception as GitException ?? CreateException(exception?.Message, exception);
            // Traces on every call, even when the input was already a GitException, so wrapping
            // the same exception twice writes two lines.
            Trace.WriteLine($"Git: {gitException.ErrorCode}: {gitException.Message}");
            return gitException;
        }
    }

    /// <summary>
    /// A failure concerning one object of a project.
    /// </summary>
    [ReleasedClass]
    public class GitObjectException : GitException
    {
        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }

        public GitObjectException(string message, Exception innerException, int projectHandle, Guid objectGuid, GitErrorCode errorCode)
            : base(message, innerException, errorCode)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
        }

        /// <summary>
        /// Returns the base type, so a caller that wants ProjectHandle or ObjectGuid must cast.
        /// </summary>
        public static GitException CreateGitObjectException(string message, Exception innerException, int projectHandle, Guid objectGuid, GitErrorCode errorCode = GitErrorCode.Unknown)
        {
            return new GitObjectException(message, innerException, projectHandle, objectGuid, errorCode);
        }
    }

    /// <summary>A request to a server that the server answered with an HTTP error status.</summary>
    [ReleasedClass]
    public class GitHttpException : GitException
    {
        public HttpStatusCode HttpStatusCode { get; }

        /// <summary>
        /// The code is always ServerRequestFailure; the status itself is kept in HttpStatusCode.
        /// </summary>
        public GitHttpException(string message, Exception innerException, HttpStatusCode httpStatusCode)
            : base(message, innerException, GitErrorCode.ServerRequestFailure)
        {
            HttpStatusCode = httpStatusCode;
        }
    }

    /// <summary>
    /// The repository has no commit at its head.
    /// </summary>
    [ReleasedClass]
    public class GitNoHeadTipException : GitException
    {
        public GitNoHeadTipException() : base("The repository has no commit at its head.", null, GitErrorCode.HeadNotFound)
        {
        }

        public static void ThrowException()
        {
            throw new GitNoHeadTipException();
        }
    }

    /// <summary>
    /// A path is longer than the file system supports.
    /// </summary>
    [ReleasedClass]
    public class GitPathTooLongException : GitException
    {
        public string FullPath { get; }

        /// <summary>
        /// The path goes into the message and is also kept in FullPath.
        /// </summary>
        public GitPathTooLongException(string fullPath) : base($"The path '{fullPath}' is too long.", null, GitErrorCode.LongPathUnsupported)
        {
            FullPath = fullPath;
        }

        public static void ThrowException(string fullPath)
        {
            throw new GitPathTooLongException(fullPath);
        }
    }

    /// <summary>
    /// Copying a repository to another folder failed.
    /// </summary>
    [ReleasedClass]
    public class CopyRepositoryFailedException : GitException
    {
        /// <summary>
        /// Source and destination appear only in the message and are not kept as properties. The
        /// code is InvalidRepositoryPath.
        /// </summary>
        public CopyRepositoryFailedException(string source, string destination)
            : base($"The repository '{source}' could not be copied to '{destination}'.", null, GitErrorCode.InvalidRepositoryPath)
        {
        }

        public static void ThrowException(string source, string destination)
        {
            throw new CopyRepositoryFailedException(source, destination);
        }
    }
}
