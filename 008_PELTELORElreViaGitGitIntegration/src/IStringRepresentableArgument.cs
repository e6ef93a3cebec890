/*
 * Anything that can be rendered as a string argument through StringRepresentation.
 */
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IStringRepresentableArgument
    {
        string StringRepresentation { get; }
    }
}
