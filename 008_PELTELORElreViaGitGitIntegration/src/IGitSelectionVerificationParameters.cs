using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Contains the relevant parameters for a specific verification action.
    /// </summary>
    [ReleasedInterface]
    public interface IGitSelectionVerificationParameters
    {

        /// <summary>
        /// Which operation the request belongs to; read together with VerificationAction.
        /// </summary>
        GitSelectionVerificationOperation VerificationOperation { get; }
        /// <summary>
        /// Gets an interface containing the virtual project (<see cref="IGitVirtualProjectNode"/>).
        /// </summary>
        /// <value>An interface containing the virtual project.</value>
        IGitVirtualProject GitVirtualProject { get; }

        /// <summary>
        /// Gets the <see cref="GitSelectionVerificationAction"/> enumeration for the verification request.
        /// </summary>
        /// <value>The <see cref="GitSelectionVerificationAction"/> enumeration for the verification request.</value>
        GitSelectionVerificationAction VerificationAction { get; }

        /// <summary>
        /// Gets a list of nodes (<see cref="IGitVirtualProjectNode"/>) which are contained in the verification request.
        /// </summary>
        /// <value>A list of nodes which are contained in the verification request.</value>
        IList<IGitVirtualProjectNode> Request { get; }
    }
}
