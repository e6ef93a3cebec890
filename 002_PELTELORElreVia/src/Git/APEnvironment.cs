/*
 * Gives static access to four host services: the Git integration, the object manager, the script
 * engine and the script driver projects. The first read of any property builds one DependencyBag
 * through a Lazy, and that bag fills in the providers. Every later read reuses the same bag and
 * returns the provider's current Value.
 */
using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.ScriptEngine;

namespace PELTELOR.ElreVia.Git
{
    /// <summary>
    /// The environment dependencies of the script driver, injected on first use.
    /// </summary>
    internal static class APEnvironment
    {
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

        public static IScriptEngine ScriptEngine
        {
            get
            {
                return s_bag.Value.ScriptEngineProvider.Value;
            }
        }

        public static IScriptDriverProjects ScriptDriverProjects
        {
            get
            {
                return s_bag.Value.ScriptDriverProjectsProvider.Value;
            }
        }

        #region Private implementation.
        /// <summary>
        /// Lazy built from a factory alone uses the thread-safe ExecutionAndPublication mode, so
        /// concurrent first reads still create only one bag and inject only once.
        /// </summary>
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => { return new DependencyBag(); });
        #endregion Private implementation.
    }
}
