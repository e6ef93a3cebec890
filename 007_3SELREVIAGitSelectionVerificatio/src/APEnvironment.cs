/*
 * Provides factory methods for selection verification results and node comparers. Each method
 * takes a provider from one shared dependency bag, which is built lazily on the first call to
 * either method. The bag's constructor asks the component model to inject the provider properties
 * that carry InjectSingleInstance.
 */
using System;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    static class APEnvironment
    {
        public static IGitSelectionVerificationResult CreateGitSelectionVerificationResult() =>
            s_bag.Value.GitSelectionVerificationResultProvider.Create();

        public static IGitVirtualProjectNodeComparer CreateGitVirtualProjectNodeComparer() =>
            s_bag.Value.GitVirtualProjectNodeComparerProvider.Create();

        /// <summary>
        /// Lazy&lt;T&gt; built from a factory defaults to thread-safe execution, so concurrent
        /// first calls still create only one bag.
        /// </summary>
        static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
    }

    class DependencyBag : IDependencyInjectable
    {
        public DependencyBag() =>
            ComponentModel.Singleton.InjectDependencies(this, GetType());

        public void InjectionComplete() { }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IGitSelectionVerificationResult> GitSelectionVerificationResultProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IGitVirtualProjectNodeComparer> GitVirtualProjectNodeComparerProvider { get; private set; }
    }
}
