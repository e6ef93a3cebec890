/*
 * Service that is itself a verification hook (TypeGuid, Verify). It adds hook registration and a
 * factory that builds Verify's parameters from a project handle, status entries, URIs, action and
 * operation.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [ReleasedInterface]
    public interface IGitSelectionVerificationHookService: IGitSelectionVerificationHook
    {
        void RegisterGitSelectionVerificationHooks();

        IGitSelectionVerificationParameters CreateGitSelectionVerificationParameters(int projectHandle, IEnumerable<IGitStatusEntry> gitRepositoryStatus, IEnumerable<Uri> uris, GitSelectionVerificationAction verificationAction, GitSelectionVerificationOperation verificationOperation);
    }
}
