/*
 * Creates verification results and project-node comparers through providers held in one shared,
 * lazily built dependency bag.
 */
using System;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    internal static class APEnvironment
    {
        public static IGitSelectionVerificationResult CreateGitSelectionVerificationResult()
        {
            return s_bag.Value.GitSelectionVerificationResultProvider.Create();
        }

        public static IGitVirtualProjectNodeComparer CreateGitVirtualProjectNodeComparer()
        {
            return s_bag.Value.GitVirtualProjectNodeComparerProvider.Create();
        }

        /// <summary>
        /// Injection runs on first use only, and the default Lazy mode builds the bag once even
        /// when the first calls run at the same time.
        /// </summary>
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(
            () =>
            {
                return new DependencyBag();
            }
            );
    }
}
