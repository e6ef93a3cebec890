using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Represents a verification hook, which is invoked on mouse and keyboard events as well as programmatically for a specific verification action.
    /// </summary>
    [ReleasedInterface]
    public interface IGitSelectionVerificationHook
    {
        /// <summary>
        /// Gets the <see cref="Guid"/> of the implementing type.
        /// </summary>
        /// <value>The <see cref="Guid"/> of the implementing type.</value>
        Guid TypeGuid { get; }

        /// <summary>
        /// Verifies the request of the given <paramref name="gitSelectionVerificationParameters"/>.
        /// </summary>
        /// <param name="gitSelectionVerificationParameters">The relevant parameters of the request.</param>
        /// <returns>Contains the verification result for the request.</returns>
        IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters);
    }
}
