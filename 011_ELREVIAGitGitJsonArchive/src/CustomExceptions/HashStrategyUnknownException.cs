/*
 * Exception raised when a checksum names a hash strategy that is not known.
 */
using System;

namespace ELREVIA.Git.GitJsonArchive.CustomExceptions
{
    public class HashStrategyUnknownException : Exception
    {
        public HashStrategyUnknownException() : base("The hash strategy of the checksum is unknown")
        {
        }
    }
}
