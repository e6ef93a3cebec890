using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace ELREVIA.Git.GitArchive
{
	/// <summary>
	/// Interface which is implemented by \ref IArchiveReader implementations which supports loading of multiple objects from a single archive.
	/// Use the new Load method with an enumerable of objectIdentifiers to load multiple objects at once.
	/// </summary>
	/// <remarks>
	/// \copydoc IArchiveReader
	/// </remarks>
	[ReleasedInterface]
	public interface IMultipleObjectArchiveReader : IArchiveReader
	{
		/// <summary>
		/// Loads all objects which are identified by one of the given identifiers from the given archive.
		/// The archive did not have to be already attached to objects, the implementation is responsible to open archive as required.
		/// The objectIdentifier could be a tuple of 2 URIs, if it is the
		///   - first one is an URI describing the physical location of the archive (e.g. file://D:/test.project),
		///   - second relative inside the archive, or an empty URI for "root". (/POUs/count.cfc).
		/// The locations must be reported through the given reporter. So the reporter could be filled with \ref IArchivableLocation instances, so the 
		/// caller knows the physical location of the objects.
		/// The caller is responsible to free archive specific resources (e.g. open archive) when calling the \ref IArchiveReader.Close method, if the persistence provider
		/// is able to implement such operation. (e.g. if there are multiple objectIdentifiers given from different archives of different repositories, the 
		/// persistence provider could not know when there will be another call to load additional objects)
		/// </summary>
		/// <remarks>
		/// This operation must be thread safe, because its called asynchron!
		/// </remarks>
		/// <param name="objectIdentifiers">an enumerable of different objectIdentifiers</param>
		/// <param name="reporter">the reporter used to report found identifiers, could be null if no reporting by the user code is required.</param>
		/// <returns>a dictionary which is containing each loaded object with its objectIdentifier</returns>
		IDictionary<string, IArchivable> Load(IEnumerable<string> objectIdentifiers, IArchiveReporter reporter);
	}
}
