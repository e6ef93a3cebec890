/*
 * Turns JSON tokens of an archive back into objects, using a map from the archive's short type
 * names to DeserializeTypeInfo. The TryRead helpers strip a marker from the short name, look the
 * type up, and choose a reader by whether the value is a JSON object, an array or a Base64 string.
 * Generic lists and dictionaries are created by the owning IArchivable5 instance from the value
 * name and a byte path of nesting levels. Non-generic ones are created with Activator. Every
 * element goes back through Read, so nesting of any depth recurses.
 */
using PELTELOR.ElreVia.Core.Objects;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ELREVIA.Git.GitJsonArchive
{
    internal partial class ObjectReader
    {
        /// <summary>
        /// _requireThreadSafeStorage is fixed to false here, so every archivable built by this
        /// reader asks ThreadingUtils for storage that is not thread-safe.
        /// </summary>
        public ObjectReader(Dictionary<string, DeserializeTypeInfo> typeInfos, IArchiveReporter reporter)
        {
            _typeInfos = typeInfos;
            _requireThreadSafeStorage = false;
            _reporter = reporter;
        }

        /// <summary>
        /// Only a JSON object can hold an archivable; any other shape throws FormatException,
        /// although an undefined short name throws first from GetTypeInfo.
        /// </summary>
        private object TryReadIArchivable(IArchiveReporter2 reporter, string shortTypeName, JObject jValueAsObject)
        {
            var typeInfo = GetTypeInfo(shortTypeName);
            if (jValueAsObject != null)
                return ReadIArchivable(typeInfo, jValueAsObject, reporter);
            throw new FormatException();
        }

        private object TryReadEnum(JObject jObject, string shortTypeName)
        {
            // Cuts the five-character marker, so "Color:Enum" becomes "Color"; a name shorter than
            // the marker throws ArgumentOutOfRangeException.
            string shortName = shortTypeName.Substring(0, shortTypeName.Length - ":Enum".Length);
            var typeInfo = GetTypeInfo(shortName);
            var result = ReadEnum(typeInfo, jObject);
            // ReadEnum gives null when @Value is absent or not a string, which is a format error
            // here.
            if (result == null)
            {
                throw new FormatException();
            }
            return result;
        }
        private object TryReadDictionary(IArchiveReporter2 reporter, string shortTypeName, JObject jValueAsObject, JArray jValueAsArray)
        {
            // Cuts the twelve-character marker, so "Map:IDictionary" becomes "Map".
            string shortName = shortTypeName.Substring(0, shortTypeName.Length - ":IDictionary".Length);
            var typeInfo = GetTypeInfo(shortName);
            // The array form is a list of @Key/@Value pairs and allows keys of any type; the
            // object form uses property names as string keys.
            if (jValueAsArray != null)
                return ReadDictionary(typeInfo, jValueAsArray, reporter);
            else if (jValueAsObject != null)
                return ReadDictionaryWithStringKeys(typeInfo, jValueAsObject, reporter);
            else
                throw new FormatException();
        }

        private object TryReadList(IArchiveReporter2 reporter, string shortTypeName, JArray jValueAsArray)
        {
            string shortName = shortTypeName.Substring(0, shortTypeName.Length - ":IList".Length);
            var typeInfo = GetTypeInfo(shortName);
            if (jValueAsArray != null)
                return ReadList(typeInfo, jValueAsArray, reporter);
            throw new FormatException();
        }

        private object TryReadArray(IArchiveReporter2 reporter, string shortTypeName, JArray jValueAsArray, string valueAsString)
        {
            // Keeps characters 1 through n-2, so a five-character name such as "[abc]" yields
            // "abc".
            string shortName = shortTypeName.Substring(1, shortTypeName.Length - 2);
            var typeInfo = GetTypeInfo(shortName);
            // An array holds one token per element; a string holds the raw element bytes in
            // Base64.
            if (jValueAsArray != null)
                return ReadArray(typeInfo, jValueAsArray, reporter);
            else if (valueAsString != null)
                return ReadPrimitiveArray(typeInfo, valueAsString);
            throw new FormatException();
        }

        private object TryReadGenericDictionary(IArchivable targetInstance, string valueName, byte[] targetInstanceNesting, IArchiveReporter2 reporter, JObject jValueAsObject, JArray jValueAsArray)
        {
            if (jValueAsArray != null)
                return ReadGenericDictionary(jValueAsArray, targetInstance, valueName, targetInstanceNesting, reporter);
            else if (jValueAsObject != null)
                return ReadGenericDictionaryWithStringKeys(jValueAsObject, targetInstance, valueName, targetInstanceNesting, reporter);
            else
                throw new FormatException();
        }
        private object TryReadGenericList(IArchivable targetInstance, string valueName, byte[] targetInstanceNesting, IArchiveReporter2 reporter, JArray jValueAsArray, string valueAsString)
        {
            if (jValueAsArray != null)
                return ReadGenericList(jValueAsArray, targetInstance, valueName, targetInstanceNesting, reporter);
            else if (valueAsString != null)
                return ReadPrimitiveGenericList(valueAsString, targetInstance, valueName, targetInstanceNesting);
            throw new FormatException();
        }




        private object ReadEnum(DeserializeTypeInfo typeInfo, JObject jObject)
        {
            if (jObject.TryGetValue(Value, out JToken jValue) && jValue.Type == JTokenType.String)
            {
                string valueAsString = jValue.Value<string>();
                // Enum.Parse is case-sensitive here and throws ArgumentException for a name the
                // enum does not define.
                return Enum.Parse(typeInfo.Type, valueAsString);
            }
            return null;
        }

        private object ReadArray(DeserializeTypeInfo elementTypeInfo, JArray jArray, IArchiveReporter2 reporter)
        {
            if (elementTypeInfo.Type != null)
            {
                // Elements are read without an owning instance, then copied into an array of the
                // element type; an element that the type cannot hold makes CopyTo throw.
                var elements = jArray.Children().Select(jElement => Read(jElement, null, null, null, reporter)).ToArray();
                Array result = Array.CreateInstance(elementTypeInfo.Type, elements.Length);
                elements.CopyTo(result, 0);
                return result;
            }
            return null;
        }

        private object ReadPrimitiveArray(DeserializeTypeInfo elementTypeInfo, string value)
        {
            var data = Convert.FromBase64String(value);
            // The byte count must be a whole number of elements: 12 bytes of Int32 give 12 / 4 = 3
            // elements, while 13 bytes would leave one byte past the array, and BlockCopy would
            // throw.
            int elemCount = data.Length / Marshal.SizeOf(elementTypeInfo.Type);
            var result = Array.CreateInstance(elementTypeInfo.Type, elemCount);
            // Bytes are copied as raw memory, so their order is the platform's byte order, and the
            // element type must be primitive for BlockCopy.
            Buffer.BlockCopy(data, 0, result, 0, data.Length);
            return result;
        }

        private object ReadGenericList(JArray jArray, IArchivable targetInstance, string valueName, byte[] targetInstanceNesting, IArchiveReporter2 reporter)
        {
            // The owner creates the list, so its element type matches the declared member; without
            // an IArchivable5 owner, or if the result is not an IList, null comes back and the
            // elements are not read.
            var serializableValue = (targetInstance as IArchivable5)?.CreateSerializableValue(valueName, targetInstanceNesting, null) as IList;
            if (serializableValue != null)
            {
                foreach (var jElement in jArray.Children())
                {
                    // Elements sit one level deeper at index 0, so a top-level list (nesting null)
                    // passes {0} and a list inside it passes {0, 0}.
                    object element = Read(jElement, targetInstance, valueName, Add(targetInstanceNesting, 0), reporter);
                    serializableValue.Add(element);
                }
            }
            return serializableValue;
        }

        private object ReadPrimitiveGenericList(string value, IArchivable targetInstance, string valueName, byte[] targetInstanceNesting)
        {
            var serializableValue = (targetInstance as IArchivable5)?.CreateSerializableValue(valueName, targetInstanceNesting, null) as IList;
            if (serializableValue != null)
            {
     
                var data = Convert.FromBase64String(value);
                // The element size comes from the created list's first generic argument, so for
                // List<double> each element takes 8 bytes.
                Type elementType = serializableValue.GetType().GetGenericArguments().First();
                int elemCount = data.Length / Marshal.SizeOf(elementType);
                var list = Array.CreateInstance(elementType, elemCount);
                Buffer.BlockCopy(data, 0, list, 0, data.Length);
                foreach (var elem in list)
                {
                    serializableValue.Add(elem);
                }
            }
            return serializableValue;
        }

        private object ReadList(DeserializeTypeInfo typeInfo, JArray jArray, IArchiveReporter2 reporter)
        {
            // The type needs a public parameterless constructor, or Activator throws.
            var serializableValue = typeInfo.Type != null && typeof(IList).IsAssignableFrom(typeInfo.Type) ? Activator.CreateInstance(typeInfo.Type) as IList : null;
            if (serializableValue != null)
            {
                foreach (var jElement in jArray.Children())
                {
                    object element = Read(jElement, null, null, null, reporter);
                    serializableValue.Add(element);
                }
            }
            return serializableValue;
        }

        private object ReadGenericDictionary(JArray jArray, IArchivable targetInstance, string valueName, byte[] targetInstanceNesting, IArchiveReporter2 reporter)
        {
            var serializableValue = (targetInstance as IArchivable5)?.CreateSerializableValue(valueName, targetInstanceNesting, null) as IDictionary;
            if (serializableValue != null)
            {
                foreach (var jPair in jArray.Children())
                {
                    var jKey = jPair[Key];
                    var jValue = jPair[Value];

                    // Keys take index 0 and values index 1 at the next level, so for a top-level
                    // dictionary the key is read with {0} and the value with {1}, letting the
                    // owner tell the two types apart.
                    object key = Read(jKey, targetInstance, valueName, Add(targetInstanceNesting, 0), reporter);
                    object value = Read(jValue, targetInstance, valueName, Add(targetInstanceNesting, 1), reporter);
                    // Assigning through the indexer lets a repeated key overwrite the earlier
                    // value instead of throwing in the usual IDictionary implementations.
                    serializableValue[key] = value;
                }
            }
            return serializableValue;
        }

        private object ReadGenericDictionaryWithStringKeys(JObject jObject, IArchivable targetInstance, string valueName, byte[] targetInstanceNesting, IArchiveReporter2 reporter)
        {
            var serializableValue = (targetInstance as IArchivable5)?.CreateSerializableValue(valueName, targetInstanceNesting, null) as IDictionary;
            if (serializableValue != null)
            {
                foreach (var jProperty in jObject.Children<JProperty>())
                {
                    string key = jProperty.Name;
                    // Only the values are read; property names become string keys, and the values
                    // use index 1 like the values of the pair form.
                    object value = Read(jProperty.Value, targetInstance, valueName, Add(targetInstanceNesting, 1), reporter);
                    serializableValue[key] = value;
                }
            }
            return serializableValue;
        }

        private object ReadDictionary(DeserializeTypeInfo typeInfo, JArray jArray, IArchiveReporter2 reporter)
        {
            var serializableValue = typeInfo.Type != null && typeof(IDictionary).IsAssignableFrom(typeInfo.Type) ? Activator.CreateInstance(typeInfo.Type) as IDictionary : null;
            if (serializableValue != null)
            {
                foreach (var jPair in jArray.Children())
                {
                    var jKey = jPair[Key];
                    var jValue = jPair[Value];

                    object key = Read(jKey, null, null, null, reporter);
                    object value = Read(jValue, null, null, null, reporter);
                    serializableValue[key] = value;
                }
            }
            return serializableValue;
        }

        private object ReadDictionaryWithStringKeys(DeserializeTypeInfo typeInfo, JObject jObject, IArchiveReporter2 reporter)
        {
            var serializableValue = typeInfo.Type != null && typeof(IDictionary).IsAssignableFrom(typeInfo.Type) ? Activator.CreateInstance(typeInfo.Type) as IDictionary : null;
            if (serializableValue != null)
            {
                foreach (var jProperty in jObject.Children<JProperty>())
                {
                    string key = jProperty.Name;
                    object value = Read(jProperty.Value, null, null, null, reporter);
                    serializableValue[key] = value;
                }
            }
            return serializableValue;
        }

        private object ReadIArchivable(DeserializeTypeInfo typeInfo, JObject jObject, IArchiveReporter2 reporter)
        {
            // Created from TypeGuid rather than Type, so a short name whose full name was not a
            // Guid arrives here with Guid.Empty.
            var instance = ThreadingUtils.CreateArchivable(typeInfo.TypeGuid, _requireThreadSafeStorage);
            if (instance != null)
            {
                foreach (var jProperty in jObject.Children<JProperty>())
                {
                    string key = jProperty.Name;
                    // Each property is read with the new instance as owner and its name as value
                    // name, with nesting reset to null, so generic collections inside are created
                    // by this instance.
                    object value = Read(jProperty.Value, instance, key, null, reporter);
                    if (instance is IArchivable3 instanceWithReporter)
                        instanceWithReporter.SetSerializableValue(key, value, reporter);
                    else
                        instance.SetSerializableValue(key, value);
                }
                // Runs once, after every property has been set; a null instance is returned
                // without it.
                instance.AfterDeserialize();
            }
            return instance;
        }

        private DeserializeTypeInfo GetTypeInfo(string shortTypeName)
        {
            // A short name is only valid if the archive defined it; an unknown one is a format
            // error rather than a null type.
            _typeInfos.TryGetValue(shortTypeName, out DeserializeTypeInfo typeInfo);
            if (typeInfo == null)
                throw new FormatException("Undefined short type name: " + shortTypeName);
            return typeInfo;
        }


        /// <summary>
        /// Always returns a new array and never changes arr, so sibling paths never share a buffer:
        /// {2} plus 1 gives {2, 1}, and null plus 0 gives {0}.
        /// </summary>
        private static byte[] Add(byte[] arr, byte val)
        {
            if (arr == null)
            {
                return new byte[] { val };
            }
            else
            {
                var result = new byte[arr.Length + 1];
                Array.Copy(arr, result, arr.Length);
                result[arr.Length] = val;
                return result;
            }
        }


        private readonly Dictionary<string, DeserializeTypeInfo> _typeInfos;
        private readonly bool _requireThreadSafeStorage;
        private IArchiveReporter _reporter;

        /// <summary>
        /// Reserved property names for dictionary pair keys, type tags and wrapped values.
        /// </summary>
        internal const string Key = "@Key";
        internal const string Type = "@Type";
        internal const string Value = "@Value";
    }
}
