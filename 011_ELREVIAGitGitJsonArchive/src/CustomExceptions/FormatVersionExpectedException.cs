using System;

namespace ELREVIA.Git.GitJsonArchive.CustomExceptions
{
    /// <summary>
    /// The document has no supported format version; the cause is the inner exception.
    /// </summary>
    public class FormatVersionExpectedException : Exception
    {
        public FormatVersionExpectedException(Exception innerException)
            : base("A supported format version was expected", innerException)
        {
        }
    }
}
