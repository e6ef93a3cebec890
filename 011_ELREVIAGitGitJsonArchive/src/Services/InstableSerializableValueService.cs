/*
 * Static list of value names counted as instable during serialization, currently only "Timestamp".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELREVIA.Git.GitJsonArchive.Services
{
    public static class InstableSerializableValueService
    {
        private static readonly List<String> instableSerializableValues = new List<String>
        {
            "Timestamp"
        };

        /// <summary>
        /// Returns the shared list itself, so changes to it alter what IsInstableSerializableValue
        /// reports; that check is case-sensitive.
        /// </summary>
        public static List<String> GetInstableSerializableValues()
        {
            return instableSerializableValues;
        }


        public static bool IsInstableSerializableValue(string instableVable)
        {
            return instableSerializableValues.Contains(instableVable);
        }
    }
}
