using PELTELOR.ElreVia.Core.Objects;
using ELREVIA.Git.GitJsonArchive.CustomExceptions;
using ELREVIA.Git.GitJsonArchive.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ELREVIA.Git.GitJsonArchive
{
    /// <summary>
    /// Writes values in the form <see cref="ObjectReader"/> reads them, and collects the short
    /// names of the types it wrote for the document's type table.
    /// </summary>
    internal class ObjectWriter
    {
        public ObjectWriter(IArchiveVersionInfo versionInfo)
        {
            _versionInfo = versionInfo;
        }

        public IEnumerable<SerializeTypeInfo> TypeInfos => _typeInfos.Values;

        /// <summary>
        /// A generic target is an <see cref="IArchivable5"/> owning the value, which creates a generic
        /// collection value itself when it is read; elsewhere a collection is stored with its type.
        /// </summary>
        public JToken Write(object value, bool genericTarget)
        {
            if (value == null)
                return JValue.CreateNull();
            Type type = value.GetType();
            if (genericTarget && type.IsGenericType)
            {
                if (value is IDictionary genericDictionary)
                    return Token(ObjectReader.DictionarySuffix, WriteDictionary(genericDictionary, true));
                if (value is IList genericList)
                    return Token(ObjectReader.ListSuffix, WriteList(genericList, type.GetGenericArguments().First(), true));
            }
            if (type.IsArray)
                return Token("[" + GetTypeInfo(type.GetElementType()).ShortName + "]", WriteList((Array)value, type.GetElementType(), false));
            SerializeTypeInfo typeInfo = GetTypeInfo(type);
            if (type.IsEnum)
                return Token(typeInfo.ShortName + ObjectReader.EnumSuffix, value.ToString());
            // Only a type with a type GUID can be created again by the reader.
            if (value is IArchivable archivable && Guid.TryParse(typeInfo.FullName, out _))
                return Token(typeInfo.ShortName, WriteIArchivable(archivable));
            if (typeInfo.Converter != null)
                return Token(typeInfo.ShortName, typeInfo.Converter.ConvertToInvariantString(value));
            if (value is IDictionary dictionary)
                return Token(typeInfo.ShortName + ObjectReader.DictionarySuffix, WriteDictionary(dictionary, false));
            if (value is IList list)
                return Token(typeInfo.ShortName + ObjectReader.ListSuffix, WriteList(list, null, false));
            throw new ObjectNotSerializableException(type);
        }

        private JObject WriteIArchivable(IArchivable archivable)
        {
            if (archivable is IArchivable2 archivable2 && _versionInfo != null)
                archivable2.BeforeSerialize(_versionInfo);
            else
                archivable.BeforeSerialize();

            bool genericTarget = archivable is IArchivable5;
            var values = new JObject();
            foreach (string name in archivable.SerializableValueNames)
            {
                if (!InstableSerializableValueService.IsInstableSerializableValue(name))
                    values.Add(name, Write(archivable.GetSerializableValue(name), genericTarget));
            }
            return values;
        }

        /// <summary>
        /// A list of primitive numbers is stored as the base64 of its bytes (not bool and char, whose
        /// marshalled size differs from their size in an array).
        /// </summary>
        private JToken WriteList(IList list, Type elementType, bool genericTarget)
        {
            if (elementType != null && elementType.IsPrimitive && elementType != typeof(bool) && elementType != typeof(char))
            {
                Array array = list as Array;
                if (array == null)
                {
                    array = Array.CreateInstance(elementType, list.Count);
                    list.CopyTo(array, 0);
                }
                var data = new byte[Buffer.ByteLength(array)];
                Buffer.BlockCopy(array, 0, data, 0, data.Length);
                return Convert.ToBase64String(data);
            }
            return new JArray(list.Cast<object>().Select(element => Write(element, genericTarget)));
        }

        /// <summary>
        /// String keys make an object; other keys an array of { "@Key", "@Value" }.
        /// </summary>
        private JToken WriteDictionary(IDictionary dictionary, bool genericTarget)
        {
            var keys = dictionary.Keys.Cast<object>().ToList();
            if (keys.All(key => key is string))
                return new JObject(keys.Select(key => new JProperty((string)key, Write(dictionary[key], genericTarget))));
            return new JArray(keys.Select(key => new JObject(
                new JProperty(ObjectReader.Key, Write(key, genericTarget)),
                new JProperty(ObjectReader.Value, Write(dictionary[key], genericTarget)))));
        }

        private static JObject Token(string shortTypeName, JToken value)
        {
            return new JObject(new JProperty(ObjectReader.Type, shortTypeName), new JProperty(ObjectReader.Value, value));
        }

        /// <summary>
        /// The proposed short name, numbered when another type of this document already has it.
        /// </summary>
        private SerializeTypeInfo GetTypeInfo(Type type)
        {
            if (!_typeInfos.TryGetValue(type, out SerializeTypeInfo typeInfo))
            {
                GlobalSerializeTypeInfo globalInfo = s_globalTypeInfos.GetOrAdd(type, t => new GlobalSerializeTypeInfo(t));
                string shortName = globalInfo.ProposedShortName;
                for (int i = 2; _typeInfos.Values.Any(t => t.ShortName == shortName); i++)
                {
                    shortName = globalInfo.ProposedShortName + "_" + i;
                }
                typeInfo = new SerializeTypeInfo(shortName, globalInfo);
                _typeInfos[type] = typeInfo;
            }
            return typeInfo;
        }

        private static readonly ConcurrentDictionary<Type, GlobalSerializeTypeInfo> s_globalTypeInfos = new ConcurrentDictionary<Type, GlobalSerializeTypeInfo>();

        private readonly Dictionary<Type, SerializeTypeInfo> _typeInfos = new Dictionary<Type, SerializeTypeInfo>();
        private readonly IArchiveVersionInfo _versionInfo;
    }
}
