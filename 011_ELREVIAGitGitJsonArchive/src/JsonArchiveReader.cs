/*
 * Reads archived objects from a JSON stream. Initialize supplies a file or a caller's stream. Load
 * then parses the whole document, checks the checksum and format version when the feature
 * decisions ask for them, and unwraps the payload. It builds one object, or the overload taking
 * identifiers builds only the named top-level payload entries. Type names are resolved through a
 * cache shared by every reader in the process, and JSON parse errors surface as FormatException.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using ELREVIA.Git.GitArchive;
using PELTELOR.ElreVia.Utilities;
using ELREVIA.Git.GitJsonArchive.CustomExceptions;
using ELREVIA.Git.GitJsonArchive.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELREVIA.Git.GitJsonArchive
{
    [TypeGuid("{3126C4D8-BE00-46FE-B659-F1DB5FBD931A}")]
    public partial class JsonArchiveReader : IMultipleObjectArchiveReader
    {
        private Stream _stream = null;
        private bool _closeStream = false;

        /// <summary>
        /// Loads a complete object from the stream and copies each of its serializable values into
        /// obj by name; values of obj that the archive does not name are left as they were.
        /// </summary>
        public void Fill(IArchivable obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (_stream == null)
            {
                throw new System.InvalidOperationException("The reader has not been initialized yet.");
            }

            var otherObject = Load();
            foreach (var name in otherObject.SerializableValueNames)
            {
                obj.SetSerializableValue(name, otherObject.GetSerializableValue(name));
            }
        }

        public void Initialize(string stFileName)
        {
            // The reader opened this stream itself, so it is closed when the StreamReader in Load
            // is disposed.
            _stream = AuthFile.OpenRead(stFileName);
            _closeStream = true;
        }

        public void Initialize(System.IO.Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // The caller keeps ownership: leaveOpen becomes true in Load, so the stream outlives
            // the read.
            _stream = stream;
            _closeStream = false;
        }


        /// <summary>
        /// With enveloped storage the object sits under the payload key; a value there that is not
        /// a JSON object yields null.
        /// </summary>
        private static JObject LoadPayload(JObject json)
        {
            if (APEnvironment.FeatureDecisions.StorageWithEnvelopedPayload)
                return json[JsonObjectKeys.PAYLOAD_KEY] as JObject;
            else
                return json;
        }


        private DeserializeTypeInfo GetTypeInfo(string shortName, string fullName)
        {
            // Two threads may both miss and build an entry; TryAdd keeps the first, and the other
            // thread goes on with its own equivalent instance.
            s_globalTypeInfos.TryGetValue(fullName, out GlobalDeserializeTypeInfo globalTypeInfo);
            if (globalTypeInfo == null)
            {
                globalTypeInfo = new GlobalDeserializeTypeInfo(fullName);
                s_globalTypeInfos.TryAdd(fullName, globalTypeInfo);
            }
            // Failures are cached too, so each later lookup of the same name throws again until
            // ResetGlobalTypeInfoCache; with ThrowIfTypeIsMissing false the info is returned with
            // a null Type.
            if (ThrowIfTypeIsMissing && globalTypeInfo.Exception != null)
                throw new FormatException("Type not found: " + fullName, globalTypeInfo.Exception);
            return new DeserializeTypeInfo(shortName, globalTypeInfo);
        }

        public IArchivable Load()
        {
            try
            {
                // Uses a buffer of 81920 bytes and reads from the stream's current position;
                // leaveOpen is the inverse of _closeStream.
                using var sr = new StreamReader(_stream, Encoding.UTF8, false, 81920, !_closeStream);
                // Strings stay strings: a date-like text is not turned into a date.
                using var reader = new JsonTextReader(sr) { DateParseHandling = DateParseHandling.None };
                var jsonNative = JObject.Load(reader);

                CheckChecksum(jsonNative);
                CheckVersion(jsonNative);

                var json = LoadPayload(jsonNative);

                return ReadSingleObject(json, null);
            }
            catch (JsonReaderException ex)
            {
                throw new FormatException(ex.Message);
            }
        }

        public IDictionary<string, IArchivable> Load(IEnumerable<string> objectIdentifiers, IArchiveReporter reporter)
        {
            IDictionary<string, IArchivable> result = new Dictionary<string, IArchivable>(objectIdentifiers.Count());
            if (objectIdentifiers == null || objectIdentifiers.Count() == 0)
            {
                throw new ArgumentNullException("objectIdentifiers");
            }
            // A working copy: each identifier found is removed so the scan can stop as soon as all
            // have been read.
            List<string> _objectIdentifiers = new List<string>(objectIdentifiers);
            try
            {
                using var sr = new StreamReader(_stream, Encoding.UTF8, false, 81920, !_closeStream);
                // Strings stay strings: a date-like text is not turned into a date.
                using var reader = new JsonTextReader(sr) { DateParseHandling = DateParseHandling.None };
                // Rewinds before the StreamReader reads anything, so this overload always parses
                // from the start; setting Position on a non-seekable stream throws
                // NotSupportedException.
                _stream.Position = 0;

                var jsonEnvelop = JObject.Load(reader);

                CheckChecksum(jsonEnvelop);
                CheckVersion(jsonEnvelop);

                JsonReader payloadReader = null;
                if (APEnvironment.FeatureDecisions.StorageWithEnvelopedPayload)
                    payloadReader = jsonEnvelop[JsonObjectKeys.PAYLOAD_KEY].CreateReader();
                else
                    payloadReader = jsonEnvelop.CreateReader();

                using (payloadReader)
                {
                    while (payloadReader.Read())
                    {
                        // Only the payload's own keys are identifiers, not names or values inside an object.
                        if (payloadReader.TokenType == JsonToken.PropertyName && payloadReader.Depth == 1)
                        {
                            // Matching is exact and case-sensitive; if a payload key appears
                            // twice, only its first occurrence is read, because the identifier is
                            // then removed.
                            string identifier = _objectIdentifiers.FirstOrDefault((p) => p == payloadReader.Value.ToString());
                            if (identifier != null)
                            {
                                // Steps from the property name onto its value, so JObject.Load
                                // consumes exactly that object; a value that is not an object
                                // makes it throw, which ends as a FormatException.
                                payloadReader.Read();
                                var json = JObject.Load(payloadReader);
                                // The reporter is passed on only if it implements
                                // IArchiveReporter2, otherwise null.
                                var obj = ReadSingleObject(json, reporter as IArchiveReporter2);
                                if (obj != null)
                                {
                                    result.Add(identifier, obj);
                                }
                                // An identifier whose object came back null is missing from the
                                // result but still counts as found.
                                _objectIdentifiers.Remove(identifier);
                            }
                        }
                        if (!_objectIdentifiers.Any())
                        {
                            break;
                        }
                    }
                }

                return result;
            }
            catch (JsonReaderException ex)
            {
                throw new FormatException(ex.Message);
            }
        }

        /// <summary>
        /// Expects a CHECKSUM object holding HashProvider and Hash, and removes it from json, which
        /// also changes the caller's object. A copy without FormatVersion is serialized without
        /// indentation and its UTF-8 hash is compared to the stored hash. Any failure is wrapped in
        /// ChecksumExpectedException, including a missing key (seen as a NullReferenceException),
        /// an unknown provider or a mismatch.
        /// </summary>
        private static void CheckChecksum(JObject json)
        {
            if (APEnvironment.FeatureDecisions.StorageWithChecksum)
            {
                try
                {
                    var checksum = json[JsonObjectKeys.CHCKSM_OBJ_KEY];
                    var hashprovider = checksum[JsonObjectKeys.CHCKSM_HASHPROVIDER_KEY];
                    var hash = checksum[JsonObjectKeys.CHCKSM_HASH_KEY];
                    json.Remove(JsonObjectKeys.CHCKSM_OBJ_KEY);

                    var jsonWithoutChecksum = new JObject(json);
                    jsonWithoutChecksum.Remove(JsonObjectKeys.FORMAT_VERSION_KEY);
                    // The hash covers this exact compact text, so property order and spelling of
                    // the stored payload must match what was hashed when writing.
                    string payload = jsonWithoutChecksum.ToString(Newtonsoft.Json.Formatting.None);

                    if (hashprovider.ToString() != ChecksumService.Singleton.ActiveHashStrategy.Name)
                    {
                        throw new HashStrategyUnknownException();
                    }
                    if (ChecksumService.Singleton.GenerateHash(payload, Encoding.UTF8) != hash.ToString())
                    {
                        throw new ChecksumIncorrectException();
                    }
                }
                catch (Exception ex)
                {
                    throw new ChecksumExpectedException(ex);
                }
            }
        }

        private static void CheckVersion(JObject json)
        {
            if (APEnvironment.FeatureDecisions.StorageWithFormatVersion)
            {
                try
                {
                    Version currentVersion = new Version(json[JsonObjectKeys.FORMAT_VERSION_KEY].ToString());
                    json.Remove(JsonObjectKeys.FORMAT_VERSION_KEY);

                    if (!FormatVersionService.Singleton.CheckVersionIsSupported(currentVersion))
                    {
                        throw new UnknownVersionException(currentVersion);
                    }
                }
                catch (Exception ex)
                {
                    throw new FormatVersionExpectedException(ex);
                }
            }
        }

        /// <summary>
        /// Also clears ThreadingUtils.s_hasThreadSafeStorage; after this, names that failed before
        /// are resolved again, for example once more assemblies are loaded.
        /// </summary>
        public static void ResetGlobalTypeInfoCache()
        {
            s_globalTypeInfos.Clear();
            ThreadingUtils.s_hasThreadSafeStorage.Clear();
        }

        /// <summary>
        /// Keyed by full type name and shared by all readers; entries are only removed by
        /// ResetGlobalTypeInfoCache.
        /// </summary>
        private readonly static ConcurrentDictionary<string, GlobalDeserializeTypeInfo> s_globalTypeInfos = new ConcurrentDictionary<string, GlobalDeserializeTypeInfo>();

        /// <summary>
        /// Defaults to true; when false, unresolved types pass through with a null Type, and the
        /// collection readers then return null for them.
        /// </summary>
        public bool ThrowIfTypeIsMissing { get; set; } = true;
    }
}
