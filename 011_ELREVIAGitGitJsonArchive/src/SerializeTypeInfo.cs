/*
 * Pairs an actual short name with the full name, converter and storage version copied from a
 * GlobalSerializeTypeInfo.
 */
using System;
using System.ComponentModel;

using __CDS = PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;

namespace ELREVIA.Git.GitJsonArchive
{
    /// <summary>
    /// Serialize attribute information for a type.
    /// </summary>
    internal class SerializeTypeInfo
    {
        public SerializeTypeInfo(string shortName, GlobalSerializeTypeInfo globalInfo)
        {
            // The caller supplies the short name, so it can differ from the global info's
            // ProposedShortName.
            ShortName = shortName;
            FullName = globalInfo.FullName;
            Converter = globalInfo.Converter;
            StorageVersionAttribute = globalInfo.StorageVersionAttribute;
        }

        public string ShortName { get; }

        public string FullName { get; }

        public TypeConverter Converter { get; }

        public StorageVersionAttribute StorageVersionAttribute { get; }
    }
}
