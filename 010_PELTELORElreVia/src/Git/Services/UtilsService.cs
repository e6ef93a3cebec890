/*
 * Static helpers for the Git layer that check e-mail addresses and remote URLs, turn paths into
 * file URLs, list a project's non-transient objects, and map between object GUIDs and lowercased
 * storage file paths. The path helpers build on each other: ComputeFileName gives the leaf name,
 * and ComputeFilePath puts it under one directory per dotted name segment. The working-tree
 * variants insert a directory named from a SHA-1 hash of the project id. ComputeObjectGuid
 * reverses ComputeFileName by parsing the file name without its extension. Object queries go
 * through APEnvironment.ObjectMgr, and CheckForLongPathSupport throws a GitException when a
 * feature flag is set.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Reporting;
using PELTELOR.ElreVia.Core.SourceRangeString;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;

namespace PELTELOR.ElreVia.Git.Services
{
    public static class UtilsService
    {
        /// <summary>
        /// Appended to every object file name; ComputeObjectGuid removes it again with
        /// Path.GetFileNameWithoutExtension.
        /// </summary>
        private const string ELREVIA_OBJECT_FILE_EXTENSION = ".object";

        public static bool IsValidEmailAdress(string sEmailAddress)
        {
            try
            {
                var addr = new MailAddress(sEmailAddress);
                return string.Equals(addr.Address, sEmailAddress, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        public static string PathToUrl(string sPath)
        {
            var sAbsolutePath = Path.GetFullPath(sPath);
            var baseUri = new Uri(new Uri(Uri.UriSchemeFile + Uri.SchemeDelimiter), sAbsolutePath);
            return baseUri.AbsoluteUri;
        }

        /// <summary>
        /// Compared by ordinal equality with Uri.Scheme, which the Uri class reports in lowercase.
        /// </summary>
        private static readonly string[] SUPPORTED_REMOTE_URL_SCHEMES = new[] { Uri.UriSchemeFile, Uri.UriSchemeHttp, Uri.UriSchemeHttps, "git" };
        /// <summary>
        /// Same check with the message discarded, for callers that need only the verdict.
        /// </summary>
        public static bool IsValidRemoteUrl(string sUrl)
        {
            return IsValidRemoteUrl(sUrl, out string errorMessage);
        }

        /// <summary>
        /// errorMessage is empty on success. On failure it holds one of: the comma-separated list
        /// of supported schemes, the PathNotRooted name for a file URL whose local path is not
        /// rooted, the UriFormatException text, or a fixed fallback.
        /// </summary>
        public static bool IsValidRemoteUrl(string sUrl, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                // Relative or malformed strings throw UriFormatException, caught below; null input
                // throws ArgumentNullException, which lands in the general catch.
                var uri = new Uri(sUrl);
                if (!SUPPORTED_REMOTE_URL_SCHEMES.Any(scheme => scheme == uri.Scheme))
                {
                    errorMessage = string.Join(", ", SUPPORTED_REMOTE_URL_SCHEMES);
                    return false;
                }
                // File URLs get an extra check that their local path is rooted according to
                // FileSystemService.
                if (uri.Scheme == Uri.UriSchemeFile)
                {
                    if (!FileSystemService.IsValidRootedPath(uri.LocalPath))
                    {
                        errorMessage = FileSystemService.ValidationResult.PathNotRooted.ToString();
                        return false;
                    }
                }
                return true;
            }
            catch (UriFormatException ex)
            {
                errorMessage = ex.Message;
                return false;
            }
            catch
            {
                errorMessage = "Invalid URL";
                return false;
            }
        }

        /// <summary>
        /// Throws ArgumentException for an unknown handle. Otherwise it returns the GUIDs of every
        /// object in the project whose type does not implement ITransientObject, at the cost of one
        /// meta stub lookup per object.
        /// </summary>
        public static ISet<Guid> GetAllObjectsFromProject(int nProjectHandle)
        {
            if (!APEnvironment.ObjectMgr.ExistsProject(nProjectHandle))
            {
                throw new ArgumentException($"nProjectHandle: '{nProjectHandle}' is invalid.");
            }
            var result = new HashSet<Guid>();
            var allObjects = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle);
            foreach (var itObjectHandle in allObjects)
            {
                if (!IsObjectTransient(nProjectHandle, itObjectHandle))
                {
                    result.Add(itObjectHandle);
                }
            }
            return result;
        }

        /// <summary>
        /// Transient means the stub's object type implements or derives from ITransientObject.
        /// </summary>
        public static bool IsObjectTransient(IMetaObjectStub mos)
        {
            return typeof(ITransientObject).IsAssignableFrom(mos.ObjectType);
        }

        public static bool IsObjectTransient(int nProjectHandle, Guid objectGuid)
        {
            return IsObjectTransient(APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid));
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens or braces, so the result is a
        /// 32-character lowercase name followed by ".object".
        /// </summary>
        public static string ComputeFileName(Guid objectGiud)
        {
            return (objectGiud.ToString("N") + ELREVIA_OBJECT_FILE_EXTENSION).ToLowerInvariant();
        }
        /// <summary>
        /// Each dot-separated segment of the name becomes one directory level, e.g.
        /// "App.Folder.Pou" gives app\folder\pou\&lt;guid&gt;.object on Windows. The whole result
        /// is lowercased.
        /// </summary>
        public static string ComputeFilePath(string uniquieDottedFullObjectName, Guid objectGiud)
        {
            return Path.Combine(Path.Combine(uniquieDottedFullObjectName.Split('.')), UtilsService.ComputeFileName(objectGiud)).ToLowerInvariant();
        }
        /// <summary>
        /// Prefixes basePath and lowercases the entire result, basePath included.
        /// </summary>
        public static string ComputeFilePath(string basePath, string fullDottedObjectName, Guid objectGiud)
        {
            return Path.Combine(basePath, UtilsService.ComputeFilePath(fullDottedObjectName, objectGiud)).ToLowerInvariant();
        }
        /// <summary>
        /// GetFullPath resolves a relative basePath against the current directory; the resolved
        /// part is not lowercased again.
        /// </summary>
        public static string ComputeFullFilePath(string basePath, string fullDottedObjectName, Guid objectGiud)
        {
            return Path.GetFullPath(UtilsService.ComputeFilePath(basePath, fullDottedObjectName, objectGiud));
        }

        /// <summary>
        /// The name is the lowercase hex SHA-1 of the UTF-8 bytes of the lowercased project id,
        /// followed by "_GIT". That makes it 40 hex characters plus the suffix, and ids differing
        /// only in case share one directory.
        /// </summary>
        internal static string ComputeWorkingTreeDirectoryName(string projectId)
        {
            using (var hashGenerator = new SHA1Managed())
            {
                return string.Concat(hashGenerator.ComputeHash(Encoding.UTF8.GetBytes(projectId.ToLowerInvariant())).Select(b => b.ToString("x2"))) + "_GIT";
            }
        }
        /// <summary>
        /// Places the hashed directory under basePath and lowercases everything.
        /// </summary>
        public static string ComputeWorkingTreeDirectoryPath(string basePath, string projectId)
        {
            var sGitDirectoryName = ComputeWorkingTreeDirectoryName(projectId);
            return Path.Combine(basePath, sGitDirectoryName).ToLowerInvariant();
        }
        /// <summary>
        /// Builds basePath, then the hashed project directory, then the dotted-name directories and
        /// the GUID file name, all lowercased.
        /// </summary>
        public static string ComputeWorkingTreeDirectoryPath(string basePath, string projectId, string fullDottedObjectName, Guid objectGiud)
        {
            var sGitDirectoryName = ComputeWorkingTreeDirectoryName(projectId);
            return Path.Combine(basePath, sGitDirectoryName, UtilsService.ComputeFilePath(fullDottedObjectName, objectGiud)).ToLowerInvariant();
        }
        /// <summary>
        /// Absolute form of the working-tree object path above.
        /// </summary>
        public static string ComputeFullWorkingTreeDirectoryPath(string basePath, string projectId, string fullDottedObjectName, Guid objectGiud)
        {
            return Path.GetFullPath(UtilsService.ComputeWorkingTreeDirectoryPath(basePath, projectId, fullDottedObjectName, objectGiud));
        }

        /// <summary>
        /// Uses the URI's LocalPath, so a file URL made by PathToUrl from an object file path maps
        /// back to its GUID.
        /// </summary>
        public static Guid ComputeObjectGuid(Uri uri)
        {
            return ComputeObjectGuid(uri.LocalPath);
        }
        /// <summary>
        /// Guid.Parse accepts the "N" form that ComputeFileName writes. A file name that is not a
        /// GUID returns Guid.Empty instead of throwing, so callers must treat Guid.Empty as no
        /// object.
        /// </summary>
        public static Guid ComputeObjectGuid(string filePath)
        {
            var sFileName = Path.GetFileNameWithoutExtension(filePath);
            try
            {
                return Guid.Parse(sFileName);
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Call before Git work. It throws a GitException with LongPathNotSupported when the
        /// environment flags long paths as unsupported, and otherwise does nothing.
        /// </summary>
        public static void CheckForLongPathSupport()
        {
            if (APEnvironment.FeatureDecisions.LongPathUnsupported)
            {
                GitException.ThrowException("Git has been deactivated due to missing long path support.", null, GitErrorCode.LongPathNotSupported);
            }
        }
    }
}
