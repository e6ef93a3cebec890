/*
 * Resolves two plug-in versions for an object, keyed on its runtime type: a target version chosen
 * by the profile's version constraint for the plug-in named by the object's assembly, and a
 * current version taken from the plug-in component that owns the object's type. Each lookup caches
 * its result per type, including null results, so reflection and lookups run once per type. The
 * profile is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using ELREVIA.Git.GitJsonArchive.CustomExceptions;
using ELREVIA.Git.GitJsonArchive.Services;

namespace ELREVIA.Git.GitJsonArchive
{
    public class ArchiveVersionInfo : IArchiveVersionInfo
    {
        /// <summary>
        /// Caches keyed by runtime type; a cached null still makes TryGetValue succeed, so a type
        /// that resolved to no version is not looked up again.
        /// </summary>
        private readonly IDictionary<Type, Version> _targetVersions = new Dictionary<Type, Version>();
        private readonly IDictionary<Type, Version> _currentVersions = new Dictionary<Type, Version>();

        public ArchiveVersionInfo(Profile profile)
        {
            Profile = profile;
        }

        public Profile Profile { get; }

        /// <summary>
        /// A null object returns null and caches nothing. The plug-in guid comes from the first
        /// PlugInGuidAttribute on the object's assembly; without one, null is cached.
        /// </summary>
        public Version GetTargetVersion(object obj)
        {
            Version result = null;

            if (obj != null)
            {
                if (_targetVersions.TryGetValue(obj.GetType(), out result))
                {
                    return result;
                }

                Assembly assembly = obj.GetType().Assembly;

                if (assembly != null)
                {
                    object[] attributes = assembly.GetCustomAttributes(typeof(PlugInGuidAttribute), false);

                    PlugInGuidAttribute guidAttribute = attributes != null && attributes.Length > 0
                        ? attributes[0] as PlugInGuidAttribute
                        : null;

                    if (guidAttribute != null)
                    {
                        VersionConstraint constraint = Profile.GetVersionConstraint(guidAttribute.Guid);

                        // An exact constraint gives its version directly, without asking the
                        // plug-in cache which versions exist; any other constraint picks one of
                        // the available versions.
                        if (constraint is ExactVersionConstraint exactVersionConstraint)
                        {
                            result = exactVersionConstraint.Version;
                        }
                        else if (constraint != null)
                        {
                            IEnumerable<Version> availableVersions =
                                ComponentManager.Singleton.PlugInCache.GetPlugInVersionsFast(guidAttribute.Guid);

                            if (availableVersions != null)
                            {
                                result = constraint.FindVersionFast(availableVersions);
                            }
                        }
                    }
                }

                // Stored even when null, for example when no constraint exists for the guid.
                _targetVersions[obj.GetType()] = result;
            }

            return result;
        }

        public Version GetCurrentVersion(object obj)
        {
            Version result = null;

            if (obj != null)
            {
                if (_currentVersions.TryGetValue(obj.GetType(), out result))
                {
                    return result;
                }

                TypeGuidAttribute typeGuidAttribute = TypeGuidAttribute.FromObject(obj);

                if (typeGuidAttribute != null)
                {
                    TypeInformation typeInformation = APEnvironment.TryGetTypeInformation(typeGuidAttribute.Guid);

                    if (typeInformation != null)
                    {
                        // Null is cached when the type guid is unknown or its owner is not an
                        // OwningPlugInComponent.
                        OwningPlugInComponent component = typeInformation.OwningComponent as OwningPlugInComponent;

                        if (component != null)
                        {
                            result = component.PlugInName.Version;
                        }
                    }
                }

                _currentVersions[obj.GetType()] = result;
            }

            return result;
        }
    }
}
