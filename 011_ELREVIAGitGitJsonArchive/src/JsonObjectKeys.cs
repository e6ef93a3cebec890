/*
 * Holds the JSON property names the archive format reserves for the payload, the checksum object
 * and its two fields, the format version and types.
 */
namespace ELREVIA.Git.GitJsonArchive
{
    public static class JsonObjectKeys
    {
        public static readonly string PAYLOAD_KEY = "payload";
        public static readonly string CHCKSM_OBJ_KEY = "CHECKSUM";
        public static readonly string CHCKSM_HASHPROVIDER_KEY = "HashProvider";
        public static readonly string CHCKSM_HASH_KEY = "Hash";
        public static readonly string FORMAT_VERSION_KEY = "FormatVersion";
        public static readonly string TYPES_KEY = "Types";
    }
}
