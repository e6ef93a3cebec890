using System;
using System.Security.Cryptography;
using System.Text;

namespace ELREVIA.Git.GitJsonArchive.Services
{
    /// <summary>
    /// Computes the checksum stored beside the payload of a document.
    /// </summary>
    public class ChecksumService
    {
        private static readonly Lazy<ChecksumService> lazy =
            new Lazy<ChecksumService>(() => new ChecksumService());

        private ChecksumService()
        {
        }

        public static ChecksumService Singleton => lazy.Value;

        /// <summary>
        /// Its name is stored as the hash provider of each checksum.
        /// </summary>
        public HashAlgorithmName ActiveHashStrategy => HashAlgorithmName.SHA256;

        /// <summary>
        /// The hash of the encoded text, as upper-case hex digits.
        /// </summary>
        public string GenerateHash(string payload, Encoding encoding)
        {
            using (HashAlgorithm algorithm = HashAlgorithm.Create(ActiveHashStrategy.Name))
            {
                byte[] hash = algorithm.ComputeHash(encoding.GetBytes(payload));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
