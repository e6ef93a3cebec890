/*
 * Gives the git plug-in one static point of access to host services and factories. Every member
 * reads the DependencyBag held in s_bag and either returns a provider's Value or calls a
 * provider's Create. The bag is built, and its dependencies injected, on the first access to any
 * member, and that same bag serves every later access. MessageService3 and SvnProjectServices are
 * derived from other members by an as-cast, so they yield null when the service does not implement
 * the wider interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.SubversionIntegration;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Git
{
  /// <summary>
  /// This class is used to centralize all environment dependencies in git plugin @upper level.
  /// Code crosses this class when it was to determine the environment of git plugin.
  ///
  /// The consumers of APEnvironment should no longer obtain environment service
  /// services directly from PluginBase. This method allows run-time injectability.
  /// </summary>
  internal static class APEnvironment
  {
        public static IEngine10 Engine
        {
            get
            {
                return s_bag.Value.EngineProvider.Value;
            }
        }

        public static IMessageService3 MessageService3
        {
            get
            {
                // Engine is cast to IEngine to reach MessageService, and the as-cast then gives
                // null rather than throwing when that service does not implement IMessageService3.
                return ((IEngine)Engine).MessageService as IMessageService3;
            }
        }

        public static Profile Profile
        {
            get
            {
                return s_bag.Value.ProfileInformation.Profile;
            }
        }
        public static string ProfileName
        {
            get
            {
                return s_bag.Value.ProfileInformation.ProfileName;
            }
        }
        public static IOptionStorage OptionStorage
        {
            get
            {
                return s_bag.Value.OptionStorageProvider.Value;
            }
        }

        public static IGitIntegration GitIntegration
        {
            get
            {
                return s_bag.Value.GitIntegrationProvider.Value;
            }
        }

        public static IObjectManager20 ObjectMgr
        {
            get
            {
                return s_bag.Value.ObjectMgrProvider.Value;
            }
        }

        public static global::ELREVIA.Git.GitArchive.IMultipleObjectArchiveReader CreateJsonMultipleObjectArchiveReader()
        {
            // Each call goes to the provider's Create instead of a shared Value, so callers get
            // whatever instance Create hands out for that call.
            return s_bag.Value.JsonMultipleObjectArchiveReaderProvider.Create();
        }
        public static global::ELREVIA.Git.GitArchive.IMultipleObjectArchiveWriter CreateJsonMultipleObjectArchiveWriter()
        {
            return s_bag.Value.JsonMultipleObjectArchiveWriterProvider.Create();
        }

        public static IFeatureDecisions FeatureDecisions
        {
            get
            {
                return s_bag.Value.FeatureDecisionsProvider.Value;
            }
        }

        public static IEnumerable<IFeatures> Features
        {
            get
            {
                // Enumerates whatever IFeatures instances were injected; DependencyBag marks this
                // provider as optional.
                return s_bag.Value.FeaturesProvider.Value;
            }
        }

        public static IEnumerable<IGitSelectionVerificationHook> GitSelectionVerificationHooks
        {
            get
            {
                return s_bag.Value.GitSelectionVerificationHooksProvider.Value;
            }
        }

        public static ISvnProjectServices2 SvnProjectServices
        {
            get
            {
                // The null-conditional gives null when SvnIntegrationOrNull is null, and the
                // as-cast gives null when the project services are not ISvnProjectServices2.
                return SvnIntegrationOrNull?.ProjectServices as ISvnProjectServices2;
            }
        }

        public static ISvnIntegration SvnIntegrationOrNull
        {
            get
            {
                return s_bag.Value.SvnIntegrationProvider.Value;
            }
        }

        public static IInterlockDecisionsService InterlockDecisionsService
        {
            get
            {
                return s_bag.Value.InterlockDecisionsServiceProvider.Value;
            }
        }

        public static IOnlineManager3 OnlineMgr
        {
            get
            {
                return s_bag.Value.OnlineMgrProvider.Value;
            }
        }

        public static IUnknownObject CreateUnknownObject()
        {
            return s_bag.Value.UnknownObjectProvider.Create();
        }
        
        #region Private implementation.
        /// <summary>
        /// A Lazy built from only a factory uses ExecutionAndPublication, so concurrent first
        /// accesses build just one bag; if the constructor throws, Lazy caches that exception and
        /// rethrows it on each later access.
        /// </summary>
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => { return new DependencyBag(); });
        #endregion Private implementation.
    }
}
