using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core.Objects;
using ELREVIA.Git.GitArchive;

namespace ELREVIA.Git.GitJsonArchive
{
    /// <summary>
    /// Decides per type GUID whether an archivable may be created off the main thread, and
    /// remembers the answer so later loads skip the reflection checks.
    /// </summary>
    internal static class ThreadingUtils
    {
        /// <summary>
        /// Entries are only ever added, and only for GUIDs whose type resolved. If two threads
        /// race, TryAdd keeps the first value; both threads compute the same answer.
        /// </summary>
        internal static readonly ConcurrentDictionary<Guid, bool> s_hasThreadSafeStorage =
            new ConcurrentDictionary<Guid, bool>();

        public static IArchivable CreateArchivable(Guid typeGuid, bool requireThreadSafeStorage)
        {
            // ELREVIA's object creation factory (APEnvironment.CreateArchivable()) is not thread-safe. We only want
            // to enable some plugins to manually load projects on a background thread.
            if (requireThreadSafeStorage)
            {
                // Note that it's also possible for FormatVersionConverters to hide the fact that they're instantiating
                // an object with non-thread-safe storage, e.g. if a converter instantiates a DocumentObject and only
                // deserializes the latest version, converting old versions of data manually. In this case, we can't
                // really be sure if that object we're instantiating has thread-safe storage or not. I'm going to
                // consider that a bug in the format version converters.
                Type type = null;

                // A cached true skips every check. A cached false goes to the else branch and
                // throws without using reflection.
                if (!s_hasThreadSafeStorage.TryGetValue(typeGuid, out bool isThreadSafe))
                {
                    // An unresolved type is never cached and creation is still attempted, so this
                    // lookup repeats on every call for that GUID.
                    type = APEnvironment.TryGetType(typeGuid);

                    if (type != null)
                    {
                        // Only an attribute declared on the type itself counts, because inherit is
                        // false.
                        isThreadSafe = type
                            .GetCustomAttributes(typeof(ThreadSafeStorageAttribute), false)
                            .Any();

                        if (isThreadSafe)
                        {
                            s_hasThreadSafeStorage.TryAdd(typeGuid, isThreadSafe);
                        }
                    }
                }
                else if (!isThreadSafe)
                {
                    throw new InvalidOperationException("Attempt to create an object which does not have "
                                                        + "thread-safe storage in a thread which is not the main "
                                                        + "thread.");
                }

                // If we can't pre-determine whether or not the type has thread-safe storage, we'll end up checking this
                // every time we load anything. This can't be helped without invasive changes to ELREVIA itself. It
                // should be OK, anyway; the check for the ThreadSafeStorageAttribute above, as well as a type check,
                // will be the fast path (so long as the objects are using thread-safe storage).
                if (type != null && !isThreadSafe)
                {
                    // False is cached before throwing so that later calls for this GUID fail in
                    // the else branch above.
                    if (TypeOverwritesSerializationBehavior(type))
                    {
                        s_hasThreadSafeStorage.TryAdd(typeGuid, false);

                        throw new InvalidOperationException("Attempt to create an object which does not have "
                                                            + "thread-safe storage in a thread which is not the main "
                                                            + "thread.");
                    }

                    // If this object doesn't implement InitializeDeserialization() or
                    // ICustomDeserializationCompensation, we should be safe to instantiate it on a background thread,
                    // since the object's internals will remain private until it's added to an ISubObject hierarchy.
                    s_hasThreadSafeStorage.TryAdd(typeGuid, true);
                }
            }

            try
            {
                // Any creation failure returns null, so callers must handle null. The
                // InvalidOperationExceptions above are thrown before this try and still propagate.
                return APEnvironment.CreateArchivable(typeGuid);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reports true only for a real override of a public BeforeSerialize overload or of
        /// AfterDeserialize. Absent, non-public or new-hidden methods do not count.
        /// </summary>
        private static bool TypeOverwritesSerializationBehavior(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            IList<MethodInfo> serializationMethods = new List<MethodInfo>
            {
                type.GetMethod("BeforeSerialize", new Type[0]),
                type.GetMethod("BeforeSerialize", new[] {typeof(IArchiveVersionInfo)}),
                type.GetMethod("AfterDeserialize", new Type[0]),
            };

            foreach (MethodInfo serializationMethod in serializationMethods)
            {
                if (IsOverride(serializationMethod))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An override's base definition is declared in an ancestor. A method first declared in
        /// this type, or one hidden with new, is its own base definition and gives false.
        /// </summary>
        private static bool IsOverride(MethodInfo method)
        {
            return method != null &&
                   method.DeclaringType != null &&
                   method.DeclaringType != method.GetBaseDefinition().DeclaringType;
        }
    }
}
