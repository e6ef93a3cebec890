/*
 * Rolls back the working tree for selected nodes after a Yes/No confirmation. The confirmation
 * happens in an overload of CreateBatchArgumentDictionary that takes the selected nodes; it builds
 * the base dictionary and attaches the nodes, or returns null on No. ExecuteBatch reads the
 * project handle and nodes back and calls GitRollbackWorkingTree. That method runs the rollback,
 * logs it and marks the project dirty, ending the progress indication in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Status;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Status
{
    [TypeGuid("{059B1222-3BE5-4865-B965-F0C4CBD285F1}")]
    public class GitRollbackWorkingTreeCommand: AbstractGitStatusCommand
    {
        /// <summary>
        /// Passed to the message service with the confirmation prompt.
        /// </summary>
        private const string ROLLBACK_PROMPT_KEY = "Prompt_GitRollbackWorkingTree";

        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitRollbackWorkingTreeCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        /// <summary>
        /// Re-checked against the interlock service on every read.
        /// </summary>
        public override bool Enabled { get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.RollbackWorkingTree); } }

        private static readonly string[] BATCH_COMMAND = { "Git", "RollbackWorkingTree" };
        public override string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        public override string Name { get { return Strings.Commands_Git_Rollback_Name; } }

        public override string Description { get { return Strings.Commands_Git_Rollback_Description; } }

        public override Icon SmallIcon { get { return Resources.Ico_Operation_Checkout; } }

        /// <summary>
        /// Rollback ElreVia internal Project
        /// </summary>
        public ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, IEnumerable<IGitNode> selectedNodes)
        {
            // The explicit cast throws InvalidCastException if the engine's message service does
            // not implement IMessageService3.
            IMessageService3 ms = (IMessageService3)(APEnvironment.Engine as IEngine).MessageService;
            // No is the default answer, so the dictionary is built only on an explicit Yes.
            if (PromptResult.Yes == ms.Prompt(Strings.Commands_Git_Rollback_Prompt, PromptChoice.YesNo, PromptResult.No, ROLLBACK_PROMPT_KEY))
            {
                // The base dictionary carries the project handle; the nodes are attached
                // afterwards through GitNodes, where ExecuteBatch reads them back.
                var dict = base.CreateBatchArgumentDictionary(bInvokedByContextMenu);
                dict.GitNodes = selectedNodes;
                return dict;
            }
            return null;
        }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }

            var nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            // The nodes come from the GitNodes property set in CreateBatchArgumentDictionary, not
            // from a string key.
            IEnumerable<IGitNode> nodesToCheckout = argumentsDictionary.GitNodes;
            GitRollbackWorkingTree(nProjectHandle, nodesToCheckout);
        }

        public void GitRollbackWorkingTree(int nProjectHandle, IEnumerable<IGitNode> nodesToCheckout)
        {
            var progressCB = (APEnvironment.Engine as IEngine).StartLengthyOperation();
            try
            {
                // Logging and the dirty flag follow only if the rollback returns without throwing;
                // the finally block ends the progress indication either way.
                APEnvironment.GitIntegration.GitRollbackWorkingTree(nProjectHandle, nodesToCheckout, null);
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(-1, "rollback working tree"));
                SetProjectDirty(nProjectHandle);
            }
            finally
            {
                if (progressCB != null)
                {
                    progressCB.Finish();
                }
            }
        }
    }
}
