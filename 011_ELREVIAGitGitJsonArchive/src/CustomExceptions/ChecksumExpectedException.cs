using System;

namespace ELREVIA.Git.GitJsonArchive.CustomExceptions
{
    /// <summary>
    /// The document has no valid checksum: it is missing, of an unknown hash strategy or does not
    /// match the payload. The cause is the inner exception.
    /// </summary>
    public class ChecksumExpectedException : Exception
    {
        public ChecksumExpectedException(Exception innerException)
            : base("A valid checksum was expected", innerException)
        {
        }
    }
}
