/*
 * Exception holding the type that could not be serialized; its message uses that type's
 * assembly-qualified name.
 */
using System;

namespace ELREVIA.Git.GitJsonArchive.CustomExceptions
{
    public class ObjectNotSerializableException : Exception
    {
        public ObjectNotSerializableException(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public override string Message => "Object of type " + Type.AssemblyQualifiedName + " is not serializable";
    }
}
