using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.MessageStorage;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;

namespace PELTELOR.ElreVia.Git
{
    /// <summary>
    /// The environment of the UI part, as the core's APEnvironment is for the core: every host
    /// service the UI reaches goes through here, injected on first use through the DependencyBag.
    /// </summary>
    internal static class APEnvironment
    {
        public static IEngine10 Engine => s_bag.Value.EngineProvider.Value;

        public static IGitIntegration GitIntegration => s_bag.Value.GitIntegrationProvider.Value;

        public static IInterlockDecisionsService InterlockDecisionsService => s_bag.Value.InterlockDecisionsServiceProvider.Value;

        public static IObjectManager20 ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

        public static IGitSelectionVerificationHookService GitSelectionVerificationHookService => s_bag.Value.GitSelectionVerificationHookServiceProvider.Value;

        public static IMessageStorage MessageStorage => s_bag.Value.MessageStorageProvider.Value;

        /// <summary>The engine's message service: errors, information and prompts to the user.</summary>
        public static IMessageService4 MessageService => Engine.MessageService as IMessageService4;

        public static ICommandManager CommandManager => Engine.CommandManager;

        /// <summary>The main window, owner of the dialogs; null without one (batch mode).</summary>
        public static Form FrameForm => Engine.Frame?.Form;

        private static readonly System.Lazy<DependencyBag> s_bag = new System.Lazy<DependencyBag>(() => new DependencyBag());
    }
}
