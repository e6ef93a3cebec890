using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// User name and password for a remote's Uri.
    /// </summary>
    [ReleasedInterface]
    public interface ICredential
    {
        string Uri { get; }

        string Username { get; }

        string Password { get; }

        string Comment { get; }
    }
}
