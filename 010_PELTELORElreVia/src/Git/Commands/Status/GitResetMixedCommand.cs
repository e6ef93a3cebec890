/*
 * Unstages changes of a project. ExecuteBatch takes the project handle and the Git nodes from the
 * argument dictionary and passes them to GitResetMixed. That method opens a lengthy operation and
 * hands its progress callback to the Git integration. With nodes, only those are reset; with none,
 * the user is asked first and only OK resets the whole index. After a reset the action is logged
 * and the project marked dirty, and the progress callback is finished in every case, including a
 * cancel or an exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Status;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Status
{
    /// <summary>
    /// Command 'Reset Mixed': takes the given staged changes out of the index (the status view's
    /// unstage); without nodes the whole index is reset to HEAD, after a confirmation.
    /// </summary>
    [TypeGuid("{E29B4C70-1F8D-4A36-B5E2-9D7C3A1F6084}")]
    public class GitResetMixedCommand : AbstractGitStatusCommand
    {
        private static readonly string[] BATCH_COMMAND = { "Git", "Reset", "Mixed" };

        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitResetMixedCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name { get { return Strings.Commands_Git_Reset_Mixed_Name; } }

        public override string Description { get { return Strings.Commands_Git_Reset_Mixed_Name_Description; } }

        public override Icon SmallIcon { get { return Resources.Ico_Operation_Unstage; } }

        public override string[] BatchCommand => BATCH_COMMAND;

        public override bool Enabled { get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.ResetMixed); } }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }
            // The nodes are passed on unfiltered and must not be null, because GitResetMixed calls
            // Any() on them first.
            GitResetMixed(TryGetProjectHandle(argumentsDictionary), argumentsDictionary.GitNodes);
        }

        /// <summary>
        /// An empty node sequence is not an error; it switches to the whole-index reset behind a
        /// prompt.
        /// </summary>
        public void GitResetMixed(int nProjectHandle, IEnumerable<IGitNode> nodesToReset)
        {
            // Started before the try so that finally can close it; the ?. there also covers a null
            // callback.
            var progressCB = APEnvironment.Engine.StartLengthyOperation();
            try
            {
                if (nodesToReset.Any())
                {
                    APEnvironment.GitIntegration.GitResetMixed(nProjectHandle, nodesToReset, progressCB);
                }
                else if (APEnvironment.MessageService.Prompt(Strings.Commands_Git_Reset_Mixed_Prompt, PromptChoice.OKCancel, PromptResult.Cancel, MessageKey) == PromptResult.OK)
                {
                    // Reached only when the prompt returns OK.
                    APEnvironment.GitIntegration.GitResetMixed(nProjectHandle, progressCB);
                }
                else
                {
                    // Returning here skips the log message and the dirty flag, but finally still
                    // finishes the progress callback.
                    return;
                }
                // Logged the same way after either kind of reset.
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, "git reset mixed"));
                SetProjectDirty(nProjectHandle);
            }
            finally
            {
                progressCB?.Finish();
            }
        }
    }
}
