/*
 * Exception holding a type name that could not be resolved; the name is quoted in its message.
 */
using System;

namespace ELREVIA.Git.GitJsonArchive.CustomExceptions
{
    public class TypeNotFoundException : Exception
    {
        public TypeNotFoundException(string stFullName)
            : base("Type '" + stFullName + "' was not found")
        {
            FullName = stFullName;
        }

        public string FullName { get; }
    }
}
