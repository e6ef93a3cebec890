using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace ELREVIA.Git.GitArchive
{
	/// <summary>
	/// Interface which is implemented by \ref IArchiveWriter implementations which supports saving of multiple objects to a single archive.
	/// The caller is responsible that it is the same archive!
	/// Use the new Save method with a dictionary of identifiers and objects to save multiple objects at once.
	/// </summary>
	/// <remarks>
	/// \copydoc IArchiveWriter
	/// </remarks>
	[ReleasedInterface]
	public interface IMultipleObjectArchiveWriter : IArchiveWriter
	{
		/// <summary>
		/// Saves all given objects to the current (attached) archive through the given identifiers (referenced as key in the given dictionary)
		/// The current archive did have to be already already attached to objects.
		/// </summary>
		/// <remarks>
		/// This operation must be thread safe, because its called asynchron!
		/// Because the identifier could be any arbitrary string, its implementation depends on the persistence provider how the values gets serialized.
		/// An identifier could also be an uri as string, for example, which is pointing to a specific (sub)archive. (e.g. /POUs)
		/// It is not neccessarly that this objects already existing inside the archive, the implementation could create the neccessary "sub-archives"
		/// automatically.
		/// </remarks>
		/// <param name="objects">a dictionary which contain the objects which should be serialized by the key of target identifier (e.g. \ref IArchivable.ObjectIdentifier)</param>
		/// <param name="profile">the profile which was used to save all the objects</param>
		void Save(IDictionary<string, IArchivable> objects, Profile profile);
	}
}
