/*
 * Collects shared providers for the engine, Git integration, interlock decisions, object manager,
 * selection verification hooks and message storage by having the component model inject them into
 * each new instance. The providers are set once the constructor returns, and all setters are
 * private, so no code outside the class can replace them.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.MessageStorage;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;

namespace PELTELOR.ElreVia.Git
{
    /// <summary>The UI part's injected services; filled by the constructor.</summary>
    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            // Injection runs in the constructor with the runtime type, so an instance is usable
            // right away; a subclass would be injected by its own type.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// Required by IDependencyInjectable; nothing has to be done after injection.
        /// </summary>
        public void InjectionComplete() { }

        /// <summary>
        /// Every property here holds a provider, not the service itself, and is requested with
        /// Shared = true.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine10> EngineProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IGitIntegration> GitIntegrationProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IInterlockDecisionsService> InterlockDecisionsServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager20> ObjectMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IGitSelectionVerificationHookService> GitSelectionVerificationHookServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageStorage> MessageStorageProvider { get; private set; }
    }
}
