using PELTELOR.ElreVia.Core.Objects;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace ELREVIA.Git.GitJsonArchive
{
    public partial class JsonArchiveReader
    {
        /// <summary>
        /// When true, only objects whose storage may be created off the main thread are read.
        /// </summary>
        public bool RequireThreadSafeStorage { get; set; } = false;

        /// <summary>
        /// Reads one stored object: { "Types": { short name: full name, ... }, "@Type": …, "@Value": … }.
        /// </summary>
        private IArchivable ReadSingleObject(JObject json, IArchiveReporter2 reporter)
        {
            var typeInfos = new Dictionary<string, DeserializeTypeInfo>();
            if (json[JsonObjectKeys.TYPES_KEY] is JObject jTypes)
            {
                foreach (var jType in jTypes.Properties())
                {
                    typeInfos[jType.Name] = GetTypeInfo(jType.Name, jType.Value.ToString());
                }
            }
            var objectReader = new ObjectReader(typeInfos, reporter, RequireThreadSafeStorage);
            return objectReader.Read(json, null, null, null, reporter) as IArchivable;
        }
    }
}
