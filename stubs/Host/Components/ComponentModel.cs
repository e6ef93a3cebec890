// Stand-in of the host IDE: the dependency injection of the component model (PELTELOR.ElreVia.Core.ComponentModel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSingleInstanceAttribute : Attribute
    {
        public bool Shared { get; set; }

        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectMultipleInstancesAttribute : Attribute
    {
        public bool Shared { get; set; }

        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSpecificInstanceAttribute : Attribute
    {
        public InjectSpecificInstanceAttribute(string typeGuid)
        {
            TypeGuid = new Guid(typeGuid);
        }

        public Guid TypeGuid { get; }

        public bool Shared { get; set; }

        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectAnyInstanceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectAnyTypeInformationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectActiveProfileAttribute : Attribute
    {
    }

    /// <summary>A bag that is told when all its properties are filled.</summary>
    public interface IDependencyInjectable
    {
        void InjectionComplete();
    }

    /// <summary>Creates a new instance on each call.</summary>
    public interface ISingleInstanceProvider<out T>
    {
        T Create();
    }

    /// <summary>Hands out the one shared instance.</summary>
    public interface ISharedSingleInstanceProvider<out T>
    {
        T Value { get; }
    }

    /// <summary>Hands out the shared instances of every implementation.</summary>
    public interface ISharedMultipleInstancesProvider<out T>
    {
        IEnumerable<T> Value { get; }
    }

    /// <summary>Creates an instance of the class with the given TypeGuid.</summary>
    public interface IAnyInstanceProvider<out T>
    {
        T Create(Guid typeGuid);
    }

    /// <summary>Finds types by their TypeGuid.</summary>
    public interface IAnyTypeInformation
    {
        Type GetType(Guid typeGuid);

        Type TryGetType(Guid typeGuid);

        TypeInformation TryGetTypeInformation(Guid typeGuid);
    }

    /// <summary>
    /// Fills the [Inject…] properties of a bag. Implementations are the [TypeGuid] classes of the
    /// registered assemblies (ComponentManager), found by interface or by GUID; shared instances
    /// are created once, system instances are shared from the start.
    /// </summary>
    public class ComponentModel
    {
        private readonly Dictionary<Type, object> m_sharedInstances = new Dictionary<Type, object>();

        public static ComponentModel Singleton { get; } = new ComponentModel();

        /// <summary>The profile handed to [InjectActiveProfile]: the newest version of every plug-in.</summary>
        public IProfileInformation ActiveProfile { get; set; } = new ProfileInformation(new Profile("Default"));

        private class ProfileInformation : IProfileInformation
        {
            public ProfileInformation(Profile profile)
            {
                Profile = profile;
            }

            public Profile Profile { get; }

            public string ProfileName => Profile.Name;
        }

        /// <summary>Makes an existing instance the shared instance of its class.</summary>
        public void RegisterSharedInstance(object instance)
        {
            m_sharedInstances[instance.GetType()] = instance;
        }

        public IEnumerable<object> SharedInstances => m_sharedInstances.Values;

        /// <summary>Forgets every shared instance.</summary>
        public void Reset()
        {
            m_sharedInstances.Clear();
        }

        public object GetSharedInstance(Type implementation)
        {
            if (!m_sharedInstances.TryGetValue(implementation, out object instance))
            {
                instance = CreateInstance(implementation);
                m_sharedInstances[implementation] = instance;
            }
            return instance;
        }

        /// <summary>The shared instance of the [TypeGuid] class with this GUID when it is a T, else null.</summary>
        public T GetSharedInstance<T>(Guid typeGuid) where T : class
        {
            Type type = ComponentManager.Singleton.TryGetTypeInformation(typeGuid)?.Type;
            return type != null && !type.IsAbstract && typeof(T).IsAssignableFrom(type) ? (T)GetSharedInstance(type) : null;
        }

        public static object CreateInstance(Type implementation)
        {
            return Activator.CreateInstance(implementation, true);
        }

        /// <summary>The [TypeGuid] classes that implement the given type.</summary>
        public IEnumerable<Type> FindImplementations(Type service)
        {
            return ComponentManager.Singleton.Types.Select(t => t.Type)
                .Where(t => t.IsClass && !t.IsAbstract && service.IsAssignableFrom(t));
        }

        /// <summary>The shared instance of every [TypeGuid] class that implements T.</summary>
        public IEnumerable<T> GetSharedInstances<T>()
        {
            return FindImplementations(typeof(T)).Select(t => (T)GetSharedInstance(t)).ToList();
        }

        private Type FindSingleImplementation(Type service, bool optional)
        {
            var implementations = FindImplementations(service).ToList();
            if (implementations.Count == 1)
            {
                return implementations[0];
            }
            if (implementations.Count == 0 && optional)
            {
                return null;
            }
            throw new InvalidOperationException($"{implementations.Count} implementations of {service} found, one expected.");
        }

        private Type FindSpecificImplementation(Guid typeGuid, Type service, bool optional)
        {
            Type type = ComponentManager.Singleton.TryGetTypeInformation(typeGuid)?.Type;
            if (type == null || !service.IsAssignableFrom(type))
            {
                if (optional)
                {
                    return null;
                }
                throw new InvalidOperationException($"No implementation of {service} with TypeGuid {typeGuid} found.");
            }
            return type;
        }

        public void InjectDependencies(object target, Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = CreateValue(property);
                if (value != null)
                {
                    property.SetValue(target, value);
                }
            }
            (target as IDependencyInjectable)?.InjectionComplete();
        }

        private object CreateValue(PropertyInfo property)
        {
            Type propertyType = property.PropertyType;
            Type service = propertyType.IsGenericType ? propertyType.GetGenericArguments()[0] : null;
            try
            {
                if (property.GetCustomAttribute<InjectSingleInstanceAttribute>() is InjectSingleInstanceAttribute single)
                {
                    return CreateProvider(propertyType, service, FindSingleImplementation(service, single.Optional));
                }
                if (property.GetCustomAttribute<InjectSpecificInstanceAttribute>() is InjectSpecificInstanceAttribute specific)
                {
                    return CreateProvider(propertyType, service, FindSpecificImplementation(specific.TypeGuid, service, specific.Optional));
                }
            }
            catch (InvalidOperationException ex)
            {
                // A required service that cannot be resolved fails when it is used, not when the bag is filled.
                return Activator.CreateInstance(typeof(MissingProvider<>).MakeGenericType(service), ex.Message);
            }
            if (property.GetCustomAttribute<InjectMultipleInstancesAttribute>() != null)
            {
                var implementations = FindImplementations(service).ToList();
                return Activator.CreateInstance(typeof(MultipleInstancesProvider<>).MakeGenericType(service), this, implementations);
            }
            if (property.GetCustomAttribute<InjectAnyInstanceAttribute>() != null)
            {
                return Activator.CreateInstance(typeof(AnyInstanceProvider<>).MakeGenericType(service));
            }
            if (property.GetCustomAttribute<InjectAnyTypeInformationAttribute>() != null)
            {
                return new AnyTypeInformation();
            }
            if (property.GetCustomAttribute<InjectActiveProfileAttribute>() != null)
            {
                return ActiveProfile;
            }
            return null;
        }

        private object CreateProvider(Type propertyType, Type service, Type implementation)
        {
            Type definition = propertyType.GetGenericTypeDefinition();
            if (implementation == null)
            {
                // An optional service that no class implements: the provider hands out null.
                return Activator.CreateInstance(typeof(EmptyProvider<>).MakeGenericType(service));
            }
            if (definition == typeof(ISharedSingleInstanceProvider<>))
            {
                return Activator.CreateInstance(typeof(SharedSingleInstanceProvider<>).MakeGenericType(service), this, implementation);
            }
            if (definition == typeof(ISingleInstanceProvider<>))
            {
                return Activator.CreateInstance(typeof(SingleInstanceProvider<>).MakeGenericType(service), implementation);
            }
            throw new InvalidOperationException($"Unknown provider type {propertyType}.");
        }

        private class SharedSingleInstanceProvider<T> : ISharedSingleInstanceProvider<T>
        {
            private readonly ComponentModel m_model;
            private readonly Type m_implementation;

            public SharedSingleInstanceProvider(ComponentModel model, Type implementation)
            {
                m_model = model;
                m_implementation = implementation;
            }

            public T Value => (T)m_model.GetSharedInstance(m_implementation);
        }

        private class EmptyProvider<T> : ISharedSingleInstanceProvider<T>, ISingleInstanceProvider<T>
        {
            public T Value => default(T);

            public T Create() => default(T);
        }

        private class MissingProvider<T> : ISharedSingleInstanceProvider<T>, ISingleInstanceProvider<T>
        {
            private readonly string m_message;

            public MissingProvider(string message)
            {
                m_message = message;
            }

            public T Value => throw new InvalidOperationException(m_message);

            public T Create() => throw new InvalidOperationException(m_message);
        }

        private class SingleInstanceProvider<T> : ISingleInstanceProvider<T>
        {
            private readonly Type m_implementation;

            public SingleInstanceProvider(Type implementation)
            {
                m_implementation = implementation;
            }

            public T Create() => (T)CreateInstance(m_implementation);
        }

        private class MultipleInstancesProvider<T> : ISharedMultipleInstancesProvider<T>
        {
            private readonly ComponentModel m_model;
            private readonly List<Type> m_implementations;

            public MultipleInstancesProvider(ComponentModel model, List<Type> implementations)
            {
                m_model = model;
                m_implementations = implementations;
            }

            public IEnumerable<T> Value => m_implementations.Select(t => (T)m_model.GetSharedInstance(t)).ToList();
        }

        private class AnyInstanceProvider<T> : IAnyInstanceProvider<T>
        {
            public T Create(Guid typeGuid)
            {
                return (T)CreateInstance(new AnyTypeInformation().GetType(typeGuid));
            }
        }

        private class AnyTypeInformation : IAnyTypeInformation
        {
            public Type GetType(Guid typeGuid)
            {
                return TryGetType(typeGuid) ?? throw new ArgumentException($"No type with TypeGuid {typeGuid} is known.");
            }

            public Type TryGetType(Guid typeGuid)
            {
                return TryGetTypeInformation(typeGuid)?.Type;
            }

            public TypeInformation TryGetTypeInformation(Guid typeGuid)
            {
                return ComponentManager.Singleton.TryGetTypeInformation(typeGuid);
            }
        }
    }
}
