/*
 * Gives the archive code static access to type lookup, archivable creation and feature switches,
 * all served by one DependencyBag. The bag is built on first use of any member through a Lazy, and
 * its constructor asks the component model to fill its injected properties. Every later call reads
 * that same instance.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using System;

namespace ELREVIA.Git.GitJsonArchive
{
    internal static class APEnvironment
    {
        public static IArchivable CreateArchivable(Guid typeGuid)
        {
            return s_bag.Value.AnyArchivableProvider.Create(typeGuid);
        }

        public static Type GetType(Guid typeGuid)
        {
            return s_bag.Value.AnyTypeInformation.GetType(typeGuid);
        }

        public static Type TryGetType(Guid typeGuid)
        {
            return s_bag.Value.AnyTypeInformation.TryGetType(typeGuid);
        }

        public static TypeInformation TryGetTypeInformation(Guid typeGuid)
        {
            return s_bag.Value.AnyTypeInformation.TryGetTypeInformation(typeGuid);
        }

        public static IFeatureDecisions FeatureDecisions => s_bag.Value.FeatureDecisionsProvider.Value;


        /// <summary>
        /// The Lazy built from a factory publishes its value thread-safely, so concurrent first
        /// calls still create and inject a single bag.
        /// </summary>
        private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() =>
        {
            return new DependencyBag();
        });
    }


    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }


        public void InjectionComplete()
        {
        }

        [InjectAnyTypeInformation]
        public IAnyTypeInformation AnyTypeInformation { get; private set; }

        [InjectAnyInstance]
        public IAnyInstanceProvider<IArchivable> AnyArchivableProvider { get; private set; }

        [InjectSpecificInstance("{7500247B-4208-473A-88B7-810303BAB434}", Optional = false, Shared = true)]
        public ISharedSingleInstanceProvider<IFeatureDecisions> FeatureDecisionsProvider { get; private set; }        
    }
}
