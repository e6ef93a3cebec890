using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Utilities;
using ELREVIA.Git.GitArchive;
using LibGit2Sharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PELTELOR.ElreVia.Git.GitNode
{
    /// <summary>
    /// Implements loading ELREVIA IObjects and IMetaObjects from various sources.
    /// </summary>
    ///
    public static class GitNodeLoader
    {
        /// <summary>
        /// The source for the container of a ELREVIA object stored in a Git repository.
        /// </summary>
        ///
        public enum RepositorySource
        {
            /// <summary>
            /// The index of the Git repository.
            /// </summary>
            ///
            Index,

            /// <summary>
            /// The commit at the head of the Git repository.
            /// </summary>
            ///
            Head,
        }

        /// <summary>
        /// Finds and returns the Git object ID of a specified file URI
        /// in a given source of a given repository.
        /// </summary>
        /// <param name="uri">The URI of the file.</param>
        /// <param name="repository">The repository. If <paramref name="repository"/> is <see langword="null"/>, null is returned.</param>
        /// <param name="source">The repository source to search in. Supported values are <see cref="RepositorySource.Index"/> and <see cref="RepositorySource.Head"/>.</param>
        /// <returns>
        /// The ID of the Git object or null if a Git object of the specified URI is not found.
        /// </returns>
        public static ObjectId GetObjectId(Uri uri, Repository repository, RepositorySource source)
        {
            return GetObjectId(FileSystemService.GetFilePath(uri), repository, source);
        }

        /// <summary>
        /// Finds and returns the Git object ID of a specified file
        /// in a given source of a given repository.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="repository">The repository. If <paramref name="repository"/> is <see langword="null"/>, null is returned.</param>
        /// <param name="source">The repository source to search in. Supported values are <see cref="RepositorySource.Index"/> and <see cref="RepositorySource.Head"/>.</param>
        /// <returns>
        /// The ID of the Git object or null if a Git object of the specified path is not found
        /// or <paramref name="source"/> is not supported or <paramref name="repository"/> is <see langword="null"/>.
        /// </returns>
        public static ObjectId GetObjectId(string filePath, Repository repository, RepositorySource source)
        {
            if (null == repository)
            {
                return null;
            }

            // Rooted paths are made relative to the working directory and separators become '/',
            // because tree and index entries are keyed by Unix-style relative paths.
            var relativeFilePath = FileSystemService.UnifyPathSeparatorToUnix(
                LongPath.IsPathRooted(filePath)
                ? FileSystemService.MakeRelative(filePath, repository.Info.WorkingDirectory)
                : filePath);

            // The HEAD entry is looked up for every source because the Index case compares against
            // it; any missing link in the chain yields null.
            var objectId = repository?.Head?.Tip?[relativeFilePath]?.Target?.Id;
            switch (source)
            {
                case RepositorySource.Index:
                    var indexObjectId = repository?.Index?[relativeFilePath]?.Id;
                    // The index ID is returned only when it differs from HEAD, so an unchanged
                    // file yields null for Index. Example: index and HEAD both hold blob X, so the
                    // result is null; if the index holds Y, the result is Y.
                    objectId = (null != indexObjectId && indexObjectId.Equals(objectId)) ? null : indexObjectId;
                    break;
                case RepositorySource.Head:
                    break;
                default:
                    // Unknown enum values yield null rather than the HEAD ID already computed.
                    objectId = null;
                    break;
            }
            return objectId;
        }

        /// <summary>
        /// Loads the object and the meta-object from the
        /// blob object with the ObjectId and returns the loaded objects.
        /// </summary>
        /// <param name="repository">The repository containing the Git blob or <see langword="null"/> if the load operation can't happen.</param>
        /// <param name="objectId">The Git object ID of the Git blob that stores the contents of an archive with the two archived objects.</param>
        /// <param name="metaObject">The loaded meta-object or <see langword="null"/> if an error occured.</param>
        /// <param name="obj">The loaded object or an <see cref="IUnknownObject"/> implementation if an error occured during deserializing the object.</param>
        /// <param name="incomplete">
        /// <see langword="true"/> if at least one serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value;
        /// <see langword="false"/> if the operation was not cancelled as per <see cref="IArchiveReporter"/> and no serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value.
        /// </param>
        /// <param name="throwException">If <see langword="true"/>, any exception thrown is rethrown, otherwise exceptions are suppressed silently.</param>
        /// <returns>If successful returns <see langword="true"/>; otherwise <see langword="false"/>.</returns>
        public static bool TryLoadFromRepository(
            Repository repository,
            ObjectId objectId,
            out IMetaObject metaObject,
            out IObject obj,
            out bool incomplete,
            bool throwException = false)
        {
            try
            {
                // A null objectId, a missing blob or a non-blob ID all pass a null stream, which
                // TryLoadFromStream turns into an ArgumentNullException and so into false when
                // exceptions are suppressed.
                return TryLoadFromStream((null != objectId) ? repository?.Lookup<Blob>(objectId)?.GetContentStream() : null,
                    out metaObject,
                    out obj, 
                    out incomplete, 
                    throwException);
            }
            catch
            {
                // This catch only sees failures from the lookup itself; TryLoadFromStream already
                // handles its own exceptions according to throwException.
                if (throwException)
                {
                    throw;
                }
                metaObject = null;
                obj = null;
                incomplete = false;
                return false;
            }
        }

        /// <summary>
        /// Loads the object and the meta-object from the <paramref name="treeEntry"/> and
        /// returns the loaded objects.
        /// </summary>
        /// <param name="treeEntry">A pointer to a Git object to load from or <see langword="null"/> if the load operation can't happen.</param>
        /// <param name="metaObject">The loaded meta-object or <see langword="null"/> if an error occured.</param>
        /// <param name="obj">The loaded object or an <see cref="IUnknownObject"/> implementation if an error occured during deserializing the object.</param>
        /// <param name="incomplete">
        /// <see langword="true"/> if at least one serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value;
        /// <see langword="false"/> if the operation was not cancelled as per <see cref="IArchiveReporter"/> and no serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value.
        /// </param>
        /// <param name="throwException">If <see langword="true"/>, any exception thrown is rethrown, otherwise exceptions are suppressed silently.</param>
        /// <returns>If successful returns <see langword="true"/>; otherwise <see langword="false"/>.</returns>
        public static bool TryLoadFromTreeEntry(
            TreeEntry treeEntry,
            out IMetaObject metaObject,
            out IObject obj,
            out bool incomplete,
            bool throwException = false)
        {
            try
            {
                // A tree entry whose target is not a blob, such as a subtree, gives a null stream
                // and therefore a failed load.
                return TryLoadFromStream((treeEntry?.Target as Blob)?.GetContentStream(),
                    out metaObject,
                    out obj, 
                    out incomplete, 
                    throwException);
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }
                metaObject = null;
                obj = null;
                incomplete = false;
                return false;
            }
        }

        /// <summary>
        /// Loads the object and the meta-object from the file <paramref name="filePath"/> and
        /// returns the loaded objects.
        /// </summary>
        /// <param name="filePath">The file path to the archive to load from or <see langword="null"/> if the load operation can't happen.</param>
        /// <param name="metaObject">The loaded meta-object or <see langword="null"/> if an error occured.</param>
        /// <param name="obj">The loaded object or an <see cref="IUnknownObject"/> implementation if an error occured during deserializing the object.</param>
        /// <param name="incomplete">
        /// <see langword="true"/> if at least one serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value;
        /// <see langword="false"/> if the operation was not cancelled as per <see cref="IArchiveReporter"/> and no serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value.
        /// </param>
        /// <param name="throwException">If <see langword="true"/>, any exception thrown is rethrown, otherwise exceptions are suppressed silently.</param>
        /// <returns>If successful returns <see langword="true"/>; otherwise <see langword="false"/>.</returns>
        public static bool TryLoadFromFile(string filePath,
            out IMetaObject metaObject,
            out IObject obj,
            out bool incomplete,
            bool throwException = false)
        {
            try
            {
                // The stream is disposed only here; the blob overloads leave disposal of their
                // content streams to the caller of GetContentStream.
                using (var stream = LongPathFile.Open(filePath, FileMode.Open))
                {
                    return TryLoadFromStream(stream, out metaObject, out obj, out incomplete, throwException);
                }
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }
                metaObject = null;
                obj = null;
                incomplete = false;
                return false;
            }
        }

        /// <summary>
        /// Loads the object and the meta-object from the file <paramref name="uri"/> and
        /// returns the loaded objects.
        /// </summary>
        /// <param name="uri">The URI to the archive to load from or <see langword="null"/> if the load operation can't happen.</param>
        /// <param name="metaObject">The loaded meta-object or <see langword="null"/> if an error occured.</param>
        /// <param name="obj">The loaded object or an <see cref="IUnknownObject"/> implementation if an error occured during deserializing the object.</param>
        /// <param name="incomplete">
        /// <see langword="true"/> if
        /// at least one serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value;
        /// <see langword="false"/> if the operation was not cancelled as per <see cref="IArchiveReporter"/> and no serialized object value was skipped as per <see cref="IArchiveReporter"/> because of problems deserializing the value.</param>
        /// <param name="throwException">If <see langword="true"/>, any exception thrown is rethrown, otherwise exceptions are suppressed silently.</param>
        /// <returns>If successful returns <see langword="true"/>; otherwise <see langword="false"/>.</returns>
        public static bool TryLoadFromFile(Uri uri,
            out IMetaObject metaObject,
            out IObject obj,
            out bool incomplete,
            bool throwException = false)
        {
            try
            {
                // Path conversion failures are caught here too, so a malformed URI yields false
                // instead of throwing when throwException is false.
                return TryLoadFromFile(FileSystemService.GetFilePath(uri), out metaObject, out obj, out incomplete, throwException);
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }
                metaObject = null;
                obj = null;
                incomplete = false;
                return false;
            }
        }

        internal static bool TryLoadFromStream(Stream stream,
            out IMetaObject metaObject,
            out IObject obj,
            out bool incomplete,
            bool throwException)
        {
            // Both dictionaries are declared outside the try so the catch block can tell whether
            // the meta archive had already been read.
            IDictionary<string, IArchivable> objects = null;
            IDictionary<string, IArchivable> metaObjects = null;

            try
            {
                if (null == stream)
                {
                    throw new ArgumentNullException(nameof(stream));
                }

                var reporter = new GitNodeArchiveLoaderReporter();
                var multipleObjectArchiveReader = APEnvironment.CreateJsonMultipleObjectArchiveReader();
                multipleObjectArchiveReader.Initialize(stream);
                // The meta archive is loaded first so that a failure while loading the object can
                // still fall back to an unknown object.
                metaObjects = multipleObjectArchiveReader.Load(new List<string> { "meta" }, reporter);
                objects = multipleObjectArchiveReader.Load(new List<string> { "object" }, reporter);

                // A cancelled read or a wrong entry type is a plain failure, not an exception, so
                // no unknown-object fallback applies here. A missing key throws and is handled by
                // the catch instead.
                if (reporter.Cancelled
                    || null == metaObjects["meta"] as IMetaObject
                    || null == objects["object"] as IObject)
                {
                    metaObject = null;
                    obj = null;
                    incomplete = false;
                    return false;
                }

                metaObject = metaObjects["meta"] as IMetaObject;
                obj = objects["object"] as IObject;
                // Skipped values still count as success; the caller only learns of them through
                // incomplete.
                incomplete = reporter.SkippedData.Any();
                return true;
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }

                // metaObjects != null means that the meta-object archive was read sucessfully.
                // We must still load the meta-object of an object in order to be able to handle unkonwn objects (by providing a default IUnknownObject implementation).
                if (null != metaObjects?["meta"] as IMetaObject)
                {
                    metaObject = metaObjects["meta"] as IMetaObject;
                    // It does not matter whether objects is null or is set to a forward-deserializer or a half-deserialized object,
                    // when we return the unkonw IUnknownObject implementation.
                    obj = APEnvironment.CreateUnknownObject();

                    incomplete = false;
                    return true;
                }

                metaObject = null;
                obj = null;
                incomplete = false;
                return false;
            }
        }
    }

    /// <summary>
    /// Collects the reader's callbacks; Cancel records only the flag, and the messages passed to it
    /// are dropped.
    /// </summary>
    internal class GitNodeArchiveLoaderReporter : IArchiveReporter2
    {
        internal bool Cancelled { get; private set; } = false;

        internal IList<Tuple<Type, string>> SkippedData { get; private set; } = new List<Tuple<Type, string>>();

        internal IList<string> Warnings { get; private set; } = new List<string>();

        public void Cancel(string stMessage)
        {
            Cancelled = true;
        }

        public void ReportDataSkipped(Type type, string stSerializableValueName)
        {
            SkippedData.Add(new Tuple<Type, string>(type, stSerializableValueName));
        }

        public void Warn(string stMessage)
        {
            Warnings.Add(stMessage);
        }
    }
}
