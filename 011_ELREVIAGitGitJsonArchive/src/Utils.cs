using System;
using System.ComponentModel;

namespace ELREVIA.Git.GitJsonArchive
{
    internal static class Utils
    {
        /// <summary>
        /// The type's converter when it converts the type both to and from a string, else null.
        /// </summary>
        public static TypeConverter GetStringConverter(Type type)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            return converter != null && converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string))
                ? converter
                : null;
        }
    }
}
