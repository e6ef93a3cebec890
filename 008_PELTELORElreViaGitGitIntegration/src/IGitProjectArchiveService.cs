using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    /// <summary>
    /// Extends functionality related to objects serialized into storages.
    /// </summary>
    [ReleasedInterface]
    public interface IGitProjectArchiveService
    {
        /// <summary>
        /// Registers a callback for prompting a user to enter a target directory to extract remote repositories into intrinsic directory.
        /// </summary>
        /// <param name="extractionTargetPrompt">Callback to prompt a user to enter a target directory.</param>
        void RegisterExtractionTargetPromptCallback(Func<string> extractionTargetPrompt);
    }
}
