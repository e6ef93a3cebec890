/*
 * Pairs a short type name used within one archive with a full name, runtime type, type guid and
 * converter copied from a shared GlobalDeserializeTypeInfo.
 */
using System;
using System.ComponentModel;

namespace ELREVIA.Git.GitJsonArchive
{
    // The objects of this class must be thread safe.
    internal class DeserializeTypeInfo
    {
        /// <summary>
        /// The recorded exception of the global info is not copied; the caller decides beforehand
        /// whether to throw.
        /// </summary>
        public DeserializeTypeInfo(string shortName, GlobalDeserializeTypeInfo globalInfo)
        {
            ShortName = shortName;
            FullName = globalInfo.FullName;
            Type = globalInfo.Type;
            TypeGuid = globalInfo.TypeGuid;
            Converter = globalInfo.Converter;
        }

        public string ShortName { get; }
        public string FullName { get; }
        public Type Type { get; }
        public Guid TypeGuid { get; }
        public TypeConverter Converter { get; }
    }
}
