/*
 * Accepts tests a string, and CreateFromStringRepresentation turns one into an object that callers
 * must cast.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IStringRepresentableArgumentFactory
    {
        bool Accepts(string stringRepresentation);

        object CreateFromStringRepresentation(string stringRepresentation);
    }
}
