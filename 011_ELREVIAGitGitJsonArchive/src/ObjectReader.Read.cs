using PELTELOR.ElreVia.Core.Objects;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ELREVIA.Git.GitJsonArchive
{
    /// <summary>
    /// Each value is stored as an object { "@Type": short type name, "@Value": value }, a null value
    /// as null. The short type name selects how the value is read:
    /// "T:Enum" (member name), "T:IList" (array of values), "T:IDictionary" (array of
    /// { "@Key", "@Value" } or an object with string keys), "[T]" (array of values, or base64 of a
    /// primitive array), ":IList" and ":IDictionary" alone (a generic collection the target
    /// creates), "T" with a string (read by T's converter) or with an object (an IArchivable whose
    /// properties are its serializable values).
    /// </summary>
    internal partial class ObjectReader
    {
        internal const string EnumSuffix = ":Enum";
        internal const string ListSuffix = ":IList";
        internal const string DictionarySuffix = ":IDictionary";

        public ObjectReader(Dictionary<string, DeserializeTypeInfo> typeInfos, IArchiveReporter reporter, bool requireThreadSafeStorage)
            : this(typeInfos, reporter)
        {
            _requireThreadSafeStorage = requireThreadSafeStorage;
        }

        public object Read(JToken jToken, IArchivable targetInstance, string valueName, byte[] targetInstanceNesting, IArchiveReporter2 reporter)
        {
            reporter = reporter ?? _reporter as IArchiveReporter2;
            if (jToken == null || jToken.Type == JTokenType.Null)
                return null;
            var jObject = jToken as JObject ?? throw new FormatException("Value expected at " + jToken.Path);
            string shortTypeName = (jObject[Type] as JValue)?.Value as string ?? throw new FormatException("Type expected at " + jToken.Path);
            var jValue = jObject[Value];
            var jValueAsObject = jValue as JObject;
            var jValueAsArray = jValue as JArray;
            string valueAsString = jValue?.Type == JTokenType.String ? jValue.Value<string>() : null;

            if (shortTypeName == ListSuffix)
                return TryReadGenericList(targetInstance, valueName, targetInstanceNesting, reporter, jValueAsArray, valueAsString);
            if (shortTypeName == DictionarySuffix)
                return TryReadGenericDictionary(targetInstance, valueName, targetInstanceNesting, reporter, jValueAsObject, jValueAsArray);
            if (shortTypeName.EndsWith(EnumSuffix))
                return TryReadEnum(jObject, shortTypeName);
            if (shortTypeName.EndsWith(ListSuffix))
                return TryReadList(reporter, shortTypeName, jValueAsArray);
            if (shortTypeName.EndsWith(DictionarySuffix))
                return TryReadDictionary(reporter, shortTypeName, jValueAsObject, jValueAsArray);
            if (shortTypeName.StartsWith("[") && shortTypeName.EndsWith("]"))
                return TryReadArray(reporter, shortTypeName, jValueAsArray, valueAsString);
            if (valueAsString != null)
            {
                var typeInfo = GetTypeInfo(shortTypeName);
                if (typeInfo.Converter == null)
                {
                    // Only a type that could not be found has no converter here.
                    reporter?.ReportDataSkipped(targetInstance?.GetType(), valueName);
                    return null;
                }
                return typeInfo.Converter.ConvertFromInvariantString(valueAsString);
            }
            return TryReadIArchivable(reporter, shortTypeName, jValueAsObject);
        }
    }
}
