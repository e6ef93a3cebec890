/*
 * Supplies the image pool verification hook with a result object and a node comparer, each made by
 * a provider that the component model injects into a DependencyBag. The bag is built lazily on the
 * first call to either factory method, so injection runs once and only when a result or comparer
 * is first needed.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.GitIntegration;
using System;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    internal static class APEnvironment
    {
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => { return new DependencyBag(); });

        public static IGitSelectionVerificationResult CreateGitSelectionVerificationResult()
        {
            return s_bag.Value.GitSelectionVerificationResultProvider.Create();
        }

        public static IGitVirtualProjectNodeComparer CreateGitVirtualProjectNodeComparer()
        {
            return s_bag.Value.GitVirtualProjectNodeComparerProvider.Create();
        }
    }

    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            // Fills the two provider properties below by their InjectSingleInstance attributes;
            // both factory methods in APEnvironment read them.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        public void InjectionComplete()
        {
        }

        [InjectSingleInstanceAttribute]
        public ISingleInstanceProvider<IGitSelectionVerificationResult> GitSelectionVerificationResultProvider { get; private set; }

        [InjectSingleInstanceAttribute]
        public ISingleInstanceProvider<IGitVirtualProjectNodeComparer> GitVirtualProjectNodeComparerProvider { get; private set; }
    }
}
