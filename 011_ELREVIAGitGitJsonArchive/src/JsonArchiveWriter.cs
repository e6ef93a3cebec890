/*
 * Serializes one archivable object, or a keyed set of them, into JSON and writes it in one go to
 * the stream passed to Initialize. Each object goes through its own ObjectWriter and is prefixed
 * by a Types table. Write then optionally wraps the result in a payload property, prepends a
 * checksum and then a format version, and encodes the text with the configured encoding. Which
 * extras appear, and the indentation unless it was set, are read from
 * APEnvironment.FeatureDecisions at write time.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using ELREVIA.Git.GitArchive;
using ELREVIA.Git.GitJsonArchive.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELREVIA.Git.GitJsonArchive
{
    /// <summary>
    /// Writes what <see cref="JsonArchiveReader"/> reads: the format version, the checksum and the
    /// payload envelope where <see cref="IFeatureDecisions"/> asks for them, around one stored
    /// object or several under their identifiers.
    /// </summary>
    [TypeGuid("{9A3F5C21-6E47-4B8D-A1F2-3C5D7E9B0A14}")]
    public class JsonArchiveWriter : IMultipleObjectArchiveWriter, IArchiveWriterWithIndentationSupport
    {
        /// <summary>
        /// Set by Initialize; Write throws InvalidOperationException while it is still null.
        /// </summary>
        private Stream _stream = null;
        private Encoding _encoding = null;
        /// <summary>
        /// Null means follow the feature decision; a value set through Indentation overrides it.
        /// </summary>
        private bool? _indentation = null;

        /// <summary>
        /// Unless set, as <see cref="IFeatureDecisions.StorageWithIndentation"/> says.
        /// </summary>
        public bool Indentation
        {
            get { return _indentation ?? APEnvironment.FeatureDecisions.StorageWithIndentation; }
            set { _indentation = value; }
        }

        public void Initialize(Stream stream, Encoding encoding)
        {
            _stream = stream ?? throw new ArgumentNullException("stream");
            _encoding = encoding ?? throw new ArgumentNullException("encoding");
        }

        public void Save(IArchivable obj)
        {
            // A single object is written without version info.
            Write(WriteSingleObject(obj, new ObjectWriter(null)));
        }

        public void Save(IDictionary<string, IArchivable> objects, Profile profile)
        {
            if (objects == null)
            {
                throw new ArgumentNullException("objects");
            }

            // Without a profile, the objects are written without version info.
            IArchiveVersionInfo versionInfo = profile != null ? new ArchiveVersionInfo(profile) : null;
            var payload = new JObject();
            foreach (var entry in objects)
            {
                // Each entry gets a fresh ObjectWriter, so its Types table lists only the types
                // that object uses; the key becomes the property name, and a null value makes
                // WriteSingleObject throw.
                payload.Add(entry.Key, WriteSingleObject(entry.Value, new ObjectWriter(versionInfo)));
            }
            Write(payload);
        }

        /// <summary>
        /// { "Types": { short name: full name, ... }, "@Type": …, "@Value": … }
        /// </summary>
        private static JObject WriteSingleObject(IArchivable obj, ObjectWriter objectWriter)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Types are collected while the object is written, so the Types property can only be
            // built afterwards; AddFirst places it ahead of the written properties.
            var json = (JObject)objectWriter.Write(obj, false);
            json.AddFirst(new JProperty(JsonObjectKeys.TYPES_KEY,
                new JObject(objectWriter.TypeInfos.Select(typeInfo => new JProperty(typeInfo.ShortName, typeInfo.FullName)))));
            return json;
        }

        private void Write(JObject payload)
        {
            if (_stream == null)
            {
                throw new InvalidOperationException("The writer has not been initialized yet.");
            }

            IFeatureDecisions featureDecisions = APEnvironment.FeatureDecisions;
            // When enveloped, the objects sit under a single payload property, and the checksum
            // and version become its siblings rather than mixing with the object keys.
            JObject json = featureDecisions.StorageWithEnvelopedPayload
                ? new JObject(new JProperty(JsonObjectKeys.PAYLOAD_KEY, payload))
                : payload;
            // The hash is taken before the checksum and version properties exist, and the active
            // strategy's name is stored next to it so a reader can pick the same algorithm.
            if (featureDecisions.StorageWithChecksum)
            {
                // The reader hashes the document without checksum and format version, unindented.
                string hash = ChecksumService.Singleton.GenerateHash(json.ToString(Formatting.None), Encoding.UTF8);
                json.AddFirst(new JProperty(JsonObjectKeys.CHCKSM_OBJ_KEY, new JObject(
                    new JProperty(JsonObjectKeys.CHCKSM_HASHPROVIDER_KEY, ChecksumService.Singleton.ActiveHashStrategy.Name),
                    new JProperty(JsonObjectKeys.CHCKSM_HASH_KEY, hash))));
            }
            // Because this is also inserted with AddFirst, after the checksum, the resulting order
            // is version, then checksum, then the payload.
            if (featureDecisions.StorageWithFormatVersion)
            {
                json.AddFirst(new JProperty(JsonObjectKeys.FORMAT_VERSION_KEY, FormatVersionService.Singleton.ActiveVersion.ToString()));
            }

            // GetBytes writes no byte order mark.
            byte[] data = _encoding.GetBytes(json.ToString(Indentation ? Formatting.Indented : Formatting.None));
            // The whole document goes out in a single write and is flushed; the stream stays open
            // and belongs to the caller.
            _stream.Write(data, 0, data.Length);
            _stream.Flush();
        }
    }
}
