using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace ELREVIA.Git.GitArchive
{
	/// <summary>
	/// Helper class to as storage for primitive values.
	/// </summary>
	[ReleasedClass]
	public sealed class SerializationValue
	{
		/// <summary>
		/// The storage for actual serialized value.
		/// </summary>
		public object Value { get; }
		/// <summary>
		/// Describes the original definition of generic collection type while serialization. Can be null if value was no generic type.
		/// </summary>
		public GenericCollectionSerializationMode? GenericCollectionSerializationMode { get; }

		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="value">the serialized value</param>
		/// <param name="gcsm">the optional generic type mode.</param>
		public SerializationValue(object value, GenericCollectionSerializationMode? gcsm)
		{
			// Both values are only set here, so an instance never changes after construction. A
			// null mode means the value was not a generic collection, so readers must check it
			// before treating the value as one.
			Value = value;
			GenericCollectionSerializationMode = gcsm;
		}
	}
}
