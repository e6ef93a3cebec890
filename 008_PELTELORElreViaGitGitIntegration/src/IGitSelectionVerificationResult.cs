using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Outcome of one verification request. ErrorCause and ErrorMessage only carry meaning when
    /// IsVerified is false; AddToRequest lists nodes a hook wants added to the selection, with
    /// HasRequestChanges telling whether there are any.
    /// </summary>
    [ReleasedInterface]
    public interface IGitSelectionVerificationResult
    {
        /// <summary>
        ///     Gets a boolean value indicating whether the verification request is verified.
        /// </summary>
        /// <value>A boolean value indicating whether the verification request is verified.</value>
        bool IsVerified { get; }

        /// <summary>
        ///     Gets or sets the cause of the error in case the request is not verified.
        /// </summary>
        GitSelectionVerificationErrorCause ErrorCause { get; set; }

        /// <summary>
        ///     Gets or sets the error message in case the request is not verified.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        ///     Gets a boolean value indicating whether the verification request has request changes.
        /// </summary>
        /// <value>A boolean value indicating whether the verification request has request changes.</value>
        bool HasRequestChanges { get; }

        /// <summary>
        ///     Gets or sets the <see cref="IGitVirtualProjectNode"/>s which will be added to the verification request.
        /// </summary>
        /// <value>Enumeration of selected <see cref="IGitVirtualProjectNode"/>s.</value>
        IList<IGitVirtualProjectNode> AddToRequest { get; set; }

        /// <summary>
        /// Gets an enumeration of <see cref="IGitVirtualProjectNode.Uri"/>.
        /// </summary>
        /// <value>Enumeration of <see cref="IGitVirtualProjectNode.Uri"/>.</value>
        IEnumerable<Uri> AddToRequestUris { get; }
    }
}
