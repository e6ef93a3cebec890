/*
 * Hands the selection hook its Git comparer and verification result objects by calling Create on
 * provider properties of one DependencyBag, built lazily on first use; the bag's constructor has
 * the component model fill in those providers before either Create call reads them.
 */
using System;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    internal static class APEnvironment
    {
        #region methods

        public static IGitSelectionVerificationResult CreateGitSelectionVerificationResult()
        {
            return s_bag.Value.GitSelectionVerificationResultProvider.Create();
        }

        public static IGitVirtualProjectNodeComparer CreateGitVirtualProjectNodeComparer()
        {
            return s_bag.Value.GitVirtualProjectNodeComparerProvider.Create();
        }

        /// <summary>
        /// Lazy's default mode is thread-safe, so the bag and its injection run once even when the
        /// first calls arrive concurrently.
        /// </summary>
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() =>
        {
            return new DependencyBag();
        });

        #endregion
    }

    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        public void InjectionComplete() { }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IGitSelectionVerificationResult> GitSelectionVerificationResultProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IGitVirtualProjectNodeComparer> GitVirtualProjectNodeComparerProvider { get; private set; }
    }
}
