// Stand-in of the host IDE: component attributes and plug-in information (PELTELOR.ElreVia.Core.Components).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PELTELOR.ElreVia.Core.Components
{
    /// <summary>The GUID by which the host finds a class (engine configuration key, DI, archives).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, Inherited = false)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }

        public static TypeGuidAttribute FromType(Type type)
        {
            return type?.GetCustomAttributes(typeof(TypeGuidAttribute), false).OfType<TypeGuidAttribute>().FirstOrDefault();
        }

        public static TypeGuidAttribute FromObject(object obj)
        {
            return FromType(obj?.GetType());
        }
    }

    /// <summary>Marks a class the host creates once at start, under the given interface name.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A system instance that wants to know when all system instances exist.</summary>
    public interface ISystemInstanceRequiresInitialization
    {
        void OnAllSystemInstancesAvailable();
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public class ReleasedInterfaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class ReleasedClassAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReleasedEnumMemberAttribute : Attribute
    {
    }

    /// <summary>The GUID of a plug-in assembly; the host loads assemblies that carry it.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class PlugInGuidAttribute : Attribute
    {
        public PlugInGuidAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }
    }

    /// <summary>Name and version of a plug-in.</summary>
    public class PlugInName
    {
        public PlugInName(string name, Version version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }

        public Version Version { get; }
    }

    /// <summary>The component a type belongs to.</summary>
    public class OwningComponent
    {
    }

    /// <summary>A type's owning component when that is a plug-in.</summary>
    public class OwningPlugInComponent : OwningComponent
    {
        public OwningPlugInComponent(PlugInName plugInName)
        {
            PlugInName = plugInName;
        }

        public PlugInName PlugInName { get; }
    }

    /// <summary>What the host knows of a type found by its TypeGuid.</summary>
    public class TypeInformation
    {
        public TypeInformation(Type type, Guid typeGuid, OwningComponent owningComponent)
        {
            Type = type;
            TypeGuid = typeGuid;
            OwningComponent = owningComponent;
        }

        public Type Type { get; }

        public Guid TypeGuid { get; }

        public OwningComponent OwningComponent { get; }
    }

    /// <summary>The plug-ins the host has loaded.</summary>
    public class PlugInCache
    {
        private readonly Dictionary<Guid, List<Version>> m_versions = new Dictionary<Guid, List<Version>>();

        internal void Add(Guid plugInGuid, Version version)
        {
            if (!m_versions.TryGetValue(plugInGuid, out List<Version> versions))
            {
                m_versions[plugInGuid] = versions = new List<Version>();
            }
            if (!versions.Contains(version))
            {
                versions.Add(version);
            }
        }

        public IEnumerable<Version> GetPlugInVersionsFast(Guid plugInGuid)
        {
            return m_versions.TryGetValue(plugInGuid, out List<Version> versions) ? versions : Enumerable.Empty<Version>();
        }
    }

    /// <summary>
    /// The host's register of plug-in assemblies and of the classes they mark with [TypeGuid].
    /// </summary>
    public class ComponentManager
    {
        private readonly List<Assembly> m_assemblies = new List<Assembly>();
        private readonly Dictionary<Guid, TypeInformation> m_types = new Dictionary<Guid, TypeInformation>();

        public static ComponentManager Singleton { get; } = new ComponentManager();

        public PlugInCache PlugInCache { get; } = new PlugInCache();

        public IEnumerable<Assembly> Assemblies => m_assemblies;

        public IEnumerable<TypeInformation> Types => m_types.Values;

        /// <summary>Registers an assembly and every [TypeGuid] class in it; a second call is ignored.</summary>
        public void AddAssembly(Assembly assembly)
        {
            if (m_assemblies.Contains(assembly))
            {
                return;
            }
            m_assemblies.Add(assembly);
            var plugInGuid = assembly.GetCustomAttribute<PlugInGuidAttribute>();
            OwningComponent owner = new OwningComponent();
            if (plugInGuid != null)
            {
                var plugInName = new PlugInName(assembly.GetName().Name, assembly.GetName().Version);
                PlugInCache.Add(plugInGuid.Guid, plugInName.Version);
                owner = new OwningPlugInComponent(plugInName);
            }
            foreach (Type type in GetLoadableTypes(assembly))
            {
                TypeGuidAttribute typeGuid = TypeGuidAttribute.FromType(type);
                if (typeGuid == null)
                {
                    continue;
                }
                if (m_types.TryGetValue(typeGuid.Guid, out TypeInformation existing) && existing.Type != type)
                {
                    throw new InvalidOperationException($"TypeGuid {typeGuid.Guid} is used by {existing.Type} and {type}.");
                }
                m_types[typeGuid.Guid] = new TypeInformation(type, typeGuid.Guid, owner);
            }
        }

        public static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        public TypeInformation TryGetTypeInformation(Guid typeGuid)
        {
            return m_types.TryGetValue(typeGuid, out TypeInformation info) ? info : null;
        }
    }

    /// <summary>Which plug-in versions a project asks for.</summary>
    public class VersionConstraint
    {
        /// <summary>The newest of the available versions.</summary>
        public virtual Version FindVersionFast(IEnumerable<Version> availableVersions)
        {
            return availableVersions.OrderByDescending(v => v).FirstOrDefault();
        }
    }

    /// <summary>A constraint on one exact version.</summary>
    public class ExactVersionConstraint : VersionConstraint
    {
        public ExactVersionConstraint(Version version)
        {
            Version = version;
        }

        public Version Version { get; }

        public override Version FindVersionFast(IEnumerable<Version> availableVersions)
        {
            return availableVersions.Contains(Version) ? Version : null;
        }
    }

    /// <summary>The set of plug-in versions a project is bound to; without a constraint the newest is used.</summary>
    public class Profile
    {
        private readonly Dictionary<Guid, VersionConstraint> m_constraints = new Dictionary<Guid, VersionConstraint>();

        public Profile(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void SetVersionConstraint(Guid plugInGuid, VersionConstraint constraint)
        {
            m_constraints[plugInGuid] = constraint;
        }

        public VersionConstraint GetVersionConstraint(Guid plugInGuid)
        {
            return m_constraints.TryGetValue(plugInGuid, out VersionConstraint constraint) ? constraint : new VersionConstraint();
        }
    }

    /// <summary>The active profile.</summary>
    public interface IProfileInformation
    {
        Profile Profile { get; }

        string ProfileName { get; }
    }
}
