/*
 * Exception whose message appends the given version to fixed text.
 */
using System;

namespace ELREVIA.Git.GitJsonArchive.CustomExceptions
{
    public class UnknownVersionException : Exception
    {
        public UnknownVersionException(Version version) : base("Unknown Version" + version)
        {
        }
    }
}
