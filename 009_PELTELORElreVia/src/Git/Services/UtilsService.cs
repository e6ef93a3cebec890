/*
 * Static helpers for the Git integration. They validate e-mail addresses and remote URLs, turn
 * local paths into file URLs and collect a project's non-transient objects. They also derive the
 * names and paths under which objects are stored on disk. An object file is named by its guid in
 * lower-case hex with an .object extension, inside folders taken from the dotted object name. It
 * can also sit inside a per-project working tree folder named by a SHA-1 hash of the project id.
 * ComputeObjectGuid reverses the naming by parsing a file name back into a guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Services
{
    public static class UtilsService
    {
        private static readonly string[] SUPPORTED_REMOTE_URL_SCHEMES = new[]
        {
            Uri.UriSchemeFile, Uri.UriSchemeHttp, Uri.UriSchemeHttps, "git"
        };

        private const string ELREVIA_OBJECT_FILE_EXTENSION = ".object";

        public static bool IsValidEmailAdress(string sEmailAddress)
        {
            try
            {
                var address = new System.Net.Mail.MailAddress(sEmailAddress);
                return string.Equals(address.Address, sEmailAddress, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Converts a path to a URL.
        /// This is needed by libgit2sharp in some cases.
        /// </summary>
        /// <param name="sPath">The path to convert.</param>
        /// <returns>The equivalent URL of the given path.</returns>
        public static string PathToUrl(string sPath)
        {
            // Relative paths are resolved first, so the result is always an absolute file URL;
            // AbsoluteUri returns it in escaped form.
            var pathFull = System.IO.Path.GetFullPath(sPath);
            var uri = new Uri(new Uri(Uri.UriSchemeFile + Uri.SchemeDelimiter), pathFull);
            return uri.AbsoluteUri;
        }

        public static bool IsValidRemoteUrl(string sUrl)
        {
            return IsValidRemoteUrl(sUrl, out _);
        }

        /// <summary>
        /// For a wrong scheme, errorMessage lists the supported schemes. A file URL whose local
        /// path fails IsValidRootedPath gives the text PathNotRooted. Malformed text gives the
        /// parser's message, and anything else, such as null, gives Invalid URL.
        /// </summary>
        public static bool IsValidRemoteUrl(string sUrl, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var uri = new System.Uri(sUrl);
                if (!SUPPORTED_REMOTE_URL_SCHEMES.Any(scheme => scheme == uri.Scheme))
                {
                    errorMessage = string.Join(", ", SUPPORTED_REMOTE_URL_SCHEMES);
                    return false;
                }
                if (uri.Scheme == Uri.UriSchemeFile && !FileSystemService.IsValidRootedPath(uri.LocalPath))
                {
                    errorMessage = FileSystemService.ValidationResult.PathNotRooted.ToString();
                    return false;
                }
                return true;
            }
            catch (UriFormatException e)
            {
                errorMessage = e.Message;
                return false;
            }
            catch
            {
                errorMessage = "Invalid URL";
                return false;
            }
        }

        /// <summary>
        /// Throws ArgumentException for an unknown project handle. Otherwise returns the guids of
        /// all objects whose type does not implement ITransientObject, with duplicates collapsed by
        /// the set.
        /// </summary>
        public static ISet<Guid> GetAllObjectsFromProject(int nProjectHandle)
        {
            if (!APEnvironment.ObjectMgr.ExistsProject(nProjectHandle))
            {
                throw new ArgumentException($"nProjectHandle: '{nProjectHandle}' is invalid.");
            }

            var objects = new HashSet<Guid>();
            var allObjects = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle);
            foreach (var objectGuid in allObjects)
            {
                // Transient objects (working copies) should not be exported
                if (IsObjectTransient(nProjectHandle, objectGuid))
                {
                    continue;
                }

                objects.Add(objectGuid);
            }
            return objects;
        }

        /// <summary>
        /// Decided by the stub's object type, so any type that implements ITransientObject,
        /// directly or by inheritance, counts as transient.
        /// </summary>
        public static bool IsObjectTransient(IMetaObjectStub mos)
        {
            return typeof(ITransientObject).IsAssignableFrom(mos.ObjectType);
        }

        public static bool IsObjectTransient(int nProjectHandle, Guid objectGuid)
        {
            return IsObjectTransient(
                APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid));
        }

        /// <summary>
        /// Format N gives 32 hex digits without hyphens or braces; the lower-casing also covers the
        /// extension.
        /// </summary>
        public static string ComputeFileName(Guid objectGiud)
        {
            return $"{objectGiud:N}{ELREVIA_OBJECT_FILE_EXTENSION}".ToLowerInvariant();
        }

        public static string ComputeFilePath(string uniquieDottedFullObjectName, Guid objectGiud)
        {
            // Each part of the dotted name becomes one folder, so a.b.c with a guid gives
            // a\b\c\<guid>.object, all in lower case.
            return System.IO.Path.Combine(System.IO.Path.Combine(uniquieDottedFullObjectName.Split('.')), ComputeFileName(objectGiud)).ToLowerInvariant();
        }

        public static string ComputeFilePath(string basePath, string fullDottedObjectName, Guid objectGiud)
        {
            return System.IO.Path.Combine(basePath, ComputeFilePath(fullDottedObjectName, objectGiud));
        }

        public static string ComputeFullFilePath(string basePath, string fullDottedObjectName, Guid objectGiud)
        {
            // GetFullPath resolves a relative basePath against the current directory and collapses
            // . and .. segments.
            return System.IO.Path.GetFullPath(ComputeFilePath(basePath, fullDottedObjectName, objectGiud));
        }

        /// <summary>
        /// The id is lower-cased before hashing, so ids differing only in case share one folder.
        /// The name is the 40 lower-hex characters of the SHA-1 of its UTF-8 bytes, followed by
        /// _GIT.
        /// </summary>
        internal static string ComputeWorkingTreeDirectoryName(string projectId)
        {
            using (var sha1 = new SHA1Managed())
            {
                return $"{string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(projectId.ToLowerInvariant())).Select(b => b.ToString("x2")))}_GIT";
            }
        }

        /// <summary>
        /// The whole directory name is lower-cased here, so the suffix on disk is _git.
        /// </summary>
        public static string ComputeWorkingTreeDirectoryPath(string basePath, string projectId)
        {
            var workingTreeDirectoryName = ComputeWorkingTreeDirectoryName(projectId);
            // Only the derived directory name is lower-cased; basePath keeps its case, as the file
            // system may tell cases apart.
            return System.IO.Path.Combine(basePath, workingTreeDirectoryName.ToLowerInvariant());
        }

        /// <summary>
        /// Computes the desired location of a working tree object when needed to be extracted, committed, restored, or removed.
        /// </summary>
        /// <param name="basePath">The base directory of the working trees.</param>
        /// <param name="projectId">The project identifier the working tree directory name is derived from.</param>
        /// <param name="fullDottedObjectName">The dotted full name of the object.</param>
        /// <param name="objectGiud">The object guid.</param>
        /// <returns>The path of the object file within the working tree; lower case below basePath.</returns>
        public static string ComputeWorkingTreeDirectoryPath(string basePath, string projectId,
            string fullDottedObjectName, Guid objectGiud)
        {
            var workingTreeDirectoryName = ComputeWorkingTreeDirectoryName(projectId);
            return System.IO.Path.Combine(basePath, workingTreeDirectoryName.ToLowerInvariant(),
                ComputeFilePath(fullDottedObjectName, objectGiud));
        }

        public static string ComputeFullWorkingTreeDirectoryPath(string basePath, string projectId,
            string fullDottedObjectName, Guid objectGiud)
        {
            return System.IO.Path.GetFullPath(ComputeWorkingTreeDirectoryPath(basePath, projectId, fullDottedObjectName,
                objectGiud));
        }

        public static Guid ComputeObjectGuid(Uri uri)
        {
            // LocalPath throws InvalidOperationException for a relative URI, and that exception is
            // not caught here.
            return ComputeObjectGuid(uri.LocalPath);
        }

        /// <summary>
        /// A file name that is not a guid, such as readme.txt, gives Guid.Empty; the N form written
        /// by ComputeFileName parses back to the same guid.
        /// </summary>
        public static Guid ComputeObjectGuid(string filePath)
        {
            var fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            try
            {
                return Guid.Parse(fileName);
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Calls GitException.ThrowException with GitErrorCode.LongPathUnsupported when the feature
        /// decision reports no long path support; otherwise it does nothing.
        /// </summary>
        public static void CheckForLongPathSupport()
        {
            if (APEnvironment.FeatureDecisions.LongPathUnsupported)
            {
                // CD-134719 git disabled due to missing long path support
                GitException.ThrowException("Git has been deactivated due to missing long path support.", null, GitErrorCode.LongPathUnsupported);
            }
        }
    }
}
