/*
 * Collects the providers that APEnvironment reads. Constructing the bag passes the bag and its
 * runtime type to ComponentModel.Singleton.InjectDependencies. The attribute on each property
 * states what is asked for: the active profile, one instance of an interface, a specific instance
 * named by a GUID string, or all instances of an interface. The setters are private, so outside
 * this class the properties can only be read.
 */
using ELREVIA.Git.GitArchive;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.SubversionIntegration;

namespace PELTELOR.ElreVia.Git
{
    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// Empty: nothing has to be set up after injection, and the properties are used as
        /// injected.
        /// </summary>
        public void InjectionComplete() { }

        [InjectActiveProfile]
        public IProfileInformation ProfileInformation { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine10> EngineProvider { get; private set; }
        
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IGitIntegration> GitIntegrationProvider { get; private set; }
        
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager20> ObjectMgrProvider { get; private set; }
        
        /// <summary>
        /// Not marked Shared, and APEnvironment calls Create on it for each reader, unlike the
        /// shared providers whose Value it reads.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IMultipleObjectArchiveReader> JsonMultipleObjectArchiveReaderProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IMultipleObjectArchiveWriter> JsonMultipleObjectArchiveWriterProvider { get; private set; }

        [InjectSpecificInstance("{7500247B-4208-473A-88B7-810303BAB434}", Optional = false, Shared = true)]
        public ISharedSingleInstanceProvider<IFeatureDecisions> FeatureDecisionsProvider { get; private set; }

        [InjectMultipleInstances(Shared = true, Optional = true)]
        public ISharedMultipleInstancesProvider<IGitSelectionVerificationHook> GitSelectionVerificationHooksProvider { get; private set; }

        [InjectMultipleInstances(Shared = true, Optional = true)]
        public ISharedMultipleInstancesProvider<IFeatures> FeaturesProvider { get; private set; }

        /// <summary>
        /// Optional; APEnvironment accordingly exposes it as SvnIntegrationOrNull and reaches
        /// ProjectServices through a null-conditional.
        /// </summary>
        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<ISvnIntegration> SvnIntegrationProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IInterlockDecisionsService> InterlockDecisionsServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOnlineManager3> OnlineMgrProvider { get; private set; }

        /// <summary>
        /// Like the archive providers, it is neither Shared nor read through Value:
        /// APEnvironment.CreateUnknownObject calls Create on it.
        /// </summary>
        [InjectSpecificInstance("{5B880F90-ED88-492b-9DEC-5E72801AA77C}")]
        public ISingleInstanceProvider<IUnknownObject> UnknownObjectProvider { get; private set; }
      }
}
