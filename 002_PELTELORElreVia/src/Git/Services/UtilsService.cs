namespace PELTELOR.ElreVia.Git.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Mail;
    using System.Security.Cryptography;
    using System.Text;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.Utilities;

    /// <summary>
    /// The util functions service.
    /// </summary>
    public static class UtilsService
    {
        #region Constants and Fields

        /// <summary>
        /// Only these schemes pass IsValidRemoteUrl, and the comparison is exact and case-sensitive
        /// against Uri.Scheme, which the Uri class lower-cases. Adding a scheme here also changes
        /// the list reported back as the error message.
        /// </summary>
        private static readonly string[] SUPPORTED_REMOTE_URL_SCHEMES =
        {
            Uri.UriSchemeFile,
            Uri.UriSchemeHttp,
            Uri.UriSchemeHttps,
            "git"
        };

        /// <summary>
        /// Extension appended to every object file name by ComputeFileName. ComputeObjectGuid
        /// strips any extension before parsing, so changing it keeps old paths readable.
        /// </summary>
        private const string ELREVIA_OBJECT_FILE_EXTENSION = ".object";
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Determines whether the email is valid.
        /// </summary>
        /// <param name="sEmailAddress">The email address.</param>
        /// <returns><c>true</c> if the email adress is valid; otherwise, <c>false</c>.</returns>
        public static bool IsValidEmailAdress(string sEmailAddress)
        {
            // MailAddress throws on null, empty or malformed input; every failure becomes false
            // instead of reaching the caller.
            try
            {
                var emailAddress = new MailAddress(sEmailAddress);
                // MailAddress accepts forms such as a display name with an address in angle
                // brackets. Requiring the parsed address to equal the whole input rejects those
                // and accepts only a bare address, ignoring case.
                return string.Equals(emailAddress.Address, sEmailAddress, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the path into an URL.
        /// </summary>
        /// <param name="sPath">The path.</param>
        /// <returns>
        /// The path as URL.
        /// </returns>
        public static string PathToUrl(string sPath)
        {
            // Relative input is resolved against the process's current directory, so the same
            // relative path can give different URLs.
            var path = Path.GetFullPath(sPath);
            var uri = new Uri(new Uri(Uri.UriSchemeFile + Uri.SchemeDelimiter), path);
            return uri.AbsoluteUri;
        }

        /// <summary>
        /// Determines whether [is valid remote URL].
        /// </summary>
        /// <param name="sUrl">The URL to check.</param>
        /// <returns><c>true</c> if [is valid remote URL] [the specified s URL]; otherwise, <c>false</c>.</returns>
        public static bool IsValidRemoteUrl(string sUrl)
        {
            // The error text is discarded; callers that need it use the two-argument overload.
            String dummy;
            return IsValidRemoteUrl(sUrl, out dummy);
        }

        /// <summary>
        /// Determines whether [is valid remote URL] and outputs a error message if the URL is not valid.
        /// </summary>
        /// <param name="sUrl">The URL to check.</param>
        /// <param name="errorMessage">The error message if the URL is not valid.</param>
        /// <returns><c>true</c> if [is valid remote URL] [the specified s URL]; otherwise, <c>false</c>.</returns>
        public static bool IsValidRemoteUrl(string sUrl, out string errorMessage)
        {
            // The out value stays empty on success, so callers can read it without checking the
            // result first.
            errorMessage = string.Empty;
            try
            {
                // Throws UriFormatException for relative or malformed strings, and
                // ArgumentNullException for null; both are caught below.
                var uri = new Uri(sUrl);
                if (!SUPPORTED_REMOTE_URL_SCHEMES.Any(scheme => scheme == uri.Scheme))
                {
                    // On an unsupported scheme the message lists the accepted schemes, e.g. "file,
                    // http, https, git", not the rejected one.
                    errorMessage = string.Join(", ", SUPPORTED_REMOTE_URL_SCHEMES) ?? "";
                    return false;
                }

                // Only file URLs get the extra rooted-path check; network schemes are accepted
                // once the scheme matches.
                if (uri.Scheme == Uri.UriSchemeFile)
                {
                    // No rooted path uri is invalid
                    if (!FileSystemService.IsValidRootedPath(uri.LocalPath))
                    {
                        // The message is the enum member name, not a sentence.
                        errorMessage = FileSystemService.ValidationResult.PathNotRooted.ToString();
                        return false;
                    }
                }

                return true;
            }
            catch (UriFormatException ex)
            {
                // Format errors keep the framework's own message for the caller.
                errorMessage = ex.Message;
                return false;
            }
            catch
            {
                // Any other failure, such as a null URL, gets this fixed message.
                errorMessage = "Invalid URL";
                return false;
            }
        }

        /// <summary>
        /// Returns all Guid from object within a given project.
        /// </summary>
        /// <param name="nProjectHandle">
        /// The project handle.
        /// </param>
        /// <returns>
        /// The set of all object Guid within <paramref name="nProjectHandle"/>.
        /// </returns>
        public static ISet<Guid> GetAllObjectsFromProject(int nProjectHandle)
        {
            // Fail early on an unknown handle rather than querying objects of a project that is
            // not loaded.
            if (!APEnvironment.ObjectMgr.ExistsProject(nProjectHandle))
            {
                throw new ArgumentException(string.Format("nProjectHandle: '{0}' is invalid.", nProjectHandle));
            }

            // A set, so a guid listed twice is kept once.
            var setAllObjects = new HashSet<Guid>();
            var allObjects = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle);
            foreach (var objectGuid in allObjects)
            {
                // Transient objects are left out because they are not kept as persistent project
                // content. This costs one stub lookup per object.
                if (!IsObjectTransient(nProjectHandle, objectGuid))
                {
                    setAllObjects.Add(objectGuid);
                }
            }
            return setAllObjects;
        }

        /// <summary>
        /// Check if a meta object stub implements a transient object
        /// </summary>
        /// <param name="mos">The meta object stub to check with</param>
        /// <returns>Returns if the given meta object stup implements a transient object</returns>
        public static bool IsObjectTransient(IMetaObjectStub mos)
        {
            // True when the object type is ITransientObject or derives from or implements it.
            return typeof(ITransientObject).IsAssignableFrom(mos.ObjectType);
        }

        /// <summary>
        /// Check if a given object is not persistent
        /// </summary>
        /// <param name="nProjectHandle">The project handle in which the object resides</param>
        /// <param name="objectGuid">The guid of the object to check in project</param>
        /// <returns>Returns if the object is not persistent</returns>
        public static bool IsObjectTransient(int nProjectHandle, Guid objectGuid)
        {
            // The stub is fetched for every call, so bulk callers pay one lookup per guid.
            return IsObjectTransient(APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid));
        }

        /// <summary>
        /// Compute a valid file path by the given objact quid
        /// </summary>
        /// <param name="objectGiud">Object guid from which the file path should be computed</param>
        /// <returns>Returns the computed file path</returns>
        public static string ComputeFileName(Guid objectGiud)
        {
            // "N" gives 32 hex digits without hyphens or braces, e.g.
            // 0123456789abcdef0123456789abcdef.object. Lower-casing keeps names identical on
            // case-sensitive stores.
            return (objectGiud.ToString("N", null) + ELREVIA_OBJECT_FILE_EXTENSION).ToLowerInvariant();
        }

        /// <summary>
        /// Compute a valid file path by the given dotted unique object full name
        /// </summary>
        /// <param name="uniquieDottedFullObjectName">Object full name to compute</param>
        /// <param name="objectGiud">Object guib to compute</param>
        /// <returns>Returns a the computed file path</returns>
        public static string ComputeFilePath(
            string uniquieDottedFullObjectName,
            Guid objectGiud)
        {
            // Each dotted segment becomes one directory level: "a.b.c" plus guid g gives
            // a\b\c\<g>.object. Segments are not sanitised, so a name with characters invalid in
            // paths makes Path.Combine throw.
            var result = Path.Combine(
                    Path.Combine(uniquieDottedFullObjectName.Split('.')),
                    ComputeFileName(objectGiud));

            // The whole path is lower-cased, so names that differ only in case map to the same
            // directory.
            return result.ToLowerInvariant();
        }

        /// <summary>
        /// Compute a valid file path by the given dotted unique object full name and a base path
        /// </summary>
        /// <param name="basePath">The base path to joint with the relative file path</param>
        /// <param name="fullDottedObjectName">Dotted unique object full name to compute</param>
        /// <param name="objectGiud">Object guib to compute</param>
        /// <returns>Returns a the computed file path</returns>
        public static string ComputeFilePath(
            string basePath,
            string fullDottedObjectName,
            Guid objectGiud)
        {
            // The base path is lower-cased too; on a case-sensitive file system this can point
            // somewhere other than the base given.
            return Path.Combine(
                basePath,
                ComputeFilePath(fullDottedObjectName, objectGiud)).ToLowerInvariant();
        }

        /// <summary>
        /// Computes a normalized (full) file path of a dotted unique object full name
        /// </summary>
        /// <param name="fullDottedObjectName">The unique full dotted object name</param>
        /// <param name="objectGiud">The guid of the object</param>
        /// <param name="basePath">The base path</param>
        /// <returns>Returns a computed normalized file path</returns>
        public static string ComputeFullFilePath(
            string basePath,
            string fullDottedObjectName,
            Guid objectGiud)
        {
            // GetFullPath resolves relative parts and ".." segments against the current directory.
            return Path.GetFullPath(ComputeFilePath(basePath, fullDottedObjectName, objectGiud));
        }

        /// <summary>
        /// The directory name depends only on the project id, lower-cased before hashing, so ids
        /// differing only in case share one working tree.
        /// </summary>
        internal static string ComputeWorkingTreeDirectoryName(
            string projectId)
        {
            using (var sha1 = new SHA1Managed())
            {
                // SHA-1 over the UTF-8 bytes gives 20 bytes, written as 40 lower-case hex digits;
                // a null id throws here.
                var hash = string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(projectId.ToLowerInvariant())).Select(b => b.ToString("x2")));

                // Example: a 40-digit hash h gives "h_GIT". The later ToLowerInvariant in callers
                // turns the suffix into "_git".
                return $"{hash}_GIT";
            }
        }

        /// <summary>
        /// Computes the working tree directory path by the given base path and a project id
        /// </summary>
        /// <param name="basePath">The base path to joint with the relative directory path</param>
        /// <param name="projectId">The unique and persistent project id</param>
        /// <returns>Returns the computed path</returns>
        public static string ComputeWorkingTreeDirectoryPath(
            string basePath,
            string projectId)
        {
            // Same folder for the project no matter which object is asked for; the per-object
            // overload appends below this.
            var result =
                Path.Combine(
                    basePath,
                    ComputeWorkingTreeDirectoryName(projectId));

            // The full result, base path included, is lower-cased.
            return result.ToLowerInvariant();
        }

        /// <summary>
        /// Computes the working tree directory path by the given base path, project id and object information
        /// </summary>
        /// <param name="basePath">The base path to joint with the relative directory path</param>
        /// <param name="projectId">The unique and persistent project id</param>
        /// <param name="fullDottedObjectName">The unique full dotted object name</param>
        /// <param name="objectGiud">The project local unique object guid</param>
        /// <returns>Returns the computed path</returns>
        public static string ComputeWorkingTreeDirectoryPath(
            string basePath,
            string projectId,
            string fullDottedObjectName,
            Guid objectGiud)
        {
            // Result shape: base\<hash>_git\<segments>\<guid>.object, all lower-case.
            var result =
                Path.Combine(
                    basePath,
                    ComputeWorkingTreeDirectoryName(projectId),
                    ComputeFilePath(fullDottedObjectName, objectGiud));

            return result.ToLowerInvariant();
        }

        /// <summary>
        /// Computes a normalized working tree directory path by the given base path, project id and object information
        /// </summary>
        /// <param name="basePath">The base path to joint with the relative directory path</param>
        /// <param name="projectId">The unique and persistent project id</param>
        /// <param name="fullDottedObjectName">The unique full dotted object name</param>
        /// <param name="objectGiud">The project local unique object guid</param>
        /// <returns>Returns the computed path</returns>
        public static string ComputeFullWorkingTreeDirectoryPath(
            string basePath,
            string projectId,
            string fullDottedObjectName,
            Guid objectGiud)
        {
            // Normalises the combined path to an absolute one, resolving any ".." segments.
            return
                Path.GetFullPath(
                    ComputeWorkingTreeDirectoryPath(basePath, projectId, fullDottedObjectName, objectGiud));
        }

        /// <summary>
        /// Computes a object <see cref="Guid"/> by a given output <see cref="Uri"/> of the <c>"system.diff.environment"</c> tag.
        /// See <link>https://msdn.microsoft.com/en-us/library/vstudio/ee831856.aspx</link>
        /// </summary>
        /// <param name="uri">The <see cref="Uri"/>.</param>
        /// <returns>Returns a object <see cref="Guid"/> or <see cref="Guid.Empty"/> if the <see cref="Guid"/> cannot computed.</returns>
        public static Guid ComputeObjectGuid(Uri uri)
        {
            // Uses only the local path of the URI, so any query or fragment is ignored.
            return ComputeObjectGuid(uri.LocalPath);
        }

        /// <summary>
        /// Computes a object <see cref="Guid"/> by a given path.
        /// </summary>
        /// <param name="filePath">The path to compute the <see cref="Guid"/> from</param>
        /// <returns>Returns a object <see cref="Guid"/> or <see cref="Guid.Empty"/> if the <see cref="Guid"/> cannot be computed.</returns>
        public static Guid ComputeObjectGuid(string filePath)
        {
            // Only the file name without extension is parsed, so the directory segments made by
            // ComputeFilePath play no part.
            var guidString = Path.GetFileNameWithoutExtension(filePath);
            try
            {
                // Guid.Parse also accepts hyphenated or braced forms, not only the "N" form
                // written by ComputeFileName.
                return Guid.Parse(guidString);
            }
            catch
            {
                // Guid.Empty stands for "not an object file"; callers must check for it because it
                // is never a real object guid here.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Intended to run before Git work: when long paths are reported unsupported it raises a
        /// GitException, not a plain return value.
        /// </summary>
        public static void CheckForLongPathSupport()
        {
            if (APEnvironment.FeatureDecisions.LongPathUnsupported)
            {
                // The error code tells callers that long path support is the cause.
                GitException.ThrowException("Git has been deactivated due to missing long path support.", null,
                    GitErrorCode.NativeLongPathUnsupported);
            }
        }
        #endregion
    }
}
