/*
 * Asks the component model for two single-instance providers when it is built; the private setters
 * leave injection as the only way to set them.
 */
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            // Injection is requested inside the constructor, so it runs once per bag, when
            // APEnvironment's Lazy first builds it.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        public void InjectionComplete()
        {
        }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IGitSelectionVerificationResult> GitSelectionVerificationResultProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IGitVirtualProjectNodeComparer> GitVirtualProjectNodeComparerProvider { get; private set; }
    }
}
