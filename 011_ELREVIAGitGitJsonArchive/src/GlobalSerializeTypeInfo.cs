/*
 * Builds the metadata needed to write a type into the archive: an identifying full name, a
 * proposed short alias, a string converter and an optional storage version attribute. The
 * constructor picks one of four cases in order: C# keyword types, other core library types, types
 * marked with a TypeGuid attribute, and all other types. Only the last case rejects a type, when
 * it has no converter and is not abstract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

using ELREVIA.Git.GitJsonArchive.CustomExceptions;
using __CDS = PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;

namespace ELREVIA.Git.GitJsonArchive
{
    /// <summary>
    /// Attribute information for a type.
    /// </summary>
    class GlobalSerializeTypeInfo
    {
        public GlobalSerializeTypeInfo(Type type)
        {
            // Built-in types must be checked before the core library branch because they also live
            // in that assembly; for example typeof(int) gets "int" here instead of "Int32".
            if (BuiltInTypes.ContainsKey(type))
            {
                FullName = type.FullName;
                ProposedShortName = BuiltInTypes[type];
                Converter = Utils.GetStringConverter(type);
                StorageVersionAttribute = null;
            }
            else if (type.Assembly == CORLIB_ASSEMBLY)
            {
                FullName = type.FullName;
                ProposedShortName = type.Name;
                Converter = Utils.GetStringConverter(type);
                StorageVersionAttribute = null;
            }
            else
            {
                // Inherited attributes count too, and if several are found the first one is used.
                __CDS.Core.Components.TypeGuidAttribute guidAttribute = type.GetCustomAttributes(typeof(__CDS.Core.Components.TypeGuidAttribute), true)
                    .OfType<__CDS.Core.Components.TypeGuidAttribute>()
                    .FirstOrDefault();
                if (guidAttribute != null)
                {
                    // The "B" format is the braced, hyphenated GUID; the short name is the first 8
                    // of the 32 hex digits of the "N" format.
                    FullName = guidAttribute.Guid.ToString("B");
                    ProposedShortName = guidAttribute.Guid.ToString("N").Substring(0, 8);
                    // Only GUID-marked types carry a storage version; every other branch sets it
                    // to null.
                    StorageVersionAttribute = type.GetCustomAttributes(typeof(StorageVersionAttribute), true)
                        .OfType<StorageVersionAttribute>()
                        .FirstOrDefault();
                    Converter = Utils.GetStringConverter(type);
                }
                else
                {
                    // The assembly-qualified name includes the assembly, so the full name still
                    // identifies the type outside its own assembly.
                    FullName = type.AssemblyQualifiedName;
                    ProposedShortName = type.Name;
                    Converter = Utils.GetStringConverter(type);
                    StorageVersionAttribute = null;

                    // A type without a GUID can only be written as a string, so a missing
                    // converter is rejected here instead of failing later during serialization.
                    // An abstract type (an interface) has no values; it only names the elements
                    // of an array.
                    if (Converter == null && !type.IsAbstract)
                        throw new ObjectNotSerializableException(type);
                }
            }
        }

        /// <summary>
        /// Maps each primitive type and string to its C# keyword, which becomes its proposed short
        /// name.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, string> BuiltInTypes = new Dictionary<Type, string>()
        {
            { typeof(bool),    "bool" },
            { typeof(byte),    "byte" },
            { typeof(sbyte),   "sbyte" },
            { typeof(char),    "char" },
            { typeof(decimal), "decimal" },
            { typeof(double),  "double" },
            { typeof(float),   "float" },
            { typeof(int),     "int" },
            { typeof(uint),    "uint" },
            { typeof(long),    "long" },
            { typeof(ulong),   "ulong" },
            { typeof(short),   "short" },
            { typeof(ushort),  "ushort" },
            { typeof(string),  "string" },
        };

        /// <summary>
        /// Identifies core library types by their assembly, the one that defines string.
        /// </summary>
        private static readonly Assembly CORLIB_ASSEMBLY = typeof(string).Assembly;

        public string FullName { get; }

        public string ProposedShortName { get; }

        public TypeConverter Converter { get; }

        public StorageVersionAttribute StorageVersionAttribute { get; }
    }
}
