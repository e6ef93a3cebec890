/*
 * Declares a released interface with one read-write boolean Indentation property.
 */
using PELTELOR.ElreVia.Core.Components;

namespace ELREVIA.Git.GitArchive
{
    [ReleasedInterface]
    public interface IArchiveWriterWithIndentationSupport
    {
        bool Indentation { get; set; }
    }
}
