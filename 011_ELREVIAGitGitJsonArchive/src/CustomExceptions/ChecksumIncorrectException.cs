/*
 * Exception raised when a document's stored checksum does not match its payload.
 */
using System;

namespace ELREVIA.Git.GitJsonArchive.CustomExceptions
{
    public class ChecksumIncorrectException : Exception
    {
        public ChecksumIncorrectException() : base("The checksum does not match the payload")
        {
        }
    }
}
