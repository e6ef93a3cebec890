/*
 * Resolves a serialized full type name into a runtime type, a type guid and a string converter,
 * recording a failure instead of throwing it. Text that parses as a Guid is looked up through the
 * component type registry. Other text is tried with Type.GetType and then searched in each loaded
 * assembly. JsonArchiveReader keeps one instance per full name in a process-wide cache and throws
 * the stored exception only when asked to.
 */
using ELREVIA.Git.GitJsonArchive.CustomExceptions;
using System;
using System.ComponentModel;

namespace ELREVIA.Git.GitJsonArchive
{
    internal class GlobalDeserializeTypeInfo
    {
        public string FullName { get; }
        public Type Type { get; }
        public Guid TypeGuid { get; }
        public TypeConverter Converter { get; }
        public Exception Exception { get; }

        public GlobalDeserializeTypeInfo(string fullName)
        {
            FullName = fullName;
            if (Guid.TryParse(fullName, out Guid typeGuid))
            {
                TypeGuid = typeGuid;
                try
                {
                    Type = APEnvironment.GetType(TypeGuid);
                }
                catch (Exception ex)
                {
                    // Type stays null and no converter is made, yet the object is still complete,
                    // so the failure itself can be cached.
                    Exception = ex;
                }
            }
            else
            {
                Type = Type.GetType(fullName, false);
                TypeGuid = Guid.Empty;

                // If that fails, look the type up in the assemblies already loaded.
                if (Type == null)
                    Type = TryDeriveTypeFromLoadedAssemblies(fullName);

                if (Type == null)
                {
                    Exception = new TypeNotFoundException(fullName);
                }
            }
            if (Type != null)
            {
                Converter = Utils.GetStringConverter(Type);
            }
        }


        private static Type TryDeriveTypeFromLoadedAssemblies(string fullName)
        {
            // The first loaded assembly defining the name wins, in the order the app domain
            // returns them.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
