// Stand-in of the host IDE: serialisation contracts of the object model (PELTELOR.ElreVia.Core.Objects).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core
{
    /// <summary>The storage version of a class or of one of its values.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class StorageVersionAttribute : Attribute
    {
        public StorageVersionAttribute(string version)
        {
            Version = new Version(version);
        }

        public Version Version { get; }
    }
}

namespace PELTELOR.ElreVia.Core.Objects
{
    /// <summary>An object that is stored as a set of named values.</summary>
    public interface IArchivable
    {
        IEnumerable<string> SerializableValueNames { get; }

        object GetSerializableValue(string stValueName);

        void SetSerializableValue(string stValueName, object value);

        void BeforeSerialize();

        void AfterDeserialize();
    }

    public interface IArchivable2 : IArchivable
    {
        void BeforeSerialize(IArchiveVersionInfo versionInfo);
    }

    public interface IArchivable3 : IArchivable2
    {
        void SetSerializableValue(string stValueName, object value, IArchiveReporter2 reporter);
    }

    public interface IArchivable4 : IArchivable3
    {
    }

    public interface IArchivable5 : IArchivable4
    {
        /// <summary>
        /// Creates the empty collection a generic value is read into; the nesting addresses a
        /// generic argument of the value's type (per level, the index of the argument).
        /// </summary>
        object CreateSerializableValue(string stValueName, byte[] nesting, object hint);
    }

    /// <summary>Versions the writer stores an object under.</summary>
    public interface IArchiveVersionInfo
    {
        Profile Profile { get; }

        Version GetTargetVersion(object obj);

        Version GetCurrentVersion(object obj);
    }

    /// <summary>Receives what a reader could not read.</summary>
    public interface IArchiveReporter
    {
    }

    public interface IArchiveReporter2 : IArchiveReporter
    {
        void Cancel(string stMessage);

        void ReportDataSkipped(Type type, string stSerializableValueName);

        void Warn(string stMessage);
    }

    public interface IArchiveReader
    {
        void Initialize(string stFileName);

        void Initialize(Stream stream);

        IArchivable Load();

        void Fill(IArchivable obj);
    }

    public interface IArchiveWriter
    {
        void Initialize(Stream stream, Encoding encoding);

        void Save(IArchivable obj);
    }

    /// <summary>How a generic collection value is stored.</summary>
    public enum GenericCollectionSerializationMode
    {
        Default,
        Generic,
    }

    public enum DuplicationMethod
    {
        Shallow,
        Deep,
    }

    /// <summary>Stores a property or field under the given value name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DefaultSerializationAttribute : Attribute
    {
        public DefaultSerializationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DefaultDuplicationAttribute : Attribute
    {
        public DefaultDuplicationAttribute(DuplicationMethod method)
        {
            Method = method;
        }

        public DuplicationMethod Method { get; }
    }

    /// <summary>
    /// Base of objects whose values are the members marked [DefaultSerialization].
    /// </summary>
    public abstract class GenericObject2 : IArchivable5
    {
        private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The [DefaultSerialization] members of each class by value name, found once per class.</summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<string, MemberInfo>> s_members = new ConcurrentDictionary<Type, Dictionary<string, MemberInfo>>();

        private Dictionary<string, MemberInfo> Members => s_members.GetOrAdd(GetType(), type =>
            type.GetMembers(MEMBERS)
                .Where(m => (m is PropertyInfo || m is FieldInfo) && m.GetCustomAttribute<DefaultSerializationAttribute>() != null)
                .GroupBy(m => m.GetCustomAttribute<DefaultSerializationAttribute>().Name)
                .ToDictionary(g => g.Key, g => g.First()));

        public IEnumerable<string> SerializableValueNames => Members.Keys.ToList();

        private MemberInfo GetMember(string stValueName)
        {
            return Members.TryGetValue(stValueName, out MemberInfo member) ? member : null;
        }

        private static Type GetMemberType(MemberInfo member)
        {
            return member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        public object GetSerializableValue(string stValueName)
        {
            switch (GetMember(stValueName))
            {
                case PropertyInfo property: return property.GetValue(this);
                case FieldInfo field: return field.GetValue(this);
                default: throw new ArgumentException($"Unknown value '{stValueName}'.", nameof(stValueName));
            }
        }

        public void SetSerializableValue(string stValueName, object value)
        {
            MemberInfo member = GetMember(stValueName);
            if (member == null)
            {
                throw new ArgumentException($"Unknown value '{stValueName}'.", nameof(stValueName));
            }
            Type type = GetMemberType(member);
            if (value != null && !type.IsInstanceOfType(value))
            {
                value = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
            }
            if (member is PropertyInfo property)
            {
                property.DeclaringType.GetProperty(property.Name, MEMBERS).SetValue(this, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(this, value);
            }
        }

        public void SetSerializableValue(string stValueName, object value, IArchiveReporter2 reporter)
        {
            if (GetMember(stValueName) == null)
            {
                reporter?.ReportDataSkipped(GetType(), stValueName);
                return;
            }
            SetSerializableValue(stValueName, value);
        }

        public object CreateSerializableValue(string stValueName, byte[] nesting, object hint)
        {
            MemberInfo member = GetMember(stValueName);
            if (member == null)
            {
                return null;
            }
            Type type = GetMemberType(member);
            foreach (byte index in nesting ?? new byte[0])
            {
                type = type.GetGenericArguments()[index];
            }
            return Activator.CreateInstance(type);
        }

        public virtual void BeforeSerialize()
        {
        }

        public virtual void BeforeSerialize(IArchiveVersionInfo versionInfo)
        {
        }

        public virtual void AfterDeserialize()
        {
        }
    }
}
